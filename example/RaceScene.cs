/*
 * Builds the race scene: car models, three track prefabs, a banner prefab, cameras, touch drive,
 * the pause menu, HUD, post-race results and the minimap. Created panels are stored in the fields
 * of RGKDaikonUIPauseMenu and RGKDaikonUIHud, and some panels are shared by both. PropertyBinding
 * copies the pause menu's running-race properties into labels and map sprites each LateUpdate.
 * PostRaceCarLocation is created before the pause menu looks it up by name, and templates go under
 * a deactivated Templates node as in the main menu.
 */
using RacingGameKit;
using RacingGameKit.TouchDrive;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The race scene that the races' SceneFile names: race manager, HUD, pause menu, cameras, touch
/// drive, minimap and post-race place, plus the track and banner prefabs the race loads.
/// </summary>
public static class RaceScene
{
    public const string Name = "RaceScene";

    public static void Build()
    {
        Node("@RACECONFIG").AddComponent<VehicleModels>().Cars = CarModels.Build();
        // TrackCity gets both a finish and checkpoints, TrackCoast checkpoints only, and
        // TrackHills a finish only.
        Track("TrackCity", true, true);
        Track("TrackCoast", false, true);
        Track("TrackHills", true, false);
        GameObject banner = Node("Banner");
        Node("BannerImage", banner.transform).AddComponent<Image>();
        // The same banner object is registered as a prefab and given to the pause menu.
        EngineHost.RegisterPrefab("Banner", banner);

        GameObject camera = Node("_GameCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GUILayer>();
        camera.AddComponent<Race_Camera>();
        Node("_GameCamera_Rear", camera.transform).AddComponent<Camera>();
        // The post-race camera starts disabled, while the main and rear cameras are enabled.
        Node("_GameCamera_PostRace").AddComponent<Camera>().enabled = false;
        Node("_TouchDriveProManager").AddComponent<RGKTouchDriveManager>();
        Node("AmbientSmoke").AddComponent<ParticleRenderer>();
        AudioSource ambient = Node("AmbientAudio").AddComponent<AudioSource>();
        Node("PostRaceCarLocation").transform.position = new Vector3(100, 0, 100);

        GameObject root = Node("UIRoot");
        GameObject templates = Node("Templates", root.transform);
        templates.SetActive(false);
        GameObject manager = Node("_RaceManager");
        manager.AddComponent<Race_Manager>();
        manager.AddComponent<Race_Audio>();
        manager.AddComponent<RaceUIMobileSample>();
        RGKDaikonUIHud hud = manager.AddComponent<RGKDaikonUIHud>();
        RGKDaikonUIPauseMenu pause = Node("_GameUI").AddComponent<RGKDaikonUIPauseMenu>();
        pause.BannerObject = banner;
        pause.EnviromentAudioSources = new[] { ambient };
        // GameObject.Find needs this node to exist, and it is created above.
        pause.PostRacePlayerCarLocation = GameObject.Find("PostRaceCarLocation");

        // The pause panel is shared by the pause menu and the HUD.
        pause.dfPanelPause = hud.pnlPausePanel = ShowHide(Panel("pnlPause", root.transform, false));
        dfPanel states = Panel("pnlStates", pause.dfPanelPause);
        foreach (string label in new[] { "lblLap", "lblPos", "lblSpeedPause", "lblTime" })
        {
            Label(label, states);
        }
        foreach (string button in new[] { "btnResume", "btnRestart", "btnLeave", "btnSettings" })
        {
            Button(button, pause.dfPanelPause);
        }
        foreach (string property in new[] { "RunningRaceLocation", "RunningRaceType", "RunningRaceGoal", "RunningRaceSeries" })
        {
            // Creates labels such as lblRunningRaceType. Each is refreshed from the pause menu's
            // property of the same name.
            PropertyBinding.Bind(Label("lbl" + property, pause.dfPanelPause), "Text", pause, property);
        }
        foreach (string size in new[] { "Full", "Half" })
        {
            dfSprite raceMap = Sprite("imgRunningRaceMap" + size, pause.dfPanelPause);
            PropertyBinding.Bind(raceMap, "SpriteName", pause, "RunningRaceMap");
            // Sprite names come from RunningRaceMap, and visibility comes from
            // RunningRaceMapFullVisible or RunningRaceMapHalfVisible. Because IsVisible is not a
            // string, the value goes through Convert.ChangeType.
            PropertyBinding.Bind(raceMap, "IsVisible", pause, "RunningRaceMap" + size + "Visible");
        }
        pause.dfPanelSettings = ShowHide(Panel("pnlSettings", root.transform, false));
        SettingsControls(pause.dfPanelSettings, pause, pause.SensitivitySliderChanged);
        // The settings button opens the settings panel, and its back and save buttons both return
        // to the pause panel.
        ClickHidesAndShows(pause.dfPanelPause.Find("btnSettings"), pause.dfPanelPause, pause.dfPanelSettings);
        ClickHidesAndShows(Button("btnBack", pause.dfPanelSettings), pause.dfPanelSettings, pause.dfPanelPause);
        ClickHidesAndShows(Button("btnSave", pause.dfPanelSettings), pause.dfPanelSettings, pause.dfPanelPause);
        pause.dfPanelBackground = Panel("pnlBackground", root.transform, false);
        pause.dfPanelLoading = Panel("pnlLoading", root.transform, false);
        pause.dfProgressLoading = Control<dfProgressBar>("pbLoading", pause.dfPanelLoading);

        // The HUD root is also shared by the pause menu and the HUD.
        pause.dfPanelHud = hud.pnlHudPanel = Panel("pnlHudRoot", root.transform);
        dfPanel countDown = Panel("pnlCountDown", hud.pnlHudPanel, false);
        Tween(countDown, "FadeOut", false, 0f);
        for (int i = 1; i <= 3; i++)
        {
            // Light1 to Light3 sit inside the count-down panel.
            Sprite("Light" + i, countDown);
        }
        dfPanel hudPanel = Panel("pnlHud", hud.pnlHudPanel);
        Tween(Label("lblLapAnimation", hudPanel), "ShowLapChange", true, 1f);
        Tween(Label("lblPosAnimation", hudPanel), "ShowPosChange", true, 1f);
        Label("lblLap", Panel("pnlLaps", hudPanel));
        Label("lblPos", hudPanel);
        dfPanel timer = ShowHide(Panel("pnlTimer", hudPanel, false));
        Label("lblTimer", timer);
        Label("lblTimerText", timer);
        Label("lblKicked", ShowHide(Panel("pnlKicked", hudPanel, false)));
        Tween(Panel("pnlFinalLap", hudPanel), "Hide", false, 0f);
        Label("lblWrongWay", Panel("pnlWrongWay", hudPanel, false), "WRONG WAY");
        Label("lblSpeed", hudPanel, "0");
        Label("lblMetric", hudPanel, "km/h");
        Label("lblGear", hudPanel, "N");
        Panel("pnlNeedle", hudPanel);
        Label("lblFPS", hudPanel, "FPS");
        Button("btnTap", hudPanel);

        hud.pnlPostRacePanel = Panel("pnlPostRace", root.transform, false);
        // When the results tween completes, it calls the pause menu's ResultsBlendComplete.
        Tween(hud.pnlPostRacePanel, "ShowResults", true, 1f).TweenCompleted += pause.ResultsBlendComplete;
        dfPanel results = Panel("pnl-Results", hud.pnlPostRacePanel, false);
        foreach (string label in new[] { "lblStanding", "lblReward", "lblMoneyFinal", "lblXP", "lblXpFinal", "lblTime" })
        {
            Label(label, results);
        }
        Sprite("imgTrophy", results);
        PropertyBinding.Bind(Label("lblRunningRaceChallangeTitle", results), "Text", pause, "RunningRaceChallangeTitle");
        Button("btnRestartFromResults", results);
        Button("btnLeaveFromResults", results);
        dfScrollPanel grid = Control<dfScrollPanel>("pnlGrid", results);
        // The results row uses the main menu's RowTemplate, with labels for position, name and a
        // data field.
        grid.gameObject.AddComponent<RGKDaikonUIGridResults>().RowTemplate = MainMenuScene.RowTemplate(templates, "ResultsRow", "lblPos", "lblName", "lblDataField");

        GameObject bounds = Node("MiniMapSceneBounds");
        // The collider is 400 by 400 across, and the corners at x and z of ±200 span the same
        // square around the origin.
        bounds.AddComponent<BoxCollider>().size = new Vector3(400, 10, 400);
        RGKMiniMapBounds sceneBounds = bounds.AddComponent<RGKMiniMapBounds>();
        sceneBounds.TopLeftPosition = new Vector3(-200, 0, 200);
        sceneBounds.BottomRightPosition = new Vector3(200, 0, -200);
        RGKMiniMap map = Node("MiniMap", root.transform).AddComponent<RGKMiniMap>();
        map.MapRotatePanel = Panel("pnlMapRotate", map);
        map.MapImage = Panel("pnlMapImage", map.MapRotatePanel);
        // Marker images come from the hidden templates, one for each marker type that CarModels
        // gives its cars.
        map.markerTypes = new System.Collections.Generic.List<RGKMiniMapHelper>
        {
            new RGKMiniMapHelper { MarkerType = RGKMiniMapMarkerType.Player, MarkerImage = Sprite("MarkerPlayer", templates.transform, "marker_player", false) },
            new RGKMiniMapHelper { MarkerType = RGKMiniMapMarkerType.Rival, MarkerImage = Sprite("MarkerRival", templates.transform, "marker_rival", false) }
        };
    }

    /// <summary>A track prefab: waypoints, eight spawn points, the start, and a finish and checkpoints where it has them.</summary>
    private static void Track(string name, bool finishPoint, bool checkPoints)
    {
        GameObject track = Node(name);
        Node("_WayPoints", track.transform);
        GameObject spawns = Node("_SpawnPoints", track.transform);
        for (int i = 0; i < 8; i++)
        {
            // Spawn points form two columns at x -3 and 3 and four rows at z 0, -8, -16 and -24.
            // Spawn5 (i = 4), for example, is at (-3, 0, -16).
            Node("Spawn" + (i + 1), spawns.transform).transform.position = new Vector3((i % 2) * 6 - 3, 0, -8 * (i / 2));
        }
        Node("_StartPoint", track.transform);
        if (finishPoint)
        {
            Node("_FinishPoint", track.transform).transform.position = new Vector3(0, 0, 150);
        }
        if (checkPoints)
        {
            GameObject items = Node("_CheckPoints", track.transform);
            // Adds CheckPoint1 to CheckPoint3, each with a CheckPointItem.
            for (int i = 0; i < 3; i++)
            {
                Node("CheckPoint" + (i + 1), items.transform).AddComponent<CheckPointItem>();
            }
            Node("_CheckPointAds", track.transform);
        }
        EngineHost.RegisterPrefab(name, track);
    }
}
