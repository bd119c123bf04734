/*
 * Runs the in-race HUD, the pause status panel and the post-race results screen, all built from
 * dfGUI controls. Awake hooks the race manager's kick events, and Start finds its panels and
 * labels by child name under the three public root panels and shows the timer and kick panels the
 * race type needs. Update finds the player racer, then each frame refreshes lap, position,
 * countdown lights, wrong-way state and the timer or speed readout. RaceFinished builds the
 * results once: grid, trophy, reward, championship points, race history, car damage and a save.
 * The money and XP counters then climb in Update, but only after OnPostRaceDisplayed has been
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataItems;
using UnityEngine;

using RacingGameKit;
using RacingGameKit.Interfaces;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Class controls main hud GUI
/// </summary>
public class RGKDaikonUIHud : RGKGameUISettingsBase, IRGKUI
{

  /// <summary>
  /// Roots that Start searches by child name, so they must be set before Start runs and must hold
  /// every named child it looks up.
  /// </summary>
  public dfPanel pnlPausePanel;
  public dfPanel pnlHudPanel;
  public dfPanel pnlPostRacePanel;

  private dfPanel pnlCountDown;
  private dfPanel pnlHud;
  private dfPanel pnlResultsRaceInfo;
  private dfPanel pnlResults;
  private dfPanel pnlWrongway;
  private dfPanel pnlTimer;
  private dfLabel lblTimer;
  private dfLabel lblTimerText;
  private dfPanel pnlKicked;
  private dfLabel lblKicked;
  private dfPanel pnlFinalLap;
  private dfPanel pnlLaps;
  private dfPanel pnlPauseStatus;
  /// <summary>
  /// Public, but Start overwrites it with the "pnlGrid" scroll panel found under pnlResults.
  /// </summary>
  public dfScrollPanel pnlGridPanel;

  private dfLabel lblLap;
  private dfLabel lblLapAnimation;
  private dfLabel lblPos;
  private dfLabel lblPosAnimation;
  private dfLabel lblSpeed;
  private dfLabel lblSpeedMetric;
  private dfLabel lblLapPause;
  private dfLabel lblPosPause;
  private dfLabel lblSpeedPause;
  private dfLabel lblTimePause;
  private dfSprite spTrophy;
  private dfLabel lblStanding;
  private dfLabel lblReward;
  private dfLabel lblMoneyFinal;
  private dfLabel lblRaceTime;
  private dfLabel lblXP;
  private dfLabel lblXpFinal;

  private dfSprite spLight1;
  private dfSprite spLight2;
  private dfSprite spLight3;

  /// <summary>
  /// Countdown step written through CurrentCount; Update compares it with 2, 1 and 0 to light the
  /// start lamps.
  /// </summary>
  float m_CurrentCount;

  bool m_isWrongWay;

  /// <summary>
  /// Set through ShowCountdownWindow and cleared by hideCountDownPanel once the panel's hide tween
  /// starts.
  /// </summary>
  bool m_showCountDown;

  private Race_Manager RaceManager;

  private List<Racer_Detail> RacerList;

  private Racer_Detail PlayerDetails;

  /// <summary>
  /// Stays false until a racer with IsPlayer is found, so Update rescans RacerList every frame
  /// until then.
  /// </summary>
  private bool PlayerChecked;

  /// <summary>
  /// Guards RaceFinished so the results screen, rewards and save run only on the first call.
  /// </summary>
  bool resultsShown;

  /// <summary>
  /// Last lap and standing seen by Update. Both start at 0, so the first non-zero values play the
  /// change animations once.
  /// </summary>
  double prevLapValue;

  double prevPosvalue;

  bool isStarted;

  /// <summary>
  /// Keeps the final-lap banner to a single showing per race.
  /// </summary>
  bool isFinalShown;

  private GameDataItems.RunningRaceData RaceData;

  /// <summary>
  /// Stored money before the latest add or drop; the money count-up ends at initialMoney plus
  /// m_moneyAmount.
  /// </summary>
  public long initialMoney;

  public long initialMoneyOnButton;

  int initialXP;

  //Animated Transitions
  public long m_moneyOnButton;

  /// <summary>
  /// Countdown timers for the money and XP label steps, reloaded from AnimationSpeed after each
  /// step.
  /// </summary>
  float intTimer_Money = 0.05f, intTimer_Xp = 0.05f;

  float AnimationSpeed = 0.050f;

  bool m_moneyDropAnimation;
  bool m_moneyDropAnimationComplete;
  bool m_moneyDropFromButton;

  bool m_moneyAddAnimation;
  bool m_moneyAddAnimationComplete;

  bool m_xpAddAnimation;
  bool m_xpAddAnimationComplete;

  /// <summary>
  /// Reward amounts that the count-ups add; set by the Add and Drop methods.
  /// </summary>
  long m_moneyAmount;
  long m_xpAmount;

  long m_PlayerMoney;

  /// <summary>
  /// Gate for PlayMoneyXpAnimations; set only by OnPostRaceDisplayed.
  /// </summary>
  bool StartAnimationsAfterResultScreen;


  /// <summary>
  /// Race_Manager must sit on the same GameObject, because it is fetched with GetComponent on this
  /// component.
  /// </summary>
  void Awake()
  {
    this.RaceManager = base.GetComponent(typeof(Race_Manager)) as Race_Manager;
    this.RaceManager.OnRacerKicked += RaceManager_OnRacerKicked;
    this.RaceManager.OnKickingFinished += RaceManager_OnKickingFinished;
    this.RaceManager.OnKickCountDownStarted += RaceManager_OnKickCountDownStarted;

  }

  void RaceManager_OnKickCountDownStarted()
  {
    PlayAnimation(pnlTimer, "Show", true);
  }

  void RaceManager_OnKickingFinished()
  {
    PlayAnimation(pnlTimer, "Hide", true);
  }

  /// <summary>
  /// The kicked label shows the racer's name for AI racers and a personal message for the player,
  /// then the kicked panel's Show tween plays from the start.
  /// </summary>
  void RaceManager_OnRacerKicked(Racer_Detail RacerData)
  {
    if (!RacerData.IsPlayer)
    {
      lblKicked.Text = RacerData.RacerName + " Kicked!";
    } else
    {
      lblKicked.Text = "You've Been Kicked!";
    }
    PlayAnimation(pnlKicked, "Show", true);
  }

  void Start()
  {

    // RaceData is taken from the running race info before the lookups, because the race-type setup
    // at the end of Start reads it.
    RaceData = RGKGameData.RuningRaceInfo;
    loadValuesFromData();

    //Set main variables

    RacerList = RaceManager.RegisteredRacers;

    PlayerChecked = false;


    //Panel Finders
    pnlCountDown = SearchInChild(pnlHudPanel.transform, "pnlCountDown").GetComponent(typeof(dfPanel)) as dfPanel;
    // pnlHud must be found here before lblKicked and the HUD labels, which are searched under it.
    pnlHud = SearchInChild(pnlHudPanel.transform, "pnlHud").GetComponent(typeof(dfPanel)) as dfPanel;
    pnlResults = SearchInChild(pnlPostRacePanel.transform, "pnl-Results").GetComponent(typeof(dfPanel)) as dfPanel;
    pnlWrongway = SearchInChild(pnlHudPanel.transform, "pnlWrongWay").GetComponent(typeof(dfPanel)) as dfPanel;
    pnlTimer = SearchInChild(pnlHudPanel.transform, "pnlTimer").GetComponent(typeof(dfPanel)) as dfPanel;
    pnlKicked = SearchInChild(pnlHudPanel.transform, "pnlKicked").GetComponent(typeof(dfPanel)) as dfPanel;
    lblKicked = SearchInChild(pnlHud.transform, "lblKicked").GetComponent(typeof(dfLabel)) as dfLabel;
    pnlFinalLap = SearchInChild(pnlHudPanel.transform, "pnlFinalLap").GetComponent(typeof(dfPanel)) as dfPanel;
    pnlLaps = SearchInChild(pnlHudPanel.transform, "pnlLaps").GetComponent(typeof(dfPanel)) as dfPanel;
    // The final-lap banner stays transparent until Update raises its opacity on the last lap.
    pnlFinalLap.Opacity = 0f;

    // The lamps live under pnlCountDown, so that panel must be found first; they start dim and
    // blank until Update's countdown lights them.
    spLight1 = SearchInChild(pnlCountDown.transform, "Light1").GetComponent(typeof(dfSprite)) as dfSprite;
    spLight2 = SearchInChild(pnlCountDown.transform, "Light2").GetComponent(typeof(dfSprite)) as dfSprite;
    spLight3 = SearchInChild(pnlCountDown.transform, "Light3").GetComponent(typeof(dfSprite)) as dfSprite;

    spLight1.SpriteName = "start_blank";
    spLight1.Opacity = 0.5f;

    spLight2.SpriteName = "start_blank";
    spLight2.Opacity = 0.5f;

    spLight3.SpriteName = "start_blank";
    spLight3.Opacity = 0.5f;

    lblLapAnimation =
      SearchInChild(pnlHud.transform, "lblLapAnimation").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblPosAnimation =
      SearchInChild(pnlHud.transform, "lblPosAnimation").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblLap =
      SearchInChild(pnlHud.transform, "lblLap").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblPos =
      SearchInChild(pnlHud.transform, "lblPos").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblTimer =
      SearchInChild(pnlHud.transform, "lblTimer").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblTimerText =
      SearchInChild(pnlHud.transform, "lblTimerText").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblSpeed =
      SearchInChild(pnlHud.transform, "lblSpeed").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblSpeedMetric =
      SearchInChild(pnlHud.transform, "lblMetric").GetComponent(typeof(dfLabel))
        as dfLabel;
    // The result labels, trophy and grid are searched under pnlResults, found earlier from
    // pnlPostRacePanel.
    lblStanding =
    SearchInChild(pnlResults.transform, "lblStanding").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblReward =
      SearchInChild(pnlResults.transform, "lblReward").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblMoneyFinal =
      SearchInChild(pnlResults.transform, "lblMoneyFinal").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblXP =
      SearchInChild(pnlResults.transform, "lblXP").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblXpFinal =
      SearchInChild(pnlResults.transform, "lblXpFinal").GetComponent(typeof(dfLabel))
        as dfLabel;
    lblRaceTime =
      SearchInChild(pnlResults.transform, "lblTime").GetComponent(typeof(dfLabel))
        as dfLabel;


    spTrophy = SearchInChild(pnlResults.transform, "imgTrophy").GetComponent(typeof(dfSprite)) as dfSprite;

    pnlGridPanel = SearchInChild(pnlResults.transform, "pnlGrid").GetComponent(typeof(dfScrollPanel)) as dfScrollPanel;


    //Pause Panel Info
    pnlPauseStatus = SearchInChild(pnlPausePanel.transform, "pnlStates").GetComponent(typeof(dfPanel)) as dfPanel;
    // The pause labels sit under the "pnlStates" child of the pause panel.
    lblLapPause = SearchInChild(pnlPauseStatus.transform, "lblLap").GetComponent(typeof(dfLabel)) as dfLabel;
    lblPosPause = SearchInChild(pnlPauseStatus.transform, "lblPos").GetComponent(typeof(dfLabel)) as dfLabel;
    lblSpeedPause = SearchInChild(pnlPauseStatus.transform, "lblSpeedPause").GetComponent(typeof(dfLabel)) as dfLabel;
    lblTimePause = SearchInChild(pnlPauseStatus.transform, "lblTime").GetComponent(typeof(dfLabel)) as dfLabel;

    // Results stay hidden and fully transparent until showResultsScreen shows them.
    pnlResults.IsVisible = false;
    pnlPostRacePanel.Opacity = 0f;
    pnlResults.Opacity = 0f;
    pnlWrongway.IsVisible = false;

    pnlHud.IsVisible = true;

    // TimeTrial shows only the timer, TimeKnockout shows timer and kicked panels, and LapKnockout
    // shows only the kicked panel. SpeedTrap shows the timer through its Show tween and captions
    // it by speed-trap mode. Other race types leave both panels as they are.
    if (RaceData.RaceTypeEnum == RaceTypeEnum.TimeTrial) // Time Trial
      pnlTimer.IsVisible = true;
    else if (RaceData.RaceTypeEnum == RaceTypeEnum.TimeKnockout)
    {
      pnlTimer.IsVisible = true;
      pnlKicked.IsVisible = true;
    } else if (RaceData.RaceTypeEnum == RaceTypeEnum.LapKnockout)
       pnlKicked.IsVisible = true;
    else if (RaceData.RaceTypeEnum == RaceTypeEnum.SpeedTrap)
    {
      pnlTimer.IsVisible = true;
      PlayAnimation(pnlTimer, "Show", true);
      if (RaceData.SpeedTrapMode == eSpeedTrapMode.BestSpeedWins)
      {
        lblTimerText.Text = "Speed Reached";
      }
      else if (RaceData.SpeedTrapMode == eSpeedTrapMode.BestSingleSpeed)
      {
        lblTimerText.Text = "Checkpoint Speed";
      }
      else
      {
        lblTimerText.Text = "Total Speed";
      }
    }  
  }

  /// <summary>
  /// Runs every frame. Player lookup comes first, because every readout below depends on
  /// PlayerDetails.
  /// </summary>
  void Update()
  {
    if (!PlayerChecked)
    {
      // The loop does not break, so if several racers have IsPlayer set, the last one in the list
      // is kept.
      for (int ctr = 0; ctr < RacerList.Count; ctr++)
      {
        if (RacerList[ctr].IsPlayer)
        {
          PlayerDetails = RacerList[ctr];
          PlayerChecked = true;
        }
      }
    }

      // The speed-trap block further down reads PlayerDetails without this null guard.
      if (PlayerDetails != null)
      {

        // Lap reads as lap over total laps, for example "2/3", and position as standing over
        // active racers, for example "4/6".
        lblLap.Text = PlayerDetails.RacerLap + "/" + RaceManager.RaceLaps;
        lblPos.Text = PlayerDetails.RacerStanding + "/" + RaceManager.RacerCountActive;
        lblLapPause.Text = lblLap.Text;
        lblPosPause.Text = lblPos.Text;
        lblTimePause.Text = FormatTime(RaceManager.TimeTotal, true, 3);
        // Copies whatever text lblSpeed and lblSpeedMetric hold at this moment into the pause
        // panel.
        lblSpeedPause.Text = lblSpeed.Text + " " + lblSpeedMetric.Text;

        // Position turns red while the player stands last among active racers, for example 6/6.
        if (PlayerDetails.RacerStanding == RaceManager.RacerCountActive)
        {
          lblPos.Color = Color.red;
        } else
        {
          lblPos.Color = Color.white;
        }

        lblPosAnimation.Text = PlayerDetails.RacerStanding.ToString();
        lblLapAnimation.Text = PlayerDetails.RacerLap.ToString();

        // Each change animation plays once per change, because the stored value is updated right
        // after it plays.
        if (prevPosvalue != PlayerDetails.RacerStanding)
        {
          PlayAnimation(lblPosAnimation, "ShowPosChange", true);
          prevPosvalue = PlayerDetails.RacerStanding;
        }
        if (prevLapValue != PlayerDetails.RacerLap)
        {
          PlayAnimation(lblLapAnimation, "ShowLapChange", true);
          prevLapValue = PlayerDetails.RacerLap;
        }

        //Final Lap
        if (PlayerDetails.RacerLap == RaceManager.RaceLaps && !isFinalShown && RaceManager.RaceLaps > 1)
        {
          // With RaceLaps at 3, reaching lap 3 makes the banner opaque and its Hide tween fades it
          // out. Single-lap races never show it.
          pnlFinalLap.Opacity = 1;
          PlayAnimation(pnlFinalLap, "Hide", true);
          isFinalShown = true;
        }

        // Single-lap races hide the lap counter; this is reapplied every frame.
        if (RaceManager.RaceLaps < 2)
        {
          pnlLaps.IsVisible = false;
        }

      }
      else
      {
        // No player found yet, so lap and position show placeholders while the pause time and
        // speed still update.
        lblLap.Text = "-/-";
        lblPos.Text = "-/-";
        lblLapPause.Text = lblLap.Text;
        lblPosPause.Text = lblPos.Text;
        lblTimePause.Text = FormatTime(RaceManager.TimeTotal, true, 3);
        lblSpeedPause.Text = lblSpeed.Text + " " + lblSpeedMetric.Text;

      }

    // Wrongway
    if (m_isWrongWay == true)
    {
      // Mirrors ShowWrongWayWindow every frame, through both visibility and opacity.
      pnlWrongway.IsVisible = true;
      pnlWrongway.Opacity = 1;
    } else
    {
      pnlWrongway.IsVisible = false;
      pnlWrongway.Opacity = 0f;
    }

    //Count Down 3..2..1..GO!
    if (m_showCountDown)
    {
      // The tests are exact float comparisons, so only whole values change a lamp. Lamps lit at 2
      // and 1 stay lit, and at 0 all three turn green.
      pnlCountDown.IsVisible = true;
      pnlCountDown.Opacity = 1;


      if (m_CurrentCount == 2)
      {
        spLight1.SpriteName = "start_red";
        spLight1.Opacity = 1;
      } else if (m_CurrentCount == 1)
      {
        spLight2.SpriteName = "start_yellow";
        spLight2.Opacity = 1;
      } else if (m_CurrentCount == 0)
      {
        spLight1.SpriteName = "start_green";
        spLight2.SpriteName = "start_green";
        spLight3.SpriteName = "start_green";
        spLight3.Opacity = 1;
        // Called every frame while the count is 0 and the flag is set, until the hide tween
        // actually starts.
        hideCountDownPanel();
      }
    }

    // Picks the timer text from RaceManager.RaceType, while Start chose panel visibility from
    // RaceData.RaceTypeEnum.
    if (RaceManager.RaceType == RaceTypeEnum.TimeTrial)
    {
      lblTimerText.Text = "Time Left";
      // Shows the time to the next checkpoint with two decimals; 42.5 s reads "0:42.50".
      lblTimer.Text = FormatTime(RaceManager.TimeNextCheckPoint, true, 2);
    } else if (RaceManager.RaceType == RaceTypeEnum.TimeKnockout)
    {
      // Counts down to the first kick, then to each following kick, in whole seconds as "mm:ss".
      if (RaceManager.isKOCountdownFinished)
      {
        lblTimerText.Text = "Next Kick In";
        lblTimer.Text = FormatTime(RaceManager.TimeToNextKO, false, 2);
      }
      else
      {
        lblTimerText.Text = "Kicking Starting In";
        lblTimer.Text = FormatTime(RaceManager.TimeToStartKO, false, 2);
      }
    }
    else if (RaceManager.RaceType == RaceTypeEnum.SpeedTrap)
    {
      // Every speed-trap mode shows "---" until the race starts. The mph figures are the km/h
      // values times 0.621371, so 100 km/h reads "62.14 mph". BestSpeedWins instead uses the
      // racer's own km and mile properties.
      if (RaceManager.SpeedTrapMode == eSpeedTrapMode.BestSpeedWins)
      {
        if (RaceManager.IsRaceStarted)
        {
          if (m_graphDisplayMile == false)
          {
            lblTimer.Text = string.Format("{0:0.00} kmh", (PlayerDetails.RacerHighestSpeedInRaceAsKm));
          }
          else
          {
            lblTimer.Text = string.Format("{0:0.00} mph", (PlayerDetails.RacerHighestSpeedInRaceAsMile));
          }


        }
        else
        {
          lblTimer.Text = "---";
        }
      }
      else if (RaceManager.SpeedTrapMode == eSpeedTrapMode.BestSingleSpeed)
      {
        if (RaceManager.IsRaceStarted)
        {
          if (m_graphDisplayMile == false)
          {
            lblTimer.Text = string.Format("{0:0.00} kmh", (PlayerDetails.RacerHighestSpeed));
          }
          else
          {
            lblTimer.Text = string.Format("{0:0.00} mph", (PlayerDetails.RacerHighestSpeed * 0.621371));
          }

        }
        else
        {
          lblTimer.Text = "---";
        }
      }
      else
      {
        if (RaceManager.IsRaceStarted)
        {
          if (m_graphDisplayMile == false)
          {
            lblTimer.Text = string.Format("{0:0.00} kmh", (PlayerDetails.RacerSumOfSpeeds));
          }
          else
          {
            lblTimer.Text = string.Format("{0:0.00} mph", (PlayerDetails.RacerSumOfSpeeds * 0.621371));
          }

        }
        else
        {
          lblTimer.Text = "---";
        }
      }
    }

    // Called every frame, but it returns at once until the post-race tween has reported in.
    PlayMoneyXpAnimations();

  }

  /// <summary>
  /// Plays the tween group that GetComponent returns for the countdown panel. The flag is cleared
  /// only when that tween is started here, so the call repeats until then.
  /// </summary>
  void hideCountDownPanel()
  {
    dfTweenGroup anim = pnlCountDown.GetComponent(typeof(dfTweenGroup)) as dfTweenGroup;
    if (anim != null)
    {
      if (!anim.IsPlaying)
      {
        anim.Play();
        m_showCountDown = false;
      }
    }
    else
    {
      // Logged when the countdown panel carries no tween group; the countdown flag then stays set.
      Debug.Log("tHide bos");
    }
  }


  //Countdown getter&setter
  public float CurrentCount
  {
    get
    {
      return m_CurrentCount;
    }
    set
    {
      m_CurrentCount = value;
    }
  }

  #region Private functions

  /// <summary>
  /// Steps run in order: the grid is filled before the ShowResults tween plays, and the HUD is
  /// hidden as the results appear. Reward, history, damage and save follow only when RaceData
  /// exists.
  /// </summary>
  void showResultsScreen(string RaceType)
  {
    RGKBannerManager.Instance.ShowInterstitialBanner();
    pnlPostRacePanel.IsVisible = true;
    pnlPostRacePanel.Opacity = 1f;
    PopulateResultsGrid(RaceType);
    PlayAnimation(pnlPostRacePanel, "ShowResults", true);
    pnlResults.IsVisible = true;
    pnlHud.IsVisible = false;
    pnlWrongway.IsVisible = false;
    lblRaceTime.Text = FormatTime(PlayerDetails.RacerTotalTime, true, 2);
    // Placeholders that stay on screen unless RaceData is present and the reward labels are filled
    // below.
    lblReward.Text = "XXXX";
    lblXP.Text = "XXX";

    string PlayerPlaceAbv = string.Empty;
    string PlayerTropy = string.Empty;
    // Places 1 to 3 get their own suffix and trophy sprite. Every other place gets "th" and an
    // empty trophy sprite name, so 5 reads "5th Place!".
    switch (System.Convert.ToInt16(PlayerDetails.RacerStanding))
    {
      case 1:
        PlayerPlaceAbv = "st";
        PlayerTropy = "trophy1";
        break;
      case 2:
        PlayerPlaceAbv = "nd";
        PlayerTropy = "trophy2";
        break;
      case 3:
        PlayerPlaceAbv = "rd";
        PlayerTropy = "trophy3";
        break;
      default:
        PlayerPlaceAbv = "th";
        break;
    }

    var PlayerPlace = System.Convert.ToInt16(PlayerDetails.RacerStanding);
    lblStanding.Text = PlayerPlace + PlayerPlaceAbv + " Place!";
    spTrophy.SpriteName = PlayerTropy;


    if (RaceData != null)
    {
      // EventType 1 marks a championship. PopulateChampionship must run before WriteToHistory,
      // because it skips scoring once a history position exists for this race.
      if (RaceData.EventType == 1) //Championship
      {
        this.PopulateChampionship(RaceData.GUID);
      }

      RewardData winReward = null;
      RewardData rewardAmount = null;
      // The Place 0 entry is kept as a fallback, and the entry matching the player's place ends
      // the loop. For places above 3 the fallback replaces any match, so only places 1 to 3 use
      // their own entry.
      foreach (RewardData rd in RaceData.Rewards)
      {
        if (rd.Place == 0)
        {
          winReward = rd;
          continue;
        }

        if (rd.Place == PlayerPlace)
        {
          rewardAmount = rd;
          break;
        }
      }

      //Get last reward amount (-) regardless of placement 
      if (PlayerPlace > 3) rewardAmount = winReward;

      this.WriteToHistory();

      lblReward.Text = rewardAmount.Money.ToString();
      lblXP.Text = rewardAmount.Xp.ToString();

      // The on-screen counters start from the stored totals. The Add methods then record those as
      // start values and add the reward to the stored data at once.
      PlayerMoney = PlayerMoneyOnData;
      PlayerXp = PlayerXpOnData;
      AddMoneyWithAnimation(rewardAmount.Money);
      AddXPWithAnimation(rewardAmount.Xp);

      // Damage is written before the save, so the saved progress holds both the reward and the
      // car's new damage.
      ApplyCarDamage();
      RGKGameData.SaveProgressData();
    }
  }

  /// <summary>
  /// Reads the player's health, converts it to damage and writes it to every purchased car entry
  /// whose CarID matches the currently selected car.
  /// </summary>
  void ApplyCarDamage()
  {

    foreach (Racer_Detail racer in RaceManager.RegisteredRacers)
    {
      if (racer.IsPlayer)
      {
        DamageFX damageFx = racer.RacerObject.GetComponent<DamageFX>();
        if (damageFx != null)
        {
          // Health is read as 0–100 and turned into a 0–1 damage amount. Health 70 gives 0.3.
          // The race started from the saved damage, so the health holds it and damage builds up
          // across races; it is capped at 1.
          float dmg = ((100 - damageFx.Health.VehicleHealth) / 100); //reverse amount of health for damage value carrier
          foreach (PlayerPurchasedCarData playerCar in RGKGameData.PlayerProgress.PlayerPurchasedCars)
          {
            // The current car is found by indexing RGKGameData.Cars with PlayerProgress.PlayerCar
            // and comparing IDs.
            if (playerCar.CarID == RGKGameData.Cars[RGKGameData.PlayerProgress.PlayerCar].ID)
            {
              playerCar.CarDamage = dmg;
              if (playerCar.CarDamage >= 1)
              {
                playerCar.CarDamage = 1; //Max value

              }
            }
          }
        }
        else
        {
          Debug.Log("DamageFX Not found on this car!");
        }
      }
    }
  }

  /// <summary>
  /// Get race info and write player position to race history
  /// </summary>
  /// <returns>return true is write is  overwrite an record</returns>
  bool WriteToHistory()
  {
    // Returns true when a history entry for this race GUID already existed; showResultsScreen
    // ignores the result.
    bool ret = false;
    // A missing history list is created so that the lookup and Add below can run.
    if (RGKGameData.PlayerProgress.PlayerRaceHistory == null)
    {
      RGKGameData.PlayerProgress.PlayerRaceHistory = new List<RaceHistoryData>();
    }
    var RaceHistory = RGKGameData.PlayerProgress.PlayerRaceHistory.Where(RaceHistoryData => RaceHistoryData.GUID == RaceData.GUID);
    if (RaceHistory.Count() > 0)
    {
      ret = true;
      var RaceHistoryData = RaceHistory.First();
      // Keeps the best finish only. A stored 4 becomes 2 after a second-place finish, but stays 4
      // after a fifth.
      if (RaceHistoryData.Pos > System.Convert.ToInt16(PlayerDetails.RacerStanding))
      {
        RaceHistoryData.Pos = System.Convert.ToInt16(PlayerDetails.RacerStanding);
      }
    }
    else
    {
      // First finish of this race: the entry records its position, GUID, series and the track's
      // event type.
      var History = new RaceHistoryData();
      History.Pos = System.Convert.ToInt16(PlayerDetails.RacerStanding);
      History.GUID = RaceData.GUID;
      History.SeriesID = RaceData.SeriesID;
      History.EventType = RaceData.TrackData.EventType;
      RGKGameData.PlayerProgress.PlayerRaceHistory.Add(History);
    }
    return ret;
  }

  /// <summary>
  /// Get Race Position From History
  /// </summary>
  /// <param name="RaceGuid"></param>
  /// <returns>pos from race history if exists 0 as not found</returns>
  int GetRacePositionFromHistory(Guid RaceGuid)
  {
    // Returns 0 when nothing is stored; finishing places start at 1, so 0 can mean "not found".
    int retpos = 0;

    if (RGKGameData.PlayerProgress.PlayerRaceHistory != null)
    {
      var RaceHistory = RGKGameData.PlayerProgress.PlayerRaceHistory.Where(RaceHistoryData => RaceHistoryData.GUID == RaceGuid);
      if (RaceHistory.Count() > 0)
      {
        var RaceHistoryData = RaceHistory.First();
        return RaceHistoryData.Pos;
      }
    }
    return retpos;
  }

  /// <summary>
  /// Occurs after results screen appears
  /// </summary>
  /// <param name="GUID"></param>
  void PopulateChampionship(Guid GUID)
  {

    bool NewPlayerRaceInfo = false;
    int OldRacePosition = 0;
    ChampionshipProgressData result = null;
    //get Championship
    if (RaceData.EventType == 1)
    { //Championship
      // Finds or creates the progress entry for this race's series. A new series entry always gets
      // ID 1.
      if (RGKGameData.ChampionshipsProgress == null)
      {
        RGKGameData.ChampionshipsProgress = new List<ChampionshipProgressData>();
      }

      var pg = RGKGameData.ChampionshipsProgress.Where(ChampionshipProgressData => ChampionshipProgressData.SeriesID == RaceData.SeriesID);
      if (pg.Count() == 0)
      {
        var newpg = new ChampionshipProgressData();
        newpg.ID = 1;
        newpg.ItemName = "Champ Series " + RaceData.SeriesID;
        newpg.SeriesID = RaceData.SeriesID;
        newpg.ChampionshipItems = new List<ChampionshipItemData>();
        RGKGameData.ChampionshipsProgress.Add(newpg);
        result = newpg;
      }
      else
      {
        result = pg.First();
        // The series already exists and this race has a stored position, so points were already
        // given for it. The method returns without scoring again.
        OldRacePosition = this.GetRacePositionFromHistory(GUID);
        if (OldRacePosition > 0)
        {
          NewPlayerRaceInfo = false;
          return;
        }
      }
    }

    // This local list hides the field of the same name; both come from
    // RaceManager.RegisteredRacers.
    List<Racer_Detail> RacerList = RaceManager.RegisteredRacers;
    // Racers are scored in standing order. The winner takes RGKGameData.Points[0], the second
    // Points[1] and so on, so Points needs one entry per racer.
    var RacerListBest = RacerList.OrderBy(Racer_Detail => Racer_Detail.RacerStanding);

    int count = 0;
    foreach (var RacerObj in RacerListBest)
    {
      var points = RGKGameData.Points[count];
      if (!RacerObj.IsPlayer)
      {
        // RacerMiscObject must hold AiData for every AI racer. Its ID keys the racer's
        // championship row.
        AiData aidata = (AiData)RacerObj.RacerMiscObject;



        var playerID = aidata.ID;
        var chmp = result.ChampionshipItems.Where(ChampionshipItemData => ChampionshipItemData.PlayerID == playerID);
        if (chmp.Count() > 0)
        {
          //edit
          var chmpItem = chmp.First();
          chmpItem.Points = chmpItem.Points + points;
        }
        else
        {
          //add
          var chmpItem = new ChampionshipItemData();
          // A new row's ID is its finishing order in the race that created it, for example 3 for
          // third.
          chmpItem.ID = count + 1;
          chmpItem.ItemName = "AI Racer data ID" + playerID;
          chmpItem.ChampionshipID = result.ID;
          chmpItem.PlayerID = playerID;
          chmpItem.PlayerName = aidata.Name;
          chmpItem.PlayerTeam = aidata.Team;
          chmpItem.Points = points;
          result.ChampionshipItems.Add(chmpItem);
        }
      }
      else
      {
        // The player is always stored under PlayerID 0, with the name and team taken from the
        // player profile.
        var chmp = result.ChampionshipItems.Where(ChampionshipItemData => ChampionshipItemData.PlayerID == 0);
        if (chmp.Count() > 0)
        {
          //edit
          var chmpItem = chmp.First();
          chmpItem.Points = chmpItem.Points + points;
        }
        else
        {
          //add
          var chmpItem = new ChampionshipItemData();
          chmpItem.ID = count + 1;
          chmpItem.ItemName = "Player data";
          chmpItem.ChampionshipID = result.ID;
          chmpItem.PlayerID = 0;
          chmpItem.PlayerName = RGKGameData.PlayerProfile.PlayerName;
          chmpItem.PlayerTeam = RGKGameData.PlayerProfile.PlayerTeamName;
          chmpItem.Points = points;
          result.ChampionshipItems.Add(chmpItem);
        }
      }
      count++;
    }

  }

  /// <summary>
  /// Builds one grid row per racer in standing order and hands the rows to the
  /// RGKDaikonUIGridResults component on pnlGridPanel.
  /// </summary>
  void PopulateResultsGrid(string RaceType)
  {

    List<Racer_Detail> RacerList = RaceManager.RegisteredRacers;
    List<GridDataTemplateResults> items = new List<GridDataTemplateResults>();

    var racersByStanding = RacerList.OrderBy(Racer_Detail => Racer_Detail.RacerStanding);

    int ctr = 1;
    float previousTime = 0;
    foreach (var RacerData in racersByStanding)
    {
      var row = new GridDataTemplateResults();
      // Pos comes from the loop counter, so rows are numbered 1 to n whatever the standing values
      // are.
      row.Pos = ctr;
      row.Name = RacerData.RacerName;
      //RaceType will assgin result field 
      switch (RaceManager.RaceType)
      {
        // Knockout races show no result figure.
        case RaceTypeEnum.LapKnockout:
        case RaceTypeEnum.TimeKnockout:
          row.DataField = string.Empty;
          break;
        case RaceTypeEnum.PointToPoint:
        case RaceTypeEnum.Circuit:
        case RaceTypeEnum.TimeTrial:
          // Rows up to the player's standing show real total times. Each later row adds a random 2
          // to 15 s to the row above it, so with the player 2nd at 85.0 s the third row might read
          // 92.3 s.
          if (ctr <= PlayerDetails.RacerStanding)
          {
            //AI still behind player at grid screen
            row.DataField = FormatTime(RacerData.RacerTotalTime, true, 2);
            previousTime = (float)RacerData.RacerTotalTime;
          }
          else
          { //Just for fake postRace screen
            previousTime = previousTime + UnityEngine.Random.Range(2f, 15f);
            row.DataField = FormatTime(previousTime, true, 2);
          }

          break;
        case RaceTypeEnum.SpeedTrap:
          // Each speed-trap mode shows its own figure per racer. Miles use the same 0.621371
          // factor as the HUD.
          if (RaceManager.SpeedTrapMode == eSpeedTrapMode.BestSingleSpeed)
          {
            if (m_graphDisplayMile == false)
            {
              row.DataField = string.Format("{0:0.00} kmh", (RacerData.RacerHighestSpeed));
            }
            else
            {
              row.DataField = string.Format("{0:0.00} mph", (RacerData.RacerHighestSpeed * 0.621371));
            }

          }
          else if (RaceManager.SpeedTrapMode == eSpeedTrapMode.TotalMeasuredSpeed)
          {
            if (m_graphDisplayMile == false)
            {
              row.DataField = string.Format("{0:0.00} kmh", (RacerData.RacerSumOfSpeeds));
            }
            else
            {
              row.DataField = string.Format("{0:0.00} mph", (RacerData.RacerSumOfSpeeds * 0.621371));
            }
          }
          else if (RaceManager.SpeedTrapMode == eSpeedTrapMode.BestSpeedWins)
          {
            if (m_graphDisplayMile == false)
            {
              row.DataField = string.Format("{0:0.00} kmh", (RacerData.RacerHighestSpeedInRaceAsKm));
            }
            else
            {
              row.DataField = string.Format("{0:0.00} mph", (RacerData.RacerHighestSpeedInRaceAsMile));
            }
          }
          break;
      }



      items.Add(row);
      ctr++;
    }

    var pnlGrid = pnlGridPanel.GetComponent<RGKDaikonUIGridResults>();
    pnlGrid.Items = items;
    pnlGrid.PopulateGrid();


  }
  #endregion

  #region Utility Functions

  /// <summary>
  /// Formats seconds as minutes, seconds and optional hundredths. 75.5 s gives "1:15.50", or
  /// "01:15" without the fraction.
  /// </summary>
  public string FormatTime(float TimeValue, bool ShowFraction, float FractionDecimals)
  {

    // Zero or negative input returns this placeholder, or "00:00" without the fraction.
    string timeStr = "0:00.00";
    if (!ShowFraction)
    {
      timeStr = "00:00";
    }

    if (TimeValue > 0)
    {
      // Only TimeSpan.Minutes is used, so whole hours drop out: 3725 s shows 2 minutes 5 seconds.
      TimeSpan timeLapse = TimeSpan.FromSeconds(TimeValue);

      float timeLapseMinutes = timeLapse.Minutes;
      float timeLapseSeconds = timeLapse.Seconds;
      // The fraction is the hundredths of the time value. From 99 up it is held at 99 so that a
      // value like 59.995 can't print as .100. With one decimal it still prints through {2:0}, so
      // 12.34 s gives "0:12.34" either way.
      float timeLapseFraction = TimeValue * 100 % 100;
      if (timeLapseFraction >= 99)
        timeLapseFraction = 99;
      if (ShowFraction)
      {
        if (FractionDecimals == 2)
        {
          timeStr = string.Format("{0:0}:{1:00}.{2:00}", timeLapseMinutes, timeLapseSeconds, timeLapseFraction);
        }
        else
        {
          timeStr = string.Format("{0:0}:{1:00}.{2:0}", timeLapseMinutes, timeLapseSeconds, timeLapseFraction);
        }
      }
      else
      {
        timeStr = string.Format("{0:00}:{1:00}", timeLapseMinutes, timeLapseSeconds);
      }

    }

    return timeStr;
  }

  //public function for HUD to push checkpoint event
  public void PlayerCheckPointPassed(CheckPointItem PassedCheckpoint)
  {
  }

  /// <summary>
  /// The RaceType string is passed through, but the grid chooses its columns from
  /// RaceManager.RaceType.
  /// </summary>
  public void RaceFinished(string RaceType)
  {
    if (resultsShown == false)
    {
      resultsShown = true;
      showResultsScreen(RaceType);
    }
  }

  /// <summary>
  /// Setting this true makes Update show the countdown panel and step the lamps.
  /// </summary>
  public bool ShowCountdownWindow
  {
    get
    {
      return m_showCountDown;
    }
    set
    {
      m_showCountDown = value;
    }
  }

  public void ShowResultsWindow()
  {

  }

  /// <summary>
  /// Read by Update every frame to show or hide the wrong-way panel.
  /// </summary>
  public bool ShowWrongWayWindow
  {
    get
    {
      return m_isWrongWay;
    }
    set
    {
      m_isWrongWay = value;
    }
  }


  /// <summary>
  /// Plays the first dfTweenGroup on the control whose TweenName matches. If the flag is set, a
  /// running tween is stopped first so it restarts. Nothing plays when no name matches.
  /// </summary>
  private void PlayAnimation(dfControl ControlToAnimate, string AnimationName, bool StopIfItsPlaying)
  {
    dfTweenGroup[] AnimationList = ControlToAnimate.GetComponents<dfTweenGroup>();
    foreach (var AnimationToPlay in AnimationList)
    {
      if (AnimationToPlay.TweenName == AnimationName)
      {
        if (StopIfItsPlaying)
        {
          if (AnimationToPlay.IsPlaying)
          {
            AnimationToPlay.Stop();
          }
        }
        AnimationToPlay.Play();
        break;
      }
    }
  }

  /// <summary>
  /// The reward goes into stored XP at once, so a save right after keeps it even before the
  /// count-up has run.
  /// </summary>
  public void AddXPWithAnimation(int Amount)
  {
    initialXP = PlayerXpOnData;
    PlayerXpOnData = PlayerXpOnData + Amount;
    m_xpAmount = Amount;
    m_xpAddAnimation = true;
    Debug.Log("anim start xp");
  }

  /// <summary>
  /// Records the start money and amount, but leaves the stored money unchanged.
  /// </summary>
  public void DropMoneyWithAnimation(long Amount)
  {
    initialMoney = PlayerMoneyOnData;
    m_moneyAmount = Amount;
    m_moneyDropAnimation = true;
  }

  /// <summary>
  /// Adds the reward to stored money at once and arms the money count-up from the previous total.
  /// </summary>
  public void AddMoneyWithAnimation(long Amount)
  {
    initialMoney = PlayerMoneyOnData;
    PlayerMoneyOnData = PlayerMoneyOnData + Amount;
    m_moneyAmount = Amount;
    m_moneyAddAnimation = true;
    Debug.Log("anim start money");
  }

  /// <summary>
  /// Turns on the money and XP count-ups, which otherwise wait in PlayMoneyXpAnimations.
  /// </summary>
  public void OnPostRaceDisplayed(dfTweenPlayableBase sender)
  {
    StartAnimationsAfterResultScreen = true;
  }

  /// <summary>
  /// Money counts up first in steps of 250, then XP in steps of 50. Each label steps on its own
  /// timer, and each count ends by snapping to its exact target.
  /// </summary>
  void PlayMoneyXpAnimations()
  {

    if (!StartAnimationsAfterResultScreen)
    {
      return;
    }

    if (m_moneyAddAnimation)
    {
      // The label is written before the increment; the snap below shows the exact total.
      if (PlayerMoney <= (initialMoney + m_moneyAmount))
      {
        intTimer_Money -= Time.deltaTime;
        // intTimer starts at 0.05 and is reset to AnimationSpeed, also 0.05, so the label steps
        // once per 0.05 s (at most once a frame).
        if (intTimer_Money <= 0)
        {
          intTimer_Money = AnimationSpeed;
          lblMoneyFinal.Text = string.Format("FT${0:n0}", PlayerMoney);
          PlayerMoney = PlayerMoney + 250;
        }
      }
      else
      {
        // Snaps money to the exact final value once the counter overshoots, because it climbs in
        // steps of 250. The start value 1000 plus a reward of 600 shows 1000, 1250 and 1500,
        // then settles on 1600.
        PlayerMoney = (initialMoney + m_moneyAmount);
        lblMoneyFinal.Text = string.Format("FT${0:n0}", PlayerMoney);
        m_moneyAddAnimation = false;
        m_moneyAddAnimationComplete = true;
      }
    }

    // XP waits until the money count-up has finished, so the two counters run one after the other.
    if (m_xpAddAnimation && m_moneyAddAnimationComplete)
    {
      if (PlayerXp <= (initialXP + m_xpAmount))
      {
        intTimer_Xp -= Time.deltaTime;
        if (intTimer_Xp <= 0)
        {
          intTimer_Xp = AnimationSpeed;
          lblXpFinal.Text = PlayerXp.ToString();
          PlayerXp = PlayerXp + 50;
        }
      }
      else
      {
        // Snaps XP to the exact target once the counter has passed it, because the 50-step
        // increments usually overshoot. The start value 5000 plus a reward of 120 shows 5000, 5050
        // and 5100, then settles on 5120.
        PlayerXp = (initialXP + System.Convert.ToInt16(m_xpAmount));
        lblXpFinal.Text = PlayerXp.ToString();
        m_xpAddAnimation = false;
        m_xpAddAnimationComplete = true;
      }
    }




  }


  #endregion
}
