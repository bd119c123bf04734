using UnityEngine;
using GameDataItems;

/// <summary>
/// The car models of the scene, by car index: showcase, player and AI prefabs.
/// </summary>
public class VehicleModels : MonoBehaviour
{
    public CarModelData[] Cars;
}
