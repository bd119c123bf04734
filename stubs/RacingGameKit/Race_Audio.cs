// Stand-in for the racing kit's race audio component (RacingGameKit): the kit can't be had here.
// The two volumes are kept; no audio is played.
using UnityEngine;

namespace RacingGameKit
{
    public class Race_Audio : MonoBehaviour
    {
        public float BackgroundMusicVolume = 1f;
        public float EffectsSoundVolume = 1f;
    }
}
