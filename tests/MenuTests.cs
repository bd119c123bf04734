/*
 * Drives the main menu and garage end to end inside a World fixture. Each test opens the menu,
 * sends UI commands as strings to world.Run, and then reads panels and labels through the
 * statically imported Visible and Text helpers. Game state lives in the static RGKGameData. Tests
 * read it and also set fields on it directly to stage cases such as XP, level, money or damage.
 * Saved state is checked separately by reading the progress file back as JSON. Clearing
 * RGKGameData.PlayerProfile and calling Menu again is how the tests check what carries over to the
 * next start.
 */
using System.Linq;
using GameDataItems;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static World;

/// <summary>The main menu's start and messages, and the garage.</summary>
public class MenuTests
{
    /// <summary>
    /// Reads the persisted progress file and deserializes it with Json.NET. This lets a test
    /// confirm that a change was written to disk and not only held in RGKGameData.PlayerProgress.
    /// </summary>
    private static PlayerProgressData SavedProgress()
    {
        return JsonConvert.DeserializeObject<PlayerProgressData>(RGKGameDataHelper.ReadFromFile("ProgressData"));
    }

    /// <summary>
    /// Returns the materials of the showcase car's body mesh. The tests expect element 0 to carry
    /// the paint colour, the shader and the _DamagePower value, and element 1 to stay white.
    /// </summary>
    private static Material[] ShowcaseBody()
    {
        return Commands.Find("Car1Showcase(Clone)/Body").GetComponent<MeshRenderer>().materials;
    }

