// Stand-in for the racing kit's racer record (RacingGameKit): the kit can't be had here.
// Plain values: laps, standings and speeds are set by whoever drives (the host, a test), and the
// total time runs in Race_Manager; the kit's lap counting and position tracking are not rebuilt.
using UnityEngine;

namespace RacingGameKit
{
    public class Racer_Detail
    {
        public bool IsPlayer;
        public GameObject RacerObject;
        public string RacerName;
        public object RacerMiscObject;
        public int RacerLap;
        public int RacerStanding;
        public float RacerTotalTime;
        public float RacerHighestSpeed;
        public float RacerHighestSpeedInRaceAsKm;
        public float RacerHighestSpeedInRaceAsMile;
        public float RacerSumOfSpeeds;
        public bool IsKicked;
    }
}
