/*
 * Tests for the save layer. A first run seeds eight encrypted save files from the bundled
 * resources, values changed in memory survive a save and reload, setup keeps an existing profile
 * but repeats an interrupted first run, and reset restores the defaults. Other tests cover the Mac
 * save folder, the comment-stripping rule for setup resources, and that decryption needs the same
 * secret.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using GameDataItems;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void FirstRunSeedsEncryptedSavesThatLoadAndSaveBack()
    {
        using (World world = new World())
        {
            // On a first run in the empty folder that World makes, InitData seeds the save files
            // before reading them.
            RGKGameUISettingsBase screen = new GameObject("Settings").AddComponent<RGKGameUISettingsBase>();
            screen.InitData();

            // Each row pairs a save file name with the resource it is seeded from; three rows use
            // different names on each side.
            string[,] files = { { "TrackData", "TrackData" }, { "CarData", "CarData" }, { "ProfileData", "PlayerProfileData" }, { "ProgressData", "PlayerProgressData" }, { "SeriesData", "SeriesData" }, { "MessagesData", "MessagesData" }, { "AiData", "AiData" }, { "AppSettings", "AppSettings" } };
            for (int i = 0; i < files.GetLength(0); i++)
            {
                string onDisk = File.ReadAllText(world.SaveFile(files[i, 0]));
                // A double quote in the file would mean the JSON had been written unencrypted.
                Assert.DoesNotContain("\"", onDisk);
                // Decrypting the file must give back the seeded resource text exactly.
                Assert.Equal(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems." + files[i, 1]), RGKGameDataHelper.Dec(onDisk, "SimBrain"));
            }
            // These defaults come from the seeded profile, progress, catalog and settings data.
            Assert.Equal("Player", screen.m_PlayerName);
            Assert.Equal(25000, screen.PlayerMoney);
            Assert.Equal(60, screen.SettingsAudioMusic);
            Assert.Empty(RGKGameData.PlayerProgress.PlayerPurchasedCars);
            Assert.Equal(4, RGKGameData.Cars.Count);
            Assert.Equal(3, RGKGameData.Series.Count);
            Assert.Equal(8, RGKGameData.Tracks.Count);
            Assert.Equal(8, RGKGameData.AIs.Count);
            Assert.Equal(18, RGKGameData.Messages.Count);
            Assert.Equal(string.Empty, RGKGameData.AppSettings.LastPlayDate);

            screen.SettingsAudioMusic = 25;
            screen.UpdateOptionsData();
            RGKGameData.PlayerProgress.PlayerMoney = 1234;
            RGKGameData.SaveProgressData();
            RGKGameData.Messages[0].IsDismissed = true;
            RGKGameData.SaveMessageData();
            RGKGameData.AppSettings.NoAdsPurchased = true;
            RGKGameData.SaveAppSettingsData();
            // Clearing the profile makes InitData read it again from disk rather than keep the
            // copy in memory.
            RGKGameData.PlayerProfile = null;
            screen.InitData();
            Assert.Equal(25, RGKGameData.PlayerProfile.SettingsMusicLevel);
            Assert.Equal(1234, screen.PlayerMoney);
            Assert.True(RGKGameData.Messages[0].IsDismissed);
            Assert.True(RGKGameData.AppSettings.NoAdsPurchased);

            string profile = world.SaveFile("ProfileData");
            // Dropping the first four characters corrupts the ciphertext, so loading it must
            // throw.
            File.WriteAllText(profile, File.ReadAllText(profile).Substring(4));
            Assert.ThrowsAny<Exception>(() => RGKGameData.GetProfileAndProgressFromFile());
        }
    }

    [Fact]
    public void SetupKeepsAnExistingProfileRunsAgainWhenCutShortAndResetRestoresTheDefaults()
    {
        using (World world = new World())
        {
            RGKGameData.SetupData();
            RGKGameData.GetProfileAndProgressFromFile();
            RGKGameData.PlayerProgress.PlayerMoney = 5;
            RGKGameData.SaveProgressData();
            // A second setup must not overwrite the profile and progress already saved, so the
            // money stays 5.
            RGKGameData.SetupData();
            RGKGameData.GetProfileAndProgressFromFile();
            Assert.Equal(5, RGKGameData.PlayerProgress.PlayerMoney);

            RGKGameData.ResetData();
            RGKGameData.GetProfileAndProgressFromFile();
            // ResetData writes the seeded defaults again, so the money returns to the starting
            // 25000.
            Assert.Equal(25000, RGKGameData.PlayerProgress.PlayerMoney);

            // A first run cut short after the profile was written.
            foreach (string file in new[] { "ProgressData", "SeriesData", "MessagesData", "AiData", "AppSettings" })
            {
                // Deleting the files written after the profile makes the next SetupData seed all
                // of them again.
                File.Delete(world.SaveFile(file));
            }
            RGKGameData.SetupData();
            RGKGameData.GetProfileAndProgressFromFile();
            Assert.Equal(25000, RGKGameData.PlayerProgress.PlayerMoney);
            Assert.Equal(8, RGKGameData.AIs.Count);
        }
    }

    [Fact]
    public void AMacPlayerSavesInDocumentsBesideItsAppBundle()
    {
        using (World world = new World())
        {
            EngineHost.Platform = RuntimePlatform.OSXPlayer;
            EngineHost.DataPath = Path.Combine(world.Folder, "Game.app", "Contents");
            RGKGameData.SetupData();
            // A data path of Folder/Game.app/Contents puts the saves in Folder/Documents.rgk.
            Assert.True(File.Exists(Path.Combine(world.Folder, "Documents.rgk", "ProfileData")));
        }
    }

    [Fact]
    public void SetupReadingDropsCommentLinesLongerThanTwoAndJoinsLines()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "CommentRuleTest.txt");
        // The lines are "// dropped", "{\"a\":", "//", " 1}" and an indented comment.
        File.WriteAllText(file, "// dropped\n{\"a\":\n//\n 1}\n  // kept, not at the start\n");
        try
        {
            // Only the first line is dropped, because it starts with "//" and is longer than two.
            // The bare "//" is kept, and so is the indented comment. The lines are joined with no
            // separator.
            Assert.Equal("{\"a\":// 1}  // kept, not at the start", RGKGameDataHelper.ReadFromResourcesForSetup("CommentRuleTest"));
            // Both readers must apply the same rule to the same file.
            Assert.Equal(RGKGameDataHelper.ReadFromResourcesForSetup("CommentRuleTest"), ReadBuildInfo.ReadFromResourcesForSetup("CommentRuleTest"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void EncryptionRoundTripsOnlyWithTheSameSecret()
    {
        string secret = RGKGameDataHelper.Enc("{\"PlayerName\":\"Ann\"}", "SimBrain");
        // Encrypting the same text twice gives the same output, which is why whole files can be
        // compared.
        Assert.Equal(secret, RGKGameDataHelper.Enc("{\"PlayerName\":\"Ann\"}", "SimBrain"));
        Assert.Equal("{\"PlayerName\":\"Ann\"}", RGKGameDataHelper.Dec(secret, "SimBrain"));
        // A different secret fails with a cryptographic error rather than returning wrong text.
        Assert.ThrowsAny<CryptographicException>(() => RGKGameDataHelper.Dec(secret, "Other"));
        // Empty input is rejected in both directions.
        Assert.Throws<ArgumentNullException>(() => RGKGameDataHelper.Enc(string.Empty, "SimBrain"));
        Assert.Throws<ArgumentNullException>(() => RGKGameDataHelper.Dec(string.Empty, "SimBrain"));
    }
}
