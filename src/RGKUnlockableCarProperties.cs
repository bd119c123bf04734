/*
 * Holds a CarData object on a scene object.
 */
using UnityEngine;
using RacingGameKit.TouchDrive;
using GameDataItems;

class RGKUnlockableCarProperties : MonoBehaviour
{
    public CarData CarData;
}
