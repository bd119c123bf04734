/*
 * Builds the main menu scene with SceneKit's helpers and stores the created panels, buttons and
 * templates in the fields of RGKGameUIHelper and an event list, where the game's scripts look for
 * them. Templates sit under a Templates node that is deactivated, and CarModels supplies the car
 * prefabs held by @RACECONFIG. Order matters where one part refers to another's panel. The start
 * button's wiring needs the level select panel built first, and the options button's wiring needs
 * BuildOptions to have run, since BuildOptions itself links back to the level select panel. The
 * profile labels are tied to the helper's properties through PropertyBinding, which refreshes them
 * each LateUpdate.
 */
using GameDataItems;
using RacingGameKit;
using RacingGameKit.RGKCar;
using RacingGameKit.RGKCar.CarControllers;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The "MainMenu" scene: the menu's GUI with its panels and templates, the showcase, the car
/// models and the scene helpers, wired as the scene editor wires them.
/// </summary>
public static class MainMenuScene
{
    public const string Name = "MainMenu";

    public static void Build()
    {
        // Four car models from CarModels.Build. The race scene builds its own set the same way.
        Node("@RACECONFIG").AddComponent<VehicleModels>().Cars = CarModels.Build();
        GameObject camera = Node("_GameCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Skybox>().material = new Material(Shader.Find("RenderFX/Skybox Cubed"));
        Node("SceneCubemap").AddComponent<SceneCubemap>().CubeMap = new Cubemap { name = "GarageCubemap" };
        Node("ShowCaseCarSpawnLocation").transform.position = new Vector3(0, 0, 6);
        Node("BuildInfo").AddComponent<ReadBuildInfo>();
        ScreenFade fade = Node("ScreenFade").AddComponent<ScreenFade>();
        fade.EnableFade = true;
        fade.MaskTexture = new Texture2D { name = "BlackMask" };
        // The fade curve keys are (0, 0), (0.5, 0.2) and (1, 1), so the value rises slowly over
        // the first half and quickly over the second.
        fade.FadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.2f), new Keyframe(1, 1));

        GameObject root = Node("UIRoot");
        GameObject templates = Node("Templates", root.transform);
        // Deactivating Templates leaves every template under it inactive in the hierarchy. Find
        // prefers active objects, so a name shared by a template and a control elsewhere resolves
        // to the active one first.
        templates.SetActive(false);
        RGKGameUIHelper ui = Node("_GameUI").AddComponent<RGKGameUIHelper>();

        ui.m_Panel1Starting = ShowHide(Panel("pnlStart", root.transform, false));
        ui.m_Panel1Starting.gameObject.AddComponent<RGKDaikonUIPanelHelper>();
        Label("lblGameButton", ui.m_Panel1Starting, "New Game");
        Button("btnStart", ui.m_Panel1Starting, "Start");

        ui.m_Panel2LevelSelect = ShowHide(Panel("pnlLevelSelect", root.transform, false));
        Button("btnHelp", ui.m_Panel2LevelSelect, "?", false);
        Button("btnOptions", ui.m_Panel2LevelSelect, "Options");
        // The short name forms the inner panel names. For example, "ProAm" gives
        // pnlProAmChampionship and pnlProAmSingle inside pnlProAm.
        SeriesPanel(ui.m_Panel2LevelSelect, "pnlAmateur", "Am");
        SeriesPanel(ui.m_Panel2LevelSelect, "pnlProAm", "ProAm");
        SeriesPanel(ui.m_Panel2LevelSelect, "pnlPro", "Pro");

        ui.m_panel3StageSelect = ShowHide(Panel("pnlStageSelect", root.transform, false));
        Button("btnStartNewChampionship", ui.m_panel3StageSelect, "Start Championship", false);
        Button("btnBackFromEvents", ui.m_panel3StageSelect, "Back");
        ui.EventListPanel = Panel("pnlEventList", ui.m_panel3StageSelect);
        ui.EventListPanel.Width = 800;
        ui.EventListPanel.gameObject.AddComponent<TouchSlidePanel>();
        ui.EventResultsPanel = Panel("pnlEventResults", ui.m_panel3StageSelect, false);
        Label("lblEventResultsTitle", ui.EventResultsPanel);
        Label("lblNotStarted", Panel("pnlChampNotStarted", ui.EventResultsPanel, false), "Championship not started yet");
        // Each championship row is built from a hidden template with four labels: position, player
        // name, team and points.
        dfScrollPanel grid = Control<dfScrollPanel>("pnlGrid", ui.EventResultsPanel);
        grid.gameObject.AddComponent<RGKDaikonUIGridChampionship>().RowTemplate = RowTemplate(templates, "ChampionshipRow", "lblPos", "lblPlayerName", "lblPlayerTeam", "lblPoints");

