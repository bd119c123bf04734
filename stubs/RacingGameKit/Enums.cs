// Stand-in for the racing kit's enums (RacingGameKit): the kit itself can't be had here.
// Only the values the game's files name. Driving physics, AI and audio output are not rebuilt.
namespace RacingGameKit
{
    public enum RaceTypeEnum
    {
        PointToPoint = 0,
        Circuit = 1,
        LapKnockout = 2,
        TimeKnockout = 3,
        SpeedTrap = 4,
        TimeTrial = 5
    }

    public enum eSpeedTrapMode
    {
        BestSingleSpeed = 0,
        BestSpeedWins = 1,
        TotalMeasuredSpeed = 2
    }

    public enum eCheckpointItemType
    {
        eIsCheckPoint = 0,
        eIsSpeedTrap = 1
    }

    public enum eAISpawnMode
    {
        eAIsSpawn2Start = 0
    }

    public enum eAINamingMode
    {
        eNameFromProvider = 0
    }

    public enum eAISpawnOrder
    {
        eAIsSpawnReverse = 0
    }

    public enum eCameraLocation
    {
        eProChaseClose = 0,
        eProHood = 1,
        eProDashboard = 2
    }
}
