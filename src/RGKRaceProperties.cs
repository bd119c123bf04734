/*
 * Holds track and race data objects on a scene object.
 */
using UnityEngine;
using GameDataItems;

class RGKRaceProperties : MonoBehaviour 
{
    [SerializeField]
    public TrackData TrackData;

    [SerializeField]
    public RaceData RaceData;
}
