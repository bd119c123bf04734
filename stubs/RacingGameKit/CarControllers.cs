// Stand-in for the racing kit's car controllers (RacingGameKit.RGKCar.CarControllers): the kit
// can't be had here. Plain behaviours to enable and disable; touch and keyboard driving are not
// rebuilt.
using UnityEngine;

namespace RacingGameKit.RGKCar.CarControllers
{
    public class RGKCar_C2_MobileRace : MonoBehaviour
    {
    }

    public class RGKCar_C2_Human : MonoBehaviour
    {
    }
}
