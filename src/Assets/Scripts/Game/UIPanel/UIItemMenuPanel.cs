/*
 * Carries what an item menu is opened with: an action for the chosen item, an exit action and an
 * optional item filter.
 */
using System;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.U2D;


namespace Torvibex
{
    public class UIItemMenuPanelData : UIPanelData
    {
        public Action<InventoryItemData> UseItemAction;
        public Action ExitAction;
        public Func<InventoryItemData, bool> FilterItemAction = null;
    }
}
