// Stand-in for the racing kit's touch drive manager (RacingGameKit.TouchDrive): the kit can't be
// had here. Keeps sensitivity, side flip, the chosen template and the touch items' pressed state
// (set by the host); touch input and on-screen controls are not rebuilt.
using System;
using UnityEngine;

namespace RacingGameKit.TouchDrive
{
    [Serializable]
    public class RGKTouchItem
    {
        public bool IsPressed;
    }

    public interface iRGKTDM
    {
        float SteeringSensitivity { get; set; }
        bool FlipPositions { get; set; }
        RGKTouchItem[] TouchItems { get; }
        void SwitchTemplate(int id);
    }

    public class RGKTouchDriveManager : MonoBehaviour, iRGKTDM
    {
        public const int TouchItemCount = 11;

        public float steeringSensitivity;
        public bool flipPositions;
        public int CurrentTemplate;
        public RGKTouchItem[] touchItems = NewTouchItems();

        public float SteeringSensitivity
        {
            get { return steeringSensitivity; }
            set { steeringSensitivity = value; }
        }

        public bool FlipPositions
        {
            get { return flipPositions; }
            set { flipPositions = value; }
        }

        public RGKTouchItem[] TouchItems
        {
            get { return touchItems; }
        }

        public void SwitchTemplate(int id)
        {
            CurrentTemplate = id;
        }

        private static RGKTouchItem[] NewTouchItems()
        {
            RGKTouchItem[] items = new RGKTouchItem[TouchItemCount];
            for (int i = 0; i < items.Length; i++) items[i] = new RGKTouchItem();
            return items;
        }
    }
}
