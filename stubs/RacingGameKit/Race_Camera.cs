// Stand-in for the racing kit's race camera (RacingGameKit): the kit can't be had here.
// Keeps the shake flags, the chosen camera location and the player car as target; following,
// shaking and rendering are not rebuilt.
using System;
using UnityEngine;

namespace RacingGameKit
{
    [Serializable]
    public class CameraShakeSettings
    {
        public bool ShakeOnStart;
        public bool ShakeOnHighspeed;
    }

    public class Race_Camera : MonoBehaviour
    {
        public CameraShakeSettings ShakeSettings = new CameraShakeSettings();
        public eCameraLocation CameraLocation = eCameraLocation.eProChaseClose;
        public Transform target_cache;

        public void SetCameraPosition(eCameraLocation Location)
        {
            CameraLocation = Location;
        }

        void Update()
        {
            if (target_cache != null) return;

            Race_Manager raceManager = UnityEngine.Object.FindObjectOfType<Race_Manager>();
            if (raceManager == null) return;

            foreach (Racer_Detail racer in raceManager.RegisteredRacers)
            {
                if (racer.IsPlayer && racer.RacerObject != null)
                {
                    target_cache = racer.RacerObject.transform;
                    break;
                }
            }
        }
    }
}
