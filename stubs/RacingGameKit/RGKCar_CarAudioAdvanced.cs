// Stand-in for the racing kit's car audio (RacingGameKit.RGKCar): the kit can't be had here.
// Volumes and mutes are kept; no engine or effect sound is played.
using UnityEngine;

namespace RacingGameKit.RGKCar
{
    public class RGKCar_CarAudioAdvanced : MonoBehaviour
    {
        public float EngineVolume = 1f;
        public float EffectsVolume = 1f;
        public float AppliedEngineVolume = 1f;
        public float AppliedEffectsVolume = 1f;
        public bool EngineMuted;
        public bool EffectsMuted;

        public void UpdateEffectsVolume(float Volume)
        {
            AppliedEffectsVolume = Volume;
        }

        public void UpdateEngineVolume(float Volume)
        {
            AppliedEngineVolume = Volume;
        }

        public void MuteEngine(bool Mute)
        {
            EngineMuted = Mute;
        }

        public void MuteEffects(bool Mute)
        {
            EffectsMuted = Mute;
        }
    }
}