        BuildCarPanel(ui, root, templates);
        BuildOptions(ui, root);
        // Both panels passed here must already be assigned. The options panel comes from
        // BuildOptions, called just above.
        ClickHidesAndShows(ui.m_Panel1Starting.Find("btnStart"), ui.m_Panel1Starting, ui.m_Panel2LevelSelect);
        ClickHidesAndShows(ui.m_Panel2LevelSelect.Find("btnOptions"), ui.m_Panel2LevelSelect, ui.m_Panel5Options);

        ui.m_panelLevelLoading = Panel("pnlLevelLoading", root.transform, false);
        ui.LevelLoadProgress = Control<dfProgressBar>("pbLevelLoading", ui.m_panelLevelLoading);
        // The same progress bar is stored in both fields.
        ui.m_LoadingProgressBar = ui.LevelLoadProgress;
        ui.m_PanelMessageBox = Panel("pnlMessageBox", root.transform, false);
        Label("lblTitle", ui.m_PanelMessageBox);
        Label("lblMessage", ui.m_PanelMessageBox);
        Label("lblBonus", ui.m_PanelMessageBox, "", false);
        Button("btnOk", ui.m_PanelMessageBox, "OK");
        Button("btnYes", ui.m_PanelMessageBox, "Yes");
        Button("btnNo", ui.m_PanelMessageBox, "No");
        ui.m_PanelHelpBox = Panel("pnlHelpBox", root.transform, false);
        Control<dfRichTextLabel>("txtHelpContents", ui.m_PanelHelpBox);
        Button("btnHelpClose", ui.m_PanelHelpBox, "Close");
        ui.m_PanelProfile = Panel("pnlProfile", root.transform);
        foreach (string property in new[] { "PlayerMoneyFormatted", "PlayerLevelFormatted", "PlayerXp", "PlayerCar" })
        {
            // Creates labels named lblPlayerMoneyFormatted and so on. Each label's Text is
            // overwritten every LateUpdate with the helper's property of the same name, converted
            // to a string.
            PropertyBinding.Bind(Label("lbl" + property, ui.m_PanelProfile), "Text", ui, property);
        }
        ui.m_panelBackground = Sprite("sprBackground", root.transform, "menu_background");
        ui.m_PanelAfterRace = Panel("pnlAfterRace", root.transform, false);

        // Creates templates named EventTemplate1, EventTemplate2 and EventTemplate3 for tracks
        // with one, two or three races.
        ui.EventTemplate1Race = EventTemplate(templates, 1, "EventTemplate");
        ui.EventTemplate2Races = EventTemplate(templates, 2, "EventTemplate");
        ui.EventTemplate3Races = EventTemplate(templates, 3, "EventTemplate");

