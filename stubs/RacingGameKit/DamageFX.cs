// Stand-in for the racing kit's damage component (RacingGameKit): the kit can't be had here.
// Keeps the vehicle's health and the impact sound volume; collisions, mesh deformation and
// impact sounds are not rebuilt.
using System;
using UnityEngine;

namespace RacingGameKit
{
    [Serializable]
    public class VehicleHealthSettings
    {
        public float VehicleHealth = 100f;
    }

    public class DamageFX : MonoBehaviour
    {
        public VehicleHealthSettings Health = new VehicleHealthSettings();
        public float ImpactSoundsVolume = 1f;

        public void UpdateImpactSoundsVolume(float Volume)
        {
            ImpactSoundsVolume = Volume;
        }
    }
}
