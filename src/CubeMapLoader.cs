using UnityEngine;

/// <summary>
/// Puts the scene's cubemap (the "SceneCubeMap" object) on the reflections of this car's materials.
/// </summary>
public class CubeMapLoader : MonoBehaviour
{
    void Start()
    {
        GameObject oSceneCubeMap = GameObject.Find("SceneCubeMap");
        if (oSceneCubeMap == null)
        {
            return;
        }
        Cubemap CubeMap = oSceneCubeMap.GetComponent<SceneCubemap>().CubeMap;
        foreach (MeshRenderer oRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            foreach (Material oMaterial in oRenderer.materials)
            {
                oMaterial.SetTexture("_Cube", CubeMap);
            }
        }
    }
}