        GameObject lobby = Node("EventLobby");
        RGKGameEventList lobbyList = lobby.AddComponent<RGKGameEventList>();
        // The lobby's list component starts disabled. Its templates, named LobbyTemplate1 to
        // LobbyTemplate3, are built with their race buttons shown.
        lobbyList.enabled = false;
        lobbyList.EventListPanel = Panel("pnlLobby", lobby.transform);
        lobbyList.EventTemplate1Race = EventTemplate(templates, 1, "LobbyTemplate");
        lobbyList.EventTemplate2Races = EventTemplate(templates, 2, "LobbyTemplate");
        lobbyList.EventTemplate3Races = EventTemplate(templates, 3, "LobbyTemplate");
    }

    /// <summary>
    /// Every series gets the same child names (pnlLocked, pnlChampWon, btnChampionship), so a path
    /// such as "pnlPro/pnlLocked" is needed to reach a specific series' child through Find.
    /// </summary>
    private static void SeriesPanel(dfPanel levelSelect, string name, string shortName)
    {
        dfPanel series = Panel(name, levelSelect);
        Label("lblLocked", Panel("pnlLocked", series), "Locked");
        Button("btnChampionship", Panel("pnl" + shortName + "Championship", series, false), "Championship");
        Button("btnEvents", Panel("pnl" + shortName + "Single", series, false), "Single Events");
        Sprite("imgTrophyWon", Panel("pnlChampWon", series, false));
    }

    private static void BuildCarPanel(RGKGameUIHelper ui, GameObject root, GameObject templates)
    {
        // The panel is both stored on the helper and kept locally for building its children.
        dfPanel cars = ui.m_Panel4CarSelect = ShowHide(Panel("pnlCarSelect", root.transform, false));
        Label("_lblMainTitle", cars, "Select Car");
        Button("btnBack", cars, "Back");
        dfPanel showCase = Panel("pnlShowCase", cars);
        Button("btnNextCar", showCase, ">");
        Button("btnPrevCar", showCase, "<");
        ui.m_SlidePanelCarSelect = Panel("pnlCarSlide", showCase);
        ui.m_SlidePanelCarSelect.Width = 400;
        // The car slide panel reports selection changes to the helper's car handler, and the paint
        // colors panel further down reports to its paint handler.
        ui.m_SlidePanelCarSelect.gameObject.AddComponent<TouchSlidePanel>().SelectedIndexChanged += ui.CarPanelSectedIndexChanged;
        Label("lblDamageStatus", Panel("pnlCarDamage", cars, false));
        dfPanel upcoming = Panel("pnlUpcoming", cars, false);
        Label("lblUpcomingLaps", upcoming);
        Label("lblUpcomingRaceType", upcoming);
        Label("lblUpcomingTrackName", upcoming);
        Sprite("imgUpcomingMapFull", upcoming);
        Sprite("imgUpcomingMapHalf", upcoming);
        // Only the purchase button is kept on the helper, and its panel starts visible, unlike the
        // owned-car and paint panels.
        ui.m_CarPurchaseButton = Button("btnPurchase", ShowHide(Panel("pnlCarPurchase", cars)));
        dfPanel owned = ShowHide(Panel("pnlCarOwnedOptions", cars, false));
        Button("btnRepair", owned, "Repair");
        Button("btnPaint", owned, "Paint");
        Button("btnContinue", owned, "Continue");
        Button("btnRace", owned, "Race");
        dfPanel paint = ShowHide(Panel("pnlCarPaint", cars, false));
        dfPanel colors = Panel("pnlTouchSlide-Colors", paint);
        colors.Width = 100;
        colors.gameObject.AddComponent<TouchSlidePanel>().SelectedIndexChanged += ui.OnSelectedPaintChaned;
        Panel("ColorTemplate", paint, false);
        Button("btnApplyPaint", paint, "Apply");
        Button("btnCancelPaint", paint, "Cancel");

        // The car template has brand, model and four value labels plus a lock icon, and is built
        // hidden under Templates.
        ui.CarTemplate = Panel("CarTemplate", templates.transform, false);
        foreach (string label in new[] { "C1-Brand", "C2-Model", "V1", "V2", "V3", "V4" })
        {
            Label(label, ui.CarTemplate);
        }
        Sprite("imgLocked", ui.CarTemplate, "icon_locked");
    }

    private static void BuildOptions(RGKGameUIHelper ui, GameObject root)
    {
        dfPanel options = ui.m_Panel5Options = ShowHide(Panel("pnlOptions", root.transform, false));
        // Shared settings controls are built into the options panel, with the helper's sensitivity
        // handler for the slider.
        SettingsControls(options, ui, ui.SensitivitySliderChanged);
        foreach (string button in new[] { "btnUpdateName", "btnNoAds", "btnResetProfile", "btnResetGameData", "btnMoreGames", "btnQuit", "btnSaveOptions" })
        {
            Button(button, options);
        }
        // Saving returns to level select, so m_Panel2LevelSelect has to be assigned before
        // BuildOptions runs.
        ClickHidesAndShows(options.Find("btnSaveOptions"), options, ui.m_Panel2LevelSelect);
    }

    /// <summary>
    /// A track's panel for its races: titles, the unlock message, and one button a race. The
    /// menu's race buttons start hidden (the menu shows the open ones), the lobby's are shown.
    /// </summary>
    private static dfPanel EventTemplate(GameObject templates, int races, string name)
    {
        // The template name carries the race count, such as "LobbyTemplate2".
        dfPanel template = Panel(name + races, templates.transform, false);
        Label("lblTitle", template);
        Label("lblExpl", template);
        dfPanel unlock = Panel("pnlUnlockMessage", template, false);
        Label("lblMessage", unlock, "Win %s more trophies in this series to unlock these races");
        Label("lblBonus", unlock, "Unlock bonus %s");
        for (int i = 1; i <= races; i++)
        {
            // Buttons are numbered from 1 to the race count, and each one holds the button image,
            // race type, track name, trophy and place.
            dfPanel button = Panel("btnRaceButtton" + i, template, name == "LobbyTemplate");
            Button("imgRaceButton", button);
            Label("lblRaceType", button);
            Label("lblTrackName", button);
            Sprite("imgTrophy", button);
            Label("lblPlace", button);
        }
        return template;
    }

    /// <summary>
    /// Public because the race scene builds its results row with it as well. The row and its labels
    /// are created hidden under the given Templates node.
    /// </summary>
    public static dfPanel RowTemplate(GameObject templates, string name, params string[] labels)
    {
        dfPanel row = Panel(name, templates.transform, false);
        foreach (string label in labels)
        {
            Label(label, row);
        }
        return row;
    }
}

