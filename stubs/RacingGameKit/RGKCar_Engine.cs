// Stand-in for the racing kit's car engine (RacingGameKit.RGKCar): the kit can't be had here.
// Speed, gear and RPM are plain values the host sets; the drivetrain is not simulated.
using UnityEngine;

namespace RacingGameKit.RGKCar
{
    public class RGKCar_Engine : MonoBehaviour
    {
        public float SpeedAsKM;
        public float SpeedAsMile;
        public int Gear;
        public float RPM;
    }
}
