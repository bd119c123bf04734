/*
 * Checks the in-race HUD, the knockout and speed-trap timers, and the post-race results, rewards
 * and saved progress, each from a race started through the menu in a fresh World. Tests fake race
 * events by writing racer fields directly, then step a frame so the race manager and HUD react.
 * Finish puts the player across the last line at a chosen standing and shifts AIs so standings
 * stay unique. FramesUntil steps frames until a HUD condition holds, PlayCount tells whether a HUD
 * tween fired, and Standings reads a series' saved championship points by racer name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataItems;
using RacingGameKit;
using UnityEngine;
using Xunit;
using static World;

/// <summary>
/// The race HUD and the results, from a race chosen in the menu.
/// </summary>
public class ResultsTests
{
    private const string Championship = "PolutateAmateurChampionship";
    private const string CircuitRace = "1-EventPanel-2-1/btnRaceButtton1";
    /// <summary>
    /// Second race button on the same event panel; this race runs a single lap.
    /// </summary>
    private const string SprintRace = "1-EventPanel-2-1/btnRaceButtton2";
    /// <summary>
    /// Time-trial button, used with the amateur events list rather than the championship list.
    /// </summary>
    private const string TimeTrialRace = "1-EventPanel-1-3/btnRaceButtton1";
    /// <summary>
    /// Knockout buttons, used with the pro lists rather than the amateur championship.
    /// </summary>
    private const string TimeKnockoutRace = "1-EventPanel-3-4/btnRaceButtton1";
    private const string LapKnockoutRace = "1-EventPanel-3-7/btnRaceButtton2";

    private static RGKDaikonUIHud Hud
    {
        // The HUD script sits on the race manager object and is found again on each access.
        get { return Commands.Find("_RaceManager").GetComponent<RGKDaikonUIHud>(); }
    }

    private static Racer_Detail Player
    {
        // Single throws unless exactly one registered racer is the player.
        get { return World.RaceManager.RegisteredRacers.Single(r => r.IsPlayer); }
    }

    private static int PlayCount(string control, string tween)
    {
        // Single throws if the object has no tween group of that name, or more than one; PlayCount
        // goes up each time the group plays.
        return Commands.Find(control).GetComponents<dfTweenGroup>().Single(t => t.TweenName == tween).PlayCount;
    }

    private static void FramesUntil(World world, Func<bool> done)
    {
        // Gives up after 100 frames, and the final assertion fails if the condition never held.
        for (int i = 0; i < 100 && !done(); i++)
        {
            world.Frames(1);
        }
        Assert.True(done());
    }

    /// <summary>The player crosses the line of the last lap at the given standing; the AIs from there on move down one.</summary>
    private static void Finish(World world, int standing, float time = 95.5f)
    {
        // Every AI at or behind the target standing moves down one: with AIs at 1, 2 and 3 and a
        // target standing of 2, they become 1, 3 and 4.
        foreach (Racer_Detail ai in World.RaceManager.RegisteredRacers.Where(r => !r.IsPlayer && r.RacerStanding >= standing))
        {
            ai.RacerStanding++;
        }
        Player.RacerStanding = standing;
        Player.RacerTotalTime = time;
        // A lap one past RaceLaps marks the last lap as crossed; the next frame lets the race
        // manager act on it.
        Player.RacerLap = World.RaceManager.RaceLaps + 1;
        world.Frames(1);
    }

    private static Dictionary<string, int> Standings(int series)
    {
        // Single throws if the series has no saved progress yet; ToDictionary keys the points by
        // racer name.
        return RGKGameData.PlayerProgress.ChampionshipsProgress.Single(c => c.SeriesID == series).ChampionshipItems.ToDictionary(i => i.PlayerName, i => i.Points);
    }

    // HUD
    [Fact]
    public void HudShowsCountdownLightsLapPositionFinalLapAndWrongWay()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace, frames: 1);
            RGKDaikonUIHud hud = Hud;
            dfPanel countDown = World.Control<dfPanel>("pnlCountDown");
            Func<string[]> lights = () => new[] { "Light1", "Light2", "Light3" }.Select(l => World.Control<dfSprite>(l).SpriteName).ToArray();
            // Counts 2, 1 and 0 show one red light, then red and yellow, then all green; at 0 the
            // countdown panel hides and the race starts.
            FramesUntil(world, () => hud.CurrentCount == 2);
            Assert.True(countDown.IsVisible);
            Assert.Equal(new[] { "start_red", "start_blank", "start_blank" }, lights());
            FramesUntil(world, () => hud.CurrentCount == 1);
            Assert.Equal(new[] { "start_red", "start_yellow", "start_blank" }, lights());
            FramesUntil(world, () => hud.CurrentCount == 0);
            Assert.Equal(new[] { "start_green", "start_green", "start_green" }, lights());
            Assert.False(countDown.IsVisible);
            Assert.True(World.RaceManager.IsRaceStarted);

            world.Frames(1);
            // Lap and position appear both in the HUD and in the states panel; at 4/4 the position
            // is red, and each change tween has played once.
            Assert.Equal(new[] { "1/2", "4/4", "1/2", "4/4" }, new[] { Text("pnlHud/lblLap"), Text("pnlHud/lblPos"), Text("pnlStates/lblLap"), Text("pnlStates/lblPos") });
            Assert.Equal(Color.red, World.Control<dfLabel>("pnlHud/lblPos").Color);
            Assert.True(World.Control<dfPanel>("pnlLaps").IsVisible);
            Assert.False(World.Control<dfPanel>("pnlTimer").IsVisible || World.Control<dfPanel>("pnlKicked").IsVisible);
            Assert.Equal(new[] { 1, 1, 0 }, new[] { PlayCount("lblLapAnimation", "ShowLapChange"), PlayCount("lblPosAnimation", "ShowPosChange"), PlayCount("pnlFinalLap", "Hide") });

            // Moving the player to 2nd and an AI to 4th replays only the position tween and turns
            // the label white.
            world.Run("set _RaceManager Race_Manager.RegisteredRacers[3].RacerStanding 2", "set _RaceManager Race_Manager.RegisteredRacers[1].RacerStanding 4", "frame 1");
            Assert.Equal(new[] { "2/4", "2/4" }, new[] { Text("pnlHud/lblPos"), Text("pnlStates/lblPos") });
            Assert.Equal(Color.white, World.Control<dfLabel>("pnlHud/lblPos").Color);
            Assert.Equal(new[] { 1, 2, 0 }, new[] { PlayCount("lblLapAnimation", "ShowLapChange"), PlayCount("lblPosAnimation", "ShowPosChange"), PlayCount("pnlFinalLap", "Hide") });

            // Lap 2 of 2 is the final lap: the lap tween replays and the final-lap panel's Hide
            // tween plays once; two frames let both of them run.
            world.Run("set _RaceManager Race_Manager.RegisteredRacers[3].RacerLap 2", "frame 2");
            Assert.Equal("2/2", Text("pnlHud/lblLap"));
            Assert.Equal(new[] { 2, 2, 1 }, new[] { PlayCount("lblLapAnimation", "ShowLapChange"), PlayCount("lblPosAnimation", "ShowPosChange"), PlayCount("pnlFinalLap", "Hide") });

            world.Run("set _RaceManager RGKDaikonUIHud.ShowWrongWayWindow true", "frame 1");
            Assert.True(World.Control<dfPanel>("pnlWrongWay").IsVisible);
            world.Run("set _RaceManager RGKDaikonUIHud.ShowWrongWayWindow false", "frame 1");
            Assert.False(World.Control<dfPanel>("pnlWrongWay").IsVisible);
        }
    }

    [Fact]
    public void OneLapRaceHidesTheLapCounterAndHasNoFinalLapBanner()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, SprintRace);
            // With one lap the lap panel hides and the final-lap tween never plays.
            Assert.Equal("1/1", Text("pnlHud/lblLap"));
            Assert.False(World.Control<dfPanel>("pnlLaps").IsVisible);
            Assert.Equal(0, PlayCount("pnlFinalLap", "Hide"));
        }
    }

    [Fact]
    public void TimerShowsTimeLeftInATimeTrialAndLapKnockoutsShowOnlyKicks()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateAmateurEvents", TimeTrialRace);
            // 65.5 seconds to the next checkpoint shows as 1:05.50, in minutes and hundredths.
            World.RaceManager.TimeNextCheckPoint = 65.5f;
            world.Frames(1);
            Assert.True(World.Control<dfPanel>("pnlTimer").IsVisible);
            Assert.Equal(new[] { "Time Left", "1:05.50" }, new[] { Text("lblTimerText"), Text("lblTimer") });
        }
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProChampionship", "1-EventPanel-3-7/btnRaceButtton2");
            Assert.Equal(RaceTypeEnum.LapKnockout, World.RaceManager.RaceType);
            // A lap knockout shows no timer, only the kicked panel.
            Assert.False(World.Control<dfPanel>("pnlTimer").IsVisible);
            Assert.True(World.Control<dfPanel>("pnlKicked").IsVisible);
        }
    }

    [Fact]
    public void SpeedTrapTimerShowsEachModesSpeedInKmhThenMphFromTheProfile()
    {
        // One race per trap mode: best speed reads the stored km and mile maxima, checkpoint speed
        // reads RacerHighestSpeed and total speed reads RacerSumOfSpeeds, the last two converted
        // for mph (100 gives 62.14, 350 gives 217.48).
        var races = new[]
        {
            new { List = "PolutateProAmEvents", Button = "1-EventPanel-2-5/btnRaceButtton1", Title = "Speed Reached", Kmh = "201.50 kmh", Mph = "125.20 mph" },
            new { List = "PolutateProAmChampionship", Button = "1-EventPanel-3-4/btnRaceButtton2", Title = "Checkpoint Speed", Kmh = "100.00 kmh", Mph = "62.14 mph" },
            new { List = "PolutateProChampionship", Button = "1-EventPanel-3-7/btnRaceButtton1", Title = "Total Speed", Kmh = "350.00 kmh", Mph = "217.48 mph" }
        };
        foreach (var race in races)
        {
            using (World world = new World())
            {
                world.FirstCar();
                world.Race(race.List, race.Button, frames: 3);
                Assert.True(World.Control<dfPanel>("pnlTimer").IsVisible);
                // Before the start, the timer shows the mode's title and "---".
                Assert.Equal(new[] { race.Title, "---" }, new[] { Text("lblTimerText"), Text("lblTimer") });

                string[] shown = new string[2];
                for (int i = 0; i < 2; i++)
                {
                    // 35 frames reach the race start; Player is read again on each pass, after the
                    // restart's reload.
                    world.Frames(35);
                    Racer_Detail player = Player;
                    player.RacerHighestSpeedInRaceAsKm = 201.5f;
                    player.RacerHighestSpeedInRaceAsMile = 125.2f;
                    player.RacerHighestSpeed = 100f;
                    player.RacerSumOfSpeeds = 350f;
                    world.Frames(1);
                    Assert.Equal(race.Title, Text("lblTimerText"));
                    shown[i] = Text("lblTimer");
                    // Miles chosen in the pause menu apply from the restart on.
                    world.Run("key escape", "frame 1", "set _GameUI SetMPH true", "call _GameUI UpdateOptionsData", "call _GameUI RestartScene", "frame 1");
                }
                // shown[0] comes from the km/h run and shown[1] from the run after the restart.
                Assert.Equal(new[] { race.Kmh, race.Mph }, shown);
            }
        }
    }

    [Fact]
    public void TimeKnockoutCountsDownToKicksAndSaysWhoIsKicked()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProAmChampionship", TimeKnockoutRace);
            Race_Manager manager = World.RaceManager;
            // 12.55 seconds before kicks start shows as 00:12, whole seconds only, and the timer's
            // Show tween has not played yet.
            manager.TimeToStartKO = 12.55f;
            world.Frames(1);
            Assert.True(World.Control<dfPanel>("pnlTimer").IsVisible && World.Control<dfPanel>("pnlKicked").IsVisible);
            Assert.Equal(new[] { "Kicking Starting In", "00:12" }, new[] { Text("lblTimerText"), Text("lblTimer") });
            Assert.Equal(0, PlayCount("pnlTimer", "Show"));

            // Once the start countdown passes zero, the HUD switches to a next-kick countdown that
            // begins at 20 seconds and plays the Show tween.
            manager.TimeToStartKO = 0.05f;
            world.Frames(1);
            Assert.Equal(new[] { "Next Kick In", "00:20" }, new[] { Text("lblTimerText"), Text("lblTimer") });
            Assert.Equal(1, PlayCount("pnlTimer", "Show"));

            // When the kick timer runs out, the racer in last place, standing 6, is kicked by name
            // and the field drops to 5.
            Player.RacerStanding = 1;
            manager.RegisteredRacers[0].RacerStanding = 6;
            manager.TimeToNextKO = 0.05f;
            world.Frames(1);
            Assert.Equal("Alex Moreno Kicked!", Text("lblKicked"));
            Assert.Equal("1/5", Text("pnlHud/lblPos"));
            Assert.Equal(1, PlayCount("pnlKicked", "Show"));

            // A kicked player gets the kicked message and the results panel, placed at the
            // standing held when kicked.
            Player.RacerStanding = 6;
            manager.TimeToNextKO = 0.05f;
            world.Frames(1);
            Assert.Equal("You've Been Kicked!", Text("lblKicked"));
            Assert.Equal(2, PlayCount("pnlKicked", "Show"));
            Assert.True(World.Control<dfPanel>("pnl-Results").IsVisible);
            Assert.Equal("6th Place!", Text("pnl-Results/lblStanding"));
        }
    }

    [Fact]
    public void LapKnockoutKicksTheLastRacerEachLapTheLeaderCompletesAndAKickedPlayerGetsTheResults()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProChampionship", LapKnockoutRace);
            Race_Manager manager = World.RaceManager;
            Racer_Detail last = manager.RegisteredRacers[0];
            // When the leader, here the player, reaches lap 2, the racer at the last standing, 7,
            // is kicked and the field drops to 6.
            last.RacerStanding = 7;
            Player.RacerStanding = 1;
            Player.RacerLap = 2;
            world.Frames(1);
            Assert.Equal(last.RacerName + " Kicked!", Text("lblKicked"));
            Assert.Equal(new[] { "1/6", "1" }, new[] { Text("pnlHud/lblPos"), PlayCount("pnlKicked", "Show").ToString() });
            // A kicked racer's time stops: five more frames leave it unchanged, and no results
            // show while the player is still racing.
            float kickedTime = last.RacerTotalTime;
            world.Frames(5);
            Assert.Equal(kickedTime, last.RacerTotalTime);
            Assert.False(World.Control<dfPanel>("pnl-Results").IsVisible);

            for (int i = 1; i <= 5; i++)
            {
                manager.RegisteredRacers[i].RacerStanding = i;
            }
            Player.RacerStanding = 6;
            // An AI leader reaching lap 3 kicks the player at last place 6, which leaves 5 active
            // racers and opens the results.
            manager.RegisteredRacers[1].RacerLap = 3;
            world.Frames(1);
            Assert.Equal(new[] { "You've Been Kicked!", "6th Place!" }, new[] { Text("lblKicked"), Text("pnl-Results/lblStanding") });
            Assert.True(World.Control<dfPanel>("pnl-Results").IsVisible);
            Assert.Equal(5, manager.RacerCountActive);
        }
    }

    [Fact]
    public void RacersTimesRunWithTheRaceClockAndStopAtTheirFinish()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // 40 frames pass the countdown; until someone finishes, each racer's time equals the
            // race clock.
            world.Race(Championship, CircuitRace, frames: 40);
            Race_Manager manager = World.RaceManager;
            Assert.True(manager.TimeTotal > 0);
            Assert.All(manager.RegisteredRacers, r => Assert.Equal(manager.TimeTotal, r.RacerTotalTime));

            Racer_Detail winner = manager.RegisteredRacers[0];
            // Lap 3 in this two-lap race is a finish, so the winner's time freezes while the clock
            // runs on.
            winner.RacerLap = 3;
            float winnerTime = manager.TimeTotal;
            world.Frames(20);
            Assert.Equal(winnerTime, winner.RacerTotalTime);

            float finishTime = manager.TimeTotal;
            Player.RacerStanding = 2;
            manager.RegisteredRacers[1].RacerStanding = 4;
            Player.RacerLap = 3;
            world.Frames(1);
            // The player's frozen time, run through FormatTime, shows in the results label and in
            // the grid's second row, the player's 2nd place.
            Assert.Equal(finishTime, Player.RacerTotalTime);
            string shown = Hud.FormatTime(finishTime, true, 2);
            Assert.Equal(shown, Text("pnl-Results/lblTime"));
            Assert.Equal(shown, ((dfLabel)World.Control<dfScrollPanel>("pnlGrid").Controls[1].Find("lblDataField")).Text);
        }
    }

    // Results
    [Fact]
    public void FinishShowsResultsSavesProgressCountsUpAndLeavesForTheEventJustRaced()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            world.Run("set Car1Player(Clone) DamageFX.Health.VehicleHealth 70",
                "set _RaceManager Race_Manager.RegisteredRacers[0].RacerTotalTime 90.25",
                "set _RaceManager Race_Manager.RegisteredRacers[0].RacerLap 3",
                "set _RaceManager Race_Manager.RegisteredRacers[1].RacerStanding 4",
                "set _RaceManager Race_Manager.RegisteredRacers[3].RacerStanding 2",
                "set _RaceManager Race_Manager.RegisteredRacers[3].RacerTotalTime 95.5",
                "set _RaceManager Race_Manager.RegisteredRacers[3].RacerLap 3",
                "frame 1");

            Assert.True(World.Control<dfPanel>("pnlPostRace").IsVisible && World.Control<dfPanel>("pnl-Results").IsVisible);
            Assert.False(World.Control<dfPanel>("pnlHud").IsVisible);
            // 2nd place gives trophy2, a 3000 reward and 600 XP; 95.5 seconds shows as 1:35.50.
            Assert.Equal(new[] { "2nd Place!", "trophy2", "1:35.50", "3000", "600" },
                new[] { Text("pnl-Results/lblStanding"), World.Control<dfSprite>("pnl-Results/imgTrophy").SpriteName, Text("pnl-Results/lblTime"), Text("lblReward"), Text("lblXP") });
            List<dfControl> rows = World.Control<dfScrollPanel>("pnlPostRace/pnl-Results/pnlGrid").Controls;
            Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => ((dfLabel)r.Find("lblPos")).Text));
            Assert.Equal(new[] { "Alex Moreno", "Player", "Chloe Dubois", "Ben Carter" }, rows.Select(r => ((dfLabel)r.Find("lblName")).Text));
            // Rows follow standing order; only the two racers over the line are checked for times.
            Assert.Equal(new[] { "1:30.25", "1:35.50" }, rows.Take(2).Select(r => ((dfLabel)r.Find("lblDataField")).Text));

            GameObject car = Commands.Find("Car1Player(Clone)");
            // At the finish the race cameras give way to the post-race camera, and the car is
            // moved to the post-race spot with its position frozen.
            Assert.False(Commands.Find("_GameCamera").GetComponent<Camera>().enabled || Commands.Find("_GameCamera_Rear").GetComponent<Camera>().enabled);
            Assert.True(Commands.Find("_GameCamera_PostRace").GetComponent<Camera>().enabled);
            Assert.Equal(Commands.Find("PostRaceCarLocation").transform.position, car.transform.position);
            Assert.Equal(RigidbodyConstraints.FreezePosition, car.GetComponent<Rigidbody>().constraints);

            world.Frames(60);
            // After 60 frames the count-up ends on 8000, the starting 5000 plus the 3000 reward,
            // and on 600 XP.
            Assert.Equal(new[] { "FT$8,000", "600" }, new[] { Text("lblMoneyFinal"), Text("lblXpFinal") });

            RGKGameData.GetProfileAndProgressFromFile();
            PlayerProgressData saved = RGKGameData.PlayerProgress;
            // Health 70 is saved as damage 0.3; the value is rounded because of float error.
            Assert.Equal(new object[] { 8000L, 600, 0.3f }, new object[] { saved.PlayerMoney, saved.PlayerXP, (float)Math.Round(saved.PlayerPurchasedCars[0].CarDamage, 3) });
            RaceHistoryData history = saved.PlayerRaceHistory.Single();
            // History holds the race's GUID, place 2, series 1 and event type 1.
            Assert.Equal(new object[] { RGKGameData.Tracks[0].Races[0].GUID, 2, 1, 1 }, new object[] { history.GUID, history.Pos, history.SeriesID, history.EventType });
            // Places 1 to 4 score 10, 8, 6 and 5 points.
            Assert.Equal(new Dictionary<string, int> { { "Alex Moreno", 10 }, { "Player", 8 }, { "Chloe Dubois", 6 }, { "Ben Carter", 5 } }, Standings(1));

            world.Run("call _GameUI LeaveRaceFromResults", "frame 2");
            Assert.Equal(MainMenuScene.Name, EngineHost.CurrentScene);
            Assert.True(World.Control<dfPanel>("pnlStageSelect").IsVisible);
            // Leaving opens stage select with the event list on item 1, and the raced button's
            // trophy shows trophy2.
            Assert.Equal(1, Commands.Find("pnlEventList").GetComponent<TouchSlidePanel>().activeItem);
            dfSprite trophy = World.Control<dfSprite>("1-EventPanel-2-1/btnRaceButtton1/imgTrophy");
            Assert.True(trophy.IsVisible);
            Assert.Equal("trophy2", trophy.SpriteName);
        }
    }

    [Fact]
    public void FormatTimeShowsMinutesSecondsAndHundredthsOrPlaceholders()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace, frames: 1);
            RGKDaikonUIHud hud = Hud;
            // With true the format is m:ss.hh, with false mm:ss; 3725 s is 62 min 5 s and shows as
            // 2:05.00, so minutes wrap at 60, a negative time shows zeros and 12.99 keeps its
            // hundredths.
            Assert.Equal(new[] { "1:35.50", "01:35", "2:05.00", "02:05", "0:00.00", "00:00", "0:12.99" },
                new[] { hud.FormatTime(95.5f, true, 2), hud.FormatTime(95.5f, false, 2), hud.FormatTime(3725f, true, 2), hud.FormatTime(3725f, false, 2), hud.FormatTime(0f, true, 2), hud.FormatTime(-3f, false, 2), hud.FormatTime(12.99f, true, 2) });
        }
    }

    [Fact]
    public void RepeatsPayThePlacesRewardKeepTheBestPlaceAndScoreNoChampionshipPoints()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            // A first run at 4th pays 500 and 100 XP, shows no trophy and scores 5 championship
            // points.
            Finish(world, 4);
            Assert.Equal(new[] { "4th Place!", "", "500", "100" }, new[] { Text("pnl-Results/lblStanding"), World.Control<dfSprite>("pnl-Results/imgTrophy").SpriteName, Text("lblReward"), Text("lblXP") });
            Dictionary<string, int> points = new Dictionary<string, int> { { "Alex Moreno", 10 }, { "Ben Carter", 8 }, { "Chloe Dubois", 6 }, { "Player", 5 } };
            Assert.Equal(points, Standings(1));

            int[] places = { 2, 3 };
            string[] rewards = { "3000", "1500" };
            for (int i = 0; i < places.Length; i++)
            {
                // Restarting from results reruns the same event, and 35 frames reach the start.
                world.Run("call _GameUI RestartSceneFromResults", "frame 1");
                world.Frames(35);
                Finish(world, places[i]);
                Assert.Equal(rewards[i], Text("lblReward"));
                // History keeps the best place, 2, even after the 3rd-place run, and the points
                // stay as the first run left them.
                Assert.Equal(2, RGKGameData.PlayerProgress.PlayerRaceHistory.Single().Pos);
                Assert.Equal(points, Standings(1));
            }
            Assert.Equal("3rd Place!", Text("pnl-Results/lblStanding"));
            // Money adds each run's reward to the starting 5000: 5000 + 500 + 3000 + 1500 = 10000.
            Assert.Equal(5000 + 500 + 3000 + 1500, RGKGameData.PlayerProgress.PlayerMoney);
        }
    }

    [Fact]
    public void ChampionshipPointsGoByStandingAndAddUpOverTheSeriesButNotForSingleEvents()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProAmChampionship", "1-EventPanel-3-4/btnRaceButtton3");
            Finish(world, 3);
            Dictionary<string, int> points = Standings(2);
            // Eight racers in standing order score 10, 8, 6, 5, 4, 3, 2 and 1, so 3rd place gives
            // the player 6.
            Assert.Equal(new[] { 10, 8, 6, 5, 4, 3, 2, 1 }, World.RaceManager.RegisteredRacers.OrderBy(r => r.RacerStanding).Select(r => points[r.RacerName]));
            Assert.Equal(6, points["Player"]);

            world.Run("call _GameUI LeaveRaceFromResults", "frame 2");
            world.Race("PolutateProAmChampionship", "1-EventPanel-3-4/btnRaceButtton2");
            Finish(world, 1);
            Dictionary<string, int> total = Standings(2);
            // Winning the next event adds 10 to the player's 6 for 16, and the racer placed 2nd
            // adds 8 to its earlier points.
            Assert.Equal(new[] { 16, points["Ben Carter"] + 8, points["Alex Moreno"] }, new[] { total["Player"], total["Ben Carter"], total["Alex Moreno"] });

            world.Run("call _GameUI LeaveRaceFromResults", "frame 2");
            world.Race("PolutateAmateurEvents", TimeTrialRace);
            Finish(world, 1);
            // A single-event race leaves series 2 unchanged and creates no progress for series 1.
            Assert.Equal(total, Standings(2));
            Assert.DoesNotContain(RGKGameData.PlayerProgress.ChampionshipsProgress, c => c.SeriesID == 1);
        }
    }

    [Fact]
    public void ResultsGridShowsNoDataForKnockoutsAndTheSpeedForSpeedTraps()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProAmChampionship", TimeKnockoutRace);
            Finish(world, 1);
            // A time knockout leaves the data field empty in all six rows.
            Assert.Equal(Enumerable.Repeat("", 6), World.Control<dfScrollPanel>("pnlGrid").Controls.Select(r => ((dfLabel)r.Find("lblDataField")).Text));
        }
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateProChampionship", "1-EventPanel-3-7/btnRaceButtton1");
            List<Racer_Detail> racers = World.RaceManager.RegisteredRacers;
            for (int i = 0; i < racers.Count; i++)
            {
                // Each racer's sum of speeds is 10 less than the one before it; the grid shows it
                // with two decimals and "kmh".
                racers[i].RacerSumOfSpeeds = 400 - 10 * i;
            }
            Finish(world, 6);
            Assert.Equal(new[] { "400.00 kmh", "390.00 kmh", "380.00 kmh", "370.00 kmh", "360.00 kmh", "350.00 kmh" },
                World.Control<dfScrollPanel>("pnlGrid").Controls.Select(r => ((dfLabel)r.Find("lblDataField")).Text));
        }
    }

    [Fact]
    public void CarDamageIsCappedAtOneAndTheSavedDamageIsNotCountedTwice()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race(Championship, CircuitRace);
            // Health −30 means damage 1.3, which is saved capped at 1.
            Commands.Find("Car1Player(Clone)").GetComponent<DamageFX>().Health.VehicleHealth = -30;
            Finish(world, 1);
            Assert.Equal(1f, RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarDamage);
        }
        using (World world = new World())
        {
            world.FirstCar();
            RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarDamage = 0.25f;
            world.Race(Championship, CircuitRace);
            DamageFX damage = Commands.Find("Car1Player(Clone)").GetComponent<DamageFX>();
            Assert.Equal(75f, damage.Health.VehicleHealth, 3);
            // The race takes another 0.3 off a car that starts it at 0.25.
            damage.Health.VehicleHealth = 45;
            Finish(world, 1);
            // Health 45 out of 100 gives 1 − 0.45 = 0.55 in total, not the starting 0.25 added
            // again for 0.8.
            Assert.Equal(0.55f, RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarDamage, 3);
        }
    }

    [Fact]
    public void CountUpEndsOnTheExactMoneyAndXpTotals()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Race("PolutateAmateurEvents", TimeTrialRace);
            Finish(world, 2);
            // A time-trial 2nd place pays 1800 and 360 XP.
            Assert.Equal(new[] { "1800", "360" }, new[] { Text("lblReward"), Text("lblXP") });
            for (int i = 0; i < 60; i++)
            {
                world.Frames(1);
                // While counting up, the XP label is empty or at most the total, never past it.
                Assert.True(Text("lblXpFinal") == string.Empty || int.Parse(Text("lblXpFinal")) <= 360);
            }
            // Money ends at the starting 5000 plus 1800, that is 6800.
            Assert.Equal(new[] { "FT$6,800", "360" }, new[] { Text("lblMoneyFinal"), Text("lblXpFinal") });
        }
    }
}
