/*
 * Puts CubeMap into the _Tex slot of the game camera's Skybox material, in play mode and in edit
 * mode. When no camera is assigned, Start finds one by object name. Update reapplies the cubemap
 * in the editor whenever the texture differs, and once each time forcedUpdate is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SceneCubemap : MonoBehaviour
{
	public Cubemap CubeMap;
	public Camera GameCamera;
	private Skybox oSkyCache;
	
	public bool forcedUpdate = false;
	
	public void Awake()
	{
		this.transform.name = "SceneCubeMap";
	}
	
	public void Start()
	{
		if(GameCamera==null)
		{
			GameObject oMainCam = GameObject.Find("_GameCamera");
			if(oMainCam!=null)
			{
				GameCamera = oMainCam.GetComponent<Camera>();
			}
		}
		
		ChangeSkyBox();
	}
	
	// Also support update in editor!
	public void Update()
	{
		// Only do this when using UPDATE & Editor mode!
		if(Application.isEditor && oSkyCache != null && oSkyCache.material.GetTexture("_Tex") != CubeMap)
		{
			ChangeSkyBox();
		}
		
		if(forcedUpdate)
		{
			ChangeSkyBox();
			forcedUpdate = false;
		}
	}
	
    public void ChangeSkyBox()
    {
		if(GameCamera!=null)
		{
			oSkyCache = GameCamera.GetComponent<Skybox>();
			// Throws if the camera has no Skybox component.
			oSkyCache.material.SetTexture("_Tex", CubeMap);
		}
    }
}
