/*
 * Drives the race scene through a World harness: each test builds a fresh World, gives the player
 * a first car, starts a race by picking a series list and an event button, then steps frames and
 * sends text commands ("call", "set", "key", "frame") before checking scene objects. The helpers
 * find the touch-drive manager, the race camera and a car's body material by object name. MapScale
 * turns world distance into minimap units, so position checks can be written in world units. The
 * order of Run strings and Frames calls decides what state each assertion sees.
 */
using System.Collections.Generic;
using System.Linq;
using GameDataItems;
using RacingGameKit;
using RacingGameKit.RGKCar;
using RacingGameKit.TouchDrive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The race scene's setup, pause menu, minimap, and speedometer and speed push, run from a race
/// chosen in the menu.
/// </summary>
public class RaceTests
{
    /// <summary>
    /// Series list and event button used by most tests here; the button path names a panel inside
    /// that list.
    /// </summary>
    private const string Championship = "PolutateAmateurChampionship";
    private const string CircuitRace = "1-EventPanel-2-1/btnRaceButtton1";

    /// <summary>
    /// Builds a color from 0–255 channels, matching the "r,g,b" strings that paint is stored as;
    /// Rgb(240,240,240) gives about 0.941 per channel.
    /// </summary>
    private static Color Rgb(float r, float g, float b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    private static Material Body(GameObject car)
    {
        // The first material of the first MeshRenderer under the car; tests read paint from its
        // _Color and damage from its _DamagePower.
        return car.GetComponentInChildren<MeshRenderer>().materials[0];
    }

    private static RGKTouchDriveManager TouchDrive
    {
        // Found again on each access, so after a scene reload it returns the reloaded scene's
        // object.
        get { return Commands.Find("_TouchDriveProManager").GetComponent<RGKTouchDriveManager>(); }
    }

    private static Race_Camera RaceCamera
    {
        get { return Commands.Find("_GameCamera").GetComponent<Race_Camera>(); }
    }

    /// <summary>Map pixels a world unit: 1.4 (at TweakOffset 1) times the map size over the bounds' diagonal.</summary>
    private static float MapScale()
    {
        RGKMiniMap map = Commands.Find("MiniMap").GetComponent<RGKMiniMap>();
        RGKMiniMapBounds bounds = Commands.Find("MiniMapSceneBounds").GetComponent<RGKMiniMapBounds>();
        // With TweakOffset 1, MapSize 200 and a 400-unit diagonal between the bounds' corners, 140
        // / 100 × 200 / 400 gives 0.7 map units per world unit; a larger TweakOffset shrinks the
        // scale in proportion.
        return 140f / (map.TweakOffset * 100f) * map.MapSize / Vector3.Distance(bounds.TopLeftPosition, bounds.BottomRightPosition);
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // Compares within 0.01 on the length of the difference, since minimap positions pass
        // through float scaling and rotation.
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }

    // Race setup
    [Fact]
    public void RaceChosenInTheMenuPlacesItsTrackRacersDamageAndPaintThenCountsDown()
    {
        using (World world = new World())
        {
            // Damage is set on the purchased car before the race, so the race car must pick it up
            // from saved progress.
            world.FirstCar();
            RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarDamage = 0.25f;
            // Paints the first car after one step right on the color slider; the next assertion
            // pins that step to 240,240,240.
            world.Run("call _GameUI OnShowPainOptionClick btnPaint",
                "call pnlTouchSlide-Colors MoveRight",
                "call _GameUI ApplyPaintToCar btnApplyPaint");
            Assert.Equal("240,240,240", RGKGameData.PlayerProgress.PlayerCarColor);

            // frames: 0 leaves the race scene unstepped, so the next lines can plant values before
            // its setup runs.
            world.Race(Championship, CircuitRace, frames: 0);
            Race_Manager manager = World.RaceManager;
            // The scene's own values, which the race's must replace.
            manager.RaceType = RaceTypeEnum.TimeTrial;
            manager.TimeKOStart = 0;
            manager.TimeKOEach = 0;
            // 35 frames cover setup and the start countdown, so IsRaceStarted is true by the end.
            world.Frames(35);

            Commands.Find("TrackCity(Clone)");
            // Lap count, grid size, race type, catch-up and time-knockout settings all have to
            // come from the chosen race.
            Assert.Equal(new object[] { 2, 4, RaceTypeEnum.Circuit, true, 50f, 150f, 10f, 30f, 20f },
                new object[] { manager.RaceLaps, manager.TotalRacers, manager.RaceType, manager.EnableCatchup, manager.CatchupInDistance, manager.CatchupOutDistance, manager.CatchupPerformanceDrop, manager.TimeKOStart, manager.TimeKOEach });
            // A circuit race hides the checkpoint ad boards and leaves all three checkpoints as
            // plain checkpoints.
            Assert.False(Commands.Find("TrackCity(Clone)/_CheckPointAds").activeSelf);
            Assert.Equal(Enumerable.Repeat(eCheckpointItemType.eIsCheckPoint, 3), manager.CheckPoints.GetComponentsInChildren<CheckPointItem>().Select(c => c.ItemType));

            List<Racer_Detail> racers = manager.RegisteredRacers;
            // Three AI cars are registered first and the player last; names and paints follow that
            // order, and the player keeps its own paint.
            Assert.Equal(new[] { "Car1AI(Clone)", "Car1AI(Clone)", "Car2AI(Clone)", "Car1Player(Clone)" }, racers.Select(r => r.RacerObject.name));
            Assert.Equal(new[] { "Alex Moreno", "Ben Carter", "Chloe Dubois", "Player" }, racers.Select(r => r.RacerName));
            Assert.Equal(new[] { Rgb(220, 40, 40), Rgb(40, 80, 220), Rgb(40, 170, 70), Rgb(240, 240, 240) }, racers.Select(r => Body(r.RacerObject).GetColor("_Color")));
            GameObject player = racers[3].RacerObject;
            // Saved damage 0.25 becomes health 75, that is 100 × (1 − 0.25), and sets the shader's
            // damage amount to 0.25, while AI cars start at 0.
            Assert.Equal(75f, player.GetComponent<DamageFX>().Health.VehicleHealth, 3);
            Assert.Equal(0.25f, Body(player).GetFloat("_DamagePower"), 3);
            Assert.Equal(0f, Body(racers[0].RacerObject).GetFloat("_DamagePower"));
            Assert.True(manager.IsRaceStarted);
        }
    }

    [Fact]
    public void EachCarRacesInItsOwnPaintAndANeverPaintedCarUnpainted()
    {
        using (World world = new World())
        {
            world.FirstCar();
            RGKGameData.PlayerProgress.PlayerMoney = 100000;
            // Buys the second car with ample money, waits 45 frames, then paints that car, so the
            // first car is never painted.
            world.Run("call _GameUI OnNexCarButtonClicked btnNextCar",
                "call _GameUI btnPurchaseCarClick btnPurchase",
                "call _GameUI btnMessageBoxYesClick btnYes",
                "frame 45",
                "call _GameUI OnShowPainOptionClick btnPaint",
                "call pnlTouchSlide-Colors MoveRight",
                "call _GameUI ApplyPaintToCar btnApplyPaint");
            // The second purchased car keeps its own color string, apart from the first car's.
            Assert.Equal("180,180,190", RGKGameData.PlayerProgress.PlayerPurchasedCars[1].CarColor);

            // Cardiff allows only the Falco, which was never painted.
            world.Race("PolutateAmateurEvents", "1-EventPanel-1-3/btnRaceButtton1", frames: 1);
            Racer_Detail player = World.RaceManager.RegisteredRacers.Single(r => r.IsPlayer);
            // A car with no stored color races in the material's default white, not in another
            // car's paint.
            Assert.Equal(Color.white, Body(player.RacerObject).GetColor("_Color"));
        }
    }

    [Fact]
    public void SpeedTrapRacesTurnCheckpointsIntoTrapsAndShowTheirAdsExceptForTheHighestSpeed()
    {
        // One speed-trap race for each trap mode, on different tracks; only the best-speed mode
        // keeps the ad boards hidden.
        var races = new[]
        {
            new { List = "PolutateProAmEvents", Button = "1-EventPanel-2-5/btnRaceButtton1", Track = "TrackCity(Clone)", Mode = eSpeedTrapMode.BestSpeedWins, Ads = false },
            new { List = "PolutateProChampionship", Button = "1-EventPanel-3-7/btnRaceButtton1", Track = "TrackCoast(Clone)", Mode = eSpeedTrapMode.TotalMeasuredSpeed, Ads = true }
        };
        foreach (var race in races)
        {
            using (World world = new World())
            {
                world.FirstCar();
                world.Race(race.List, race.Button);
                Race_Manager manager = World.RaceManager;
                Assert.Equal(RaceTypeEnum.SpeedTrap, manager.RaceType);
                Assert.Equal(race.Mode, manager.SpeedTrapMode);
                Assert.Equal(race.Ads, Commands.Find(race.Track + "/_CheckPointAds").activeSelf);
                // In both modes every checkpoint turns into a speed trap.
                Assert.Equal(Enumerable.Repeat(eCheckpointItemType.eIsSpeedTrap, 3), manager.CheckPoints.GetComponentsInChildren<CheckPointItem>().Select(c => c.ItemType));
            }
        }
    }

    [Fact]
    public void AiRacersAreNamedInRegisteredOrderSkippingThePlayer()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Races one frame, then moves the player to the front of the registered list before
            // the next frame runs.
            world.Race(Championship, CircuitRace, frames: 1);
            List<Racer_Detail> racers = World.RaceManager.RegisteredRacers;
            Racer_Detail player = racers.Single(r => r.IsPlayer);
            racers.Remove(player);
            racers.Insert(0, player);
            world.Frames(1);

            // Names, AI data IDs 1 to 3 and paints stay in AI order even with the player first, so
            // only AI entries are counted when naming.
            Assert.Equal(new[] { "Player", "Alex Moreno", "Ben Carter", "Chloe Dubois" }, racers.Select(r => r.RacerName));
            Assert.Equal(new[] { 1, 2, 3 }, racers.Skip(1).Select(r => ((AiData)r.RacerMiscObject).ID));
            Assert.Equal(new[] { Rgb(220, 40, 40), Rgb(40, 80, 220), Rgb(40, 170, 70) }, racers.Skip(1).Select(r => Body(r.RacerObject).GetColor("_Color")));
        }
    }

    // Pause menu
    [Fact]
    public void PauseMenuStopsTheRaceAppliesItsSettingsAndLeavesForTheMenu()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            GameObject car = Commands.Find("Car1Player(Clone)");
            RGKCar_CarAudioAdvanced engine = car.GetComponent<RGKCar_CarAudioAdvanced>();
            AudioSource ambient = Commands.Find("AmbientAudio").GetComponent<AudioSource>();
            Image banner = Commands.Find("Banner(Clone)/BannerImage").GetComponent<Image>();
            dfPanel hud = World.Control<dfPanel>("pnlHudRoot");
            dfPanel pause = World.Control<dfPanel>("pnlPause");
            dfPanel background = World.Control<dfPanel>("pnlBackground");
            Assert.Equal(0f, banner.color.a);

            // Escape pauses; TimeTotal is read one frame later and still holds three frames after
            // that, showing the clock stopped at timeScale 0.
            world.Run("key escape", "frame 1");
            float raceTime = World.RaceManager.TimeTotal;
            world.Frames(3);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(raceTime, World.RaceManager.TimeTotal);
            // Pausing mutes engine, effects and ambient audio and sets both car volumes to 0.
            Assert.True(engine.EngineMuted && engine.EffectsMuted && ambient.mute);
            Assert.Equal(new[] { 0f, 0f }, new[] { engine.EngineVolume, engine.EffectsVolume });
            Assert.True(!hud.IsVisible && pause.IsVisible && background.IsVisible);
            // The banner image's alpha goes from 0 to 1 while paused, and back to 0 on resume.
            Assert.Equal(1f, banner.color.a);

            world.Run("call _GameUI UnPauseGame", "frame 1");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(!engine.EngineMuted && !engine.EffectsMuted && !ambient.mute);
            // Resuming restores both car volumes to 0.8, their level before any setting is
            // changed.
            Assert.Equal(new[] { 0.8f, 0.8f }, new[] { engine.EngineVolume, engine.EffectsVolume });
            Assert.True(hud.IsVisible && !pause.IsVisible && !background.IsVisible);
            Assert.Equal(0f, banner.color.a);

            Race_Audio raceAudio = World.RaceManager.GetComponent<Race_Audio>();
            Race_Camera camera = RaceCamera;
            Assert.True(camera.ShakeSettings.ShakeOnStart && camera.ShakeSettings.ShakeOnHighspeed);
            // Audio sliders report 0–100, quality is an index and sensitivity is applied divided
            // by ten (500 becomes 50); UpdateOptionsData applies all of them and saves them.
            world.Run("call _GameUI AudioSliderChanged sliderFXVolume 40",
                "call _GameUI AudioSliderChanged sliderMusicVolume 30",
                "call _GameUI GraphicSettingsChanged sliderQuality 1",
                "call _GameUI SensitivitySliderChanged sliderControlSense 500",
                "set _GameUI SettingsControl 2",
                "set _GameUI SettingsGraphShake false",
                "set _GameUI SettingsGraphCamPos 2",
                "call _GameUI UpdateOptionsData",
                "frame 1");
            // The FX value 40 reaches every effects volume as 0.4, ambient and impact sounds
            // included; music 30 becomes 0.3.
            Assert.Equal(new[] { 0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.4f }, new[] { SoundManager.VolumeSFX, ambient.volume, raceAudio.EffectsSoundVolume, engine.EngineVolume, engine.EffectsVolume, car.GetComponent<DamageFX>().ImpactSoundsVolume });
            Assert.Equal(new[] { 0.3f, 0.3f }, new[] { SoundManager.VolumeMusic, raceAudio.BackgroundMusicVolume });
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(50f, TouchDrive.SteeringSensitivity);
            // Control setting 2 gives touch template 20 with flipped positions, as the mapping
            // test below lists.
            Assert.Equal(20, TouchDrive.CurrentTemplate);
            Assert.True(TouchDrive.FlipPositions);
            Assert.False(camera.ShakeSettings.ShakeOnStart || camera.ShakeSettings.ShakeOnHighspeed);
            Assert.Equal(eCameraLocation.eProHood, camera.CameraLocation);
            // Reloading the profile from file shows the settings were saved, not only applied in
            // memory.
            RGKGameData.GetProfileAndProgressFromFile();
            PlayerProfileData saved = RGKGameData.PlayerProfile;
            Assert.Equal(new object[] { 40f, 30f, 1, 500f, 2, false, 2f },
                new object[] { saved.SettingsFXLevel, saved.SettingsMusicLevel, saved.SettingsGraphicsQuality, saved.SettingsControlSensitivity, saved.SettingsControl, saved.SettingsGraphicsShake, saved.SettingsGraphicsCamPos });

            // Leaving goes through the pause menu; once back in the menu, timeScale is 1 again and
            // FromGame is set.
            world.Run("key escape", "frame 1", "call _GameUI LeaveRace", "frame 1");
            Assert.Equal(MainMenuScene.Name, EngineHost.CurrentScene);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(RGKGameData.FromGame);
        }
    }

    [Fact]
    public void PausePanelShowsTheChosenRacesLocationTypeAndMap()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateAmateurEvents", "1-EventPanel-1-3/btnRaceButtton1");
            world.Run("key escape", "frame 1");
            // The pause panel shows the chosen event's location and race type, and the half-size
            // map sprite while the full one stays hidden.
            Assert.Equal(new[] { "Cardiff", "TIME TRIAL" }, new[] { World.Text("pnlPause/lblRunningRaceLocation"), World.Text("pnlPause/lblRunningRaceType") });
            Assert.Equal("minimap_hills", World.Control<dfSprite>("pnlPause/imgRunningRaceMapHalf").SpriteName);
            Assert.True(World.Visible("pnlPause/imgRunningRaceMapHalf"));
            Assert.False(World.Visible("pnlPause/imgRunningRaceMapFull"));
        }
    }

    [Fact]
    public void BackButtonPausesAndRestartReloadsTheRaceUnpaused()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            // Touch item 10 works as the back button: pressed for one frame, then released, it
            // pauses the game.
            world.Run("set _TouchDriveProManager touchItems[10].IsPressed true", "frame 1", "set _TouchDriveProManager touchItems[10].IsPressed false", "frame 1");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(World.Control<dfPanel>("pnlPause").IsVisible);

            world.Run("call _GameUI RestartScene", "frame 1");
            // RestartScene loads the race scene a second time and resets timeScale; 35 frames
            // later the race starts again with the pause panel hidden.
            Assert.Equal(2, EngineHost.ScenesLoaded.Count(s => s == RaceScene.Name));
            Assert.Equal(1f, Time.timeScale);
            world.Frames(35);
            Assert.True(World.RaceManager.IsRaceStarted);
            Assert.False(World.Control<dfPanel>("pnlPause").IsVisible);
        }
    }

    [Fact]
    public void FpsLabelShowsOnTheFifthTap()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace, frames: 1);
            dfLabel fps = World.Control<dfLabel>("lblFPS");
            // Four taps leave the FPS label hidden; the fifth one shows it.
            for (int i = 0; i < 4; i++)
            {
                world.Run("call _GameUI TapButtonOnClick btnTap", "frame 1");
            }
            Assert.False(fps.IsVisible);
            world.Run("call _GameUI TapButtonOnClick btnTap", "frame 1");
            Assert.True(fps.IsVisible);
        }
    }

    [Fact]
    public void EachControlSettingPicksItsTouchTemplateAndSide()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Saved control setting 4 is applied when the race loads, before any options call,
            // giving template 12 flipped.
            RGKGameData.PlayerProfile.SettingsControl = 4;
            world.Race(Championship, CircuitRace);
            Assert.Equal(12, TouchDrive.CurrentTemplate);
            Assert.True(TouchDrive.FlipPositions);

            // Settings 1–2, 3–4 and 5–6 share templates 20, 12 and 23, with the second of each
            // pair flipping sides; 0 and 7 use 10 and 11 unflipped.
            int[] templates = { 10, 20, 20, 12, 12, 23, 23, 11 };
            bool[] flipped = { false, false, true, false, true, false, true, false };
            for (int control = 0; control < templates.Length; control++)
            {
                world.Run("set _GameUI SettingsControl " + control, "call _GameUI UpdateOptionsData");
                Assert.Equal(templates[control], TouchDrive.CurrentTemplate);
                Assert.Equal(flipped[control], TouchDrive.FlipPositions);
            }
            // Setting 8 is past the mapped range, so the template and flip from setting 6 stay in
            // place.
            world.Run("set _GameUI SettingsControl 6", "call _GameUI UpdateOptionsData", "set _GameUI SettingsControl 8", "call _GameUI UpdateOptionsData");
            Assert.Equal(23, TouchDrive.CurrentTemplate);
            Assert.True(TouchDrive.FlipPositions);
        }
    }

    [Fact]
    public void CameraSettingsOneToThreePickTheirPositionAndOthersKeepIt()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Saved camera setting 3 gives the dashboard view when the race starts.
            RGKGameData.PlayerProfile.SettingsGraphicsCamPos = 3;
            world.Race(Championship, CircuitRace);
            Assert.Equal(eCameraLocation.eProDashboard, RaceCamera.CameraLocation);

            // Setting 0 after 1 and setting 4 after 2 keep the previous view, so only 1, 2 and 3
            // change it.
            float[] settings = { 1, 0, 2, 4, 3 };
            eCameraLocation[] expected = { eCameraLocation.eProChaseClose, eCameraLocation.eProChaseClose, eCameraLocation.eProHood, eCameraLocation.eProHood, eCameraLocation.eProDashboard };
            for (int i = 0; i < settings.Length; i++)
            {
                world.Run("set _GameUI SettingsGraphCamPos " + settings[i], "call _GameUI UpdateOptionsData");
                Assert.Equal(expected[i], RaceCamera.CameraLocation);
            }
        }
    }

    // Minimap
    [Fact]
    public void MiniMapMarksTheRacersAndFollowsAndTurnsWithThePlayer()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            float scale = MapScale();
            dfPanel rotate = World.Control<dfPanel>("MiniMap/pnlMapRotate");
            dfPanel image = World.Control<dfPanel>("pnlMapRotate/pnlMapImage");
            dfSprite playerMarker = World.Control<dfSprite>("pnlMapRotate/Marker-Car1Player(Clone)");
            Assert.Equal("marker_player", playerMarker.SpriteName);
            // The player's marker uses the player sprite and sits in the rotating panel; the three
            // rival markers are the image panel's only children.
            Assert.Equal(new[] { "marker_rival", "marker_rival", "marker_rival" }, image.Controls.Select(c => ((dfSprite)c).SpriteName));

            // Player at x 10, z 20 facing 90°; rival at x −50, z 60 facing 30°.
            world.Run("set Car1Player(Clone) transform.position 10,0,20",
                "set Car1Player(Clone) transform.eulerAngles 0,90,0",
                "set Car2AI(Clone) transform.position -50,0,60",
                "set Car2AI(Clone) transform.eulerAngles 0,30,0",
                "frame 1");
            AssertNear(new Vector3(-210 * scale, 180 * scale, 0), image.transform.localPosition);
            dfSprite rival = World.Control<dfSprite>("pnlMapImage/Marker-Car2AI(Clone)");
            // The image is shifted for the player and the rival sits inside it, so the two offsets
            // add up to the rival's place relative to the player: (−210 + 150, 180 − 140) = (−60,
            // 40) times scale, matching x −60 and z +40.
            AssertNear(new Vector3(150 * scale, -140 * scale, 0), rival.transform.localPosition);
            // A rival marker's angle is 360 minus its yaw: 30° gives 330°.
            Assert.Equal(330f, rival.transform.eulerAngles.z, 2);
            // With RotateMap on, the panel turns by the player's yaw and the player marker stays
            // at 0.
            Assert.Equal(90f, rotate.transform.eulerAngles.z, 2);
            Assert.Equal(0f, playerMarker.transform.eulerAngles.z, 2);

            world.Run("set MiniMap RotateMap false", "frame 1");
            Assert.Equal(0f, rotate.transform.eulerAngles.z, 2);
            // With RotateMap off, the panel stays at 0 and the player marker turns to 360 − 90 =
            // 270 instead.
            Assert.Equal(270f, playerMarker.transform.eulerAngles.z, 2);

            // A rival marker whose type has no template any more is left off the map.
            Commands.Find("MiniMap").GetComponent<RGKMiniMap>().markerTypes.RemoveAt(1);
            // Turning the marker component off and on makes it register again, now against a type
            // list without index 1.
            world.Run("set Car2AI(Clone) RGKMiniMapMarker.enabled false", "set Car2AI(Clone) RGKMiniMapMarker.enabled true", "frame 1");
            Assert.Equal(2, image.Controls.Count);
        }
    }

    [Fact]
    public void MiniMapPlacementScalesWithZoomKeptAtOneFifthOrMore()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            RGKMiniMap map = Commands.Find("MiniMap").GetComponent<RGKMiniMap>();
            float scale = MapScale();
            dfPanel image = World.Control<dfPanel>("pnlMapRotate/pnlMapImage");
            dfSprite rival = World.Control<dfSprite>("pnlMapImage/Marker-Car2AI(Clone)");
            world.Run("set Car1Player(Clone) transform.position 10,0,20", "set Car2AI(Clone) transform.position -50,0,60");

            // Zoom 0.1 is raised to the one-fifth floor of 0.2, while 2 is kept.
            float[] zooms = { 2f, 0.1f };
            float[] applied = { 2f, 0.2f };
            for (int i = 0; i < zooms.Length; i++)
            {
                map.Zoom = zooms[i];
                world.Frames(1);
                Assert.Equal(applied[i], map.Zoom, 3);
                Assert.Equal(map.MapSize * applied[i], image.Width, 2);
                Assert.Equal(map.MapSize * applied[i], image.Height, 2);
                // The image size and every offset scale with the applied zoom; at 0.2 the image
                // offset becomes (−42, 36) times scale.
                AssertNear(new Vector3(-210 * scale, 180 * scale, 0) * applied[i], image.transform.localPosition);
                AssertNear(new Vector3(150 * scale, -140 * scale, 0) * applied[i], rival.transform.localPosition);
            }
        }
    }

    // Speedometer and speed push
    [Fact]
    public void SpeedometerShowsSpeedGearAndNeedleAndTheSpeedIsPushed()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            world.Run("set Car1Player(Clone) RGKCar_Engine.SpeedAsKM 123.4",
                "set Car1Player(Clone) RGKCar_Engine.SpeedAsMile 76.7",
                "set Car1Player(Clone) RGKCar_Engine.Gear 3",
                "set Car1Player(Clone) RGKCar_Engine.RPM 4500",
                "set Car1Player(Clone) Rigidbody.velocity 3,4,0",
                "frame 1");
            // 123.4 shows as 123 and, later, 76.7 mph as 77, so the speed label rounds to the
            // nearest whole number.
            Assert.Equal(new[] { "123", "km/h", "3" }, new[] { World.Control<dfLabel>("lblSpeed").Text, World.Control<dfLabel>("lblMetric").Text, World.Control<dfLabel>("lblGear").Text });
            // The needle angle is 360 minus rpm × 225 / 9000: 4500 rpm gives 360 − 112.5 = 247.5.
            Assert.Equal(360f - 4500f * 225f / 9000f, World.Control<dfPanel>("pnlNeedle").transform.eulerAngles.z, 2);
            // The pushed speed comes from the body's velocity, not from the engine reading: |(3,
            // 4, 0)| = 5 m/s, × 3.6 = 18.
            Assert.Equal(18f, World.RaceManager.GetComponent<RaceUIMobileSample>().PlayerSpeed, 3);

            // Gear −1 shows as R, and SetMPH switches both the speed value and the unit label.
            world.Run("set Car1Player(Clone) RGKCar_Engine.Gear -1", "set _GameUI SetMPH true", "call _GameUI UpdateOptionsData", "frame 1");
            Assert.Equal(new[] { "77", "mph", "R" }, new[] { World.Control<dfLabel>("lblSpeed").Text, World.Control<dfLabel>("lblMetric").Text, World.Control<dfLabel>("lblGear").Text });
        }
    }
}
