// Stand-in for the racing kit's racer component (RacingGameKit): the kit can't be had here.
// Holds the racer's name and whether it is the player; the kit's AI and driving are not rebuilt.
using UnityEngine;

namespace RacingGameKit
{
    public class Racer_Register : MonoBehaviour
    {
        public string RacerName;
        public bool IsPlayer;
    }
}
