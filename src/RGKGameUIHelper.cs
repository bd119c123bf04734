/*
 * Runs the menu scene of a racing game. It builds the series, event, car and paint screens from
 * RGKGameData, applies purchases, repairs, unlocks and level-ups to the saved player progress, and
 * hands the chosen race to the loading screen. Awake caches panels and the showcase prefab table.
 * Start then evaluates level, series, car and game-completion unlocks and, after a race, reopens
 * the event list at the track just raced. Every frame, Update advances the money, repair and XP
 * counters on one shared timer and feeds queued system messages one at a time into the single
 * message-box panel. Confirm dialogs store a string key that the Yes button turns into a call such
 * as PurchaseCar or RepairCar, and race selection fills RGKGameData.RuningRaceInfo, which
 * StartRace completes before the scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RacingGameKit;
using GameDataItems;

/// <summary>
/// Menu controller built on the settings base class, which supplies the player money, XP, level,
/// name and settings members used here without declaration.
/// </summary>
public class RGKGameUIHelper : RGKGameUISettingsBase
{
    #region Fields
    /// <summary>
    /// XP needed per level. CalculatePlayerLevel divides total XP by it, so 7500 XP gives level 2
    /// with 1500 XP carried toward level 3.
    /// </summary>
    private const int iLevelUpXP = 3000;
    /// <summary>
    /// Returned as-is by GameButtonText; no member of this class assigns it.
    /// </summary>
    private string m_GameMenuText = "New Game";
    /// <summary>
    /// Starts true and is cleared by Start and by every Update once the player owns at least one
    /// car.
    /// </summary>
    public bool m_ShowNoCarPanel = true;
    /// <summary>
    /// Index into RGKGameData.Cars of the player's current car. Start restores it from the saved
    /// PlayerCar, PurchaseCar sets it to the bought car, and btnRaceSelected opens the car list at
    /// it for races without a car restriction.
    /// </summary>
    public int m_selectedCar;
    public int m_selectedTrack;
    public dfProgressBar m_LoadingProgressBar;
    public dfPanel m_Panel1Starting;
    public dfPanel m_Panel2LevelSelect;
    public dfPanel m_panel3StageSelect;
    public dfPanel m_Panel4CarSelect;
    public dfPanel m_Panel5Options;
    public dfPanel m_panelLevelLoading;
    public dfPanel m_PanelMessageBox;
    public dfPanel m_PanelHelpBox;
    public dfPanel m_PanelProfile;
    public dfSprite m_panelBackground;
    /// <summary>
    /// Slide panel whose children are CarTemplate clones, each carrying an
    /// RGKUnlockableCarProperties. A child's position is the slide index that
    /// CarPanelSectedIndexChanged, PurchaseCar and the purchase checks use to find the car.
    /// </summary>
    public dfPanel m_SlidePanelCarSelect;
    /// <summary>
    /// Cloned once per listed car by PopulateCarList, which looks up its children by name
    /// (C1-Brand, C2-Model, V1 to V4, imgLocked), so those names must exist in the template.
    /// </summary>
    public dfPanel CarTemplate;
    public TouchSlidePanel m_SlidePanelTrackSelect;
    public dfPanel m_PanelAfterRace;
    /// <summary>
    /// Shows the selected car's price, and during the purchase animation the amount still counting
    /// down from m_moneyOnButton.
    /// </summary>
    public dfButton m_CarPurchaseButton;
    /// <summary>
    /// Fed from async, the operation started by LoadALevel, as a 0 to 100 value.
    /// </summary>
    public dfProgressBar LevelLoadProgress;

    /// <summary>
    /// Series panels found by name in Start. CheckUnlockedSeries reads them, so they must be
    /// assigned before it first runs.
    /// </summary>
    private dfPanel m_pnlAmateurPanel;
    private dfPanel m_pnlProamPanel;
    private dfPanel m_pnlProPanel;
    /// <summary>
    /// Damage panel and label inside the car screen, shown only for an owned car whose damage is
    /// above zero.
    /// </summary>
    private dfPanel m_pnlDamage; private dfLabel m_lblDamage;
    /// <summary>
    /// Purchase panel and owned-car panel; exactly one of them is shown for the selected car,
    /// depending on whether the player owns it.
    /// </summary>
    private dfPanel m_pnlCarPurchase; private dfPanel m_pnlCarOwnedOptions;
    /// <summary>
    /// Repair button inside the owned-car panel, shown only while the selected car has damage.
    /// </summary>
    private dfButton m_btnRepair;
    /// <summary>
    /// Panel in the car screen that describes the upcoming race; it is shown from race selection
    /// and hidden from the first-car flow.
    /// </summary>
    private dfPanel m_pnlUpcoming;

    /// <summary>
    /// Championship standings panel. PopulateTrackList inserts it as the first child of
    /// EventListPanel for championship lists, and EnsurePanelEmpty moves it back out by its name
    /// pnlEventResults instead of destroying it.
    /// </summary>
    public dfPanel EventResultsPanel;
    public dfPanel EventListPanel;

    /// <summary>
    /// Track templates for one, two or three races. PopulateTrackList picks one by race count, and
    /// each must contain buttons btnRaceButtton1 up to that count.
    /// </summary>
    public dfPanel EventTemplate1Race;
    public dfPanel EventTemplate2Races;
    public dfPanel EventTemplate3Races;

    /// <summary>
    /// Grid, placeholder and title found under EventResultsPanel in Start and filled by
    /// PopulateResultsGrid and the championship populate methods.
    /// </summary>
    private dfScrollPanel pnlGridPanel;
    private dfPanel pnlChampNotStarted;
    private dfLabel lblEventResultsTitle;

    /// <summary>
    /// PlayerMoney captured when a money or repair animation starts. Update moves PlayerMoney
    /// toward initialMoney minus or plus m_moneyAmount.
    /// </summary>
    public long initialMoney = 0;
    public long initialMoneyOnButton = 0;  
    private int initialXP = 0;
    /// <summary>
    /// Amount shown on the purchase or repair button. Update lowers it with each animation step and
    /// holds it at zero or above.
    /// </summary>
    public long m_moneyOnButton = 0;

    /// <summary>
    /// Each flag enables one block in Update. Several can be on at once, and all of them share
    /// intTimer, so running two together makes them step on the same ticks.
    /// </summary>
    private bool m_moneyDropAnimation = false;
    private bool m_repairAnimation = false;
    private bool m_moneyDropFromButton = false;
    private bool m_moneyAddAnimation = false;
    private bool m_xpAddAnimation = false;

    /// <summary>
    /// Size of the running money change and XP change, added to or subtracted from the captured
    /// starting values to get each animation's target.
    /// </summary>
    private long m_moneyAmount = 0;
    private long m_xpAmount = 0;    

    /// <summary>
    /// Countdown shared by every animation in Update. Each time it reaches zero one step is applied
    /// and it is reset to AnimationSpeed, so 0.05 seconds allows at most about twenty steps per
    /// second, and never more than one per frame.
    /// </summary>
    private float intTimer = 0.05f;
    private float AnimationSpeed = 0.05f;
    /// <summary>
    /// Set by PurchaseCar so that when the money drop finishes, Update swaps the purchase panel for
    /// the owned-car panel.
    /// </summary>
    private bool m_HidePurchaseButtonWithAnimation = false;

    /// <summary>
    /// Panel the car screen's back button returns to. The first-car flow sets it to level select
    /// and race selection sets it to stage select.
    /// </summary>
    private dfPanel backPanelFromCarSelect;
    /// <summary>
    /// Scene file of the selected race, written by btnRaceSelected and loaded by StartRace.
    /// </summary>
    private string m_LevelGoingToLoad = string.Empty;

    /// <summary>
    /// System message currently on screen. It is null when no queued message is showing; that lets
    /// ProcessMessageList show the next one and tells the Yes button to use MessageBoxKey instead.
    /// </summary>
    private GameDataItems.MessagesData LastMessage;
    private GameDataItems.CarModelData[] VehicleData;
    private AsyncOperation async;
    /// <summary>
    /// First-in, first-out queue of system messages that Update shows one at a time.
    /// </summary>
    private List<GameDataItems.MessagesData> MessageList;
    /// <summary>
    /// True from the moment a queued message is taken off the queue until it is dismissed with OK
    /// or Yes.
    /// </summary>
    private bool MessageBoxBusy = false;

    /// <summary>
    /// Spawned showcase instance; it is destroyed and replaced on every car change, and paint and
    /// damage are applied to it.
    /// </summary>
    private GameObject showcaseCar;
    /// <summary>
    /// Purchase record of the displayed car when the player owns it. The repair animation lowers
    /// its CarDamage directly.
    /// </summary>
    private GameDataItems.PlayerPurchasedCarData selectedPayerCarPurchaseData;
    /// <summary>
    /// Repair price of the displayed owned car, computed in CarPanelSectedIndexChanged; it is zero
    /// when the car is undamaged.
    /// </summary>
    private long playerCarDataRepairCost;
    /// <summary>
    /// Damage removed per 50-unit repair step, set by RepairCar so damage reaches zero as the cost
    /// is counted off.
    /// </summary>
    private float carRepairStep;
    /// <summary>
    /// Action name recorded by a confirm dialog and dispatched by ProcessMessageBox(string) when
    /// Yes is pressed.
    /// </summary>
    private string MessageBoxKey = string.Empty;
    #endregion

    #region Start
    /// <summary>
    /// Caches panels before Start uses them: the vehicle prefab table and the damage, purchase,
    /// owned-car and upcoming-race sub-panels of the car screen.
    /// </summary>
    void Awake()
    {
        InitData();

        // On a fresh menu visit the starting panel shows itself. After a race, Start opens the
        // stage-select screen instead.
        if (!RGKGameData.FromGame)
        {
            RGKDaikonUIPanelHelper ui_mh = m_Panel1Starting.GetComponent(typeof(RGKDaikonUIPanelHelper)) as RGKDaikonUIPanelHelper;
            ui_mh.AutoShow = true;      
        }

        // If the config object is absent only an error is logged and VehicleData stays null; the
        // showcase car spawn in ChangeShowCaseCar indexes it.
        GameObject rcfg = GameObject.Find("@RACECONFIG");
        if (rcfg != null)
        {
            VehicleModels v = rcfg.GetComponent<VehicleModels>();
            VehicleData = v.Cars;
        }
        else
        {
            Debug.LogError("!!!! VEHICLEDB NOT FOUND !!!!");
        }
  
        // Keeps an existing queue so messages added before Awake are not lost.
        if (MessageList == null)
        {
            MessageList = new List<GameDataItems.MessagesData>();
        }
        // These lookups depend on the child names inside the car screen panel; the casts give null
        // for any name that is not found.
        m_pnlDamage=(dfPanel)m_Panel4CarSelect.Find("pnlCarDamage");
        m_lblDamage = (dfLabel)m_pnlDamage.Find("lblDamageStatus");
        m_pnlUpcoming = (dfPanel)m_Panel4CarSelect.Find("pnlUpcoming");

        // Damage and repair controls stay hidden until an owned, damaged car is selected.
        m_pnlDamage.IsVisible = false;

        m_pnlCarPurchase = (dfPanel)m_Panel4CarSelect.Find("pnlCarPurchase");
        m_pnlCarOwnedOptions = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");
        m_btnRepair = (dfButton)m_pnlCarOwnedOptions.Find("btnRepair");

        m_btnRepair.IsVisible = false;
    }

    /// <summary>
    /// Restores menu state after Awake. It queues first-run and help prompts, restores the saved
    /// car, evaluates unlocks in a fixed order, and after a race jumps to the event list of the
    /// race just run.
    /// </summary>
    void Start()
    {
        m_selectedCar = 0;
        m_selectedTrack = 0;


        // A player with no cars gets the welcome message; pressing its OK opens the first-car
        // purchase screen through btnMessageBoxOkClick.
        if (RGKGameData.PlayerProgress.PlayerPurchasedCars.Count == 0)
        {
            MessagesData message=GetMessage(eSystemMessages.Welcome);
            if (!message.IsDismissed)
            {
                ShowMessageBox(message);                
            }
        }
        else
        {
            m_ShowNoCarPanel = false;
        }

        // The help button stays visible until the help message is dismissed, which
        // btnHelpShow_Click does.
        MessagesData hmessage = GetMessage(eSystemMessages.HelpButton);
        if (!hmessage.IsDismissed)
        {
            dfButton btnHelp = (dfButton)m_Panel2LevelSelect.Find("btnHelp");
            btnHelp.IsVisible = true;
        }



        dfPanel ControlsPanel = (dfPanel)m_Panel5Options.Find("touchSlide-Controls");
        // SearchInChild finds these by name anywhere under the results panel, since they are
        // nested below its direct children.
        pnlGridPanel = (dfScrollPanel)SearchInChild(EventResultsPanel.transform, "pnlGrid").GetComponent(typeof(dfScrollPanel));       
        pnlChampNotStarted=(dfPanel)SearchInChild(EventResultsPanel.transform,"pnlChampNotStarted").GetComponent(typeof(dfPanel));
        lblEventResultsTitle=(dfLabel)SearchInChild(EventResultsPanel.transform,"lblEventResultsTitle").GetComponent(typeof(dfLabel));
               
        // Puts the controls slide on the control scheme stored in m_selectedControl when the slide
        // exists.
        if (ControlsPanel != null)
        {
            TouchSlidePanel slide = ControlsPanel.GetComponent<TouchSlidePanel>();
            if (slide != null)
            {
                slide.SetSelectedItem(m_selectedControl);
            }
        }        

        // With cars owned, the full list is built at the saved car's index and the selection
        // handler runs so the showcase, panels and repair cost match that car.
        if (RGKGameData.PlayerProgress.PlayerPurchasedCars.Count != 0)
        {
            m_selectedCar = RGKGameData.PlayerProgress.PlayerCar;
            PopulateCarList(false, 0, m_selectedCar);
            CarPanelSectedIndexChanged(this, m_selectedCar);
        }


        // Must come before CheckUnlockedSeries below, which reads these three panels.
        m_pnlAmateurPanel = (dfPanel)m_Panel2LevelSelect.Find("pnlAmateur");
        m_pnlProamPanel = (dfPanel)m_Panel2LevelSelect.Find("pnlProAm");
        m_pnlProPanel = (dfPanel)m_Panel2LevelSelect.Find("pnlPro");



        // Level goes first because CheckUnlockedCars compares car requirements against the updated
        // m_PlayerLevel. The series check goes before the car check because car unlocks also need
        // the series to be in PlayerSeries.
        CalculatePlayerLevel();
        CheckUnlockedSeries();
        CheckUnlockedCars();
        CheckIfGameFinished();


        // After a race the event list is rebuilt for the same series and event type, and the slide
        // whose track ID matches the race just run becomes active. If none matches, slide 0 is
        // used. In a championship list slide 0 is the results panel, so the first track sits at
        // index 1.
        if (RGKGameData.FromGame)
        {
      

            PopulateTrackList(RGKGameData.RuningRaceInfo.SeriesID, RGKGameData.RuningRaceInfo.EventType);
            TouchSlidePanel slide = EventListPanel.GetComponent<TouchSlidePanel>();
            int slideID=0;
            for (int i = 0; i < slide.Controls.Count; i++)
            {                               
                    RGKRaceProperties oRacePropery = slide.Controls[i].gameObject.GetComponent<RGKRaceProperties>();
                    if (oRacePropery != null)
                    {
                        TrackData SlideTrack = oRacePropery.TrackData;                        
                        TrackData RunningTrack = RGKGameData.RuningRaceInfo.TrackData;
                            if (SlideTrack.ID == RunningTrack.ID)
                            {
                                slideID = i;
                                break;    
                            }


                    }
            }
            // The active item is set before updateSlides so the slides are laid out around the
            // matching track.
            slide.activeItem = slideID;
            slide.updateSlides();
            HidePanelWithTween(m_Panel2LevelSelect);
            // Raises the level-select panel's ZOrder to 10 while its hide tween plays.
            m_Panel2LevelSelect.ZOrder = 10;
            ShowPanelWithTween(m_panel3StageSelect);
        }

        // Keeps the device screen from sleeping while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ApplyAppSettings();
        

    }

    /// <summary>
    /// Per-frame driver: loading progress bars, the four counter animations, the message-box
    /// z-order and the system-message queue.
    /// </summary>
    private void Update()
    {
        // ASyncOp progress runs from 0 to 1 and is shown as 0 to 100.
        if (m_LoadingProgressBar != null && ASyncOp!=null)
        {
            m_LoadingProgressBar.Value = ASyncOp.progress * 100;
        }

        // Counts PlayerMoney down by 500 per step while it is still at or above the target.
        // Example: from 20000 with a 12000 price the target is 8000; steps reach 8000, still meet
        // the test, go one further to 7500, and the next frame snaps to exactly 8000.
        if (m_moneyDropAnimation)
        {
            if (PlayerMoney >= initialMoney - this.m_moneyAmount)
            {
                intTimer -= Time.deltaTime;
                if (intTimer <= 0)
                {
                    
                    intTimer = AnimationSpeed; //reset the timer
                    PlayerMoney -= 500;
                    m_moneyOnButton -= 500;
                    if (m_moneyOnButton <= 0)
                    {
                        m_moneyOnButton = 0;
                    }
                    m_CarPurchaseButton.Text = string.Format("FT${0:n0}", m_moneyOnButton);//set the string text on the GUI
                }
            }
            else
            {
                // Snapping to the exact target undoes the last overshooting step of 500.
                PlayerMoney = initialMoney - this.m_moneyAmount;
                m_moneyDropAnimation = false;

                // Only the purchase flow sets this flag, so a plain money drop leaves the panels
                // as they are.
                if (m_HidePurchaseButtonWithAnimation)
                {
                    HidePurchaseButtonWithAnimation();
                    ShowOwnedCarPanelWithAnimation();
                }
            }
        }

        // Repair steps take 50 from money and carRepairStep from damage together, and redraw the
        // button, the damage label and the showcase damage each step. Damage is held at zero or
        // above. When the loop ends, money snaps to the target, the repair controls hide and
        // progress is saved.
        if (m_repairAnimation)
        {
            if (PlayerMoney >= initialMoney - this.m_moneyAmount)
            {
                intTimer -= Time.deltaTime;
                if (intTimer <= 0)
                {

                    intTimer = AnimationSpeed; //reset the timer
                    PlayerMoney -= 50;
                    m_moneyOnButton -= 50;
                    if (m_moneyOnButton <= 0)
                    {
                        m_moneyOnButton = 0;
                    }
                    m_btnRepair.Text = string.Format("Repair - FT${0:n0}", m_moneyOnButton);//set the string text on the GUI
                    selectedPayerCarPurchaseData.CarDamage -= carRepairStep;
                    if (selectedPayerCarPurchaseData.CarDamage <= 0)
                    {
                        selectedPayerCarPurchaseData.CarDamage = 0;                                              
                    }
                    // Damage is stored as a 0 to 1 fraction and shown as a percentage with one
                    // decimal, so 0.125 shows as "Damage %12.5".
                    m_lblDamage.Text = "Damage %" + String.Format("{0:0.0}", selectedPayerCarPurchaseData.CarDamage * 100);
                    ChangeCarDamage(showcaseCar.gameObject.transform, selectedPayerCarPurchaseData.CarDamage);
                }
            }
            else
            {
                PlayerMoney = initialMoney - this.m_moneyAmount;
                m_repairAnimation = false;
                m_btnRepair.IsVisible = false;
                m_pnlDamage.IsVisible = false;
                RGKGameData.SaveProgressData();
            }
        }

        // Counts up by 500 per step while at or below the target. Example: from 10000 adding 1200
        // the target is 11200; steps give 10500, 11000 and 11500, and the next frame snaps back to
        // 11200.
        if (m_moneyAddAnimation)
        {
            if (PlayerMoney <= initialMoney + this.m_moneyAmount)
            {
                intTimer -= Time.deltaTime;
                if (intTimer <= 0)
                {

                    intTimer = AnimationSpeed; //reset the timer
                    PlayerMoney += 500;
                    
                }
            }
            else
            {
                PlayerMoney = initialMoney + this.m_moneyAmount;
                m_moneyAddAnimation = false;
            }
        }

        // XP counts up by 10 per step and, like money, overshoots by up to one step before
        // snapping to the exact target.
        if (m_xpAddAnimation)
        {
            if (PlayerXpOnData <= initialXP + this.m_xpAmount)
            {
                intTimer -= Time.deltaTime;
                if (intTimer <= 0)
                {

                    intTimer = AnimationSpeed; //reset the timer
                    PlayerXpOnData+= 10;

                }
            }
            else
            {                                
                PlayerXpOnData = initialXP + Convert.ToInt16(this.m_xpAmount);
                m_xpAddAnimation = false;
            }
        }

        // Clears the no-car flag once any car has been bought, including the first purchase made
        // in this scene.
        if (RGKGameData.PlayerProgress.PlayerPurchasedCars.Count > 0)
        {
            m_ShowNoCarPanel = false;
        }

        if (async != null && LevelLoadProgress != null)
        {
            LevelLoadProgress.Value = async.progress * 100;
        }
        
        // Keeps a visible message box above panels whose z-index may have changed since it was
        // shown.
        if (m_PanelMessageBox != null && m_PanelMessageBox.IsVisible)
        {
            m_PanelMessageBox.zindex = 9999;
        }
        // Called every frame so the next queued system message appears as soon as the previous one
        // is dismissed.
        ProcessMessageList();
     


    }
    #endregion

    #region Setup Store

    /// <summary>
    /// AppStore.Purchase("noads") returning true means the purchase went through. The flag is then
    /// saved and settings are reapplied so banners turn off.
    /// </summary>
    private void SetupStore()
    {
        if (AppStore.Purchase("noads"))
        {
            RGKGameData.AppSettings.NoAdsPurchased = true;
            RGKGameData.SaveAppSettingsData();
            ApplyAppSettings();
        }
    }

    /// <summary>
    /// Applies banner settings and stamps play dates. When no settings exist yet, it creates and
    /// saves defaults and calls itself once more, which then takes the non-null branch.
    /// </summary>
    private void ApplyAppSettings()
    {
        if (RGKGameData.AppSettings != null)
        {

            // Banners are off once the no-ads purchase is recorded. Otherwise banner support is
            // enabled and readied, and all banners are hidden at once.
            if (RGKGameData.AppSettings.NoAdsPurchased)
            {
                RGKBannerManager.Instance.EnableBanners = false;
                RGKBannerManager.Instance.EnableIntBanners = false;
            }
            else
            {
                RGKBannerManager.Instance.EnableBanners = true;
                RGKBannerManager.Instance.EnableIntBanners = true;
                RGKBannerManager.Instance.Ready();
                RGKBannerManager.Instance.HideAllBanners();
            }


            // On the first recorded play the rate prompt is scheduled one minute ahead and the
            // purchase prompt ten minutes ahead; later runs only refresh the last play date.
            if (RGKGameData.AppSettings.LastPlayDate == string.Empty)
            {
                RGKGameData.AppSettings.LastPlayDate = DateTime.Now.ToString();
                RGKGameData.AppSettings.NextRateAsk = DateTime.Now.AddMinutes(1).ToString();
                RGKGameData.AppSettings.NextPurchaseAsk = DateTime.Now.AddMinutes(10).ToString();
            }
            else
            {
                RGKGameData.AppSettings.LastPlayDate = DateTime.Now.ToString();
            }

            RGKGameData.SaveAppSettingsData();

            // The rate check begins only after at least five races in history. show stays true
            // only when the rate status is NotAsked or Later and the stored NextRateAsk time has
            // already passed.
            int TotalRaces = GetPlayedRaceCount();
            Debug.Log("Total Finished Races : " + TotalRaces);
            if (TotalRaces >= 5)
            {

                bool show= true;
                if (RGKGameData.AppSettings.RateStatusEnum == GameDataItems.eNextStatusEnum.NotAsked || RGKGameData.AppSettings.RateStatusEnum == GameDataItems.eNextStatusEnum.Later)
                {
                   
                    Debug.Log("RGKGameData.AppSettings.RateStatusEnum"+ RGKGameData.AppSettings.RateStatusEnum);
                    // Convert.ToDateTime parses the string written by DateTime.ToString above, so
                    // both use the current culture's date format.
                    DateTime nextask = Convert.ToDateTime(RGKGameData.AppSettings.NextRateAsk);
                    if (nextask >= DateTime.Now)
                    {
                        show = false;
                    }
                }
                else
                {
                    show = false;
                }

                if (!show)
                {
                    if (RGKGameData.AppSettings.PurchaseStatusEnum==GameDataItems.eNextStatusEnum.NotAsked || RGKGameData.AppSettings.PurchaseStatusEnum == GameDataItems.eNextStatusEnum.Later)
                    {
   
                        Debug.Log("RGKGameData.AppSettings.PurchaseStatusEnum" + RGKGameData.AppSettings.PurchaseStatusEnum);
                        DateTime nextask = Convert.ToDateTime(RGKGameData.AppSettings.NextPurchaseAsk);
                    }
                }
            }

        }
        else
        {
            // Fresh settings start with both prompts NotAsked and the same one- and ten-minute
            // schedule as a first run.
            RGKGameData.AppSettings = new AppSettingsData();
            RGKGameData.AppSettings.LastPlayDate = DateTime.Now.ToString();
            RGKGameData.AppSettings.NextRateAsk = DateTime.Now.AddMinutes(1).ToString();
            RGKGameData.AppSettings.NextPurchaseAsk = DateTime.Now.AddMinutes(10).ToString();
            RGKGameData.AppSettings.PurchaseStatusEnum = eNextStatusEnum.NotAsked;
            RGKGameData.AppSettings.RateStatusEnum = eNextStatusEnum.NotAsked;
            RGKGameData.SaveAppSettingsData();
            ApplyAppSettings();
        }
        


    }
    #endregion

    #region NoAd Store        
    /// <summary>
    /// Settings-screen button that starts the no-ads purchase through SetupStore.
    /// </summary>
    public void OnPurhcaseNoAdButtonFromSettings(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SetupStore();

    }
    #endregion
 
    #region Player Progress


    /// <summary>
    /// Derives the level from total XP and only ever raises it. Example: 7500 XP gives NewLevel 2
    /// and a remainder of 1500. If the stored level is 1, it becomes 2, progress is saved and the
    /// LevelUp message is queued with "%s" replaced by 2. At 0 XP nothing is computed.
    /// </summary>
    private void CalculatePlayerLevel()
    {
        if (m_PlayerXP > 0)
        {
            m_PlayerXPRaw = m_PlayerXP % RGKGameUIHelper.iLevelUpXP;
            int NewLevel = m_PlayerXP / RGKGameUIHelper.iLevelUpXP;

            if (m_PlayerLevel < NewLevel)
            {
                RGKGameData.PlayerProgress.PlayerLevel = NewLevel;
                m_PlayerLevel = NewLevel;
                RGKGameData.SaveProgressData();
                MessagesData msg = GetMessage(eSystemMessages.LevelUp);
                msg.ReplaceString = NewLevel.ToString();
                ShowMessageBox(msg);
            }
        }
    }
    #endregion

    #region Control Buttons

    /// <summary>
    /// Opens an external store search page.
    /// </summary>
    public void OnMoreGamesButtonClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Application.OpenURL("market://search?q=pub:ZenmerexGames");
    }
    /// <summary>
    /// These three buttons only open a confirm dialog; the stored key runs the action through
    /// ProcessMessageBox(string) when Yes is pressed.
    /// </summary>
    public void OnQuitButtonClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ShowConfirm("Confirm Quit Game", "You're about to quit game. Are you sure to continue?", "QuitGame");
    }

    public void OnResetProfileDataClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ShowConfirm("Confirm Profile Data Reset", "This action deletes all race history include championships. Your unclocks, xp and money will not changed. Are you sure to continue?", "ResetProfile");
        
    }
    public void OnResetGameDataClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ShowConfirm("Confirm Game Data Reset", "This action reset everything include your progress and unlocks... Are you sure to continue?", "ResetData");       
    }

    /// <summary>
    /// Clears championship progress and race history but keeps money, XP and unlocks. The series
    /// panels are re-checked and scene 0 is reloaded through the loading screen.
    /// </summary>
    private void ResetProfile()
    {
        RGKGameData.PlayerProgress.ChampionshipsProgress.Clear();
        RGKGameData.PlayerProgress.PlayerRaceHistory.Clear();
        RGKGameData.SaveProgressData();     
        ShowMessageBox(string.Empty,"Profile reset succeed!", string.Empty);
        CheckUnlockedSeries();
        ZenmerexGames.Singleton<LoadingScreen>.instance.Load(0);
    }
    /// <summary>
    /// Resets all saved data, reads profile and progress back from file, refreshes the base class's
    /// displayed values, then reloads scene 0.
    /// </summary>
    private void ResetData()
    {
        RGKGameData.ResetData();
        RGKGameData.GetProfileAndProgressFromFile();
        loadValuesFromData();
        ShowMessageBox(string.Empty, "Data reset succeed! Game will reload now. ", string.Empty);    
        ZenmerexGames.Singleton<LoadingScreen>.instance.Load(0);
    }

    /// <summary>
    /// Copies the edited name and team into the profile and into the PlayerID 0 entry of every
    /// championship, then saves both. First() throws if a championship has no PlayerID 0 entry.
    /// </summary>
    public void OnPlayerNameUpdateClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RGKGameData.PlayerProfile.PlayerName = m_playerNameTemp;
        RGKGameData.PlayerProfile.PlayerTeamName = m_PlayerTeamTemp ;
        m_PlayerTeam = m_PlayerTeamTemp;
        m_PlayerName = m_playerNameTemp;
        var ChampionshipProgresses = from ChampionshipProgressData in RGKGameData.ChampionshipsProgress
                                             select ChampionshipProgressData;

        foreach (ChampionshipProgressData oProgresData in ChampionshipProgresses)
        {   
            
            var ChampionshipItems = from ChampionshipItemData in oProgresData.ChampionshipItems
                                   where ChampionshipItemData.PlayerID == 0 
                                   select ChampionshipItemData;

            ChampionshipItemData me = ChampionshipItems.First();
            me.PlayerName = m_PlayerName;
            me.PlayerTeam = m_PlayerTeam;

        }


        RGKGameData.SaveProfileData();
        RGKGameData.SaveProgressData();
        ShowMessageBox(string.Empty,"Profile updated succesfuly!",string.Empty);
    }
    #endregion

    #region Series

    /// <summary>
    /// Check player progress and event win to unlock new series
    /// </summary>
    private void CheckUnlockedSeries()
    {
        // Pass one: for each series whose championship races have all been won with a podium, find
        // the player's standing and, for a top-three finish, unlock the next series and show a
        // trophy. Pass two reveals the panels of every series the player holds.
        foreach (SeriesData oSeries in RGKGameData.Series)
        {
            // calculate last unlockable event for this series
            int LastEvent = 0;
            foreach (TrackData Track in RGKGameData.Tracks)
            {
                // Sums the race counts of the series' championship tracks (EventType 1). Tracks
                // with 3 and 2 races give 5, so 5 podium results are needed.
                if (Track.SeriesID == oSeries.ID && Track.EventType == 1 && Track != null)
                {
                    LastEvent = LastEvent + Track.Races.Count;
                }
            }

            // get player win count form game datas
            int PlayerWin = GetThropyCount(oSeries.ID);

            // check if player won last event
            if (LastEvent > 0 && LastEvent == PlayerWin)
            {                
                // First() throws if the player has no championship progress for a series whose
                // races are all won.
                var ChampionshipProgresses = from ChampionshipProgressData in RGKGameData.ChampionshipsProgress
                                             where ChampionshipProgressData.SeriesID == oSeries.ID 
                                             select ChampionshipProgressData;

                ChampionshipProgressData MyChampProgress = ChampionshipProgresses.First();

                // sort championship data with desc points order
                var oGrid = from ChampionshipItemData in MyChampProgress.ChampionshipItems
                            orderby ChampionshipItemData.Points descending
                            select ChampionshipItemData;

                if (oGrid.Count() > 0)
                {
                    //find player index
                    int Placement = 1;

                    // Placement counts entries ahead of the player (PlayerID 0) in descending
                    // points; if the player is absent it ends at entry count plus one, which never
                    // earns a trophy.
                    foreach (ChampionshipItemData Item in oGrid)
                    {
                        // break if you're in the list
                        if (Item.PlayerID == 0)
                        {
                            break;
                        }
                       
                        Placement++;
                    }

                    // Example: standings 60, 52 and 48 points with the player on 48 give Placement
                    // 3, so the next series is unlocked and sprite "trophy3" is shown.
                    if (Placement == 1 || Placement == 2 || Placement == 3)
                    {

                        //player won the championship and is in the first three
                        if (oSeries.ID == 1)
                        {
                            // amateur series won
                            var Series = from CSeriesData in RGKGameData.PlayerProgress.PlayerSeries
                                         where CSeriesData.ID == 2
                                         select CSeriesData;

                            // The next series is added only when PlayerSeries does not already
                            // hold it, so repeated runs of Start do not add duplicates.
                            if (Series.Count() == 0)
                            {
                                SeriesData NewSeriesData = GetSeriesData(2);
                                RGKGameData.PlayerProgress.PlayerSeries.Add(NewSeriesData);
                                RGKGameData.SaveProgressData();
                            }

                            dfPanel pnlChapWon = (dfPanel)m_pnlAmateurPanel.Find("pnlChampWon");

                            dfSprite TrophyImage = (dfSprite)pnlChapWon.Find("imgTrophyWon");
                            TrophyImage.SpriteName = "trophy" + Placement;

                            pnlChapWon.IsVisible = true;
                        }
                        else if (oSeries.ID == 2)
                        {                            
                            // proam series won
                            var Series = from CSeriesData in RGKGameData.PlayerProgress.PlayerSeries
                                         where CSeriesData.ID == 3
                                         select CSeriesData;

                            if (Series.Count() == 0)
                            {
                                SeriesData NewSeriesData=GetSeriesData(3);
                                RGKGameData.PlayerProgress.PlayerSeries.Add(NewSeriesData);
                                RGKGameData.SaveProgressData();
 
                            }

                            dfPanel pnlChapWon = (dfPanel)m_pnlProamPanel.Find("pnlChampWon");

                            dfSprite TrophyImage = (dfSprite)pnlChapWon.Find("imgTrophyWon");
                            TrophyImage.SpriteName = "trophy" + Placement;

                            pnlChapWon.IsVisible = true;
			
                        }
                        else if (oSeries.ID == 3)
                        {
                            // pro series won
                            dfPanel pnlChapWon = (dfPanel)m_pnlProPanel.Find("pnlChampWon");

                            dfSprite TrophyImage = (dfSprite)pnlChapWon.Find("imgTrophyWon");
                            TrophyImage.SpriteName = "trophy" + Placement;

                            pnlChapWon.IsVisible = true;
                        }
                    }
                }
            }
        }

        // unlocks series panels and shows their messages
        foreach (SeriesData oSeries in RGKGameData.PlayerProgress.PlayerSeries)
        {
            // Each held series queues its unlock message until dismissed, hides its locked overlay
            // and shows its championship and single-race buttons. IDs other than 1 to 3 are
            // ignored.
            switch (oSeries.ID)
            {
                case 1:
                    
                    //amateur series unlocked
                    MessagesData messageam=GetMessage(eSystemMessages.AmateurUnlocked);
                    if (!messageam.IsDismissed)
                    {
                        ShowMessageBox(messageam);
                    }

                    dfPanel pnlAmLocked = (dfPanel)m_pnlAmateurPanel.Find("pnlLocked");
                    pnlAmLocked.IsVisible = false;

                    dfPanel pnlAmChampionship = (dfPanel)m_pnlAmateurPanel.Find("pnlAmChampionship");
                    dfPanel pnlAmSingle = (dfPanel)m_pnlAmateurPanel.Find("pnlAmSingle");

                    pnlAmChampionship.IsVisible = true;
                    pnlAmSingle.IsVisible = true;

                    break;

                case 2:
                   
                    //proam series unlocked
                    MessagesData messagepa = GetMessage(eSystemMessages.ProAmUnlocked);
                    if (!messagepa.IsDismissed)
                    {
                        ShowMessageBox(messagepa);
                    }

                    dfPanel pnlProAmLocked = (dfPanel)m_pnlProamPanel.Find("pnlLocked");
                    pnlProAmLocked.IsVisible = false;

                    dfPanel pnlProAmChampionship = (dfPanel)m_pnlProamPanel.Find("pnlProAmChampionship");
                    dfPanel pnlProAmSingle = (dfPanel)m_pnlProamPanel.Find("pnlProAmSingle");

                    pnlProAmChampionship.IsVisible = true;
                    pnlProAmSingle.IsVisible = true;
                    break;

                case 3:

                    //pro series unlocked
                    MessagesData messagep = GetMessage(eSystemMessages.ProUnlocked);
                    if (!messagep.IsDismissed)
                    {
                        ShowMessageBox(messagep);
                    }

                    dfPanel pnlProLocked = (dfPanel)m_pnlProPanel.Find("pnlLocked");
                    pnlProLocked.IsVisible = false;

                    dfPanel pnlProChampionship = (dfPanel)m_pnlProPanel.Find("pnlProChampionship");
                    dfPanel pnlProSingle = (dfPanel)m_pnlProPanel.Find("pnlProSingle");

                    pnlProChampionship.IsVisible = true;
                    pnlProSingle.IsVisible = true;

                    break;


            }
        }

    }
    /// <summary>
    /// Treats the game as finished when pro-series podiums equal the number of pro championship
    /// races. The GameFinished message, a stop of the music and the GameOver sound happen only
    /// while that message is not yet dismissed.
    /// </summary>
    private void CheckIfGameFinished()
    {
        int Thropies = GetThropyCount(3);

        int LastEvent = 0;
        foreach (TrackData Track in RGKGameData.Tracks)
        {
            if (Track.SeriesID == 3 && Track.EventType == 1 && Track != null)
            {
                LastEvent = LastEvent + Track.Races.Count;
            }
        }

        if (LastEvent == Thropies)
        {
            MessagesData message = GetMessage(eSystemMessages.GameFinished);
            if (!message.IsDismissed)
            {
                ShowMessageBox(message);
                SoundManager.StopMusicImmediately();
                SoundManager.PlayConnection("GameOver");
            }
        }
    }

    /// <summary>
    /// Looks up a series by ID in the full series table; First() throws if the ID is not present.
    /// </summary>
    private SeriesData GetSeriesData(int SeriesID)
    {

        var Series = from CSeriesData in GameDataItems.RGKGameData.Series
                     where CSeriesData.ID == SeriesID
                     select CSeriesData;

        return Series.First();
    }

    /// <summary>
    /// The championship entries (event type 1) also set the standings title; only the amateur one
    /// queues the championship info message until it is dismissed.
    /// </summary>
    public void PolutateAmateurChampionship()
    {
        PopulateTrackList(1, 1);
        lblEventResultsTitle.Text = "AMATEUR CHAMPIONSHIP STANDINGS";
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
        MessagesData message = GetMessage(eSystemMessages.ChampInfo);
        if (!message.IsDismissed)
        {
            ShowMessageBox(message);
        }

    }

    /// <summary>
    /// The event entries list single events (event type 0) for the series and then switch from
    /// level select to stage select.
    /// </summary>
    public void PolutateAmateurEvents()
    {
        PopulateTrackList(1, 0);
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
    }

    public void PolutateProAmChampionship()
    {
        PopulateTrackList(2, 1);
        lblEventResultsTitle.Text = "PRO/AM CHAMPIONSHIP STANDINGS";
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
    }

    public void PolutateProAmEvents()
    {
        PopulateTrackList(2, 0);
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
    }

    public void PolutateProChampionship()
    {
        PopulateTrackList(3, 1);
        lblEventResultsTitle.Text = "PRO CHAMPIONSHIP STANDINGS";
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
    }

    public void PolutateProEvents()
    {
        PopulateTrackList(3, 0);
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_panel3StageSelect);
    }

    #endregion

    #region Event
    /// <summary>
    /// Empties a panel for reuse. Every child is removed and destroyed except pnlEventResults,
    /// which is moved back under the stage-select panel and hidden so it can be inserted again. The
    /// method repeats itself while any child remains.
    /// </summary>
    private void EnsurePanelEmpty(dfPanel Panel)
    {
        foreach (dfControl child in Panel.Controls)
        {
            if (child.name != "pnlEventResults")
            {
                Panel.RemoveControl(child);
                UnityEngine.Object.Destroy(child.gameObject);
            }
            else
            {
                child.transform.parent = m_panel3StageSelect.transform;
                child.IsVisible = false;
                Panel.RemoveControl(child);

            }
        }

        if (Panel.Controls.Count > 0)
        {
            EnsurePanelEmpty(Panel);
        }

    }

    /// <summary>
    /// Counts championship (EventType 1) history entries in the series whose position is below 4,
    /// that is podium finishes.
    /// </summary>
    private int GetThropyCount(int SeriesID)
    {
        int Thropies = 0;

        var PlayerHistory = from RaceHistoryData in RGKGameData.PlayerProgress.PlayerRaceHistory
                            where RaceHistoryData.SeriesID == SeriesID && RaceHistoryData.EventType == 1 && RaceHistoryData.Pos < 4
                            select RaceHistoryData;
            
                           
        if (PlayerHistory != null)
        {
            Thropies= PlayerHistory.Count();
        }
        
        return Thropies;



    }


    /// <summary>
    /// Counts every race-history entry, used by ApplyAppSettings for the five-race rate threshold.
    /// </summary>
    private int GetPlayedRaceCount()
    {
        int TotalRace = 0;

        var PlayerHistory = from RaceHistoryData in RGKGameData.PlayerProgress.PlayerRaceHistory
                            select RaceHistoryData;
        if (PlayerHistory != null)
        {
            TotalRace=PlayerHistory.Count();
        }
        return TotalRace;
    }


    /// <summary>
    /// Rebuilds the event slide for one series and event type. It empties the panel, adds the
    /// standings panel first for championships, then adds one template per matching track. Each
    /// track is either unlocked, showing its race buttons, or locked, showing how many more podiums
    /// it needs.
    /// </summary>
    private void PopulateTrackList(int SeriesID, int TypeID)
    {
        if (EventListPanel != null)
        {
            EventListPanel.SuspendLayout();
            TouchSlidePanel slide = EventListPanel.GetComponent<TouchSlidePanel>();
           
            // The panel is emptied and the slide reset to item 0 before anything is added, so old
            // track panels and a stale active index do not remain.
            EnsurePanelEmpty(EventListPanel);
            slide.activeItem = 0;
            slide.UpdateControls();
            slide.updateSlides();
            int totalItem = RGKGameData.Tracks.Count;
            int iPanelRootID = 0;
 
            // For championships the standings panel takes slot 0 and ZOrder 0. Other lists hide
            // the start-championship button, since only standings use it.
            if (TypeID == 1)
            {
                EventResultsPanel.IsVisible = true;
                EventResultsPanel.zindex = iPanelRootID;
                EventResultsPanel.ZOrder = iPanelRootID;
                EventListPanel.AddControl(EventResultsPanel);

                PopulateResultsGrid(SeriesID);
            }

            else
            {
                dfButton btnStartNewChampionship = (dfButton)m_panel3StageSelect.Find("btnStartNewChampionship");
                btnStartNewChampionship.IsVisible = false;
            }

            // Track panels start at 1 whether or not a standings panel occupies slot 0.
            iPanelRootID++;

            for (int i = 0; i < totalItem; i++)
            {
                TrackData Track = RGKGameData.Tracks[i];
                dfPanel TrackGroupPanel=null;

                if (Track.SeriesID == SeriesID && Track.EventType == TypeID)
                {

                    // Race counts outside 1 to 3 leave TrackGroupPanel null.
                    switch (Track.Races.Count)
                    {
                        case 1:
                            TrackGroupPanel = (dfPanel)Instantiate(EventTemplate1Race);
                            break;
                        case 2:
                            TrackGroupPanel = (dfPanel)Instantiate(EventTemplate2Races);
                            break;
                        case 3:
                            TrackGroupPanel = (dfPanel)Instantiate(EventTemplate3Races);
                            break;
                    }


                    // The name encodes slot, race count and track ID; slot 1 with 2 races on track
                    // 7 gives "1-EventPanel-2-7".
                    TrackGroupPanel.name = iPanelRootID+"-EventPanel-"+Track.Races.Count+"-"+Track.ID;
                    TrackGroupPanel.IsVisible = true;                    
                    TrackGroupPanel.ZOrder = iPanelRootID;
                    TrackGroupPanel.zindex = iPanelRootID;
                    EventListPanel.AddControl(TrackGroupPanel);

                    // Attaching the track lets Start find this panel by track ID after a race.
                    RGKRaceProperties TrackProperty = TrackGroupPanel.gameObject.AddComponent<RGKRaceProperties>();
                    TrackProperty.TrackData = Track;
                    // bu root panel aslinda race ile ilgili
                    
                    dfLabel lblRootTitle = (dfLabel)TrackGroupPanel.Find("lblTitle");
                    lblRootTitle.Text = Track.PanelTitle;

                    dfLabel lblRootExpl = (dfLabel)TrackGroupPanel.Find("lblExpl");
                    lblRootExpl.Text = Track.ChallangeTitle;

                    iPanelRootID++;

                    // bu panel ise race kac thopy ile kazanilir onum var mi yok mu onu kullaniyor
                    dfPanel pnlUnlockMessage = (dfPanel)TrackGroupPanel.Find("pnlUnlockMessage");
                    dfLabel lblMessage = (dfLabel)pnlUnlockMessage.Find("lblMessage");
                    dfLabel lblUnlockBonus = (dfLabel)pnlUnlockMessage.Find("lblBonus");


                    // The same series podium count is tested against every track's UnlockThropy.
                    int Thropies = GetThropyCount(SeriesID);

                    bool ListRaces = false;

                    // Tracks needing zero podiums are always open. Otherwise a track opens once
                    // the series podium count reaches UnlockThropy.
                    if (Track.UnlockThropy == 0)
                    {
                        pnlUnlockMessage.IsVisible = false;
                        ListRaces = true;
                    }
                    else if (Thropies < Track.UnlockThropy)
                    {
                        pnlUnlockMessage.IsVisible = true;

                        if (Track.UnlockBonus > 0)
                        {
                            // With a bonus, the template text's "%s" placeholders receive the
                            // remaining count and the bonus. Needing 6 podiums with 4 shows 2.
                            lblMessage.Text = lblMessage.Text.Replace("%s", (Track.UnlockThropy - Thropies).ToString());
                            lblUnlockBonus.Text = lblUnlockBonus.Text.Replace("%s", "FT$"+Track.UnlockBonus.ToString());
                        }
                        else
                        {
                            //regular
                            lblMessage.Text = "Win " + (Track.UnlockThropy - Thropies).ToString() + " more trophies in this series\r\n to unlock this races";
                            lblUnlockBonus.IsVisible = false;
                        }
                    }
                    else
                    {

                        // When the track is open and has an unlock message, that message is queued
                        // until it is dismissed.
                        if (Track.UnlockMessageID > 0)
                        {
                            MessagesData message = GetMessage(Track.UnlockMessageID);
                            if (!message.IsDismissed)
                            {
                                ShowMessageBox(message);
                            }
                        }

                        pnlUnlockMessage.IsVisible = false;
                        ListRaces = true;
                    }


                    if (ListRaces)
                    {
                        for (int j = 0; j < Track.Races.Count; j++)
                        {
                            RaceData RaceData = Track.Races[j];
                            // Race buttons are numbered from 1, so race j uses
                            // btnRaceButtton(j+1).
                            dfPanel pnlRaceButton = (dfPanel)TrackGroupPanel.Find("btnRaceButtton" + (j + 1));
                            pnlRaceButton.IsVisible = true;

                            // btnRaceSelected reads this race and track back from the clicked
                            // button.
                            RGKRaceProperties RaceProperty = pnlRaceButton.gameObject.AddComponent<RGKRaceProperties>();
                            RaceProperty.RaceData = RaceData;
                            RaceProperty.TrackData = Track;
                            dfButton btnRaceRoot = (dfButton)pnlRaceButton.Find("imgRaceButton");
                            btnRaceRoot.BackgroundSprite = RaceData.BackgroundSprite;
                            btnRaceRoot.IsVisible = true;
                            dfLabel lblRaceType = (dfLabel)pnlRaceButton.Find("lblRaceType");
                            lblRaceType.Text = RaceData.RaceType;

                            dfLabel lblTrackName = (dfLabel)pnlRaceButton.Find("lblTrackName");
                            lblTrackName.Text = RaceData.RaceLocation;
                            dfSprite imgTrophy = (dfSprite)pnlRaceButton.Find("imgTrophy");
                            imgTrophy.IsVisible = false;

                            dfLabel lblPlace = (dfLabel)pnlRaceButton.Find("lblPlace");
                            lblPlace.IsVisible = false;

                            // get Place From History List
                            int Place = GetRacePositionFromHistory(RaceData.GUID);
                            // 0 means never raced and shows nothing; 1 to 3 show the matching
                            // trophy sprite; 4 to 8 show the number; any other value leaves both
                            // hidden.
                            switch (Place)
                            {
                                case 0:
                                    imgTrophy.IsVisible = false;
                                    lblPlace.IsVisible = false;
                                    break;
                                case 1:
                                    imgTrophy.SpriteName = "trophy1";
                                    imgTrophy.IsVisible = true;
                                    break;
                                case 2:
                                    imgTrophy.SpriteName = "trophy2";
                                    imgTrophy.IsVisible = true;
                                    break;
                                case 3:
                                    imgTrophy.SpriteName = "trophy3";
                                    imgTrophy.IsVisible = true;
                                    break;
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                    lblPlace.Text = Place.ToString();
                                    lblPlace.IsVisible = true;
                                    break;
                            }
                        }


                    }

                }
            }
            // Layout resumes after all controls are added, then slides are laid out once more for
            // the new children.
            EventListPanel.ResumeLayout();
            slide.updateSlides();
        }
        else
        {
            Debug.Log("CarPanel Null");
        }

    }

    /// <summary>
    /// Returns the position stored in the first history entry for the race GUID, or 0 when there is
    /// none.
    /// </summary>
    private int GetRacePositionFromHistory(Guid RaceGuid)
    {
        int Postition = 0;
        if (RGKGameData.PlayerProgress.PlayerRaceHistory != null)
        {
            var CurrentRace = from RaceHistoryData in RGKGameData.PlayerProgress.PlayerRaceHistory
                              where RaceHistoryData.GUID == RaceGuid
                              select RaceHistoryData;
            if (CurrentRace.Count() > 0)
            {
                RaceHistoryData Race = CurrentRace.First();
                Postition = Race.Pos;
            }
        }
        return Postition;
    }

    /// <summary>
    /// Fills the standings grid for one series. Entries are sorted by points descending and
    /// numbered from 1, so points 40, 55 and 30 become positions 1 (55), 2 (40) and 3 (30). With no
    /// progress for the series, the not-started panel and the start button are shown instead.
    /// </summary>
    private void PopulateResultsGrid(int SeriesID)
    {
        RGKDaikonUIGridChampionship oGrid = pnlGridPanel.GetComponent<RGKDaikonUIGridChampionship>();
        oGrid.ClearGrid();

        // With no progress collection at all, the grid stays cleared and the panels are left
        // unchanged.
        if (RGKGameData.ChampionshipsProgress == null)
        {
            return;
        }
             
            // No championship in any series counts as not started as well.
            if (RGKGameData.ChampionshipsProgress.Count == 0)
            {
                pnlChampNotStarted.IsVisible = true;
                dfButton btnStartNewChampionship = (dfButton)m_panel3StageSelect.Find("btnStartNewChampionship");
                btnStartNewChampionship.ZOrder = 9999;
                btnStartNewChampionship.IsVisible = true;

                return;
            }
            else
            {
                dfButton btnStartNewChampionship = (dfButton)m_panel3StageSelect.Find("btnStartNewChampionship");
                btnStartNewChampionship.IsVisible = false;
                pnlChampNotStarted.IsVisible = false;
            }

            
            var ChampionshipProgresses = from ChampionshipProgressData in RGKGameData.ChampionshipsProgress
                                         where ChampionshipProgressData.SeriesID == SeriesID
                                         select ChampionshipProgressData;

            if (ChampionshipProgresses.Count() == 0)
            {
                pnlChampNotStarted.IsVisible = true;
                dfButton btnStartNewChampionship = (dfButton)m_panel3StageSelect.Find("btnStartNewChampionship");
                btnStartNewChampionship.ZOrder = 9999;
                btnStartNewChampionship.IsVisible = true;

                return;
            }


            ChampionshipProgressData MyChampProgress = ChampionshipProgresses.First();

            // sort championship data with desc points order
            var SortedResult = from ChampionshipItemData in MyChampProgress.ChampionshipItems
                               orderby ChampionshipItemData.Points descending
                               select ChampionshipItemData;


            List<GridDataTemplateChampionship> Results = new List<GridDataTemplateChampionship>();
            int Index = 1;
            foreach (ChampionshipItemData Item in SortedResult)
            {
                GridDataTemplateChampionship RaceResult = new GridDataTemplateChampionship();
                RaceResult.Pos = Index;
                RaceResult.PlayerName = Item.PlayerName;
                RaceResult.PlayerTeam = Item.PlayerTeam;
                RaceResult.Points = Item.Points;
                Results.Add(RaceResult);
                Index++;
            }

            // The grid is cleared again right before new items are assigned and drawn.
            oGrid.ClearGrid();
            oGrid.Items = Results;
            oGrid.PopulateGrid();

       
    }

    #endregion

    #region Garage

    /// <summary>
    /// Saves the index as the current car, builds the display name as brand and model on two lines,
    /// and respawns the showcase.
    /// </summary>
    private void SetUserCar(int Index)
    {
        RGKGameData.PlayerProgress.PlayerCar = Index;
        m_PlayerCarName = RGKGameData.Cars[Index].Brand + "\r\n" + RGKGameData.Cars[Index].Model;
        ChangeShowCaseCar(Index);
    }

    public void CarChangePanelDragEnd(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Debug.Log("do nothing");
    }

    /// <summary>
    /// The old showcase is destroyed at once, not at frame end, so it is gone before the new one
    /// spawns at the spawn point found by name. Each new instance gets a CubeMapLoader.
    /// </summary>
    private void ChangeShowCaseCar(int selectedCar)
    {
        GameObject spawnPoint = GameObject.Find("ShowCaseCarSpawnLocation");
        if (showcaseCar != null)
        {            
            GameObject.DestroyImmediate(showcaseCar);
        }
        showcaseCar = GameObject.Instantiate(this.VehicleData[selectedCar].ShowcasePrefab) as GameObject;
        showcaseCar.transform.position = spawnPoint.transform.position;
        showcaseCar.transform.rotation = spawnPoint.transform.rotation;        
        showcaseCar.AddComponent<CubeMapLoader>();


    }
    public void OnNexCarButtonClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();
        oCarSlide.MoveRight();
    }

    public void OnPrevCarButtonClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();
        oCarSlide.MoveLeft();
    }
    

    #endregion

    #region Car To Purchase

    /// <summary>
    /// Maps a car ID to its index in RGKGameData.Cars, returning 0 when no car has that ID.
    /// </summary>
    private int GetCarIndex(int CarID) { 
    
        int iIndex=0;
        for (int iCar = 0; iCar < RGKGameData.Cars.Count; iCar++){
            if (RGKGameData.Cars[iCar].ID == CarID)
            {
                iIndex = iCar;
                break;
            }
        }
        return iIndex;
    }


    /// <summary>
    /// Runs when the car slide's selection changes. It updates the showcase and switches between
    /// the owned-car panel, with damage and repair cost, and the purchase panel with the price.
    /// Indexes outside the car table or an empty slide leave everything unchanged.
    /// </summary>
    public void CarPanelSectedIndexChanged(object sender, int value)
    {
        if (value < 0 )
        {
            return;
        }
        if (value > RGKGameData.Cars.Count - 1)
        {
            return;
        }

        TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();
        if (oCarSlide.Controls.Count == 0)
        {
            return;
        }

        RGKUnlockableCarProperties oProp = oCarSlide.Controls[value].gameObject.GetComponent<RGKUnlockableCarProperties>();
        CarData selectedCar = oProp.CarData;


        bool CarFound = false;

        // The whole list is scanned without stopping, so if two records share the car ID the later
        // one is used.
        foreach (PlayerPurchasedCarData PlayerCar in RGKGameData.PlayerProgress.PlayerPurchasedCars)
        {

            if (PlayerCar.CarID == selectedCar.ID)
            {
                selectedPayerCarPurchaseData = PlayerCar;
                CarFound = true;
            }
        }

        // The slide index differs from the table index in a restricted one-car list, so the car ID
        // is mapped back to its table index for the showcase.
        int carIndex = GetCarIndex(oProp.CarData.ID);
        ChangeShowCaseCar(carIndex);
      
        if (CarFound)
        {
            m_pnlCarPurchase.IsVisible = false;
            m_pnlCarOwnedOptions.IsVisible = true;
            m_pnlCarOwnedOptions.Opacity = 1f;

            // Selecting an owned car also makes it the saved current car.
            SetUserCar(carIndex);

            if (selectedPayerCarPurchaseData.CarDamage>0)
            {
                ChangeCarDamage(showcaseCar.transform, selectedPayerCarPurchaseData.CarDamage);
                m_pnlDamage.IsVisible = true;
                m_lblDamage.Text = "Damage %" + String.Format("{0:0.0}", selectedPayerCarPurchaseData.CarDamage*100);
                m_btnRepair.IsVisible = true;
                // Repair costs a tenth of the price scaled by damage. A 20000 car at 0.25 damage
                // costs 2000 × 0.25 = 500.
                playerCarDataRepairCost = Convert.ToInt32((selectedCar.Price/10) * selectedPayerCarPurchaseData.CarDamage);
                m_btnRepair.Text = "Repair - FT$" + String.Format("{0:0.#}", playerCarDataRepairCost);
            }
            else
            {
                playerCarDataRepairCost = 0;
                m_pnlDamage.IsVisible = false;
                m_btnRepair.IsVisible = false;
            }


        }
        else
        {
            // An unowned car hides the damage panel, shows the purchase panel fully opaque with
            // the price, and fades out the owned-car panel.
            m_pnlDamage.IsVisible = false;
            m_pnlCarPurchase.IsVisible = true;
            m_pnlCarPurchase.Opacity = 1f;
            m_pnlCarOwnedOptions.IsVisible = false;
            m_pnlCarOwnedOptions.Opacity = 0f;
            if (m_CarPurchaseButton != null)
            {
                long CarPrice = selectedCar.Price;
                m_CarPurchaseButton.Text = string.Format("FT${0:n0}", CarPrice);
            }
        }
    }


    #endregion

    #region Car Selection
    /// <summary>
    /// Rebuilds the car slide from RGKGameData.Cars. With IsRestricted only the car with
    /// RestrictedID is listed and the next and previous buttons are hidden. Each panel gets its car
    /// data, stats and lock icon, and ActiveIndex becomes the active slide.
    /// </summary>
    private void PopulateCarList(bool IsRestricted, int RestrictedID, int ActiveIndex)
    {

        if (m_SlidePanelCarSelect != null)
        {
            // The old car panels are destroyed first so that slide indexes restart at 0.
            EnsurePanelEmpty(m_SlidePanelCarSelect);
            m_SlidePanelCarSelect.SuspendLayout();

            TouchSlidePanel oSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();
            oSlide.activeItem = ActiveIndex;
            int panelId = 0;

            if (IsRestricted)
            {
                dfPanel pnlShowCasePanel = (dfPanel)m_Panel4CarSelect.Find("pnlShowCase");
                dfButton btnNextCar = (dfButton)pnlShowCasePanel.Find("btnNextCar");
                dfButton btnPrevCar = (dfButton)pnlShowCasePanel.Find("btnPrevCar");
                btnNextCar.IsVisible = false;
                btnPrevCar.IsVisible = false;
            }
            else
            {
                dfPanel pnlShowCasePanel = (dfPanel)m_Panel4CarSelect.Find("pnlShowCase");
                dfButton btnNextCar = (dfButton)pnlShowCasePanel.Find("btnNextCar");
                dfButton btnPrevCar = (dfButton)pnlShowCasePanel.Find("btnPrevCar");
                btnNextCar.IsVisible = true;
                btnPrevCar.IsVisible = true;
            }

            for (int i = 0; i < RGKGameData.Cars.Count; i++)
            {
                CarData cData = RGKGameData.Cars[i];

                if (IsRestricted && cData.ID != RestrictedID)
                {
                    continue;
                }

                dfPanel CarPanel = (dfPanel)Instantiate(CarTemplate);
                RGKUnlockableCarProperties oUnlockProp = CarPanel.gameObject.AddComponent<RGKUnlockableCarProperties>();
                oUnlockProp.CarData = cData;

                // Panel names join slot, ID, brand and model, e.g. "0-CarPanel-4-Brand-Model".
                CarPanel.name = panelId + "-CarPanel-" + cData.ID + "-" + cData.Brand + "-" + cData.Model;
                CarPanel.IsVisible = true;
                CarPanel.ZOrder = panelId;
                CarPanel.zindex = panelId;
                m_SlidePanelCarSelect.AddControl(CarPanel);

                panelId++;

                dfLabel labelBrand = (dfLabel)CarPanel.Find("C1-Brand");
                labelBrand.Text = cData.Brand;
                dfLabel labelModel = (dfLabel)CarPanel.Find("C2-Model");
                labelModel.Text = cData.Model;
                dfLabel lbMaxSpeed = (dfLabel)CarPanel.Find("V1");
                lbMaxSpeed.Text = cData.Speed + " KMH";
                dfLabel lbAceleration = (dfLabel)CarPanel.Find("V2");
                // The acceleration stat is stored at ten times its shown value and divided by ten
                // for display with an "s" suffix.
                lbAceleration.Text = (cData.Fast / 10) + "s";
                dfLabel lbEngine = (dfLabel)CarPanel.Find("V3");
                lbEngine.Text = cData.BHP + "Hp";
                dfLabel lbHandling = (dfLabel)CarPanel.Find("V4");
                lbHandling.Text = cData.Handling;
                dfSprite CarLocked = (dfSprite)CarPanel.Find("imgLocked");

                // The lock icon hides when the car is unlocked by default or appears in the
                // player's unlocked-car list; otherwise it stays as set in the template.
                if (!cData.Unlocked)
                {
                    var PlayerUnlockedCars = from PlayerUnlockedCarData in RGKGameData.PlayerProgress.PlayerUnlockedCars
                                             where PlayerUnlockedCarData.CarID == cData.ID
                                             select PlayerUnlockedCarData;

                    if (PlayerUnlockedCars.Count() > 0)
                    {
                        CarLocked.IsVisible = false;
                    }
                }
                else
                {
                    CarLocked.IsVisible = false;
                }

            }
            oSlide.updateSlides();
            m_SlidePanelCarSelect.ResumeLayout();

        }
        else
        {
            Debug.Log("CarPanel Null");
        }
    }

    /// <summary>
    /// Opens the car screen as a purchase screen. All cars are listed from index 0, the Continue
    /// button replaces Race, the upcoming-race panel hides, and back returns to level select.
    /// </summary>
    public void btnPurchaseFirstCarClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        PopulateCarList(false,0,0);
        CarPanelSectedIndexChanged(this, 0);
        ChangeMainTitleOfPanel(m_Panel4CarSelect, "Purchase Car");
        dfPanel pnlCarOwnOptions = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");
        dfButton btnContinueButton = (dfButton)pnlCarOwnOptions.Find("btnContinue");
        btnContinueButton.IsVisible = true;
        m_pnlUpcoming.IsVisible = false;
        
        
        dfButton btnRaceButton = (dfButton)pnlCarOwnOptions.Find("btnRace");
        btnRaceButton.IsVisible = false;

        backPanelFromCarSelect = m_Panel2LevelSelect;
        HidePanelWithTween(m_Panel2LevelSelect);
        ShowPanelWithTween(m_Panel4CarSelect);
    }

    /// <summary>
    /// Buys the car on the active slide. It starts the money-drop animation and queues the panel
    /// swap, makes the car current, records the purchase and takes its price from saved money. On a
    /// first purchase it also grants the first series, then plays the sound and saves.
    /// </summary>
    private void PurchaseCar()
    {
        if (m_SlidePanelCarSelect != null)
        {
            TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();
            if (oCarSlide.Controls.Count == 0)
            {
                return;
            }

            RGKUnlockableCarProperties oCarProperty = oCarSlide.Controls[oCarSlide.activeItem].gameObject.GetComponent<RGKUnlockableCarProperties>();
            
            CarData cData = oCarProperty.CarData;

            int carIndex = GetCarIndex(cData.ID);

            //player have enough money Add Car to player cars and subtract money from player.
            this.DropMoneyWithAnimation(cData.Price);
            // Set after DropMoneyWithAnimation so Update counts the button down from the full
            // price.
            m_moneyOnButton = cData.Price;
            this.m_HidePurchaseButtonWithAnimation = true;
            

            GameDataItems.PlayerPurchasedCarData oNewCar = new GameDataItems.PlayerPurchasedCarData();
            oNewCar.CarID = cData.ID;

            m_selectedCar = carIndex;
            SetUserCar(carIndex);
            
            // Saved money drops at once; only the shown amount is animated.
            RGKGameData.PlayerProgress.PlayerMoney -= cData.Price;
            RGKGameData.PlayerProgress.PlayerPurchasedCars.Add(oNewCar);


            // With no series yet, the first series in the table is granted and CheckUnlockedSeries
            // runs so its panels open and its message is queued.
            if (RGKGameData.PlayerProgress.PlayerSeries.Count == 0)
            {
                RGKGameData.PlayerProgress.PlayerSeries.Add(RGKGameData.Series[0]);
                CheckUnlockedSeries();
            }

            SoundManager.PlaySFX("btn_purchase");
            RGKGameData.SaveProgressData();
        }
    }


    /// <summary>
    /// Checks the level first, then money. A level shortfall queues the requirement message with
    /// the needed level; enough money opens a confirm whose Yes runs PurchaseCar.
    /// </summary>
    public void btnPurchaseCarClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameDataItems.CarData oSelectedCar = CheckLevelForPurchase();
        long oSelectedCarUnlockLevel = oSelectedCar.UnlockLevel;
        if (RGKGameData.PlayerProgress.PlayerLevel < oSelectedCarUnlockLevel)
        {
            MessagesData message = GetMessage(eSystemMessages.CarLevelRequirement);
            message.ReplaceString = oSelectedCarUnlockLevel.ToString();
            ShowMessageBox(message);
            return;
        }


        if (CheckMoneyForPurchase())
        {
            ShowConfirm("Are you sure?", "Are you sure to purchase this car?", "PurchaseCar");
        }
        else
        {
            ShowMessageBox("Not Enough FT$!","You dont have enough FT$ to purchase this car!",string.Empty);
        }
    }

    #endregion

    #region Checkers
    /// <summary>
    /// For each car not unlocked by default, adds it to the player's unlocked list once its series
    /// is held and the player level reaches its requirement. Cars already listed are skipped, and
    /// one message is queued however many cars were added.
    /// </summary>
    private void CheckUnlockedCars()
    {

        IEnumerable<CarData> UnlockCars = from CarData in GameDataItems.RGKGameData.Cars
                                          where CarData.Unlocked == false
                                          select CarData;

        bool NewUnlockedCarMesgBoxShown = false;
        foreach (CarData Car in UnlockCars)
        {
            //check series first
            bool SeriesComplate = false;
            var Series = from CSeriesData in GameDataItems.RGKGameData.PlayerProgress.PlayerSeries
                         where CSeriesData.ID == Car.UnlockSeries
                         select CSeriesData;
            if (Series.Count() > 0)
            {
                SeriesComplate = true;
            }

            //check level
            bool LevelComplate = false;
            if (m_PlayerLevel >= Car.UnlockLevel)
            {
                LevelComplate = true;
            }

            if (LevelComplate && SeriesComplate)
            {
                var PlayerUnlockedCars = from PlayerUnlockedCarData in GameDataItems.RGKGameData.PlayerProgress.PlayerUnlockedCars
                                         where PlayerUnlockedCarData.CarID == Car.ID
                                         select PlayerUnlockedCarData;

                if (PlayerUnlockedCars.Count() == 0)
                {
                    NewUnlockedCarMesgBoxShown = true;

                    GameDataItems.PlayerUnlockedCarData oNewCar = new GameDataItems.PlayerUnlockedCarData();
                    oNewCar.CarID = Car.ID;

                    RGKGameData.PlayerProgress.PlayerUnlockedCars.Add(oNewCar);
                    RGKGameData.SaveProgressData();

                }
            }

        }

        if (NewUnlockedCarMesgBoxShown)
        {
            MessagesData message = GetMessage(eSystemMessages.NewCarUnlicked);
            ShowMessageBox(message);
        }
    }
    #endregion

    #region Convert, Color, XP, Message
    /// <summary>
    /// Parses an "R,G,B" string of 0 to 255 values into a color, so "255,128,0" becomes (1, 0.502,
    /// 0). float.Parse uses the current culture.
    /// </summary>
    private Color ConvertColor(string ColorData)
    {
        //convert saved color to Unitys Color
        String[] CData = ColorData.Split(',');

        return new Color(float.Parse(CData[0]) / 255f, float.Parse(CData[1]) / 255f, float.Parse(CData[2]) / 255f);
    }

    /// <summary>
    /// Rebuilds the paint swatches for a car. Old swatches are destroyed, then one template copy
    /// per color is added in reverse order with zindex equal to its color index, and the slide
    /// resets to item 0.
    /// </summary>
    private void PopulateColorsForCar(int CarIndex)
    {
        dfPanel pnlRoot = (dfPanel)m_Panel4CarSelect.Find("pnlCarPaint");
        dfPanel ColorsPanel = (dfPanel)pnlRoot.Find("pnlTouchSlide-Colors");
        dfPanel pnlColorTemplate = (dfPanel)pnlRoot.Find("ColorTemplate");


        TouchSlidePanel slide = ColorsPanel.GetComponent<TouchSlidePanel>();
        foreach (dfControl child in ColorsPanel.Controls)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        slide.UpdateControls();
        slide.updateSlides();

        if (ColorsPanel != null)
        {
            ColorsPanel.SuspendLayout();

            // Starts at the last color, so three colors are created in the order 2, 1, 0.
            int Index = RGKGameData.Cars[CarIndex].CarColors.Count - 1;

            for (int i = Index; i >= 0; i--)
            {
               
                dfPanel pnlColor = (dfPanel)Instantiate(pnlColorTemplate);
                GameDataItems.CarColorData ColorData = RGKGameData.Cars[CarIndex].CarColors[i];
                pnlColor.name = i + "-Color-" + ColorData.Name;
                ColorsPanel.AddControl(pnlColor);
                pnlColor.IsVisible = true;
                pnlColor.BackgroundColor = ConvertColor(ColorData.Color);
                pnlColor.zindex = i;

            }

            slide.activeItem = 0;
            slide.UpdateControls();
            slide.updateSlides();

            ColorsPanel.ResumeLayout();
        }
        else
        {
            Debug.Log("Color Panel Null");
        }
    }
    #endregion

    #region Car Paint

    /// <summary>
    /// Swaps the car screen for the paint screen by hiding the title, back button, options and
    /// showcase panel, then fades the paint panel in with its Show tween.
    /// </summary>
    public void OnShowPainOptionClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfPanel oCarOptions = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");
        dfPanel oCarShowCase = (dfPanel)m_Panel4CarSelect.Find("pnlShowCase");
        dfPanel oCarPaint = (dfPanel)m_Panel4CarSelect.Find("pnlCarPaint");
        dfButton oCtrlBack = (dfButton)m_Panel4CarSelect.Find("btnBack");
        dfLabel oMainTitle = (dfLabel)m_Panel4CarSelect.Find("_lblMainTitle");
        oMainTitle.IsVisible = false;
        oCtrlBack.IsVisible = false;
        oCarOptions.IsVisible = false;
        oCarShowCase.IsVisible = false;
        oCarPaint.Opacity = 0f;
        oCarPaint.IsVisible = true;
        // Swatches are built for the saved current car, which CarPanelSectedIndexChanged set when
        // an owned car was selected.
        PopulateColorsForCar(RGKGameData.PlayerProgress.PlayerCar);
        PlayAnimation(oCarPaint, "Show", true);


    }

    /// <summary>
    /// Restores the car screen controls and replays the owned-car panel's Show tween from zero
    /// opacity. ApplyPaintToCar reuses it to close the paint screen.
    /// </summary>
    public void OnPaintCancelButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfPanel oCarOptions = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");
        dfPanel oCarShowCase = (dfPanel)m_Panel4CarSelect.Find("pnlShowCase");
        dfPanel oCarPaint = (dfPanel)m_Panel4CarSelect.Find("pnlCarPaint");
        dfButton oCtrlBack = (dfButton)m_Panel4CarSelect.Find("btnBack");
        oCtrlBack.IsVisible = true;
        dfLabel oMainTitle = (dfLabel)m_Panel4CarSelect.Find("_lblMainTitle");
        oMainTitle.IsVisible = true;
        oCarPaint.IsVisible = false;
        oCarShowCase.IsVisible = true;
        oCarOptions.Opacity = 0f;

        oCarOptions.IsVisible = true;
        PlayAnimation(oCarOptions, "Show", true);
    }


    /// <summary>
    /// The slide value is used directly as an index into the current car's color list.
    /// </summary>
    public void OnSelectedPaintChaned(object sender, int value)
    {
        ChangeCarColor(ConvertColor(RGKGameData.Cars[RGKGameData.PlayerProgress.PlayerCar].CarColors[value].Color));
    }

    public void ChangeCarColor(Color ShaderColor)
    {
        ChangeCarColor(showcaseCar.transform, ShaderColor);
    }

    /// <summary>
    /// Sets _Color on every material whose shader name contains the vehicle body shader name,
    /// across all child renderers. Reading Renderer.materials gives per-renderer material
    /// instances, so only this showcase is tinted.
    /// </summary>
    private void ChangeCarColor(Transform Root, Color ShaderColor)
    {

        MeshRenderer[] meshes = Root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer oRenderer in meshes)
        {
            if (oRenderer != null)
            {                
                Material[] materials = oRenderer.materials;
                foreach (Material oMaterial in materials)
                {
                    if (oMaterial.shader.name.Contains("RalmeNex/Vehicle/Vehicle Body"))
                    {                        
                        oMaterial.SetColor("_Color", ShaderColor);
                    }
                }
            }
        }
    }



    /// <summary>
    /// Saves the active swatch's color as the player's car color and on the current car's purchase
    /// record, where StartRace reads it, then saves and closes the paint screen.
    /// </summary>
    public void ApplyPaintToCar(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfPanel pnlCarPaint = (dfPanel)m_Panel4CarSelect.Find("pnlCarPaint");
        dfPanel ColorsPanel = (dfPanel)pnlCarPaint.Find("pnlTouchSlide-Colors");
        TouchSlidePanel slide = ColorsPanel.GetComponent<TouchSlidePanel>();
        RGKGameData.PlayerProgress.PlayerCarColor = RGKGameData.Cars[RGKGameData.PlayerProgress.PlayerCar].CarColors[slide.activeItem].Color;

        foreach (PlayerPurchasedCarData purchasedData in RGKGameData.PlayerProgress.PlayerPurchasedCars)
        {
            if (purchasedData.CarID == RGKGameData.Cars[RGKGameData.PlayerProgress.PlayerCar].ID)
            {
                purchasedData.CarColor = RGKGameData.PlayerProgress.PlayerCarColor;
            }
        }
        RGKGameData.SaveProgressData();



        OnPaintCancelButtonClick(control, mouseEvent);
    }
    #endregion

    #region Car Repair        
    /// <summary>
    /// Compares saved money with the cost computed when the car was selected; only then does a
    /// confirm dialog lead to RepairCar.
    /// </summary>
    public void OnRepairButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
    {        
        if (RGKGameData.PlayerProgress.PlayerMoney >= playerCarDataRepairCost)
        {
            ShowConfirm("Confirm Repair", "Are you sure want to repair this car?","RepairCar");        
        }
        else
        {
            ShowMessageBox("Not Enough FT$!","You dont have enough FT$ to repair this car!",string.Empty);
        }
    }

    /// <summary>
    /// Charges the repair and starts the repair animation. Example: cost 500 gives 500 / 50 = 10
    /// steps, so a 0.25 damage falls by 0.025 per step. Saved money drops now; damage and the shown
    /// money fall during the animation, and progress is saved when it ends.
    /// </summary>
    private void RepairCar()
    {
        SoundManager.PlaySFX("btn_repair");
        carRepairStep = (selectedPayerCarPurchaseData.CarDamage / (playerCarDataRepairCost / 50));
        m_moneyOnButton = playerCarDataRepairCost;
        RGKGameData.PlayerProgress.PlayerMoney -= playerCarDataRepairCost;
        RepairWithAnimation(playerCarDataRepairCost);
    }
    #endregion

    #region Messages
    #region How To
    /// <summary>
    /// Runs the action named by a confirm dialog's key; unknown keys do nothing.
    /// </summary>
    private void ProcessMessageBox(string Key)
    {
        switch (Key)
        {
            case "PurchaseCar":
                Debug.Log("Let the car purchase");
                this.PurchaseCar();
                break;
            case "RepairCar":
                this.RepairCar();
                break;
            case "ResetProfile":
                this.ResetProfile();
                break;
            case "ResetData":
                this.ResetData();
                break;
            case "QuitGame":
                this.QuitGame();
                break;

        }       
    }

    /// <summary>
    /// Dismisses a system message. It is marked dismissed so its guards skip it later, any bonus is
    /// paid with the add animation and saved, messages are saved, and LastMessage and
    /// MessageBoxBusy are cleared so the queue can continue.
    /// </summary>
    private void ProcessMessageBox(GameDataItems.MessagesData Message)
    {
        Message.IsDismissed = true;

        if (Message.IsBonus)
        {
            AddMoneyWithAnimation(Message.BonusAmount);
            RGKGameData.SaveProgressData();
        }

        RGKGameData.SaveMessageData();

        LastMessage = null;
        MessageBoxBusy = false;        
    }

    /// <summary>
    /// Shows a plain message with only OK. It writes to the panel directly instead of queueing and
    /// leaves LastMessage unchanged.
    /// </summary>
    private void ShowMessageBox(string Title, string Message, string Key)
    {
        if (m_PanelMessageBox != null)
        {
            dfLabel lblTitle = (dfLabel)m_PanelMessageBox.Find("lblTitle");
            lblTitle.Text = Title;
            dfLabel lblMessage = (dfLabel)m_PanelMessageBox.Find("lblMessage");
            lblMessage.Text = Message;

            dfButton btnOk = (dfButton)m_PanelMessageBox.Find("btnOk");
            btnOk.IsVisible = true;

            dfButton btnYes = (dfButton)m_PanelMessageBox.Find("btnYes");
            btnYes.IsVisible = false;

            dfButton btnNo = (dfButton)m_PanelMessageBox.Find("btnNo");
            btnNo.IsVisible = false;

            dfLabel lblBonus = (dfLabel)m_PanelMessageBox.Find("lblBonus");
            lblBonus.IsVisible = false;            

            m_PanelMessageBox.Show();
            m_PanelMessageBox.zindex = 9999;
            m_PanelMessageBox.Opacity = 1f;
            m_PanelMessageBox.Focus();

            MessageBoxKey = Key;
        }


    }
    #endregion

    #region System Messages

    /// <summary>
    /// Queues a system message; ProcessMessageList shows it on a later frame.
    /// </summary>
    private void ShowMessageBox(MessagesData MessageData)
    {
        MessageList.Add(MessageData);
    }

    /// <summary>
    /// Takes the oldest queued message only when none is on screen and none is in progress.
    /// </summary>
    private void ProcessMessageList()
    {
        if ((LastMessage == null) && (MessageList.Count > 0) && (!MessageBoxBusy))
        {
            MessageBoxBusy = true;
            MessagesData MessageData = MessageList[0];
            MessageList.RemoveAt(0);           
            ShowSystemMessageBox(MessageData);
        }
    }

    /// <summary>
    /// Fills the box from a system message, replacing "%s" with ReplaceString and showing the bonus
    /// amount when the message carries one. It then records the message as LastMessage.
    /// </summary>
    private void ShowSystemMessageBox(GameDataItems.MessagesData MessageData)
    {
        if (m_PanelMessageBox != null)
        {
            dfLabel lblTitle = (dfLabel)m_PanelMessageBox.Find("lblTitle");
            lblTitle.Text = MessageData.MessageTitle;

            dfLabel lblMessage = (dfLabel)m_PanelMessageBox.Find("lblMessage");
            lblMessage.Text = MessageData.Message;

            lblMessage.Text = lblMessage.Text.Replace("%s", MessageData.ReplaceString);

            dfButton btnOk = (dfButton)m_PanelMessageBox.Find("btnOk");
            btnOk.IsVisible = true;

            dfButton btnYes = (dfButton)m_PanelMessageBox.Find("btnYes");
            btnYes.IsVisible = false;

            dfButton btnNo = (dfButton)m_PanelMessageBox.Find("btnNo");
            btnNo.IsVisible = false;

            dfLabel lblBonus = (dfLabel)m_PanelMessageBox.Find("lblBonus");
            lblBonus.IsVisible = false;

            if (MessageData.IsBonus)
            {
                lblBonus.IsVisible = true;
                lblBonus.Text = "FT$" + MessageData.BonusAmount;
            }

            m_PanelMessageBox.Show();
            m_PanelMessageBox.zindex = 9999;
            m_PanelMessageBox.Opacity = 1f;
            m_PanelMessageBox.Focus();

            LastMessage = MessageData;
        }
    }
    #endregion

    #region Confirm Messages
    /// <summary>
    /// Shows a Yes/No dialog and records the key that Yes will run.
    /// </summary>
    private void ShowConfirm(string Title, string Message, string Key)
    {
        if (m_PanelMessageBox != null)
        {
            dfLabel lblTitle = (dfLabel)m_PanelMessageBox.Find("lblTitle");
            lblTitle.Text = Title;
            dfLabel lblMessage = (dfLabel)m_PanelMessageBox.Find("lblMessage");
            lblMessage.Text = Message;

            dfButton btnOk = (dfButton)m_PanelMessageBox.Find("btnOk");
            btnOk.IsVisible = false;

            dfButton btnYes = (dfButton)m_PanelMessageBox.Find("btnYes");
            btnYes.IsVisible = true;

            dfButton btnNo = (dfButton)m_PanelMessageBox.Find("btnNo");
            btnNo.IsVisible = true;

            dfLabel lblBonus = (dfLabel)m_PanelMessageBox.Find("lblBonus");
            lblBonus.IsVisible = false;

            m_PanelMessageBox.Show();
            m_PanelMessageBox.zindex = 9999;
            m_PanelMessageBox.Opacity = 1f;
            m_PanelMessageBox.Focus();

            MessageBoxKey = Key;
        }
    }
    #endregion

    /// <summary>
    /// Hides the box. When a system message was showing, it is dismissed here; the welcome message
    /// first opens the first-car purchase screen.
    /// </summary>
    public void btnMessageBoxOkClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.HideMessageBox();

        if (LastMessage != null)
        {
                // Confirming the welcome message opens the first-car purchase screen.
                if (LastMessage.ID == (int)eSystemMessages.Welcome)
                {
                    btnPurchaseFirstCarClick(null, null);
                }
            this.ProcessMessageBox(LastMessage);
        }

    }

    /// <summary>
    /// Yes runs the stored confirm key when no system message is showing; otherwise it dismisses
    /// that message the same way OK does.
    /// </summary>
    public void btnMessageBoxYesClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.HideMessageBox();

        if (LastMessage == null)
        {
            this.ProcessMessageBox(MessageBoxKey);
        }
        else
        {
            this.ProcessMessageBox(LastMessage);
        }
    }

    /// <summary>
    /// No only hides the box, so the stored key is not run.
    /// </summary>
    public void btnMessageBoxNoClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.HideMessageBox();
    }

    private void HideMessageBox()
    {

        if (m_PanelMessageBox != null)
        {
            m_PanelMessageBox.Hide();
            m_PanelMessageBox.Opacity = 0f;            
        }

    }

    /// <summary>
    /// Looks up a message by enum value; the enum numbers must match MessagesData.ID in
    /// RGKGameData.Messages, and First() throws when no message has that ID.
    /// </summary>
    private MessagesData GetMessage(eSystemMessages SystemMessage)
    {
        int messageID=(int)SystemMessage;
        var MessageData = from MessagesData in RGKGameData.Messages
                          where MessagesData.ID == messageID
                          select MessagesData;

        return MessageData.First();
    }

    private MessagesData GetMessage(int MessageID)
    {

        var MessageData = from MessagesData in RGKGameData.Messages
                          where MessagesData.ID == MessageID
                          select MessagesData;

        return MessageData.First();
    }

    #endregion

    #region Quit



    private void QuitGame()
    {
        Application.Quit();
    }

    #endregion

    #region Championship Panel
    /// <summary>
    /// Moves the event slide one item right, past the standings in slot 0, and hides the clicked
    /// button.
    /// </summary>
    public void btnStartChampionship_OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (EventListPanel != null)
        {
            TouchSlidePanel slide = EventListPanel.GetComponent<TouchSlidePanel>();
            slide.MoveRight();
            control.IsVisible = false;
        }
    }
    #endregion

    #region Animations

    /// <summary>
    /// Plays the first tween group named "Show" on the panel; a panel without one is left as it is.
    /// </summary>
    private void ShowPanelWithTween(dfPanel Panel)
    {
        dfTweenGroup[] oAnimations = Panel.GetComponents<dfTweenGroup>();
        foreach (dfTweenGroup oTween in oAnimations)
        {
            if (oTween.TweenName == "Show")
            {
                oTween.Play();
                break;
            }
        }
    }

    private void HidePanelWithTween(dfPanel Panel)
    {
        dfTweenGroup[] oAnimations = Panel.GetComponents<dfTweenGroup>();
        foreach (dfTweenGroup oTween in oAnimations)
        {
            if (oTween.TweenName == "Hide")
            {
                oTween.Play();
                break;
            }
        }
    }


    /// <summary>
    /// Plays the first tween group with the given name, stopping it first when it is already
    /// playing and StopIfItsPlaying is set so it restarts.
    /// </summary>
    private void PlayAnimation(dfControl ControlToAnimate, string AnimationName, bool StopIfItsPlaying)
    {
        dfTweenGroup[] oAnimations = ControlToAnimate.GetComponents<dfTweenGroup>();
        foreach (dfTweenGroup oTween in oAnimations)
        {
            if (oTween.TweenName == AnimationName)
            {
                if (StopIfItsPlaying && oTween.IsPlaying)
                {
                    oTween.Stop();
                }
                oTween.Play();
                break;
            }
        }
    }

    /// <summary>
    /// True when saved money covers the price of the car on the active slide; false when no car
    /// slide panel is assigned.
    /// </summary>
    private bool CheckMoneyForPurchase()
    {
        bool HasMoneyForTransaction = false;

        if (m_SlidePanelCarSelect != null)
        {
            TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();

            RGKUnlockableCarProperties oCarProperty = oCarSlide.Controls[oCarSlide.activeItem].gameObject.GetComponent<RGKUnlockableCarProperties>();
            CarData cData = oCarProperty.CarData;
            long CarPrice = cData.Price;

            if (RGKGameData.PlayerProgress.PlayerMoney >= CarPrice)
            {
                HasMoneyForTransaction = true;  
            }
         }
         return HasMoneyForTransaction;
        
    }


    /// <summary>
    /// Returns the car on the active slide, or null when no car slide panel is assigned.
    /// </summary>
    private CarData CheckLevelForPurchase()
    {

        if (m_SlidePanelCarSelect != null)
        {
            TouchSlidePanel oCarSlide = m_SlidePanelCarSelect.GetComponent<TouchSlidePanel>();

            RGKUnlockableCarProperties oCarProperty = oCarSlide.Controls[oCarSlide.activeItem].gameObject.GetComponent<RGKUnlockableCarProperties>();
            CarData cData = oCarProperty.CarData;
            

            return cData;
        }
        return null;

    }

    /// <summary>
    /// Captures the current XP and starts the XP count-up in Update.
    /// </summary>
    public void AddXPWithAnimation(long Amount)
    {
        initialXP = PlayerXpOnData;
        m_xpAmount = Amount;
        m_xpAddAnimation = true;
    }

    /// <summary>
    /// Captures the current shown money and starts the money count-down in Update.
    /// </summary>
    public void DropMoneyWithAnimation(long Amount)
    {
        initialMoney = PlayerMoney;
        m_moneyAmount = Amount;
        m_moneyDropAnimation = true;

    }

    public void RepairWithAnimation(long Amount)
    {
        initialMoney = PlayerMoney;
        m_moneyAmount = Amount;
        m_repairAnimation = true;

    }

    /// <summary>
    /// Adds the amount to the stored money at once, then animates the shown money from its captured
    /// value.
    /// </summary>
    public void AddMoneyWithAnimation(long Amount)
    {
        initialMoney = PlayerMoney;
        PlayerMoneyOnData += Amount;
        m_moneyAmount = Amount;
        m_moneyAddAnimation = true;        
    }
    /// <summary>
    /// Makes the owned-car panel visible and plays its Show tween once a purchase animation ends.
    /// </summary>
    private void ShowOwnedCarPanelWithAnimation()
    {
        dfPanel pnlPuchase = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");
        pnlPuchase.IsVisible = true;
        ShowPanelWithTween(pnlPuchase);
    }
    private void HidePurchaseButtonWithAnimation()
    {
        dfPanel pnlPuchase = (dfPanel)m_Panel4CarSelect.Find("pnlCarPurchase");
        HidePanelWithTween(pnlPuchase);
    }

    #endregion
   
    #region New Panel
    /// <summary>
    /// Sets the panel's _lblMainTitle text, or does nothing when the panel has no such child.
    /// </summary>
    private void ChangeMainTitleOfPanel(dfPanel Panel, string Title)
    {
        dfControl ctrl = Panel.Find("_lblMainTitle");
        if (ctrl != null)
        {
            dfLabel lblMainTitle = (dfLabel)ctrl;
            lblMainTitle.Text = Title;
        }
    }


    #endregion

    #region Back Buttons
    
    public void btnBackFromEventPanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HidePanelWithTween(m_panel3StageSelect);        
        ShowPanelWithTween(m_Panel2LevelSelect);
    }

    /// <summary>
    /// Returns to level select when the car screen came from there; any other origin goes to stage
    /// select.
    /// </summary>
    public void btnBackFromCarPanelClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (backPanelFromCarSelect == m_Panel2LevelSelect)
        {
            HidePanelWithTween(m_Panel4CarSelect);        
            ShowPanelWithTween(m_Panel2LevelSelect);          
        }
        else
        {
            HidePanelWithTween(m_Panel4CarSelect);
            ShowPanelWithTween(m_panel3StageSelect);
            backPanelFromCarSelect = m_panel3StageSelect;
        }
    }
    #endregion

    #region OptionsPanel

    /// <summary>
    /// Reacts only to the slider named sliderControlSense and stores the value in the profile when
    /// one is loaded; this method does not save it.
    /// </summary>
    public void SensitivitySliderChanged(dfControl control, float value)
    {
        if (control.name == "sliderControlSense")
        {
            m_controlSensitivity = value;
            if (RGKGameData.PlayerProfile != null)
            {
                RGKGameData.PlayerProfile.SettingsControlSensitivity = value;
            }
        }
    }
    #endregion

    #region Game Menu
    public string GameButtonText
    {
        get
        {
            return m_GameMenuText;
        }
    }

    #endregion

    #region HelpBox
    /// <summary>
    /// Loads the help text and shows the help box. It hides the help button and the level, profile
    /// and background panels, and marks the help message dismissed so Start no longer shows the
    /// button.
    /// </summary>
    public void btnHelpShow_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        
        
        string Content = RGKGameDataHelper.ReadHelpContents(); 
        
        dfRichTextLabel txtHelpMessage = (dfRichTextLabel)m_PanelHelpBox.Find("txtHelpContents");

        txtHelpMessage.Text = Content;

        m_PanelHelpBox.Show();
        m_PanelHelpBox.zindex = 9999;
        m_PanelHelpBox.Opacity = 1f;
        m_PanelHelpBox.Focus();

        dfButton btnHelp = (dfButton)m_Panel2LevelSelect.Find("btnHelp");
        btnHelp.IsVisible = false;
        m_Panel2LevelSelect.IsVisible = false;
        m_PanelProfile.IsVisible = false;
        m_panelBackground.IsVisible = false;
        MessagesData hmessage = GetMessage(eSystemMessages.HelpButton);
        hmessage.IsDismissed = true;
        RGKGameData.SaveMessageData();

    }

    /// <summary>
    /// Hides the help box and restores the panels that btnHelpShow_Click hid.
    /// </summary>
    public void btnHelpClose_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        m_PanelHelpBox.Hide();
        m_PanelHelpBox.zindex = 9999;
        m_PanelHelpBox.Opacity = 0f;
        m_Panel2LevelSelect.IsVisible = true;
        m_PanelProfile.IsVisible = true;
        m_panelBackground.IsVisible = true;
    }
    #endregion

    #region Level Loader
    /// <summary>
    /// Stores the async load so Update can drive LevelLoadProgress from it.
    /// </summary>
    private IEnumerator LoadALevel(String levelName)
    {
        async = Application.LoadLevelAsync(levelName);        
        yield return async;
    }
    
    public void StartRace()
    {

        // The chosen car and its own saved color are copied into the running race info just before loading.
        RGKGameData.RuningRaceInfo.PlayerCar = RGKGameData.PlayerProgress.PlayerCar;
        // The color is reset first so a color from an earlier race is not carried over when no
        // purchase record matches the current car.
        RGKGameData.RuningRaceInfo.PlayerCarColor = "";
        foreach (PlayerPurchasedCarData purchasedData in RGKGameData.PlayerProgress.PlayerPurchasedCars)
        {
            if (purchasedData.CarID == RGKGameData.Cars[RGKGameData.PlayerProgress.PlayerCar].ID)
            {
                RGKGameData.RuningRaceInfo.PlayerCarColor = purchasedData.CarColor;
            }
        }
        // Loads the scene chosen in btnRaceSelected through the loading screen.
        ZenmerexGames.Singleton<LoadingScreen>.instance.Load(m_LevelGoingToLoad);
    }


    /// <summary>
    /// Starts LoadALevel every two seconds for as long as the coroutine runs.
    /// </summary>
    private IEnumerator WaitBeforeLoad()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            StartCoroutine(LoadALevel(m_LevelGoingToLoad));

        }
    }
    #endregion

    #region Running Race Info Getter
    /// <summary>
    /// Numbers are message IDs, matched against MessagesData.ID by GetMessage.
    /// </summary>
    private enum eSystemMessages
    {
        Welcome = 1,
        AmateurUnlocked = 2,
        ProAmUnlocked = 3,
        ProUnlocked = 4,
        LevelUp = 5,
        GameFinished = 6,
        HelpButton = 7,
        NewCarUnlicked = 8,
        CarLevelRequirement = 9,
        ChampInfo = 10,
        Race_PointToPoint = 11,
        Race_Circuit = 12,
        Race_LapKO = 13,
        Race_TimeKO = 14,
        Race_SpeedTrap = 15,
        Race_SpeedHunter = 16,
        race_TotalSpeed=17
    }

    /// <summary>
    /// Queues the help message for the race's type until it is dismissed. Speed-trap races pick a
    /// message by their speed-trap mode, and types without a message queue nothing. Enum.Parse
    /// throws when the stored type string names no enum value.
    /// </summary>
    private void ShowRaceTypeHelper(RGKRaceProperties SelectedRace)
    {
        MessagesData message=null;

        RaceTypeEnum RaceType = (RaceTypeEnum)Enum.Parse(typeof(RaceTypeEnum), SelectedRace.RaceData.RaceTypeEnum);
        switch (RaceType)
        {
            case RaceTypeEnum.Circuit:
                message = GetMessage(eSystemMessages.Race_Circuit);
                break;
            case RaceTypeEnum.PointToPoint:
                message = GetMessage(eSystemMessages.Race_PointToPoint);
                break;
            case RaceTypeEnum.LapKnockout:
                message = GetMessage(eSystemMessages.Race_LapKO);
                break;
            case RaceTypeEnum.TimeKnockout:
                message = GetMessage(eSystemMessages.Race_TimeKO);
                break;
            case RaceTypeEnum.SpeedTrap:
                eSpeedTrapMode SpeedMode = (eSpeedTrapMode)Enum.Parse(typeof(eSpeedTrapMode), SelectedRace.RaceData.RaceSpeedTrapEnum);
                switch (SpeedMode)
                {                                                          
                    case eSpeedTrapMode.BestSingleSpeed:
                        message = GetMessage(eSystemMessages.Race_SpeedTrap);
                        break;
                    case eSpeedTrapMode.BestSpeedWins:
                        message = GetMessage(eSystemMessages.Race_SpeedHunter);
                        break;
                    case eSpeedTrapMode.TotalMeasuredSpeed:
                        message = GetMessage(eSystemMessages.race_TotalSpeed);
                        break;
                }
                break;
        }

        if (message != null && !message.IsDismissed)
        {
            ShowMessageBox(message);
        }

       

    }
    
    /// <summary>
    /// Handles a race button. It shows the race-type help and lists the cars, only the required one
    /// when the race restricts cars. It then switches to the car screen with Race instead of
    /// Continue, fills the upcoming-race panel, and copies the race's settings into RuningRaceInfo
    /// for StartRace and the race scene.
    /// </summary>
    public void btnRaceSelected(dfControl control, dfMouseEventArgs mouseEvent)
    {
        

        RGKRaceProperties RaceProperty = control.GetComponent<RGKRaceProperties>();

        ShowRaceTypeHelper(RaceProperty);

        // In a restricted list the single car is at slide 0, so that index is selected; otherwise
        // the saved current car is.
        if (RaceProperty.RaceData.CarRest)
        {
            PopulateCarList(true, RaceProperty.RaceData.RestCarID, 0);
            CarPanelSectedIndexChanged(control, 0);
        }
        else
        {
            PopulateCarList(false, 0, m_selectedCar);
            CarPanelSectedIndexChanged(control, m_selectedCar);
        }

        HidePanelWithTween(m_panel3StageSelect);
        backPanelFromCarSelect = m_panel3StageSelect;
        ShowPanelWithTween(m_Panel4CarSelect);

        dfPanel pnlCarOwnOptions = (dfPanel)m_Panel4CarSelect.Find("pnlCarOwnedOptions");

        dfButton btnContinueButton = (dfButton)pnlCarOwnOptions.Find("btnContinue");
        btnContinueButton.IsVisible = false;

        dfButton btnRaceButton = (dfButton)pnlCarOwnOptions.Find("btnRace");
        btnRaceButton.IsVisible = true;

        m_pnlUpcoming.IsVisible = true;
        dfLabel lblRaceLaps = (dfLabel)m_pnlUpcoming.Find("lblUpcomingLaps");
        dfLabel lblRaceType = (dfLabel)m_pnlUpcoming.Find("lblUpcomingRaceType");
        dfLabel lblTrackName = (dfLabel)m_pnlUpcoming.Find("lblUpcomingTrackName");
        dfSprite imgMapFull = (dfSprite)m_pnlUpcoming.Find("imgUpcomingMapFull");
        dfSprite imgMapHalf = (dfSprite)m_pnlUpcoming.Find("imgUpcomingMapHalf");

        lblRaceLaps.Text = RaceProperty.RaceData.RaceLaps.ToString();
        lblTrackName.Text = RaceProperty.RaceData.RaceLocation;
        lblRaceType.Text = RaceProperty.RaceData.RaceType;
        imgMapFull.SpriteName = RaceProperty.RaceData.RaceMiniMap;
        imgMapHalf.SpriteName = RaceProperty.RaceData.RaceMiniMap;

        // Only one minimap sprite shows, chosen by RaceMiniMapIsHalf.
        if (RaceProperty.RaceData.RaceMiniMapIsHalf)
        {
            imgMapFull.IsVisible = false;
            imgMapHalf.IsVisible = true;
        }
        else
        {
            imgMapFull.IsVisible = true;
            imgMapHalf.IsVisible = false;
        }
            
            m_LevelGoingToLoad = RaceProperty.RaceData.SceneFile;

   

        // The running-race record is created on first use and then overwritten field by field for
        // each selected race.
        if (RGKGameData.RuningRaceInfo == null)
        {
            RGKGameData.RuningRaceInfo = new RunningRaceData();
        }

        RGKGameData.RuningRaceInfo.GUID = RaceProperty.RaceData.GUID;
        RGKGameData.RuningRaceInfo.TrackData = RaceProperty.TrackData;
        RGKGameData.RuningRaceInfo.RaceData = RaceProperty.RaceData;
        RGKGameData.RuningRaceInfo.EventType = RaceProperty.TrackData.EventType;
        RGKGameData.RuningRaceInfo.SeriesName = GetSeriesName(RaceProperty.TrackData.SeriesID);
        RGKGameData.RuningRaceInfo.SeriesID = RaceProperty.TrackData.SeriesID;
        RGKGameData.RuningRaceInfo.RaceTypeEnum = (RaceTypeEnum)Enum.Parse(typeof(RaceTypeEnum), RaceProperty.RaceData.RaceTypeEnum);
        // The speed-trap mode is parsed only when the race has one.
        if (RaceProperty.RaceData.RaceSpeedTrapEnum != null)
        {
            RGKGameData.RuningRaceInfo.SpeedTrapMode = (eSpeedTrapMode)Enum.Parse(typeof(eSpeedTrapMode), RaceProperty.RaceData.RaceSpeedTrapEnum);
        }            
        RGKGameData.RuningRaceInfo.RaceLaps = RaceProperty.RaceData.RaceLaps;
        RGKGameData.RuningRaceInfo.AI = RaceProperty.RaceData.AI;
        RGKGameData.RuningRaceInfo.AICars = RaceProperty.RaceData.AICar;
        RGKGameData.RuningRaceInfo.TotalRacers = RaceProperty.RaceData.TotalRacers;
        RGKGameData.RuningRaceInfo.ScenePrefab = RaceProperty.RaceData.ScenePrefab;
        RGKGameData.RuningRaceInfo.RaceGoal = RaceProperty.RaceData.RaceGoal;
        RGKGameData.RuningRaceInfo.RaceMiniMap = RaceProperty.RaceData.RaceMiniMap;
        RGKGameData.RuningRaceInfo.RaceMiniMapIsHalf = RaceProperty.RaceData.RaceMiniMapIsHalf;
        RGKGameData.RuningRaceInfo.RaceLocation = RaceProperty.RaceData.RaceLocation;
        RGKGameData.RuningRaceInfo.RaceType = RaceProperty.RaceData.RaceType;
        RGKGameData.RuningRaceInfo.RaceChallange = RaceProperty.TrackData.ChallangeTitle;
        RGKGameData.RuningRaceInfo.CatchupEnabled = RaceProperty.RaceData.CatchupEnabled;
        RGKGameData.RuningRaceInfo.CatchupIn = RaceProperty.RaceData.CatchupIn;
        RGKGameData.RuningRaceInfo.CatchupOut = RaceProperty.RaceData.CatchupOut;
        RGKGameData.RuningRaceInfo.CatchupDrop = RaceProperty.RaceData.CatchupDrop;
        RGKGameData.RuningRaceInfo.Rewards = RaceProperty.RaceData.Rewards;
    }
    /// <summary>
    /// Maps series IDs 1 to 3 to display names; any other ID gives an empty string.
    /// </summary>
    public string GetSeriesName(int SeriesID)
    {
        string SeriesName = string.Empty;
        switch (SeriesID)
        {
            case 1:
                SeriesName = "Amateur Series";
                break;
            case 2:
                SeriesName = "Pro/Am Series";
                break;
            case 3:
                SeriesName = "Pro Series";
                break;
        }
        return SeriesName;
    }
    /// <summary>
    /// The running-race getters return empty or false when no race has been selected yet.
    /// </summary>
    public string RunningRaceLocation
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return string.Empty;
            }
            return RGKGameData.RuningRaceInfo.RaceLocation;
        }
    }
    public string RunningRaceType
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return string.Empty;
            }
            return RGKGameData.RuningRaceInfo.RaceType;
        }
    }

    public string RunningRaceGoal
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return string.Empty;
            }
            return RGKGameData.RuningRaceInfo.RaceGoal;
        }
    }

    public string RunningRaceMap
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return string.Empty;
            }
            return RGKGameData.RuningRaceInfo.RaceMiniMap;
        }
    }

    /// <summary>
    /// Full and half map visibility are opposites, both taken from RaceMiniMapIsHalf.
    /// </summary>
    public bool RunningRaceMapFullVisible
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return false;
            }            
            return RGKGameData.RuningRaceInfo.RaceMiniMapIsHalf ? false : true;
        }
    }

    public bool RunningRaceMapHalfVisible
    {
        get
        {
            if (RGKGameData.RuningRaceInfo == null)
            {
                return false;
            }
            return RGKGameData.RuningRaceInfo.RaceMiniMapIsHalf ? true : false;
        }
    }


    public string RunningRaceChallangeTitle
    {
        get
        {
           if (RGKGameData.RuningRaceInfo == null)
            {
                return string.Empty;
            }
            return RGKGameData.RuningRaceInfo.RaceChallange;
        }
    }

    /// <summary>
    /// Rounds the slider value to a quality level, stores it in the profile when loaded and applies
    /// it. Convert.ToInt32 rounds halves to even, so 2.6 gives 3 and 2.5 gives 2.
    /// </summary>
    public override void GraphicSettingsChanged(dfControl control, float value)
    {
        m_graphQuality = Convert.ToInt32(value);
        if (RGKGameData.PlayerProfile != null)
        {
            RGKGameData.PlayerProfile.SettingsGraphicsQuality = m_graphQuality;
        }
        QualitySettings.SetQualityLevel(m_graphQuality);
    }


    #endregion
}
