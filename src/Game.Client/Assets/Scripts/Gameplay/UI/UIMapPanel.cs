/*
 * Holds an event payload that says whether a map tag type is switched on or off, plus an empty
 * data class for the map panel.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using cfg.map;
using UnityEngine.U2D;
using DG.Tweening;

namespace Torvibex
{
    public class MapTagStatsChangeEvent
    {
        public MapTagType MapTagType;
        public bool TagOn;
    }



    public class UIMapPanelData : UIPanelData
    {
    }
}
