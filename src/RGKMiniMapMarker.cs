/*
 * Registers its GameObject with the scene's RGKMiniMap while enabled, so a UI marker follows it,
 * and unregisters it on disable. Markers of type None never register.
 */
using UnityEngine;

[AddComponentMenu("Nornetix/MiniMap marker")]
public class RGKMiniMapMarker : MonoBehaviour
{
    private RGKMiniMap MiniMap;

    public RGKMiniMapMarkerType MarkerType = RGKMiniMapMarkerType.None;

    [System.NonSerialized]
    internal dfControl marker;

    public void OnEnable()
    {
		// The map is found before the None check, so a None marker still calls RemoveMarker on
		// disable, which does nothing for an item that was never listed.
		MiniMap = GameObject.FindObjectOfType<RGKMiniMap>();
		
        if (this.MarkerType == RGKMiniMapMarkerType.None)
        {
            return;
        }

        if (MiniMap == null)
        {
            MiniMap = GameObject.FindObjectOfType(typeof(RGKMiniMap)) as RGKMiniMap;
            if (MiniMap == null)
            {
                Debug.LogWarning("No Minimap found");
                return;
            }
        }

        MiniMap.AddMarker(this);
    }

    public void OnDisable()
    {
        if (MiniMap != null)
        {
            this.MiniMap.RemoveMarker(this);
        }
    }
}

public enum RGKMiniMapMarkerType
{
    None,
    Player,
    Rival
}
