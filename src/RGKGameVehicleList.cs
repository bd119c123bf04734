/*
 * Holds references to a car list panel and to the template panel used for its entries.
 */
using UnityEngine;
using RacingGameKit.TouchDrive;
using GameDataItems;

public class RGKGameVehicleList : MonoBehaviour
{
    public dfPanel CarPanel;
    public dfPanel CarTemplate;
}