    [Fact]
    public void WelcomeOkOpensTheFirstCarScreenAndAnsweredMessagesStayAnsweredOnTheNextStart()
    {
        // The using block disposes the World when the test ends, even if an assertion fails.
        using (World world = new World())
        {
            world.Menu();
            Assert.True(Visible("pnlMessageBox"));
            Assert.Equal("Welcome!", Text("pnlMessageBox/lblTitle"));
            Assert.True(Visible("pnlMessageBox/btnOk"));
            Assert.False(Visible("pnlMessageBox/btnYes"));

            // Commands take the form "call <object> <method> <button>" and mimic a click on that
            // button. A "frame N" entry is sent in the same Run call after an answer, before the
            // next state is checked.
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");
            Assert.False(Visible("pnlMessageBox"));
            Assert.True(Visible("pnlCarSelect"));
            Assert.Equal("Purchase Car", Text("pnlCarSelect/_lblMainTitle"));

            world.Run("call _GameUI btnPurchaseCarClick btnPurchase");
            Assert.True(Visible("pnlMessageBox/btnYes") && Visible("pnlMessageBox/btnNo"));
            Assert.False(Visible("pnlMessageBox/btnOk"));
            // Answering No must leave the player with no cars and the full starting 25000
            // untouched.
            world.Run("call _GameUI btnMessageBoxNoClick btnNo", "frame 2");
            Assert.False(Visible("pnlMessageBox"));
            Assert.Empty(RGKGameData.PlayerProgress.PlayerPurchasedCars);
            Assert.Equal(25000, RGKGameData.PlayerProgress.PlayerMoney);

            // Answering Yes is followed straight away by the Amateur Series announcement, so the
            // purchase queues a further message.
            world.Run("call _GameUI btnPurchaseCarClick btnPurchase", "call _GameUI btnMessageBoxYesClick btnYes", "frame 1");
            Assert.True(Visible("pnlMessageBox"));
            Assert.Equal("Amateur Series", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk", "frame 2");
            Assert.False(Visible("pnlMessageBox"));

            // Dropping the profile and opening the menu again stands in for a fresh start. The
            // welcome box must not return because it was already answered.
            RGKGameData.PlayerProfile = null;
            world.Menu(3);
            Assert.False(Visible("pnlMessageBox"));
        }
    }

    [Fact]
    public void HelpShowsTheHelpFileClosesAndItsHintStaysHiddenOnTheNextStart()
    {
        using (World world = new World())
        {
            world.Menu();
            Assert.True(Visible("pnlLevelSelect/btnHelp"));

            world.Run("call _GameUI btnHelpShow_Click btnHelp");
            Assert.True(Visible("pnlHelpBox"));
            string help = World.Control<dfRichTextLabel>("pnlHelpBox/txtHelpContents").Text;
            Assert.StartsWith("<h1>How to play</h1><p>Buy your first car", help);
            Assert.DoesNotContain("//", help);
            // While help is open, the level select, profile and background are all hidden. Closing
            // help must bring all three back.
            Assert.False(Visible("pnlLevelSelect") || Visible("pnlProfile") || Visible("sprBackground"));

            world.Run("call _GameUI btnHelpClose_Click btnHelpClose");
            Assert.False(Visible("pnlHelpBox"));
            Assert.True(Visible("pnlLevelSelect") && Visible("pnlProfile") && Visible("sprBackground"));

            // After help has been viewed once, a restart must no longer show the help button.
            RGKGameData.PlayerProfile = null;
            world.Menu();
            Assert.False(Visible("pnlLevelSelect/btnHelp"));
        }
    }

    [Fact]
    public void QueuedMessagesShowOneAtATimeEachAfterThePreviousIsAnswered()
    {
        using (World world = new World())
        {
            world.Menu();
            // Stages both a level-up (XP 3000) and an unlocked series. This gives two messages to
            // queue on the next menu open.
            RGKGameData.PlayerProgress.PlayerPurchasedCars.Add(new PlayerPurchasedCarData { CarID = 1 });
            RGKGameData.PlayerProgress.PlayerSeries.Add(RGKGameData.Series[0]);
            RGKGameData.PlayerProgress.PlayerXP = 3000;
            world.Menu(5);
            Assert.Equal("Level Up!", Text("pnlMessageBox/lblTitle"));

            // Clicking OK on the first message hides the box at once. The queued one appears only
            // after one more frame.
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");
            Assert.False(Visible("pnlMessageBox"));
            world.Frames(1);
            Assert.True(Visible("pnlMessageBox"));
            Assert.Equal("Amateur Series", Text("pnlMessageBox/lblTitle"));

            world.Run("call _GameUI btnMessageBoxOkClick btnOk", "frame 3");
            Assert.False(Visible("pnlMessageBox"));
        }
    }

    [Fact]
    public void XpPastALevelAnnouncesTheLevelOnceAndSavesIt()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // At 5999 XP the player is announced at level 1. The level is written to the save file
            // and shown on the profile, and it is not announced again after a restart.
            RGKGameData.PlayerProgress.PlayerXP = 5999;
            world.Menu(3);
            Assert.True(Visible("pnlMessageBox"));
            Assert.Equal("Congratulations, you reached level 1. New cars may be available now.", Text("pnlMessageBox/lblMessage"));
            Assert.Equal(1, SavedProgress().PlayerLevel);
            Assert.Equal("Level 1", Text("pnlProfile/lblPlayerLevelFormatted"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");

            RGKGameData.PlayerProfile = null;
            world.Menu(3);
            Assert.False(Visible("pnlMessageBox"));
            Assert.Equal(1, RGKGameData.PlayerProgress.PlayerLevel);
        }
    }

    [Fact]
    public void BuyingTheFirstCarTakesThePriceRecordsTheCarAndUnlocksSeriesOne()
    {
        using (World world = new World())
        {
            world.Menu();
            // Clears the welcome box and then asks to buy the first car, which brings up the
            // confirmation.
            world.Run("call _GameUI btnMessageBoxOkClick btnOk", "call _GameUI btnPurchaseCarClick btnPurchase");
            Assert.Equal("Are you sure?", Text("pnlMessageBox/lblTitle"));

            world.Run("call _GameUI btnMessageBoxYesClick btnYes");
            PlayerProgressData saved = SavedProgress();
            // Confirming the purchase saves at once: money drops from 25000 to 5000, a 20000
            // price. Car 1 and series 1 are each recorded exactly once.
            Assert.Equal(5000, saved.PlayerMoney);
            Assert.Equal(1, saved.PlayerPurchasedCars.Single().CarID);
            Assert.Equal(1, saved.PlayerSeries.Single().ID);

            world.Frames(1);
            // The money label counts down over frames instead of jumping. One frame after the
            // purchase it reads 24,500, and by 45 frames it has reached the saved 5,000.
            Assert.Equal("FT$24,500", Text("pnlProfile/lblPlayerMoneyFormatted"));
            Assert.Equal("Falco\r\nGT Sport", Text("pnlProfile/lblPlayerCar"));
            world.Frames(44);
            Assert.Equal("FT$5,000", Text("pnlProfile/lblPlayerMoneyFormatted"));
            Assert.False(Visible("pnlCarSelect/pnlCarPurchase"));
            Assert.True(Visible("pnlCarSelect/pnlCarOwnedOptions"));
            Assert.Equal("Amateur Series", Text("pnlMessageBox/lblTitle"));
            Assert.False(Visible("pnlAmateur/pnlLocked"));
            Assert.True(Visible("pnlAmateur/pnlAmChampionship") && Visible("pnlAmateur/pnlAmSingle"));
        }
    }

    [Fact]
    public void BrowsingShowsEachCarAndBuyingChecksTheLevelBeforeTheMoney()
    {
        using (World world = new World())
        {
            world.FirstCar();
            // Moves the showcase to the second car, priced at 40000. It is unlocked, while the
            // third car's panel still shows its lock.
            world.Run("call _GameUI OnNexCarButtonClicked btnNextCar");
            Assert.Equal("R Coupe", Text("1-CarPanel-2-Vesta-R Coupe/C2-Model"));
            Assert.Equal("6.6s", Text("1-CarPanel-2-Vesta-R Coupe/V2"));
            Assert.False(Visible("1-CarPanel-2-Vesta-R Coupe/imgLocked"));
            Assert.True(Visible("2-CarPanel-3-Strada-Turbo S/imgLocked"));
            Assert.True(Visible("pnlCarSelect/pnlCarPurchase"));
            Assert.False(Visible("pnlCarSelect/pnlCarOwnedOptions"));
            Assert.Equal("FT$40,000", Text("pnlCarPurchase/btnPurchase"));

            // With 5000 FT$ the second car fails on money alone.
            world.Run("call _GameUI btnPurchaseCarClick btnPurchase", "frame 1");
            Assert.Equal("Not Enough FT$!", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");

            // The third car is refused for level first ("reach level 2"), even though money is
            // also short. Level is therefore checked before money.
            world.Run("call _GameUI OnNexCarButtonClicked btnNextCar", "call _GameUI btnPurchaseCarClick btnPurchase", "frame 1");
            Assert.Equal("Level Needed", Text("pnlMessageBox/lblTitle"));
            Assert.Equal("You need to reach level 2 to buy this car.", Text("pnlMessageBox/lblMessage"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");

            // Raising the level to 2 moves the third car's refusal on to money, and no car is
            // added.
            RGKGameData.PlayerProgress.PlayerLevel = 2;
            world.Run("call _GameUI btnPurchaseCarClick btnPurchase", "frame 1");
            Assert.Equal("Not Enough FT$!", Text("pnlMessageBox/lblTitle"));
            Assert.Single(RGKGameData.PlayerProgress.PlayerPurchasedCars);

            // Stepping back twice returns to the owned first car, which shows owned options
            // instead of the purchase panel.
            world.Run("call _GameUI OnPrevCarButtonClicked btnPrevCar", "call _GameUI OnPrevCarButtonClicked btnPrevCar");
            Assert.True(Visible("pnlCarSelect/pnlCarOwnedOptions"));
            Assert.False(Visible("pnlCarSelect/pnlCarPurchase"));
        }
    }

    [Fact]
    public void ADamagedCarShowsItsRepairCostAndARepairTakesTheMoneyAndClearsTheDamage()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Frames(45);
            // Damage is stored as a fraction: 0.25 is shown as "%25.0" and is also pushed into the
            // shader's _DamagePower. With this value the repair button shows FT$500.
            RGKGameData.PlayerProgress.PlayerPurchasedCars[0].CarDamage = 0.25f;
            // Stepping to the next car and back reselects the owned car, so the panel reflects the
            // damage set just above.
            world.Run("call _GameUI OnNexCarButtonClicked btnNextCar", "call _GameUI OnPrevCarButtonClicked btnPrevCar");
            Assert.True(Visible("pnlCarSelect/pnlCarDamage"));
            Assert.Equal("Damage %25.0", Text("pnlCarDamage/lblDamageStatus"));
            Assert.True(Visible("pnlCarOwnedOptions/btnRepair"));
            Assert.Equal("Repair - FT$500", Text("pnlCarOwnedOptions/btnRepair"));
            Assert.Equal(0.25f, ShowcaseBody()[0].GetFloat("_DamagePower"));

            // With 400 FT$, which is below the 500 repair cost, the repair is refused before any
            // confirmation is shown.
            RGKGameData.PlayerProgress.PlayerMoney = 400;
            world.Run("call _GameUI OnRepairButtonClick btnRepair");
            Assert.Equal("Not Enough FT$!", Text("pnlMessageBox/lblTitle"));
            world.Run("call _GameUI btnMessageBoxOkClick btnOk");
            RGKGameData.PlayerProgress.PlayerMoney = 5000;

            world.Run("call _GameUI OnRepairButtonClick btnRepair");
            Assert.Equal("Confirm Repair", Text("pnlMessageBox/lblTitle"));
            // Confirming the repair with 5000 FT$ leaves 4500. The damage panel and repair button
            // are hidden, the shader damage is reset to 0, and both the money and the zero damage
            // are saved.
            world.Run("call _GameUI btnMessageBoxYesClick btnYes", "frame 15");
            Assert.Equal(4500, RGKGameData.PlayerProgress.PlayerMoney);
            Assert.Equal("FT$4,500", Text("pnlProfile/lblPlayerMoneyFormatted"));
            Assert.False(Visible("pnlCarSelect/pnlCarDamage") || Visible("pnlCarOwnedOptions/btnRepair"));
            Assert.Equal(0f, ShowcaseBody()[0].GetFloat("_DamagePower"));
            PlayerProgressData saved = SavedProgress();
            Assert.Equal(4500, saved.PlayerMoney);
            Assert.Equal(0f, saved.PlayerPurchasedCars[0].CarDamage);
        }
    }

    [Fact]
    public void PaintListsTheCarsColoursPreviewsTheChosenOneAndApplySavesIt()
    {
        using (World world = new World())
        {
            world.FirstCar();
            world.Run("call _GameUI OnShowPainOptionClick btnPaint");
            Assert.True(Visible("pnlCarSelect/pnlCarPaint"));
            Assert.False(Visible("pnlCarSelect/pnlShowCase"));
            // The colour slider lists the current car's colours in order, named as
            // "index-Color-name".
            Assert.Equal(new[] { "0-Color-Red", "1-Color-White", "2-Color-Black" },
                World.Control<dfPanel>("pnlTouchSlide-Colors").GetComponent<TouchSlidePanel>().Controls.Select(c => c.name));

            // Two moves right select index 2, Black. The preview applies it at once to body
            // material 0 as RGB 20,20,20 with the car body shader.
            world.Run("call pnlTouchSlide-Colors MoveRight", "call pnlTouchSlide-Colors MoveRight");
            Material[] body = ShowcaseBody();
            Assert.Equal(CarModels.BodyShader, body[0].shader.name);
            Assert.Equal(new Color(20 / 255f, 20 / 255f, 20 / 255f), body[0].GetColor("_Color"));
            // The second body material is not tinted by the chosen paint.
            Assert.Equal(Color.white, body[1].GetColor("_Color"));

            world.Run("call _GameUI ApplyPaintToCar btnApplyPaint");
            Assert.False(Visible("pnlCarSelect/pnlCarPaint"));
            Assert.True(Visible("pnlCarSelect/pnlShowCase") && Visible("pnlCarSelect/pnlCarOwnedOptions"));
            PlayerProgressData saved = SavedProgress();
            // Applying the paint saves the colour as a "r,g,b" string of 0 to 255 values. It is
            // saved both as the player's current car colour and on the purchased car entry.
            Assert.Equal("20,20,20", saved.PlayerCarColor);
            Assert.Equal("20,20,20", saved.PlayerPurchasedCars[0].CarColor);
        }
    }
}
