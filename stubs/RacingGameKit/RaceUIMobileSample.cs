// Stand-in for the racing kit's sample mobile race UI (global namespace): the kit can't be had
// here. Only the pushed player speed is kept; the sample's drawing is not rebuilt.
using UnityEngine;

public class RaceUIMobileSample : MonoBehaviour
{
    public float PlayerSpeed;
}
