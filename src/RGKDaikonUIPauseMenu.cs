/*
 * Runs a race scene's start-up, pause menu and in-race settings. Awake reads the vehicle database
 * and the running race data. Start finds the race manager, camera and touch controller and applies
 * the stored settings (the m_ fields and touchDriveManager come from the base class); in runtime
 * mode InitGameData then builds the venue and the racer list. Once ready2go and
 * RaceManager.IsRaceReady are both true, Update names, colours and damages every registered racer
 * and starts the race a single time. LateUpdate calls PauseGame on escape or the touch back
 * button; PauseGame freezes time, swaps HUD for menu and mutes audio, and UnPauseGame undoes each
 * step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using RacingGameKit;
using RacingGameKit.TouchDrive;
using ZenmerexGames;

/// -------------------------------------------------------------------------------------
/// RGKDaikonUIPauseMenu.cs
/// Daikon version for the pause menu
/// -------------------------------------------------------------------------------------
public class RGKDaikonUIPauseMenu : RGKGameUISettingsBase
{
	// Leave the game and go back to main menu
	public String MainMenuSceneName = "MainMenu";
	/// <summary>
	/// Instantiated by LoadBanner three seconds after Start; the Image found under it is kept
	/// transparent while racing and made opaque while paused.
	/// </summary>
	public GameObject BannerObject;
	
	/// <summary>
	/// Stays null until LoadBanner runs, which is why PauseGame and UnPauseGame check it before
	/// changing its alpha.
	/// </summary>
	private Image banner;
	
	// Root panel for pause menu
	public dfPanel dfPanelPause;
	// Root panel for settings menu
	public dfPanel dfPanelSettings;
	// Root panel for HUD
	public dfPanel dfPanelHud;
	// Panel to show/hide the background
	public dfPanel dfPanelBackground;
    // Loading panel
    public dfPanel dfPanelLoading;
	// Progress bar for loading screen
	public dfProgressBar dfProgressLoading;

	// Records previous timescale so we can restore it after pause
	private float savedTimeScale;
	// Is the game paused or not
	private bool IsPaused;

	// If false it will create a runtime race instance based upon values stored in GameDataItem.RaceData
	// Otherwise it will do nothing and the scene will run in "Edit Race" mode
	public bool TrackEditMode = false;
	
	private bool StartRace;

	// Stores the race manager gameobject
	private Race_Manager RaceManager;
	/// <summary>
	/// Taken from the _RaceManager object; ResultsBlendComplete tells it when the post-race view is
	/// shown.
	/// </summary>
	private RGKDaikonUIHud HudComponent;
	private Race_Audio RaceAudio;
	/// <summary>
	/// A null value means no runtime race was requested, so Awake leaves TrackEditMode as set in
	/// the inspector.
	/// </summary>
	private GameDataItems.RunningRaceData RaceData;
	private GameObject gameCamera;
	private Race_Camera RGKCamera;
	private GUILayer guiLayerOnCamera;
	/// <summary>
	/// AI car ids from RaceData.AICars are looked up with the id minus one, while
	/// RaceData.PlayerCar is used as the index directly.
	/// </summary>
	private GameDataItems.CarModelData[] VehicleData;
	/// <summary>
	/// Set true once the race is configured; Update consumes it to call StartRace a single time and
	/// then clears it.
	/// </summary>
	private bool ready2go = false;
    public GameObject TDMPro;
    /// <summary>
    /// Makes the camera-position preference apply only once, after the camera first has a target.
    /// </summary>
    private bool defaultCamSet = false;
    // Number of taps for Taps event required to show the FPS
    public float iTapCount = 0;
    // Labels
    public dfLabel lblFPS;
    /// <summary>
    /// When set, Update maps its progress (0 to 1) onto the loading bar's 0 to 100 range.
    /// </summary>
    private AsyncOperation async; 

	// Race and post race cameras
	public GameObject RaceCamera;
	/// <summary>
	/// Both camera fields are replaced in Start by a lookup of _GameCamera and
	/// _GameCamera_PostRace, so inspector values are overwritten, with null if the object is not
	/// found.
	/// </summary>
	public GameObject PostRaceCamera;
	// Where the player car is placed after the race
	public GameObject PostRacePlayerCarLocation;
	/// <summary>
	/// Filled in Update when the race starts; ResultsBlendComplete moves this car to the post-race
	/// spot.
	/// </summary>
	private GameObject PlayerCarObject;
	/// <summary>
	/// Their volume follows the FX slider and they are muted while paused; null entries are
	/// skipped.
	/// </summary>
	public AudioSource[] EnviromentAudioSources;
	private RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced PlayerCarEngineAudio;
	/// <summary>
	/// Engine and effects volumes saved by PauseGame and restored by UnPauseGame; the FX slider
	/// also writes them so a resume uses the new slider level.
	/// </summary>
	private float prevEngVal;
	private float prevEngFxVal;
	private DamageFX dmgFXOnPlayer;
	/// <summary>
	/// In the editor the player car's mobile controller is swapped for the human controller; this
	/// flag limits the first pass in Update to once.
	/// </summary>
	private bool SwitchControllerOnce;


	// Start is called just as the script is awoken
	void Awake()
	{
		// Init scene data
		InitData();
		
		// Get reference from _CarsData
		GameObject _MyScripts = GameObject.Find("@RACECONFIG");
		// Without the config object VehicleData stays null and only an error is logged.
		if(_MyScripts != null){
			VehicleModels VehicleDatabase = _MyScripts.GetComponent<VehicleModels>();
			VehicleData = VehicleDatabase.Cars;
		}else{
			Debug.LogError("!!!! VEHICLEDB NOT FOUND !!!!");
		}

		// Get race information
		RaceData = GameDataItems.RGKGameData.RuningRaceInfo;

		// If race data is available the race is created at runtime, not in edit mode
        if (RaceData != null)
        {
	        // Race data being present forces runtime mode even if the inspector enabled edit mode.
	        TrackEditMode = false;
	    }
	}
	
	
	// Use this for initialization
	void Start () {

        RGKBannerManager.Instance.HideAllBanners();
        // The FPS label is found by name under the HUD panel and stays hidden until five taps are
        // counted.
        lblFPS = SearchInChild(dfPanelHud.transform, "lblFPS").GetComponent(typeof(dfLabel)) as dfLabel;
        lblFPS.IsVisible = false;
		
		GameObject _RaceManager = GameObject.Find("_RaceManager");
        SwitchControllerOnce = false;
		if(_RaceManager != null){
			RaceManager = _RaceManager.GetComponent<Race_Manager>();
			HudComponent = _RaceManager.GetComponent<RGKDaikonUIHud>();

			if(RaceManager != null)
            {
				// Runtime mode builds the race from RaceData; edit mode lets Race_Manager init and
				// start itself, and ready2go makes Update call StartRace once.
				if(!TrackEditMode)
				{
					Debug.Log ("Initiating Game From Bridge");
					InitGameData();
				}
	            else
	            {
	                Debug.Log("Track Edit Mode");
	                RaceManager.RaceInitsOnStartup = true;
	                RaceManager.RaceStartsOnStartup = true;
	                ready2go = true;
	            }
			}

		}
		
		// Get Camera
		RaceCamera = GameObject.Find("_GameCamera");
        PostRaceCamera = GameObject.Find("_GameCamera_PostRace");
		// gameCamera doubles as the null check that ChangeShake and ChangeCamLocation use before
		// touching RGKCamera.
		gameCamera = RaceCamera;
        guiLayerOnCamera = gameCamera.GetComponent(typeof(GUILayer)) as GUILayer;

		RGKCamera  = gameCamera.GetComponent<Race_Camera>();
		
		// Change Shake
		ChangeShake();

        // Touch Drive Pro
        TDMPro = GameObject.Find("_TouchDriveProManager");

        if(TDMPro == null)
        {
            // Falls back to the alternative touch manager name when the default one is absent.
            TDMPro = GameObject.Find("_TouchDriveProManager-Daikon");
        }

		if(TDMPro!=null)
		{
			touchDriveManager = TDMPro.GetComponent(typeof(RacingGameKit.TouchDrive.iRGKTDM)) as iRGKTDM;

			if (touchDriveManager != null)
			{
                // Higher stored sensitivity gives a lower steering value: 0 maps to 100, 500 maps
                // to 100 - 50 = 50.
                touchDriveManager.SteeringSensitivity = 100f - (this.m_controlSensitivity / 10f);
			    ChangeController();
                
			}

		}else{
			Debug.Log("TouchDrivePro Not found!");
		}


		// set controller
		dfPanel controlsSlide = (dfPanel) dfPanelSettings.Find("touchSlide-Controls");
		// Syncs the settings panel's control picker with the stored m_selectedControl.
		if (controlsSlide != null)
		{
			TouchSlidePanel TouchSlidePanel = controlsSlide.GetComponent<TouchSlidePanel>();
			if (TouchSlidePanel != null)
			{
				TouchSlidePanel.SetSelectedItem(this.m_selectedControl);
			}
		}

		// Set audio
		
		if(RaceManager != null){
			RaceAudio = RaceManager.transform.GetComponent(typeof(Race_Audio)) as Race_Audio;
			
			if(RaceAudio != null){
				// Settings are stored on a 0 to 100 scale and Race_Audio takes 0 to 1, so 80
				// becomes 0.8.
				RaceAudio.BackgroundMusicVolume = this.m_audioMusic / 100f;
				RaceAudio.EffectsSoundVolume = this.m_audioFx / 100f;
			}
		}

		// Set particles
		EnableParticles(m_graphParticles);

		// Hide pause panel and background
		this.dfPanelBackground.IsVisible = false;
		this.dfPanelBackground.Opacity = 0f;
		this.dfPanelHud.IsVisible = true;
		this.dfPanelHud.Opacity = 1f;

		// Start audio
		SetSoundManagerProperties(true, this.m_audioFx);
		// The bool picks the channel: true is paired with the effects level, false with the music
		// level.
		SetSoundManagerProperties(false, this.m_audioMusic);

        // Any SoundManager exception is swallowed so Start can finish; the music is chosen by the
        // loaded level's name.
        try
        {
            SoundManager.StopMusicImmediately();
            SoundManager.PlayConnection(Application.loadedLevelName);
        }
        catch (Exception)
        {

        }

        //banner
        Invoke("LoadBanner",3);
	}

    /// <summary>
    /// Scheduled by Invoke three seconds after Start; the banner's Image starts fully transparent
    /// and is only revealed by PauseGame.
    /// </summary>
    void LoadBanner()
    {
           GameObject newBanner = (GameObject)GameObject.Instantiate(BannerObject);
           banner = newBanner.GetComponentInChildren<Image>();

        if (banner != null)
            banner.color = new Color(1, 1, 1, 0);   
    }
	
	// Graphic settings changed
	public override void GraphicSettingsChanged(dfControl control, float value)
	{
		// The slider value is truncated to an int quality level, saved to the profile when one
		// exists, then applied.
		this.m_graphQuality = Convert.ToInt32(value);

		if(GameDataItems.RGKGameData.PlayerProfile != null){
			GameDataItems.RGKGameData.PlayerProfile.SettingsGraphicsQuality = m_graphQuality;
		}

		// set quality
		QualitySettings.SetQualityLevel(this.m_graphQuality);
	}


	/// <summary>
	/// Loads the venue prefab from Resources by RaceData.ScenePrefab, finds its named children,
	/// configures Race_Manager, fills AIRacerPrefab and calls InitRace; needs RaceManager, RaceData
	/// and VehicleData to be set.
	/// </summary>
	private void InitGameData()
	{

		GameObject RaceVenue = (GameObject) Instantiate(Resources.Load(RaceData.ScenePrefab.ToString(),typeof(GameObject)) as GameObject);
		
		// Set Waypoints
		Transform waypointsChild = RaceVenue.transform.FindChild("_WayPoints");
		// _WayPoints, _SpawnPoints and _StartPoint are used without null checks below, while
		// finish, checkpoints and checkpoint ads are optional.
		Transform spawnPointsChild = RaceVenue.transform.FindChild("_SpawnPoints");
		Transform startPointChild = RaceVenue.transform.FindChild("_StartPoint");
		Transform finishPointChild = RaceVenue.transform.FindChild("_FinishPoint");
		Transform checkPointChild = RaceVenue.transform.FindChild("_CheckPoints");
		Transform checkPointAdsChild = RaceVenue.transform.FindChild("_CheckPointAds");
		
		RaceManager.AiSpawnMode = eAISpawnMode.eAIsSpawn2Start;
		RaceManager.AiNamingMode = eAINamingMode.eNameFromProvider;
		RaceManager.AiSpawnOrder = eAISpawnOrder.eAIsSpawnReverse;
		
		RaceManager.Waypoints = waypointsChild.gameObject;
		
		// Set spawn/start/finish points
		RaceManager.SpawnPoints = spawnPointsChild.gameObject;
		RaceManager.StartPoint = startPointChild.gameObject;
		
		// Ad checkpoints start disabled and are turned back on only for speed trap races not in
		// BestSpeedWins mode.
		if(checkPointAdsChild != null){
			checkPointAdsChild.gameObject.SetActive(false);
		}
		
		if(finishPointChild != null){
			RaceManager.FinishPoint = finishPointChild.gameObject;
		}else{
			// With no finish point the start point is also used as the finish.
			RaceManager.FinishPoint = startPointChild.gameObject;
		}
		
		if(checkPointChild != null){
			RaceManager.CheckPoints = checkPointChild.gameObject;
		}

		RaceManager.TimerCountdownFrom = 3;
		RaceManager.RaceType = RaceData.RaceTypeEnum;
		
		// If raceType is SpeedTrap then set checkPoints to display ProSpeedTrap detail
		if (RaceData.RaceTypeEnum == RaceTypeEnum.SpeedTrap){
			RaceManager.SpeedTrapMode = RaceData.SpeedTrapMode;
			// Activate ad SpeedTraps
			if (RaceData.SpeedTrapMode != eSpeedTrapMode.BestSpeedWins && checkPointAdsChild != null){
				checkPointAdsChild.gameObject.SetActive(true);
			}
			if (checkPointChild != null){
				// Every CheckPointItem under _CheckPoints is switched to a speed trap for this
				// race type.
				Component[] allCheckpoints = checkPointChild.gameObject.GetComponentsInChildren(typeof(CheckPointItem));
				foreach (Component checkPoint in allCheckpoints){
					CheckPointItem _CheckPoint = (CheckPointItem) checkPoint;
					_CheckPoint.ItemType = RacingGameKit.eCheckpointItemType.eIsSpeedTrap;
				}
			}
		}


		RaceManager.RaceLaps = RaceData.RaceLaps;
		RaceManager.TotalRacers = RaceData.TotalRacers;
		RaceManager.EnableCatchup = RaceData.CatchupEnabled;
		RaceManager.OverrideAICatchupSettings = true;
		RaceManager.CatchupInDistance = RaceData.CatchupIn;
		RaceManager.CatchupOutDistance = RaceData.CatchupOut;
		RaceManager.CatchupPerformanceDrop = RaceData.CatchupDrop;
		
		
		// ############################
		// RACE MANAGER
		// ############################
		RaceManager.StopRaceOnPlayerFinish = true;
		
		
		
		RaceManager.AiNamingMode = eAINamingMode.eNameFromProvider;
		RaceManager.TimeKOStart = 30;
		RaceManager.TimeKOEach = 20;
		
		// Set up cars for AI
		char[] delimiters = {','};
		// AI and AICars are parallel comma lists of 1-based ids; with AI "3,1" and AICars "2,5"
		// the first AI racer gets VehicleData[1] and AIs[2]; AICars needs at least as many entries
		// as AI.
		string[] AIArray = RaceData.AI.Split(delimiters);
		string[] CarArray = RaceData.AICars.Split(delimiters);
		
		int numAi = AIArray.Length;
		// One slot per AI plus one for the player, who takes the last index: two AIs give a length
		// of 3 with the player at index 2.
		AddRacersToRaceManager(numAi+1);
		for (int i = 0;i < numAi;i++){
			RaceManager.AIRacerPrefab[i] = VehicleData[System.Convert.ToInt16(CarArray[i])-1].AiPrefab;
			// This sets AiData on the prefab's component; Update assigns it again on the spawned
			// racers.
			AiIdentitiy ai = RaceManager.AIRacerPrefab[i].GetComponent<AiIdentitiy>();
			ai.AiData = GameDataItems.RGKGameData.AIs[System.Convert.ToInt16(AIArray[i])-1];
		}

		// PlayerCar is used as a 0-based index, unlike the AI ids above.
		RaceManager.AIRacerPrefab[numAi] = VehicleData[RaceData.PlayerCar].PlayerPrefab;
        RaceManager.InitRace();
		ready2go = true;
	}
	
	
	// Update is called once per frame
	void Update () {

        // Change camera motion once on creation only
        if (RGKCamera != null && defaultCamSet == false)
        {
            // The camera preference is applied only once the camera has a target to follow.
            if(RGKCamera.target_cache!=null)
            {
                ChangeCamLocation();
                defaultCamSet = true;
            }
        }

        // Runs on the first frame even if no racer is registered yet; the same swap is repeated at
        // race start below.
        if (Application.isEditor && !SwitchControllerOnce)
        {
            foreach (Racer_Detail RacerDetail in RaceManager.RegisteredRacers)
            {
                if (RacerDetail.IsPlayer)
                {
                    var mobileControl = RacerDetail.RacerObject.GetComponent<RacingGameKit.RGKCar.CarControllers.RGKCar_C2_MobileRace>();

                    if (mobileControl != null)
                    {
                        mobileControl.enabled = false;
                    }

                    var humanControl = RacerDetail.RacerObject.GetComponent<RacingGameKit.RGKCar.CarControllers.RGKCar_C2_Human>();

                    if (humanControl != null)
                    {
                        humanControl.enabled = true;
                    }

                }
            }
            SwitchControllerOnce = true;
        }

		// Runs once per race, since ready2go is cleared right after StartRace.
		if (ready2go == true && RaceManager.IsRaceReady == true && !TrackEditMode) {
			
			int aiCounter = 0;
			// The n-th non-player racer in RegisteredRacers receives the n-th id from RaceData.AI.
			string[] AIArray = RaceData.AI.Split(',');

            foreach (Racer_Detail RacerDetail in RaceManager.RegisteredRacers)
            {
                if (RacerDetail.IsPlayer)
                {
                    PlayerCarObject = RacerDetail.RacerObject;
                    PlayerCarEngineAudio =  (PlayerCarObject.GetComponent(typeof(RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced)) as RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced);

                    // Apply damage
                    float playerDamage = 0f;

                    // Damage comes from the purchased-car entry whose id matches the current car;
                    // the last match wins and it stays 0 if none match.
                    foreach (GameDataItems.PlayerPurchasedCarData purchasedCar in GameDataItems.RGKGameData.PlayerProgress.PlayerPurchasedCars)
                    {
                        if (purchasedCar.CarID == GameDataItems.RGKGameData.Cars[GameDataItems.RGKGameData.PlayerProgress.PlayerCar].ID)
                        {
                            playerDamage = purchasedCar.CarDamage;
                        }
                    }
                    dmgFXOnPlayer = RacerDetail.RacerObject.GetComponent<DamageFX>();

                    if (playerDamage > 0)
                    {
                        // Damage is a fraction taken off 100 health: 0.25 gives 100 - 25 = 75;
                        // nothing is applied when damage is 0.
                        dmgFXOnPlayer.Health.VehicleHealth = 100 - playerDamage * 100;
                        ChangeCarDamage(RacerDetail.RacerObject.transform, playerDamage);
                    }


                    if (Application.isEditor)
                    {
                        var mobileControl = RacerDetail.RacerObject.GetComponent<RacingGameKit.RGKCar.CarControllers.RGKCar_C2_MobileRace>();

                        if (mobileControl != null)
                        {
                            mobileControl.enabled = false;
                        }

                        var humanControl = RacerDetail.RacerObject.GetComponent<RacingGameKit.RGKCar.CarControllers.RGKCar_C2_Human>();

                        if (humanControl != null)
                        {
                            humanControl.enabled = true;
                        }

                    }

                    // The colour string is "r,g,b" in 0 to 255, converted by ConvertColor.
                    if (!string.IsNullOrEmpty(RaceData.PlayerCarColor))
                    {
                        ChangeCarColor(RacerDetail.RacerObject.transform, ConvertColor(RaceData.PlayerCarColor));
                    }

                    // The player's name is written both to the car's Racer_Register and to the
                    // race manager's record.
                    var playerData = RacerDetail.RacerObject.GetComponent<Racer_Register>();
                    playerData.RacerName = GameDataItems.RGKGameData.PlayerProfile.PlayerName;
                    playerData.IsPlayer = true;

                    RacerDetail.RacerName = GameDataItems.RGKGameData.PlayerProfile.PlayerName;


                }
                else
                {
                    AiIdentitiy ai = RacerDetail.RacerObject.GetComponent<AiIdentitiy>();
                    var aiCompData = RacerDetail.RacerObject.GetComponent<Racer_Register>();
                    ai.AiData = GameDataItems.RGKGameData.AIs[System.Convert.ToInt16(AIArray[aiCounter]) - 1]; 

                    aiCompData.RacerName = ai.AiData.Name;
                    RacerDetail.RacerName = ai.AiData.Name;
                    // The AI data is kept on the racer record along with its name.
                    RacerDetail.RacerMiscObject = ai.AiData;

                    ChangeCarColor(RacerDetail.RacerObject.transform, ConvertColor(ai.AiData.Color));

                    aiCounter++;
                }
            }

            // Re-applies the FX volume now that the player's engine audio and DamageFX exist,
            // using the string overload.
            this.AudioSliderChanged("sliderFXVolume", this.m_audioFx);
			RaceManager.StartRace();
			ready2go = false;


		}

        // Track Editor go
        if (TrackEditMode && ready2go)
        {
            RaceManager.StartRace();
            ready2go = false;
        }

        if (dfProgressLoading!=null && async!=null)
        {
           dfProgressLoading.Value=async.progress*100;
        }

        // Five taps on TapButtonOnClick reveal the FPS label; nothing here hides it again.
        if (iTapCount >= 5f)
        {
           lblFPS.IsVisible = true;
        }
	}

    /// <summary>
    /// After the base refresh, re-applies controller layout, particles, shake and camera position
    /// from the updated fields.
    /// </summary>
    public override void UpdateOptionsData()
    {
        base.UpdateOptionsData();
        ChangeController();
        // Set particles
        EnableParticles(m_graphParticles);
		// Change Shake
		ChangeShake();
        // Cam Pos
        ChangeCamLocation();
    }

	// Used to change CAM Shake preferences
	public void ChangeShake()
	{
		
		// gameCamera is tested but RGKCamera is used, as both come from the same object in Start.
		if(gameCamera !=null){
			RGKCamera.ShakeSettings.ShakeOnStart = m_graphShake;
			RGKCamera.ShakeSettings.ShakeOnHighspeed = m_graphShake;
		}
	}
	
	// Used to change CAM POS preferences
	private void ChangeCamLocation()
	{
		if(gameCamera !=null){
			// Positions 1 to 3 select chase-close, hood and dashboard; any other value, such as 0,
			// leaves the camera as it is.
			switch(Convert.ToInt16(this.m_graphCamPos)){
            case 1:
                RGKCamera.SetCameraPosition(eCameraLocation.eProChaseClose);
				break;
			case 2:
                RGKCamera.SetCameraPosition(eCameraLocation.eProHood);
				break;
			case 3:
                RGKCamera.SetCameraPosition(eCameraLocation.eProDashboard);
				break;
			}
			
		}
	}
	
		// Audio settings changed
	public override void AudioSliderChanged(dfControl control, float value)
	{
		// Forwards by control name so Update can reuse the string overload without a dfControl.
		AudioSliderChanged(control.name, value);
	}
	private void AudioSliderChanged(string controlName, float value)
	{
		// FX values are 0 to 100 and are divided by 100 for environment, race, engine, effects and
		// impact audio; prevEng values are overwritten so unpausing restores the new level.
		if(controlName == "sliderFXVolume"){
			this.m_audioFx = value;
			SetSoundManagerProperties(true, value);
			
			ChangeEnviromentAudioSourceVolume(value / 100);
			
			// Cars
			if(RaceAudio != null){
				RaceAudio.EffectsSoundVolume = value / 100;
			}
			if(PlayerCarEngineAudio != null){
				PlayerCarEngineAudio.EffectsVolume = this.m_audioFx / 100;
				PlayerCarEngineAudio.EngineVolume = this.m_audioFx / 100;
				prevEngFxVal = this.m_audioFx / 100;
				prevEngVal = this.m_audioFx / 100;
				PlayerCarEngineAudio.UpdateEffectsVolume(this.m_audioFx / 100);
				PlayerCarEngineAudio.UpdateEngineVolume(this.m_audioFx / 100);
			}
			
			if(dmgFXOnPlayer != null){
				dmgFXOnPlayer.UpdateImpactSoundsVolume(this.m_audioFx / 100);
			}

		}
		if(controlName == "sliderMusicVolume"){
			this.m_audioMusic = value;
			SetSoundManagerProperties(false, value);
			
			if(RaceAudio != null){
				RaceAudio.BackgroundMusicVolume = value / 100;
			}
		}
	}
	
	void LateUpdate ()
	{
		// The touch back button is touch item index 10.
		bool defaultBackButton = false;

		if(touchDriveManager!=null)
		{
			// Re-applied every frame, keeping steering in line with m_controlSensitivity.
			touchDriveManager.SteeringSensitivity = 100f - (this.m_controlSensitivity / 10f);

			if(touchDriveManager.TouchItems[10]!=null)
			{
				defaultBackButton = touchDriveManager.TouchItems[10].IsPressed;
			}
		}

		// Only pausing is handled here; resuming goes through UnPauseGame.
		if (!IsPaused)
		{
			if(Input.GetKeyUp("escape") || defaultBackButton)
			{
				PauseGame();
			}
		}
	}
	
	/// <summary>
	/// Shows the pause menu, hides HUD and GUI layer, freezes time, mutes player and environment
	/// audio and shows the banner.
	/// </summary>
	public void PauseGame(){

		Debug.Log("Pausing Game");
		
		// Set paused variables
		IsPaused = true;

		// Reveal pause menu
		this.dfPanelBackground.IsVisible = true;
		this.dfPanelBackground.Opacity = 1f;
		this.dfPanelPause.IsVisible = true;
		this.dfPanelPause.Opacity = 1f;
		
		// Hide HUD
		this.dfPanelHud.Opacity = 0f;
		this.dfPanelHud.IsVisible = false;
	
		if(guiLayerOnCamera != null){
			guiLayerOnCamera.enabled = false;
		}
		
		// Halt game time
		savedTimeScale = Time.timeScale;
		// The current scale is saved before it is set to 0; LateUpdate's IsPaused check keeps a
		// second call from saving 0.
		Time.timeScale = 0;
		
		// Mute audio
		if(PlayerCarEngineAudio != null){
			// Volumes are saved before zeroing so UnPauseGame can restore them.
			prevEngVal = PlayerCarEngineAudio.EngineVolume;
			prevEngFxVal = PlayerCarEngineAudio.EffectsVolume;		
			PlayerCarEngineAudio.EngineVolume = 0;
			PlayerCarEngineAudio.EffectsVolume = 0;
			PlayerCarEngineAudio.UpdateEffectsVolume(0);
			PlayerCarEngineAudio.MuteEngine(true);
			PlayerCarEngineAudio.MuteEffects(true);
		}
		MuteEnviromentAudioSources(true);
        if (banner != null)
            banner.color = new Color(1, 1, 1, 1);



	}
	
	/// <summary>
	/// Reverses PauseGame step by step and hides all banners again.
	/// </summary>
	public void UnPauseGame()
	{
	
		Debug.Log("Resuming Game");
		
		IsPaused = false;

        RGKBannerManager.Instance.HideAllBanners();

        dfPanelPause.IsVisible = false;
		this.dfPanelBackground.IsVisible = false;
		this.dfPanelBackground.Opacity = 0f;
		this.dfPanelHud.Opacity = 1f;
		this.dfPanelHud.IsVisible = true;
		
		// Restores the scale saved by PauseGame.
		Time.timeScale = savedTimeScale;
			
		if(guiLayerOnCamera != null){
			guiLayerOnCamera.enabled = true;
		}

		// Un- Mute audio
		if(PlayerCarEngineAudio != null)
        {
			PlayerCarEngineAudio.EngineVolume = prevEngVal;
			PlayerCarEngineAudio.EffectsVolume = prevEngFxVal;
			PlayerCarEngineAudio.UpdateEffectsVolume(prevEngFxVal);
			PlayerCarEngineAudio.MuteEngine(false);
			PlayerCarEngineAudio.MuteEffects(false);
		}
		MuteEnviromentAudioSources(false);

        if (banner != null)
            banner.color = new Color(1, 1, 1, 0);

	}

    /// <summary>
    /// Only the control named sliderControlSense is handled; its value is stored both here and in
    /// the player profile.
    /// </summary>
    public void SensitivitySliderChanged(dfControl control, float value)
    {
        if (control.name == "sliderControlSense")
        {
            this.m_controlSensitivity = value;

            if(touchDriveManager!=null)
            touchDriveManager.SteeringSensitivity = 100f - (this.m_controlSensitivity/10f);

            GameDataItems.RGKGameData.PlayerProfile.SettingsControlSensitivity = value;
        }

       
    }

    // Change Controller
    private void ChangeController()
    {
        // m_selectedControl 0 to 7 maps to a template id and side flip; pairs 1/2, 3/4 and 5/6
        // share a template and differ only in FlipPositions; other values change nothing.
        if (touchDriveManager != null)
        {
            switch (m_selectedControl)
            {
                case 0:
                    touchDriveManager.FlipPositions = false;
                    touchDriveManager.SwitchTemplate(10);
                    break;
                case 1:
                    //slider
                    touchDriveManager.FlipPositions = false;
                    touchDriveManager.SwitchTemplate(20);
                    break;
                case 2:
                    //slider
                    touchDriveManager.FlipPositions = true;
                    touchDriveManager.SwitchTemplate(20);
                    break;
                case 3:
                    //steering
                    touchDriveManager.FlipPositions = false;
                    touchDriveManager.SwitchTemplate(12);
                    break;
                case 4:
                    //steering
                    touchDriveManager.FlipPositions = true;
                    touchDriveManager.SwitchTemplate(12);
                    break;
                case 5:
                    touchDriveManager.FlipPositions = false;
                    touchDriveManager.SwitchTemplate(23);
                    break;
                case 6:
                    touchDriveManager.FlipPositions = true;
                    touchDriveManager.SwitchTemplate(23);
                    break;
                case 7:
                    //all touch
                    touchDriveManager.FlipPositions = false;
                    touchDriveManager.SwitchTemplate(11);
                    break;
            }
        }

    }

	// Restart current scene
	public void RestartScene()
	{
		// Unpausing first restores Time.timeScale, which Unity keeps across scene loads.
		UnPauseGame();
        Singleton<LoadingScreen>.instance.Load(Application.loadedLevelName);
	}
	
	// Restart current scene
	public void RestartSceneFromResults()
	{
        // No pause state to undo when coming from the results screen.
        Singleton<LoadingScreen>.instance.Load(Application.loadedLevelName);
	}
	
	// Leave race and go to main menu
	public void LeaveRaceFromResults()
	{
		// The FromGame flag is set before the main menu loads.
		GameDataItems.RGKGameData.FromGame = true;

        Singleton<LoadingScreen>.instance.Load(this.MainMenuSceneName);

	}

	// Leave race and go to main menu
	public void LeaveRace()
	{
        GameDataItems.RGKGameData.FromGame = true;
        UnPauseGame();
        Singleton<LoadingScreen>.instance.Load(this.MainMenuSceneName);
	}


    /// <summary>
    /// zindex 999 puts the loading panel over the other panels.
    /// </summary>
    private void ShowLoadingPanel()
    {
        this.dfPanelPause.IsVisible = false;
        this.dfPanelLoading.IsVisible = true;
        this.dfPanelLoading.Opacity = 1f;
        dfPanelLoading.zindex = 999;
    }

    public void TapButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        iTapCount ++;
    }

	private void ChangeEnviromentAudioSourceVolume(float Value)
	{
		// Null entries are skipped, and any source not playing is started, so setting the FX
		// volume also starts environment audio.
		if(EnviromentAudioSources.Length > 0){
			foreach( AudioSource enviromentAudioSource in EnviromentAudioSources )
			{
				if(enviromentAudioSource == null) continue;
				enviromentAudioSource.volume = Value;
				if(enviromentAudioSource.isPlaying == false){
					enviromentAudioSource.Play();
				}
			}
		}
	}
	
	private void MuteEnviromentAudioSources(bool Mute)
	{
		if(EnviromentAudioSources.Length > 0){
			foreach( AudioSource enviromentAudioSource in EnviromentAudioSources )
			{
				if(enviromentAudioSource == null) continue;
				enviromentAudioSource.mute = Mute;
			}
		}
	}
	
	/// <summary>
	/// Grows AIRacerPrefab to Amount, keeping existing entries at the front; the existing array
	/// must not be longer than Amount or CopyTo throws.
	/// </summary>
	private void AddRacersToRaceManager (int Amount){
		GameObject[] newAIRacerPrefab = new GameObject[Amount];
		RaceManager.AIRacerPrefab.CopyTo(newAIRacerPrefab,0);
		RaceManager.AIRacerPrefab = newAIRacerPrefab;
	}

	private void ChangeCarColor(Transform Root, Color ShaderColor)
	{
		// Only materials whose shader name contains the vehicle body path get the new _Color;
		// renderer.materials returns per-renderer material instances.
		MeshRenderer[] shaders = Root.transform.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer child in shaders){
			if (child != null){
				Material[] materials = child.materials;
				foreach (Material material in materials){
					if (material.shader.name.Contains("RalmeNex/Vehicle/Vehicle Body")){
						material.SetColor("_Color", ShaderColor);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// "255,128,0" gives (1, 0.502, 0) with alpha 1; the string needs at least three
	/// comma-separated numbers.
	/// </summary>
	private UnityEngine.Color ConvertColor(string ColorData)
	{
		string[] ColorString = ColorData.Split(',');
		return new Color((float.Parse(ColorString[0]))/255,(float.Parse(ColorString[1]))/255,(float.Parse(ColorString[2]))/255);
	}
	
	// Menu settings changed
	private void EnableParticles(Boolean IsEnabled){
		// Affects only legacy ParticleRenderer components present in the scene at call time.
		ParticleRenderer[] particles = FindObjectsOfType(typeof(ParticleRenderer)) as ParticleRenderer[];
		foreach(ParticleRenderer particle in particles){
			particle.enabled = IsEnabled;
		}
	}

	
	// Block blend complete
	public void ResultsBlendComplete(dfTweenPlayableBase sender)
	{
		// Disables every camera under the race camera, enables the post-race camera, then parks
		// the player car, zeros its audio and notifies the HUD.
		if(RaceCamera != null && PostRaceCamera != null)
        {
			Camera _RaceCamera = RaceCamera.GetComponent<Camera>();
            Component[] cams = RaceCamera.transform.GetComponentsInChildren(typeof(Camera));
			
			foreach (Component cam in cams){
				Camera camera = (Camera) cam;

                camera.enabled = false;
            }
            
            _RaceCamera.enabled = false;
			
			Camera _PostRaceCamera = PostRaceCamera.GetComponent<Camera>();
			_PostRaceCamera.enabled = true;
		}else{
			Debug.Log("POST RACE CAMERA NOT ASSIGNED!");
		}
		
		// Position player car at PostAdvance position
		if(PostRacePlayerCarLocation != null)
        {
			PlayerCarObject.transform.position = PostRacePlayerCarLocation.transform.position;
			PlayerCarObject.transform.rotation = PostRacePlayerCarLocation.transform.rotation;
			// Position is frozen so the car stays at the post-race spot.
			PlayerCarObject.rigidbody.constraints = RigidbodyConstraints.FreezePosition;
		}
		
		// Set audio volume to zero
		if(PlayerCarObject != null){
			RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced carAudio = (PlayerCarObject.GetComponent(typeof(RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced)) as RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced);
			
			// Zeroes the volume fields directly, without the Update or Mute calls used by
			// PauseGame.
			carAudio.EffectsVolume = 0;
			carAudio.EngineVolume = 0;
			
		}

		this.HudComponent.OnPostRaceDisplayed(sender);
	}
	
	
	// Used to get the name of the city/location for this run (i.e.: San Francisco) for display on UI
	public string RunningRaceLocation{
		get{
			// All the running-race properties return an empty string or false when no race info
			// exists.
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return string.Empty;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceLocation;
		}
	}
	
	// Used to get the race type (i.e.: RACE, CIRCUIT, SPEED TRAP) for this run for display on UI
	public string RunningRaceType{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return string.Empty;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceType;
		}
	}
	
	// Used to get the race goal for this run for display on UI
	public string RunningRaceGoal{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return string.Empty;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceGoal;
		}
	}
	
	// Used to get the minimap image
	public string RunningRaceMap{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return string.Empty;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceMiniMap;
		}
	}
	
	// Used to set size of the map
	public bool RunningRaceMapFullVisible{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return false;
			}
			
			// Full and Half are always opposites, except that both are false when no race info
			// exists.
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceMiniMapIsHalf ? false : true;
		}
	}
	
	// Used to set size of the map
	public bool RunningRaceMapHalfVisible{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return false;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceMiniMapIsHalf ? true : false;
		}
	}
	
	// Used to show challange name when race is over
	public string RunningRaceChallangeTitle{
		get{
			if (GameDataItems.RGKGameData.RuningRaceInfo == null){
				return string.Empty;
			}
			
			return GameDataItems.RGKGameData.RuningRaceInfo.RaceChallange;
		}
	}

    // Series name (Career mode only!)
    public string RunningRaceSeries
    {
        get
        {
            // A null series name also yields an empty string.
            if (GameDataItems.RGKGameData.RuningRaceInfo == null || GameDataItems.RGKGameData.RuningRaceInfo.SeriesName == null)
            {
                return string.Empty;
            }

            return GameDataItems.RGKGameData.RuningRaceInfo.SeriesName;
        }
    }

 

   
}
