/*
 * Draws a minimap by moving and rotating UI panels so that the player stays at the centre. Markers
 * register through AddMarker, which clones the template for their type from markerTypes and places
 * the clone under MapRotatePanel for the player or under MapImage for others; RemoveMarker
 * destroys it again. Each LateUpdate, once SceneBounds is set, updateMap derives a world-to-pixel
 * factor from the bounds diagonal, MapSize, TweakOffset and the host's PixelsToUnits. It then
 * offsets MapImage by the player's position and rotates either the map or the player marker, and
 * updateMarkers places the other markers with the same factor. Positions are measured in world x
 * and z from SceneBounds.TopLeftPosition.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Nornetix/Minimap")]

public class RGKMiniMap : MonoBehaviour
{
	
	public float		MapSize = 512;			// This is the *hardcoded* size of the minimap texture
	public GameObject	PlayerObject;	// The player GameObject the minimap follows
	public dfControl	PlayerMarker;	// Player marker prefab
	public float		TweakOffset = 1;		// This is reverse tweak value, to make sure that minimap looks alright this is what you change
	public float		Zoom = 1;				// The zoom factor, default is 1:1
	public bool			RotateMap = true;
	
	public RGKMiniMapBounds SceneBounds;

    /// <summary>
    /// Looked up by MarkerType with List.Find, so if two entries share a type the first one wins.
    /// </summary>
    public List<RGKMiniMapHelper> markerTypes;
	public List<RGKMiniMapMarker> markers = new List<RGKMiniMapMarker>();

    public dfPanel MapImage;
    public dfPanel MapRotatePanel;
    
    /// <summary>
    /// res is pixels per world unit along the bounds diagonal; res2 adds mapScale and is used for
    /// all placement. Both stay 0 until the first updateMap.
    /// </summary>
    private float mapScale;
	private float res = 0;
	private float res2 = 0; 
    private Vector3 m_mapRotationValue;
    private Vector3 m_PlayerRotationValue;

    dfControl rivalHostControl;
    dfControl playerHostControl;
	
	
	public void Start()
	{
        ensureControlReference();

        for (int i = 0; i < markerTypes.Count; i++ )
        {
        }
	}
	
	
	
	/// <summary>
	/// LateUpdate runs after this frame's Update calls have moved the vehicles. updateMap must run
	/// before updateMarkers because it computes res2.
	/// </summary>
	public void LateUpdate()
    {
		if(SceneBounds == null)
		{
			Debug.Log("RGK MiniMap Scene Bounds object not found.. ");
			return;	
		}
		
        updateMap();
        updateMarkers();
	}
    
    
	/// <summary>
	/// Host controls are resolved here as well, because a marker's OnEnable can run before this
	/// component's Start. If no template matches the type, item.marker is null and the item is
	/// not listed.
	/// </summary>
	public void AddMarker(RGKMiniMapMarker item)
    {
        ensureControlReference();

        item.marker = instantiateMarker(item);
        if (item.marker != null)
        {
            this.markers.Add(item);
        }
    }
    
    private dfControl instantiateMarker(RGKMiniMapMarker markerItem)
    {
        RGKMiniMapHelper markerType =
            this.markerTypes.Find(x => x.MarkerType == markerItem.MarkerType);

        if (markerType == null)
        {
            Debug.LogError("Marker type not found: " + markerItem);
            return null;
        }

        dfControl newMarker = (dfControl)Instantiate(markerType.MarkerImage);
        newMarker.name = "Marker-" + markerItem.name;
        // DontSave keeps the runtime clone from being saved with the scene.
        newMarker.hideFlags = HideFlags.DontSave;
        newMarker.IsVisible = true;

        // A later Player marker replaces PlayerObject and PlayerMarker, so the map follows the
        // last player registered.
        if (markerItem.MarkerType == RGKMiniMapMarkerType.Player)
        {
            PlayerObject = markerItem.gameObject;
            PlayerMarker = newMarker;
            PlayerMarker.Anchor = (dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical);
            playerHostControl.AddControl(newMarker);

        }
        else
        {
            rivalHostControl.AddControl(newMarker);
        }

        return newMarker;
    }
    
    /// <summary>
    /// Only items found in the list have their marker object destroyed and detached.
    /// </summary>
    public void RemoveMarker(RGKMiniMapMarker item)
    {
        // Remove returns false for an item that was never listed, so nothing else happens in that
        // case.
        if (this.markers.Remove(item))
        {
            if(item.marker != null)
            {
	            Destroy(item.marker.gameObject);
			}
            rivalHostControl.RemoveControl(item.marker);
        }
    }

    /// <summary>
    /// The bounds are looked up by object name only while SceneBounds is unset, and exceptions from
    /// that lookup are swallowed. If either host control is missing, the component disables itself
    /// and stops.
    /// </summary>
    private void ensureControlReference()
    {
		try{
	        if (SceneBounds == null)
	        {
	            GameObject pSceneBounds = GameObject.Find("MiniMapSceneBounds");
	            if (pSceneBounds != null)
	            {
	                RGKMiniMapBounds SceneBoundsScript = pSceneBounds.GetComponent<RGKMiniMapBounds>();
	                if (SceneBoundsScript != null)
	                {
	                    SceneBounds = SceneBoundsScript;
	                }
	                else
	                {
	                    Debug.LogError("MINMAP SCENE BOUNDS NOT FOUND!");
	                    this.enabled = false;
	                }
	            }
	        }
		}
		catch {/* Nothing */}
        rivalHostControl = MapImage.GetComponent<dfControl>();
        if (rivalHostControl == null)
        {
            Debug.LogError("Host control not found");
            this.enabled = false;
            return;
        }
        playerHostControl = MapRotatePanel.GetComponent<dfControl>();
        if (playerHostControl == null)
        {
            Debug.LogError("Player Host Control not found");
            this.enabled = false;
            return;
        }
    }
    
    private void updateMarkers()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            updateMarker(markers[i]);
        }
    }
    
    private void updateMarker(RGKMiniMapMarker item)
    {
        // The player marker is skipped because it stays centred on MapRotatePanel while the map
        // moves under it.
        if (item.MarkerType != RGKMiniMapMarkerType.None && item.MarkerType != RGKMiniMapMarkerType.Player)
        {
	        Vector3 topLeft = SceneBounds.TopLeftPosition;
	        Vector3 pos = item.transform.position - topLeft;
	        // Uses the same factor as the map: a rival 100 units from the top-left corner along x,
	        // with res2 0.5 and Zoom 2, sits at local x 100.
	        item.marker.transform.localPosition = new Vector3((pos.x * res2) * Zoom, (pos.z * res2) * Zoom, 0);
	        // Keeps the minimap object's x tilt and turns the icon by the negated world yaw, since
	        // UI z rotation runs opposite to world yaw.
	        item.marker.transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0.0f, -1 * item.gameObject.transform.eulerAngles.y);
		}
    }
    
	private void updateMap()
	{
        // Zoom is held at 0.2 or more; there is no upper limit.
        if (this.Zoom < 0.2)
        {
            this.Zoom = 0.2f;
        }

        var topLeft = this.SceneBounds.TopLeftPosition;
        var bottomRight = this.SceneBounds.BottomRightPosition;

        // The distance is the 3D diagonal between the two corners. With MapSize 512 and a diagonal
        // of 1024, res is 0.5 pixels per unit; coinciding corners make dist 0 and res infinite.
        float dist = Vector3.Distance(topLeft, bottomRight);
        this.res = this.MapSize / dist;
		
		// With TweakOffset 1 this is 1.4 times PixelsToUnits; doubling TweakOffset halves it, and
		// 0 makes it infinite.
		mapScale = ((140.0f / (this.TweakOffset * 100))* rivalHostControl.PixelsToUnits());
		
		// Update texture
        res2 = mapScale * this.res;
		
        if (this.PlayerObject != null)
        {
			Vector3 pos = this.PlayerObject.transform.position - this.SceneBounds.TopLeftPosition;
            // Negated so the map moves opposite to the player and the player's spot stays at the
            // panel origin; z is taken from MapRotatePanel.
            MapImage.transform.localPosition = new Vector3((-pos.x * res2) * this.Zoom, (-pos.z * res2) * this.Zoom, MapRotatePanel.transform.localPosition.z);
						
			// Apply zoom
	        MapImage.Width = this.MapSize * this.Zoom;
	        MapImage.Height = this.MapSize * this.Zoom;
     			
	
            // Rotate Minimap
            if(this.RotateMap) 
			{
				// The player marker sits under MapRotatePanel, so setting its world rotation back
				// to zero z keeps it pointing up while the map turns by the player's yaw.
				m_mapRotationValue = new Vector3(transform.eulerAngles.x, 0.0f, PlayerObject.transform.eulerAngles.y);
                MapRotatePanel.transform.eulerAngles = m_mapRotationValue;

                m_PlayerRotationValue = new Vector3(transform.eulerAngles.x, 0.0f, 0.0f); ;
                PlayerMarker.transform.eulerAngles = m_PlayerRotationValue;
			}
			else 
			{
                // With rotation off, the map stays fixed and the marker turns by the negated yaw
                // instead.
                MapRotatePanel.transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0.0f, 0.0f);
                
                m_PlayerRotationValue = new Vector3(transform.eulerAngles.x, 0.0f, -1 * PlayerObject.transform.eulerAngles.y);
                PlayerMarker.transform.eulerAngles = m_PlayerRotationValue;
			}
        }
        
    }
}
