using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using QFramework;
using UnityEngine.InputSystem;

namespace Torvibex
{
    public partial class UIConstructionMenuPanelData : UIPanelData
    {
	}
}
