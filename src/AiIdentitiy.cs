using UnityEngine;
using GameDataItems;

/// <summary>
/// The driver data of an AI car.
/// </summary>
public class AiIdentitiy : MonoBehaviour
{
    public AiData AiData;
}
