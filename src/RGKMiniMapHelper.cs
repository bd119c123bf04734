/*
 * Pairs a marker type with the UI template cloned for markers of that type.
 */
using System;
using UnityEngine;


[Serializable]
public class RGKMiniMapHelper
{
    public RGKMiniMapMarkerType MarkerType;
    public dfControl MarkerImage;
}
