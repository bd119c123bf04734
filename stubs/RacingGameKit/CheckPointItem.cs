// Stand-in for the racing kit's checkpoint component (RacingGameKit): the kit can't be had here.
// Only its type is kept; trigger detection and timing are not rebuilt.
using UnityEngine;

namespace RacingGameKit
{
    public class CheckPointItem : MonoBehaviour
    {
        public eCheckpointItemType ItemType = eCheckpointItemType.eIsCheckPoint;
    }
}
