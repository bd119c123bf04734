/*
 * Holds the game's data in static fields and moves it between bundled text resources, the
 * encrypted .rgk files written by RGKGameDataHelper, and memory. SetupData seeds the files on
 * first run and the Reset methods overwrite some or all of them from the resources; neither
 * touches the static fields. GetProfileAndProgressFromFile then loads every file into those
 * fields, and the Save methods write back only profile, progress, messages and app settings. The
 * remaining classes are the JSON shapes Newtonsoft.Json maps those files onto, plus two classes
 * built from plain public fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameDataItems {
    /// <summary>
    /// Every member is static, so all scenes share one copy; apart from Points and FromGame, the
    /// fields stay null until GetProfileAndProgressFromFile has run, and AppSettings can stay null
    /// even after that.
    /// </summary>
    public static class RGKGameData {
        public static PlayerProfileData PlayerProfile;
        public static PlayerProgressData PlayerProgress;

        public static List<CarData> Cars;
        public static List<TrackData> Tracks;
        public static List<SeriesData> Series;
        public static List<ChampionshipProgressData> ChampionshipsProgress;

        /// <summary>
        /// No method in this class assigns RuningRaceInfo; it stays null until other code sets it.
        /// </summary>
        public static RunningRaceData RuningRaceInfo;

        /// <summary>
        /// Eight values indexed from 0: Points[0] is 10 and Points[7] is 1; an index of 8 or more
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static int[] Points = {10, 8, 6, 5, 4, 3, 2, 1};

        public static List<AiData> AIs;
		public static List<MessagesData> Messages;

        public static AppSettingsData AppSettings;

        public static bool FromGame = false;

        /// <summary>
        /// First-run seeding keys on the profile file and on AiData, the last file a start cannot do
        /// without: a setup interrupted between the two is run again.
        /// </summary>
        public static void SetupData() {
            // AppSettings is written after AiData, so a setup stopped between those two writes
            // leaves AppSettings missing on the next start, and this check does not catch that
            // case.
            if(RGKGameDataHelper.ReadFromFile("ProfileData")==null || RGKGameDataHelper.ReadFromFile("AiData")==null) {
                // Each write reads a resource, drops its lines starting with // and encrypts the
                // rest. A missing resource yields an empty string, which Enc rejects with
                // ArgumentNullException, so the sequence stops there: files already written stay
                // and later ones are not written.
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.TrackData"), "TrackData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.CarData"), "CarData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.PlayerProfileData"), "ProfileData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.PlayerProgressData"), "ProgressData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.SeriesData"), "SeriesData");
				RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.MessagesData"), "MessagesData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AiData"), "AiData");
                RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AppSettings"), "AppSettings");
            }
        }

        /// <summary>
        /// Overwrites all eight files unconditionally, including the player's profile, progress and
        /// settings; the static fields keep their old values until GetProfileAndProgressFromFile is
        /// called again.
        /// </summary>
        public static void ResetData()
        {
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.TrackData"), "TrackData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.CarData"), "CarData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.PlayerProfileData"), "ProfileData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.PlayerProgressData"), "ProgressData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.SeriesData"), "SeriesData");
			RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.MessagesData"), "MessagesData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AiData"), "AiData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AppSettings"), "AppSettings");
        }

        /// <summary>
        /// Each single-file reset overwrites one file from its resource and, like ResetData, leaves
        /// the matching static list as it was in memory.
        /// </summary>
        public static void ResetTrackData()
        {
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.TrackData"), "TrackData");
        }

        public static void ResetCarData()
        {
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.CarData"), "CarData");
        }

		public static void ResetMessageData()
		{
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.MessagesData"), "MessagesData");
		}

        public static void ResetAiData()
        {
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AiData"), "AiData");
        }

        /// <summary>
        /// Restores the four content files (tracks, cars, AI, series) while keeping profile,
        /// progress, messages and app settings.
        /// </summary>
        public static void ResetSomeData()
        {
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.TrackData"), "TrackData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.CarData"), "CarData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.AiData"), "AiData");
            RGKGameDataHelper.WriteToFile(RGKGameDataHelper.ReadFromResourcesForSetup("GameDataItems.SeriesData"), "SeriesData");
        }

        /// <summary>
        /// ReadFromFile returns null for a missing file and Dec throws ArgumentNullException for an
        /// empty one; nothing here checks for null before deserializing. Each call builds a new
        /// list, separate from the static fields.
        /// </summary>
        public static List<TrackData> GetEventsFromFile() {
            string readFromFile = RGKGameDataHelper.ReadFromFile("TrackData");
            return JsonConvert.DeserializeObject<List<TrackData>>(readFromFile);
        }

        public static List<SeriesData> GetSeriesFromFile() {
            string readFromFile = RGKGameDataHelper.ReadFromFile("SeriesData");
            return JsonConvert.DeserializeObject<List<SeriesData>>(readFromFile);
        }

        public static List<CarData> GetCarsFromFile() {
            string readFromFile = RGKGameDataHelper.ReadFromFile("CarData");
            return JsonConvert.DeserializeObject<List<CarData>>(readFromFile);
        }

        public static List<AiData> GetAIFromFile()
        {
            string readFromFile = RGKGameDataHelper.ReadFromFile("AiData");
            return JsonConvert.DeserializeObject<List<AiData>>(readFromFile);
        }

        public static List<MessagesData> GetMessagesFromFile() {
            string readFromFile = RGKGameDataHelper.ReadFromFile("MessagesData");
            return JsonConvert.DeserializeObject<List<MessagesData>>(readFromFile);
        }


        /// <summary>
        /// Call after SetupData so the files exist; every file but AppSettings is read and
        /// deserialized with no null check.
        /// </summary>
        public static void GetProfileAndProgressFromFile() {
            string readFromFile = RGKGameDataHelper.ReadFromFile("ProfileData");
            // Profile and progress are replaced with new objects, so references kept to the old
            // ones no longer see later changes or saves.
            PlayerProfile = JsonConvert.DeserializeObject<PlayerProfileData>(readFromFile);
            readFromFile = RGKGameDataHelper.ReadFromFile("ProgressData");
            PlayerProgress = JsonConvert.DeserializeObject<PlayerProgressData>(readFromFile);
            readFromFile = RGKGameDataHelper.ReadFromFile("AppSettings");
            // A missing AppSettings file is skipped rather than treated as an error, so
            // AppSettings keeps its previous value, null on a first load.
            if(readFromFile!=null) {
                AppSettings = JsonConvert.DeserializeObject<AppSettingsData>(readFromFile);
            }

            // Series, Tracks and Cars do not depend on one another; only the championship step
            // below needs PlayerProgress to be loaded first.
            Series = GetSeriesFromFile();
            Tracks = GetEventsFromFile();
            Cars = GetCarsFromFile();

            // Same list object as PlayerProgress.ChampionshipsProgress, not a copy: edits made
            // through either are written by SaveProgressData. If ProgressData was missing,
            // PlayerProgress is null and this line throws NullReferenceException.
            ChampionshipsProgress = PlayerProgress.ChampionshipsProgress;

            AIs = GetAIFromFile();

			Messages = GetMessagesFromFile();
        }

        /// <summary>
        /// Each Save method serializes the in-memory object with indentation and hands it to
        /// WriteToFile, which encrypts before replacing the file. Cars, Tracks, Series and AIs have
        /// no Save method, so edits to them never reach disk.
        /// </summary>
        public static void SaveProfileData() {
            string serializeObject = JsonConvert.SerializeObject(PlayerProfile, Formatting.Indented);
            RGKGameDataHelper.WriteToFile(serializeObject, "ProfileData");
        }

        public static void SaveProgressData() {
            string serializeObject = JsonConvert.SerializeObject(PlayerProgress, Formatting.Indented);
            RGKGameDataHelper.WriteToFile(serializeObject, "ProgressData");
        }

		/// <summary>
		/// The whole Messages list is written, so per-message values such as IsDismissed persist.
		/// </summary>
		public static void SaveMessageData() {
            string serializeObject = JsonConvert.SerializeObject(Messages, Formatting.Indented);
            RGKGameDataHelper.WriteToFile(serializeObject, "MessagesData");
		}

        /// <summary>
        /// If AppSettings is still null, SerializeObject produces the text null, which is stored
        /// and later reads back as a null AppSettings.
        /// </summary>
        public static void SaveAppSettingsData() {
            string serializeObject = JsonConvert.SerializeObject(AppSettings, Formatting.Indented);
            RGKGameDataHelper.WriteToFile(serializeObject, "AppSettings");
        }
    }

    /// <summary>
    /// Newtonsoft.Json writes enums as their underlying integers by default: NotAsked 0, Later 1,
    /// Never 2, so reordering the members changes what stored files mean.
    /// </summary>
    public enum eNextStatusEnum {
        NotAsked,
        Later,
        Never
    }

    [System.Serializable]
    public class AppSettingsData {
        /// <summary>
        /// Dates are kept as strings; nothing in this file parses them.
        /// </summary>
        public string LastPlayDate { get; set; }
        public bool NoAdsPurchased { get; set; }
        public eNextStatusEnum PurchaseStatusEnum { get; set; }
        public string NextPurchaseAsk { get; set; }
        public eNextStatusEnum RateStatusEnum { get; set; }
        public string NextRateAsk { get; set; }
    }

    [System.Serializable]
    public class CarData {
        public int ID { get; set; }
        public string ItemName { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public int Speed { get; set; }
        public float Fast { get; set; }
        public int BHP { get; set; }
        public string Handling { get; set; }
        public string PrefabName { get; set; }
        public bool Unlocked { get; set; }
        public int UnlockLevel { get; set; }
        public int UnlockSeries { get; set; }
        public long Price { get; set; }
        public string DefaultColor { get; set; }
        public List<CarColorData> CarColors { get; set; }

        /// <summary>
        /// These string properties round-trip through the JSON like the others; nothing in this
        /// file reads them.
        /// </summary>
        public string int_link_UnlockSeries_SeriesData_ID_NULL { get; set; } //CarData to SeriesData
        public string int_link_DefaultColor_CarColorData_Color_CarColors { get; set; } //CarData to Color
        public string int_pick_PrefabName_Object { get; set; }
    }

    [System.Serializable]
    public class CarColorData {
        public int ID { get; set; }
        public string ItemName { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
    }

    [System.Serializable]
    public class SeriesData {
        public int ID { get; set; }
        public string ItemName { get; set; }
        public string SeriesName { get; set; }
        public int UnlockMessageID { get; set; }

        public string int_link_UnlockMessageID_MessagesData_ID_NULL { get; set; } //SeriesData to Message
    }

    [System.Serializable]
    public class TrackData {
        public int ID { get; set; }
        public string ItemName { get; set; }
        public int SeriesID { get; set; }
        public int EventType { get; set; }
        public string PanelTitle { get; set; }
        public string ChallangeTitle { get; set; }
        public int UnlockThropy { get; set; }
        public int UnlockBonus { get; set; }
        public int UnlockMessageID { get; set; }
        /// <summary>
        /// RGKGameEventList has a panel template only for one, two or three races, so each track
        /// must hold that many.
        /// </summary>
        public List<RaceData> Races { get; set; }

        public string int_link_SeriesID_SeriesData_ID_NULL { get; set; } //TrackData to SeriesData
        public string int_link_UnlockMessageID_MessagesData_ID_NULL { get; set; } //TrackData to Message
    }

    [System.Serializable]
    public class RaceData {
        public int ID { get; set; }
        public System.Guid GUID { get; set; }
        public string ItemName { get; set; }

        public string RaceType { get; set; }
        public string RaceLocation { get; set; }
        public string BackgroundSprite { get; set; }
        public string SceneFile { get; set; }
        public string ScenePrefab { get; set; }
        public int TotalRacers { get; set; }
        public string AI { get; set; }
        public string AICar { get; set; }
        public bool CarRest { get; set; }
        public int RestCarID { get; set; }
        /// <summary>
        /// Kept as strings here, while RunningRaceData holds the typed enums, so moving values from
        /// one to the other needs a conversion this file does not perform.
        /// </summary>
        public string RaceTypeEnum { get; set; }
        public string RaceSpeedTrapEnum { get; set; }
        public int RaceLaps { get; set; }
        public string RaceGoal { get; set; }
        public string RaceMiniMap { get; set; }
        public bool RaceMiniMapIsHalf { get; set; }
        public bool CatchupEnabled { get; set; }
        public int CatchupIn { get; set; }
        public int CatchupOut { get; set; }
        public int CatchupDrop { get; set; }
        public List<RewardData> Rewards { get; set; }

        public string int_enum_RaceTypeEnum_RaceTypeEnum { get; set; }
        public string int_enum_RaceSpeedTrapEnum_eSpeedTrapMode { get; set; }
        public string int_link_RestCarID_CarData_ID_NULL { get; set; } //RaceData to CarData
        public string int_pick_BackgroundSprite_Atlas { get; set; }
        public string int_pick_RaceMiniMap_Atlas { get; set; }
        public string int_pick_ScenePrefab_Object { get; set; }

    }

    public class RaceHistoryData {
        public System.Guid GUID { get; set; }
        public int SeriesID { get; set; }
        public int EventType { get; set; }
        public int Pos { get; set; }
    }

    [System.Serializable]
    public class RewardData {

        public int ID { get; set; }
        public string ItemName { get; set; }
        public int Place { get; set; }
        public int Money { get; set; }
        public int Xp { get; set; }

    }

    [System.Serializable]
    public class AiData {

        public int ID { get; set; }
        public string ItemName { get; set; }
        public string Name { get; set; }
        public string Team { get; set; }
        public string Color { get; set; }

    }

    [System.Serializable]
    public class PlayerProfileData {

        public string PlayerName { get; set; }
        public string PlayerTeamName { get; set; }

        public float SettingsMusicLevel { get; set; }
        public float SettingsFXLevel { get; set; }
        public int SettingsGraphicsQuality { get; set; }
        public bool SettingsGraphicsReflections { get; set; }
        public bool SettingsGraphicsShadows { get; set; }
        public bool SettingsGraphicsParticles { get; set; }
        public bool SettingsGraphicsShake { get; set; }
        public float SettingsGraphicsCamPos { get; set; }
        public bool SettingsGraphicsDisplayMile { get; set; }
        public int SettingsControl { get; set; }
        public float SettingsControlSensitivity { get; set; }

    }

    /// <summary>
    /// SaveProgressData writes this object as a whole, so every list below, including the
    /// championship list shared with RGKGameData.ChampionshipsProgress, goes to ProgressData in one
    /// write.
    /// </summary>
    [System.Serializable]
    public class PlayerProgressData {

        public int ID { get; set; }
        public long PlayerMoney { get; set; }
        public int PlayerLevel { get; set; }
        public int PlayerXP { get; set; }
        public int PlayerCar { get; set; }
        public string PlayerCarColor { get; set; }
        public int PlayerCarDamage { get; set; }
        public string PlayerRace { get; set; }
        public List<SeriesData> PlayerSeries { get; set; }
        public List<RaceHistoryData> PlayerRaceHistory { get; set; }
        public List<PlayerPurchasedCarData> PlayerPurchasedCars { get; set; }
        public List<PlayerUnlockedCarData> PlayerUnlockedCars { get; set; }
        public List<ChampionshipProgressData> ChampionshipsProgress { get; set; }
      
    }

    [System.Serializable]
    public class ChampionshipProgressData {

        public int ID { get; set; }
        public string ItemName { get; set; }
        public int SeriesID { get; set; }
        public List<ChampionshipItemData> ChampionshipItems { get; set; }
    }

    [System.Serializable]
    public class ChampionshipItemData {

        public int ID { get; set; }
        public string ItemName { get; set; }
        public int ChampionshipID { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; }
        public string PlayerTeam { get; set; }
        public int Points { get; set; }

    }

    [System.Serializable]
    public class PlayerPurchasedCarData {

        public int CarID { get; set; }
        public string CarColor { get; set; }
        public float CarDamage { get; set; }

    }

    [System.Serializable]
    public class PlayerUnlockedCarData {

        public int CarID { get; set; }

    }

	[System.Serializable]
	public class MessagesData{

        public int ID { get; set; }
        public string ItemName { get; set; }
        public string MessageTitle { get; set; }
        public string Message { get; set; }
        public bool IsDismissed { get; set; }
        public bool IsLeadsNext { get; set; }
        public int NextID { get; set; }
        public bool IsBonus { get; set; }
        public int BonusAmount { get; set; }
        public string ReplaceString { get; set; }

	}

    /// <summary>
    /// Uses public fields, which Unity's serializer stores, unlike the auto-properties above; the
    /// GameObject references can be assigned in the Inspector, and nothing in this file loads them
    /// from JSON.
    /// </summary>
    [System.Serializable]
    public class CarModelData {
        public int ID;
        public string CarName;
        public GameObject ShowcasePrefab;
        public GameObject PlayerPrefab; 
        public GameObject AiPrefab; 
    }

    [System.Serializable]
    public class RunningRaceData
    {
        public System.Guid GUID;
        public TrackData TrackData;
        public RaceData RaceData;
        public string SeriesName;
        public int SeriesID;
        public int EventType;
        public string RaceLocation;
        public string RaceType;
        public RacingGameKit.RaceTypeEnum RaceTypeEnum;
        public RacingGameKit.eSpeedTrapMode SpeedTrapMode;
        public string RaceName;
        public int PlayerCar;
        public string PlayerCarColor;
        public string AI;
        public string AICars;
        public int TotalRacers;
        public string ScenePrefab;
        public int RaceLaps;
        public string RaceGoal;
        public string RaceMiniMap;
        public bool RaceMiniMapIsHalf;
        public string RaceSeries;
        public string RaceChallange;
        public bool CatchupEnabled;
        public int CatchupIn;
        public int CatchupOut;
        public int CatchupDrop;
        /// <summary>
        /// Same RewardData type as RaceData.Rewards, so assigning that list here shares its objects
        /// rather than copying them.
        /// </summary>
        public List<RewardData> Rewards;
    }
}