/// <summary>
/// The car models of @RACECONFIG, one a car of the data: the showcase, player and AI prefabs.
/// Their body materials use the vehicle body shader, which paint and damage look for.
/// </summary>
public static class CarModels
{
    /// <summary>
    /// Shader name given to each car body's material. This is the shader whose material properties,
    /// such as _DamagePower, Describe prints.
    /// </summary>
    public const string BodyShader = "RalmeNex/Vehicle/Vehicle Body";

    public static CarModelData[] Build()
    {
        // Creates four cars with IDs 1 to 4 named Car1 to Car4. Car2, for example, gets the
        // prefabs Car2Showcase, Car2Player and Car2AI.
        CarModelData[] cars = new CarModelData[4];
        for (int i = 0; i < cars.Length; i++)
        {
            string name = "Car" + (i + 1);
            cars[i] = new CarModelData
            {
                ID = i + 1,
                CarName = name,
                ShowcasePrefab = Prefab(name + "Showcase", null),
                PlayerPrefab = Prefab(name + "Player", true),
                AiPrefab = Prefab(name + "AI", false)
            };
        }
        return cars;
    }

    /// <summary>A car prefab; isPlayer null for the showcase model, which has the body only.</summary>
    private static GameObject Prefab(string name, bool? isPlayer)
    {
        GameObject car = new GameObject(name);
        // Every variant gets a Body model using the body shader plus a glass shader.
        Model("Body", car.transform, BodyShader, "Vehicle/Glass");
        // Player and AI cars share the racing components. The minimap marker type is Player or
        // Rival, matching the marker images the race scene's minimap maps.
        if (isPlayer != null)
        {
            Racer_Register register = car.AddComponent<Racer_Register>();
            register.IsPlayer = isPlayer.Value;
            register.RacerName = name;
            car.AddComponent<Rigidbody>();
            car.AddComponent<DamageFX>();
            car.AddComponent<RGKCar_Engine>();
            car.AddComponent<RGKCar_CarAudioAdvanced>();
            car.AddComponent<RGKMiniMapMarker>().MarkerType = isPlayer.Value ? RGKMiniMapMarkerType.Player : RGKMiniMapMarkerType.Rival;
        }
        // Only the player car gets the mobile race controller, a disabled human controller and the
        // speed UI components.
        if (isPlayer == true)
        {
            car.AddComponent<RGKCar_C2_MobileRace>();
            car.AddComponent<RGKCar_C2_Human>().enabled = false;
            car.AddComponent<RGKGameUICarSpeed>();
            car.AddComponent<RGKCarUISpeedPush>();
        }
        if (isPlayer == false)
        {
            car.AddComponent<AiIdentitiy>();
        }
        // Returns whatever RegisterPrefab gives back for the name, not necessarily the object
        // created here.
        return EngineHost.RegisterPrefab(name, car);
    }
}
