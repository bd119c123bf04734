/*
 * Runs the menu scene through World and checks the career screens, race choice, options, system
 * buttons and the menu scene's helper scripts. Every test opens its own World in a using block and
 * starts it with FirstCar or Menu. It then drives the world with Run command strings and Frames,
 * and asserts on controls found by path. Raced and Standings write race history and championship
 * tables straight into RGKGameData, so tests call them before the populate call or Menu whose
 * result they check. Saved reads a save file back, so an assert on it checks what was persisted
 * rather than only what is in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameDataItems;
using Newtonsoft.Json;
using RacingGameKit;
using UnityEngine;
using Xunit;
using static World;

/// <summary>
/// The career, race choice, options and system, and the menu scene's helpers.
/// </summary>
public class CareerTests
{
    /// <summary>
    /// These are the names of the control's direct child controls in their order, so an assert on
    /// them also checks the order the screen built them in.
    /// </summary>
    private static string[] Children(string path)
    {
        return World.Control<dfControl>(path).Controls.Select(c => c.name).ToArray();
    }

    /// <summary>
    /// The save file is read back and its JSON parsed, so an assert on it checks what was written
    /// to disk, not the copy held in RGKGameData.
    /// </summary>
    private static T Saved<T>(string file)
    {
        return JsonConvert.DeserializeObject<T>(RGKGameDataHelper.ReadFromFile(file));
    }

    /// <summary>
    /// The race ID is looked up across every track's races, and Single throws when no race, or more
    /// than one, has that ID.
    /// </summary>
    private static RaceData Race(int id)
    {
        return RGKGameData.Tracks.SelectMany(t => t.Races).Single(r => r.ID == id);
    }

    /// <summary>Puts a result in the player's race history as a finished race writes it.</summary>
    private static void Raced(int raceId, int pos)
    {
        // Any earlier entry for the same race GUID is removed first, so a second call replaces the
        // place: Raced(6, 4) then Raced(6, 3) leaves one entry at place 3. SeriesID and EventType
        // are taken from the track that holds the race.
        TrackData track = RGKGameData.Tracks.Single(t => t.Races.Any(r => r.ID == raceId));
        RGKGameData.PlayerProgress.PlayerRaceHistory.RemoveAll(h => h.GUID == Race(raceId).GUID);
        RGKGameData.PlayerProgress.PlayerRaceHistory.Add(new RaceHistoryData { GUID = Race(raceId).GUID, SeriesID = track.SeriesID, EventType = track.EventType, Pos = pos });
    }

    /// <summary>A series' championship standings: the player (ID 0) and AI rows, as name and points.</summary>
    private static void Standings(int seriesId, params object[] namesAndPoints)
    {
        ChampionshipProgressData progress = new ChampionshipProgressData { ID = 1, SeriesID = seriesId, ChampionshipItems = new List<ChampionshipItemData>() };
        for (int i = 0; i < namesAndPoints.Length; i += 2)
        {
            string name = (string)namesAndPoints[i];
            // Arguments alternate a name with boxed int points, and other names get their pair's
            // even index plus one as ID. So rows of 6, "Player" 16 and 18 points get IDs 1, 0 and
            // 5. An odd count of arguments or a non-int for points throws.
            progress.ChampionshipItems.Add(new ChampionshipItemData { PlayerID = name == "Player" ? 0 : i + 1, PlayerName = name, PlayerTeam = "Team " + name, Points = (int)namesAndPoints[i + 1] });
        }
        // The series' earlier table is removed first, so each call sets the whole table.
        RGKGameData.ChampionshipsProgress.RemoveAll(c => c.SeriesID == seriesId);
        RGKGameData.ChampionshipsProgress.Add(progress);
    }

    // ---------- career ----------

    [Fact]
    public void SeriesOneOpensItsChampionshipWithLockedFinalStartButtonAndItsSingleEvents()
    {
        using (World world = new World())
        {
            world.FirstCar();
            Assert.False(Visible("pnlAmateur/pnlLocked"));
            Assert.True(Visible("pnlAmateur/pnlAmChampionship"));
            Assert.True(Visible("pnlProAm/pnlLocked"));
            Assert.False(Visible("pnlProAm/pnlProAmChampionship"));

            world.Run("call _GameUI PolutateAmateurChampionship", "frame 1");
            Assert.True(Visible("pnlStageSelect"));
            Assert.False(Visible("pnlLevelSelect"));
            Assert.Equal("Championship", Text("pnlMessageBox/lblTitle"));
            // The results panel comes first, then one panel per track. After "EventPanel" a name
            // carries the race count and track ID, as the lobby test builds it, so track 1 has two
            // races and track 2 has one.
            Assert.Equal(new[] { "pnlEventResults", "1-EventPanel-2-1", "2-EventPanel-1-2" }, Children("pnlEventList"));
            Assert.Equal("AMATEUR CHAMPIONSHIP STANDINGS", Text("pnlEventResults/lblEventResultsTitle"));
            Assert.True(Visible("pnlEventResults/pnlChampNotStarted"));
            Assert.Equal("London", Text("1-EventPanel-2-1/btnRaceButtton1/lblTrackName"));
            Assert.True(Visible("1-EventPanel-2-1/btnRaceButtton2"));
            // Track 2 stays closed until the player has one more trophy in this series. It shows
            // the bonus that opening it pays, and its race button stays hidden.
            Assert.True(Visible("2-EventPanel-1-2/pnlUnlockMessage"));
            Assert.Equal("Win 1 more trophies in this series to unlock these races", Text("2-EventPanel-1-2/pnlUnlockMessage/lblMessage"));
            Assert.Equal("Unlock bonus FT$5000", Text("2-EventPanel-1-2/pnlUnlockMessage/lblBonus"));
            Assert.False(Visible("2-EventPanel-1-2/btnRaceButtton1"));

            Assert.True(Visible("pnlStageSelect/btnStartNewChampionship"));
            // Starting the championship slides the event list to item 1, the first track panel
            // after the results panel, and hides the start button.
            world.Run("call _GameUI btnStartChampionship_OnClick btnStartNewChampionship");
            Assert.Equal(1, World.Control<dfPanel>("pnlEventList").GetComponent<TouchSlidePanel>().activeItem);
            Assert.False(Visible("pnlStageSelect/btnStartNewChampionship"));

            world.Run("call _GameUI btnBackFromEventPanel btnBackFromEvents");
            Assert.False(Visible("pnlStageSelect"));
            Assert.True(Visible("pnlLevelSelect"));

            // The single events list holds only track 3, and it has no championship start button.
            world.Run("call _GameUI PolutateAmateurEvents");
            Assert.Equal(new[] { "1-EventPanel-1-3" }, Children("pnlEventList"));
            Assert.Equal("Cardiff", Text("1-EventPanel-1-3/btnRaceButtton1/lblTrackName"));
            Assert.False(Visible("pnlStageSelect/btnStartNewChampionship"));
        }
    }

    [Fact]
    public void OnlyTheSeriesOwnChampionshipTopThreeResultsCountAsTrophiesAndRacesShowTheirPlaces()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Race 1 belongs to series 1, as the race start test shows, so its win is outside the
            // Pro/Am series checked here.
            Raced(5, 1);
            Raced(6, 4);
            Raced(8, 1);
            Raced(9, 6);
            Raced(1, 1);
            world.Run("call _GameUI PolutateProAmEvents");
            // With race 6 at fourth, track 6 still lacks one trophy. Its lock message is worded
            // differently from track 2's and shows no bonus.
            Assert.True(Visible("2-EventPanel-1-6/pnlUnlockMessage"));
            Assert.Equal("Win 1 more trophies in this series\r\n to unlock this races", Text("2-EventPanel-1-6/pnlUnlockMessage/lblMessage"));
            Assert.False(Visible("2-EventPanel-1-6/pnlUnlockMessage/lblBonus"));
            Assert.False(Visible("2-EventPanel-1-6/btnRaceButtton1"));
            // A first place shows the trophy1 sprite and hides the place label, while a place
            // outside the top three, here 6, shows its number and no trophy.
            Assert.True(Visible("1-EventPanel-2-5/btnRaceButtton1/imgTrophy"));
            Assert.Equal("trophy1", World.Control<dfSprite>("1-EventPanel-2-5/btnRaceButtton1/imgTrophy").SpriteName);
            Assert.False(Visible("1-EventPanel-2-5/btnRaceButtton1/lblPlace"));
            Assert.False(Visible("1-EventPanel-2-5/btnRaceButtton2/imgTrophy"));
            Assert.True(Visible("1-EventPanel-2-5/btnRaceButtton2/lblPlace"));
            Assert.Equal("6", Text("1-EventPanel-2-5/btnRaceButtton2/lblPlace"));

            // Moving race 6 from fourth to third, a trophy place, is enough on its own to open
            // track 6.
            Raced(6, 3);
            world.Run("call _GameUI PolutateProAmEvents");
            Assert.False(Visible("2-EventPanel-1-6/pnlUnlockMessage"));
            Assert.True(Visible("2-EventPanel-1-6/btnRaceButtton1"));
        }
    }

    [Fact]
    public void AnOpenedTrackShowsItsBonusMessageOnceAndOkPaysTheBonus()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Frames(45);
            // Second place in race 1 earns trophy2 and opens track 2, the Amateur final, which
            // announces itself with its FT$5000 bonus.
            Raced(1, 2);
            world.Run("call _GameUI PolutateAmateurChampionship", "frame 1");
            Assert.False(Visible("2-EventPanel-1-2/pnlUnlockMessage"));
            Assert.True(Visible("2-EventPanel-1-2/btnRaceButtton1"));
            Assert.Equal("trophy2", World.Control<dfSprite>("1-EventPanel-2-1/btnRaceButtton1/imgTrophy").SpriteName);
            Assert.Equal("Amateur Final Unlocked", Text("pnlMessageBox/lblTitle"));
            Assert.True(Visible("pnlMessageBox/lblBonus"));
            Assert.Equal("FT$5000", Text("pnlMessageBox/lblBonus"));

            // OK on the unlock message pays the bonus and saves it: the saved money becomes 10000,
            // so 5000 was added.
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");
            Assert.Equal(10000, Saved<PlayerProgressData>("ProgressData").PlayerMoney);
            // After 15 frames the profile label shows the money with a thousands separator. The
            // screen's own Championship message then comes up, queued behind the unlock message.
            world.Frames(15);
            Assert.Equal("FT$10,000", Text("pnlProfile/lblPlayerMoneyFormatted"));
            Assert.Equal("Championship", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");

            // Opening the championship again shows no message and the money stays at 10000, so the
            // bonus is paid only once.
            world.Run("call _GameUI btnBackFromEventPanel btnBackFromEvents", "call _GameUI PolutateAmateurChampionship", "frame 3");
            Assert.False(Visible("pnlMessageBox"));
            Assert.Equal(10000, RGKGameData.PlayerProgress.PlayerMoney);
        }
    }

    [Fact]
    public void StandingsSortByPointsAndOnlyTheSeriesOwnChampionshipCountsAsStarted()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Standings for series 2 leave the Amateur championship unstarted, so its start button
            // stays.
            Standings(2, "Player", 30, "Rossi", 10);
            world.Run("call _GameUI PolutateAmateurChampionship");
            Assert.True(Visible("pnlEventResults/pnlChampNotStarted"));
            Assert.True(Visible("pnlStageSelect/btnStartNewChampionship"));

            // Rows sort by points, highest first, so 18, 16 and 6 points become Row1 to Row3
            // whatever order they are given in here.
            Standings(1, "Lane", 6, "Player", 16, "Rossi", 18);
            world.Run("call _GameUI PolutateAmateurChampionship");
            Assert.False(Visible("pnlEventResults/pnlChampNotStarted"));
            Assert.False(Visible("pnlStageSelect/btnStartNewChampionship"));
            Assert.Equal(new[] { "Row1", "Row2", "Row3" }, Children("pnlGrid"));
            Assert.Equal("Rossi", Text("pnlGrid/Row1/lblPlayerName"));
            Assert.Equal("Player", Text("pnlGrid/Row2/lblPlayerName"));
            Assert.Equal("16", Text("pnlGrid/Row2/lblPoints"));
            Assert.Equal("Lane", Text("pnlGrid/Row3/lblPlayerName"));
        }
    }

    [Fact]
    public void ASeriesIsWonWithEveryChampionshipTrophyAndATopThreeStandingAndOpensTheNextSeries()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Race 3's fourth place is no trophy, so even at the top of the table the player has
            // not won the series, and series 2 stays closed.
            Raced(1, 1);
            Raced(2, 3);
            Raced(3, 4);
            Standings(1, "Player", 30, "Rossi", 10);
            world.Menu();
            Assert.False(Visible("pnlAmateur/pnlChampWon"));
            Assert.DoesNotContain(RGKGameData.PlayerProgress.PlayerSeries, s => s.ID == 2);

            // Now every race has a trophy place, but the player is fourth on points, which is
            // still not enough.
            Raced(3, 2);
            Standings(1, "Rossi", 40, "Lane", 35, "Moss", 32, "Player", 30);
            world.Menu();
            Assert.False(Visible("pnlAmateur/pnlChampWon"));
            Assert.DoesNotContain(RGKGameData.PlayerProgress.PlayerSeries, s => s.ID == 2);

            // Second on points with every trophy wins the series. The won sprite is trophy2,
            // matching that place, series 2 is saved after series 1, and Pro/Am opens with its
            // message.
            Standings(1, "Rossi", 40, "Player", 35, "Moss", 32);
            world.Menu(3);
            Assert.True(Visible("pnlAmateur/pnlChampWon"));
            Assert.Equal("trophy2", World.Control<dfSprite>("pnlAmateur/pnlChampWon/imgTrophyWon").SpriteName);
            Assert.Equal(new[] { 1, 2 }, Saved<PlayerProgressData>("ProgressData").PlayerSeries.Select(s => s.ID));
            Assert.False(Visible("pnlProAm/pnlLocked"));
            Assert.True(Visible("pnlProAm/pnlProAmChampionship"));
            Assert.Equal("Pro/Am Series Unlocked", Text("pnlMessageBox/lblTitle"));
        }
    }

    // ---------- race choice and start ----------

    [Fact]
    public void ARaceButtonFillsTheUpcomingPanelAndRaceInfoAndStartLoadsTheRaceScene()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // The Championship message from opening the screen is dismissed first, so the next
            // title read belongs to the race choice.
            world.Run("call _GameUI PolutateAmateurChampionship", "frame 1", "call _GameUI btnMessageBoxOkClick btnOk");
            world.Run("call _GameUI btnRaceSelected 1-EventPanel-2-1/btnRaceButtton1", "frame 1");
            Assert.True(Visible("pnlCarSelect"));
            Assert.False(Visible("pnlStageSelect"));
            Assert.True(Visible("pnlCarSelect/pnlUpcoming"));
            // Race 1 is the two-lap London circuit, so its full-size map shows and the half-size
            // one is hidden.
            Assert.Equal("2", Text("pnlUpcoming/lblUpcomingLaps"));
            Assert.Equal("CIRCUIT", Text("pnlUpcoming/lblUpcomingRaceType"));
            Assert.Equal("London", Text("pnlUpcoming/lblUpcomingTrackName"));
            Assert.True(Visible("pnlUpcoming/imgUpcomingMapFull"));
            Assert.False(Visible("pnlUpcoming/imgUpcomingMapHalf"));
            Assert.Equal("minimap_city", World.Control<dfSprite>("pnlUpcoming/imgUpcomingMapFull").SpriteName);
            Assert.True(Visible("pnlCarOwnedOptions/btnRace"));
            Assert.False(Visible("pnlCarOwnedOptions/btnContinue"));
            Assert.Equal("Circuit", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");

            // The chosen race is copied into RuningRaceInfo. AI holds three AI IDs and AICars
            // their cars, so TotalRacers is 4 counting the player.
            RunningRaceData info = RGKGameData.RuningRaceInfo;
            Assert.Equal(Race(1).GUID, info.GUID);
            Assert.Equal(1, info.SeriesID);
            Assert.Equal("Amateur Series", info.SeriesName);
            Assert.Equal(1, info.EventType);
            Assert.Equal(RaceTypeEnum.Circuit, info.RaceTypeEnum);
            Assert.Equal(2, info.RaceLaps);
            Assert.Equal("1,2,3", info.AI);
            Assert.Equal("1,1,2", info.AICars);
            Assert.Equal(4, info.TotalRacers);
            Assert.Equal("TrackCity", info.ScenePrefab);
            Assert.Equal("Win the first amateur races", info.RaceChallange);
            Assert.Equal(5000, info.Rewards[0].Money);

            world.Run("call _GameUI btnBackFromCarPanelClick btnBack");
            Assert.True(Visible("pnlStageSelect"));
            // Choosing the same race again shows no race-type message, so that message appears
            // only once.
            world.Run("call _GameUI btnRaceSelected 1-EventPanel-2-1/btnRaceButtton1", "frame 2");
            Assert.False(Visible("pnlMessageBox"));

            // StartRace carries a colour set on the player's car into the race info, with car 0 as
            // the player car.
            RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarColor = "20,20,20";
            world.Run("call _GameUI StartRace");
            // Right after StartRace the scene is still the menu, and it becomes the race scene
            // only after a frame.
            Assert.Equal(MainMenuScene.Name, EngineHost.CurrentScene);
            Assert.Equal(0, info.PlayerCar);
            Assert.Equal("20,20,20", info.PlayerCarColor);
            world.Frames(1);
            Assert.Equal(RaceScene.Name, EngineHost.CurrentScene);
        }
    }

    [Fact]
    public void ARestrictedRaceListsOnlyItsCarAndASpeedTrapRaceSetsItsMode()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Track 3's race allows one car, so the slide lists only that car and hides the arrows
            // for changing car. Its map uses the half-size image and its type is TimeTrial.
            world.Run("call _GameUI PolutateAmateurEvents", "call _GameUI btnRaceSelected 1-EventPanel-1-3/btnRaceButtton1");
            Assert.Equal(new[] { "0-CarPanel-1-Falco-GT Sport" }, Children("pnlCarSlide"));
            Assert.False(Visible("pnlShowCase/btnNextCar") || Visible("pnlShowCase/btnPrevCar"));
            Assert.True(Visible("pnlUpcoming/imgUpcomingMapHalf"));
            Assert.False(Visible("pnlUpcoming/imgUpcomingMapFull"));
            Assert.Equal(RaceTypeEnum.TimeTrial, RGKGameData.RuningRaceInfo.RaceTypeEnum);

            // A Pro/Am track 5 race lists four cars with both arrows. As a speed trap it also sets
            // SpeedTrapMode to BestSpeedWins.
            world.Run("call _GameUI btnBackFromCarPanelClick btnBack", "call _GameUI PolutateProAmEvents", "call _GameUI btnRaceSelected 1-EventPanel-2-5/btnRaceButtton1", "frame 1");
            Assert.Equal(4, Children("pnlCarSlide").Length);
            Assert.True(Visible("pnlShowCase/btnNextCar") && Visible("pnlShowCase/btnPrevCar"));
            Assert.Equal(RaceTypeEnum.SpeedTrap, RGKGameData.RuningRaceInfo.RaceTypeEnum);
            Assert.Equal(eSpeedTrapMode.BestSpeedWins, RGKGameData.RuningRaceInfo.SpeedTrapMode);
            Assert.Equal("Speed Hunter", Text("pnlMessageBox/lblTitle"));
        }
    }

    // ---------- options and system ----------

    [Fact]
    public void OptionsReachTheSoundAndQualityAndAreSavedInTheProfile()
    {
        using (World world = new World())
        {
            world.Menu();
            // Slider values are percents, so 40 and 30 become volumes 0.4 and 0.3.
            world.Run("call _GameUI AudioSliderChanged sliderFXVolume 40", "call _GameUI AudioSliderChanged sliderMusicVolume 30");
            Assert.Equal(0.4f, SoundManager.VolumeSFX, 4);
            Assert.Equal(0.3f, SoundManager.VolumeMusic, 4);
            world.Run("call _GameUI GraphicSettingsChanged sliderQuality 1", "call _GameUI SensitivitySliderChanged sliderControlSense 250");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            // These lines set fields directly, then UpdateOptionsData saves them. The music
            // field's 55 replaces the 30 set by its slider and is applied as 0.55, while FX keeps
            // the slider's 40.
            world.Run("set _GameUI SettingsGraphShadows false", "set _GameUI SettingsGraphShake false", "set _GameUI SettingsGraphCamPos 2",
                "set _GameUI SettingsControl 3", "set _GameUI SetMPH true", "set _GameUI SettingsAudioMusic 55", "call _GameUI UpdateOptionsData");

            PlayerProfileData saved = Saved<PlayerProfileData>("ProfileData");
            Assert.Equal(40, saved.SettingsFXLevel);
            Assert.Equal(55, saved.SettingsMusicLevel);
            Assert.Equal(1, saved.SettingsGraphicsQuality);
            Assert.Equal(250, saved.SettingsControlSensitivity);
            Assert.False(saved.SettingsGraphicsShadows);
            Assert.False(saved.SettingsGraphicsShake);
            Assert.Equal(2, saved.SettingsGraphicsCamPos);
            Assert.Equal(3, saved.SettingsControl);
            Assert.True(saved.SettingsGraphicsDisplayMile);
            Assert.Equal(0.55f, SoundManager.VolumeMusic, 4);
        }
    }

    [Fact]
    public void SavedOptionsComeBackOnTheSlidersAndTakeEffectOnTheNextStartOfTheMenuAndTheRace()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // The options are set through the screen's own controls. Moving the controls slide
            // right once selects item 1, and saving returns to the level select.
            world.Run("call btnOptions Play", "set sliderMusicVolume Value 40", "set sliderFXVolume Value 35", "set sliderQuality Value 1",
                "set sliderControlSense Value 250", "call touchSlide-Controls MoveRight", "call _GameUI UpdateOptionsData", "call btnSaveOptions Play");
            Assert.True(Visible("pnlLevelSelect") && !Visible("pnlOptions"));

            // A new start on the same data folder, then a race; the volumes and quality go back to
            // the engine's before each scene opens.
            RGKGameData.PlayerProfile = null;
            // One pass checks the menu's options panel and the other the race scene's settings
            // panel. The engine's music volume, FX volume and quality are reset to 1, 1 and 0
            // before the frames run, so the values asserted after 35 frames cannot be left over
            // from before.
            foreach (string panel in new[] { "pnlOptions", "pnlSettings" })
            {
                if (panel == "pnlSettings")
                {
                    world.Race("PolutateAmateurChampionship", "1-EventPanel-2-1/btnRaceButtton1", frames: 0);
                }
                SoundManager.SetVolumeMusic(1f);
                SoundManager.SetVolumeSFX(1f);
                QualitySettings.SetQualityLevel(0);
                if (panel == "pnlOptions")
                {
                    world.Menu();
                }
                world.Frames(35);
                Assert.Equal(new[] { 40f, 35f, 250f, 1f }, new[] { "sliderMusicVolume", "sliderFXVolume", "sliderControlSense", "sliderQuality" }.Select(s => World.Control<dfProgressBar>(panel + "/" + s).Value));
                Assert.Equal(1, Commands.Find(panel + "/touchSlide-Controls").GetComponent<TouchSlidePanel>().activeItem);
                // Volumes are rounded to three places, so a small float error in the stored volume
                // does not fail the compare.
                Assert.Equal(new[] { 0.4f, 0.35f }, new[] { (float)Math.Round(SoundManager.VolumeMusic, 3), (float)Math.Round(SoundManager.VolumeSFX, 3) });
                Assert.Equal(1, QualitySettings.GetQualityLevel());
            }
        }
    }

    [Fact]
    public void ANewNameAndTeamUpdateTheProfileAndThePlayersChampionshipRows()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // The player's row gets PlayerID 0 and the other row gets 3, its pair index 2 plus
            // one.
            Standings(1, "Player", 16, "Rossi", 18);
            // The new name and team go into the temporary fields first. The update button then
            // saves both into the profile and into the player's championship row, leaving the AI
            // row as it was.
            world.Run("set _GameUI m_playerNameTemp Ann", "set _GameUI m_PlayerTeamTemp \"Red Arrows\"", "call _GameUI OnPlayerNameUpdateClicked btnUpdateName");
            Assert.Equal("Profile updated succesfuly!", Text("pnlMessageBox/lblMessage"));

            PlayerProfileData profile = Saved<PlayerProfileData>("ProfileData");
            Assert.Equal("Ann", profile.PlayerName);
            Assert.Equal("Red Arrows", profile.PlayerTeamName);
            List<ChampionshipItemData> rows = Saved<PlayerProgressData>("ProgressData").ChampionshipsProgress.Single().ChampionshipItems;
            Assert.Equal("Ann", rows.Single(r => r.PlayerID == 0).PlayerName);
            Assert.Equal("Red Arrows", rows.Single(r => r.PlayerID == 0).PlayerTeam);
            Assert.Equal("Rossi", rows.Single(r => r.PlayerID != 0).PlayerName);
        }
    }

    [Fact]
    public void ResetProfileAndResetGameDataAskFirstDoTheirWorkAndReloadTheMenu()
    {
        using (World world = new World())
        {
            world.FirstCar();
            Raced(1, 1);
            Standings(1, "Player", 10, "Rossi", 8);
            // Saving here puts the race and table that the reset must clear into the file.
            RGKGameData.SaveProgressData();

            world.Run("call _GameUI OnResetProfileDataClicked btnResetProfile");
            Assert.Equal("Confirm Profile Data Reset", Text("pnlMessageBox/lblTitle"));
            // No keeps the saved history and loads no scene, so only one scene load is on record.
            world.Run("call _GameUI btnMessageBoxNoClick btnNo", "frame 1");
            Assert.Single(Saved<PlayerProgressData>("ProgressData").PlayerRaceHistory);
            Assert.Single(EngineHost.ScenesLoaded);

            // Yes clears history and tables, puts the money back to 5000 with one car kept, and
            // loads the menu a second time.
            world.Run("call _GameUI OnResetProfileDataClicked btnResetProfile", "call _GameUI btnMessageBoxYesClick btnYes", "frame 1");
            PlayerProgressData saved = Saved<PlayerProgressData>("ProgressData");
            Assert.Empty(saved.PlayerRaceHistory);
            Assert.Empty(saved.ChampionshipsProgress);
            Assert.Equal(5000, saved.PlayerMoney);
            Assert.Single(saved.PlayerPurchasedCars);
            Assert.Equal(new[] { MainMenuScene.Name, MainMenuScene.Name }, EngineHost.ScenesLoaded);

            // The game data reset goes further: money becomes 25000, no cars remain and the menu
            // loads a third time. Two frames later the welcome message and the new money show.
            world.Run("frame 2", "call _GameUI OnResetGameDataClicked btnResetGameData");
            Assert.Equal("Confirm Game Data Reset", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxYesClick btnYes", "frame 1");
            saved = Saved<PlayerProgressData>("ProgressData");
            Assert.Equal(25000, saved.PlayerMoney);
            Assert.Empty(saved.PlayerPurchasedCars);
            Assert.Equal(3, EngineHost.ScenesLoaded.Count);
            world.Frames(2);
            Assert.Equal("Welcome!", Text("pnlMessageBox/lblTitle"));
            Assert.Equal("FT$25,000", Text("pnlProfile/lblPlayerMoneyFormatted"));
        }
    }

    [Fact]
    public void QuitAsksBeforeQuittingAndMoreGamesOpensTheStorePage()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Run("call _GameUI OnQuitButtonClicked btnQuit");
            Assert.Equal("Confirm Quit Game", Text("pnlMessageBox/lblTitle"));
            // No closes the question without quitting, and only Yes sets QuitCalled.
            world.Run("call _GameUI btnMessageBoxNoClick btnNo");
            Assert.False(EngineHost.QuitCalled);
            world.Run("call _GameUI OnQuitButtonClicked btnQuit", "call _GameUI btnMessageBoxYesClick btnYes");
            Assert.True(EngineHost.QuitCalled);

            // More games opens exactly one store link, which OpenURL records.
            world.Run("call _GameUI OnMoreGamesButtonClicked btnMoreGames");
            Assert.Equal(new[] { "market://search?q=pub:ZenmerexGames" }, EngineHost.OpenedUrls);
        }
    }

    [Fact]
    public void BannersFollowTheAppSettingsAndOnlyAPaidNoAdsAnswerTurnsThemOff()
    {
        using (World world = new World())
        {
            world.Menu();
            Assert.True(RGKBannerManager.Instance.EnableBanners && RGKBannerManager.Instance.EnableIntBanners);
            Assert.True(RGKBannerManager.Instance.IsReady);
            AppSettingsData settings = Saved<AppSettingsData>("AppSettings");
            // The saved settings hold three dates in order: last play, then the next rate ask,
            // then the next purchase ask.
            Assert.True(DateTime.Parse(settings.LastPlayDate) < DateTime.Parse(settings.NextRateAsk));
            Assert.True(DateTime.Parse(settings.NextRateAsk) < DateTime.Parse(settings.NextPurchaseAsk));

            // The no-ads button asks the store for "noads". The default answer is unpaid, so
            // nothing is saved and both banner kinds stay on.
            world.Run("call _GameUI OnPurhcaseNoAdButtonFromSettings btnNoAds");
            Assert.Equal("noads", AppStore.LastProductAsked);
            Assert.False(Saved<AppSettingsData>("AppSettings").NoAdsPurchased);
            Assert.True(RGKBannerManager.Instance.EnableBanners && RGKBannerManager.Instance.EnableIntBanners);

            // A paid answer saves NoAdsPurchased and turns both banner kinds off.
            AppStore.PaidAnswerForTests = true;
            world.Run("call _GameUI OnPurhcaseNoAdButtonFromSettings btnNoAds");
            Assert.True(Saved<AppSettingsData>("AppSettings").NoAdsPurchased);
            Assert.False(RGKBannerManager.Instance.EnableBanners || RGKBannerManager.Instance.EnableIntBanners);

            // The loaded profile and settings are cleared before the menu opens again, so banners
            // staying off shows that the saved purchase is read back.
            AppStore.PaidAnswerForTests = false;
            RGKGameData.PlayerProfile = null;
            RGKGameData.AppSettings = null;
            world.Menu();
            Assert.False(RGKBannerManager.Instance.EnableBanners || RGKBannerManager.Instance.EnableIntBanners);
        }
    }

    // ---------- the menu scene's helpers ----------

    [Fact]
    public void ScreenFadeDrawsABlackMaskWhoseAlphaFallsOverThreeSecondsByLineOrCurve()
    {
        using (World world = new World())
        {
            // The expected strings follow the stubs' Rect and Color formats. After 15 frames of
            // the straight-line fade, the mask is drawn full screen at alpha 0.5 and depth -1.
            world.Menu(15);
            Assert.Contains("DrawTexture (0, 0, 1280, 720) BlackMask color RGBA(0, 0, 0, 0.5) depth -1", EngineHost.GuiDrawn);

            // After switching to the curve, 5 more frames give alpha 0.133.
            world.Run("set ScreenFade UseCurveForFade true", "frame 5");
            Assert.Contains("DrawTexture (0, 0, 1280, 720) BlackMask color RGBA(0, 0, 0, 0.133) depth -1", EngineHost.GuiDrawn);

            // After 11 more frames no texture is drawn, so the mask is gone once the fade is over.
            world.Frames(11);
            Assert.DoesNotContain(EngineHost.GuiDrawn, d => d.StartsWith("DrawTexture"));
        }
    }

    [Fact]
    public void TheSceneCubemapGoesOnTheSkyboxAndOnTheShowcaseCarsMaterials()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // The cubemap goes on the skybox material as _Tex and on both materials of the
            // showcase car's body as _Cube.
            Assert.NotNull(Commands.Find("SceneCubeMap").GetComponent<SceneCubemap>());
            Assert.Equal("GarageCubemap", Commands.Find("_GameCamera").GetComponent<Skybox>().material.GetTexture("_Tex").name);
            Material[] materials = Commands.Find("Car1Showcase(Clone)/Body").GetComponent<MeshRenderer>().materials;
            Assert.Equal(2, materials.Length);
            Assert.All(materials, m => Assert.Equal("GarageCubemap", m.GetTexture("_Cube").name));
        }
    }

    [Fact]
    public void BuildInfoShowsTheBuildAndAMissingFileGivesEmptyTextAndAWarning()
    {
        using (World world = new World())
        {
            world.Menu();
            Assert.Contains("Label (10, 680, 350, 30) \"Build 1.0.0 (build 1)\"", EngineHost.GuiDrawn);

            // Console.Error is swapped for a StringWriter to catch the warning, which the stub's
            // Debug.LogWarning writes there with a "Warning: " prefix. The finally block puts it
            // back, so a failing assert does not leave it swapped.
            TextWriter console = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                // A missing resource gives an empty string, not null or an exception.
                Assert.Equal(string.Empty, ReadBuildInfo.ReadFromResourcesForSetup("NoSuchBuildInfo"));
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.Contains("Warning: NoSuchBuildInfo.txt not found", log.ToString());
        }
    }

    [Fact]
    public void TheEventLobbyListsEveryTrackWithItsRacesOnceEnabled()
    {
        using (World world = new World())
        {
            world.Menu();
            // The lobby stays empty until its RGKGameEventList is enabled.
            Assert.Empty(Children("pnlLobby"));

            // Enabling, disabling and enabling again still leaves one panel per track, so the list
            // is not built twice.
            world.Run("set EventLobby RGKGameEventList.enabled true", "set EventLobby RGKGameEventList.enabled false", "set EventLobby RGKGameEventList.enabled true");
            // Panels come in the order of RGKGameData.Tracks.
            Assert.Equal(RGKGameData.Tracks.Select(t => "EventPanel-" + t.Races.Count + "-" + t.ID), Children("pnlLobby"));
            // Track 7, PRO CUP, has three races, with a speed trap first and San Diego third, and
            // its trophy image is hidden.
            Assert.Equal("PRO CUP", Text("pnlLobby/EventPanel-3-7/lblTitle"));
            Assert.Equal("San Diego", Text("pnlLobby/EventPanel-3-7/btnRaceButtton3/lblTrackName"));
            Assert.Equal("SPEED TRAP", Text("pnlLobby/EventPanel-3-7/btnRaceButtton1/lblRaceType"));
            Assert.False(Visible("pnlLobby/EventPanel-3-7/btnRaceButtton1/imgTrophy"));
            // Every race of every track has its button shown, numbered from 1.
            Assert.All(RGKGameData.Tracks, t => Assert.All(Enumerable.Range(1, t.Races.Count),
                i => Assert.True(Visible("pnlLobby/EventPanel-" + t.Races.Count + "-" + t.ID + "/btnRaceButtton" + i))));
        }
    }
}
