/*
 * Carries the shop's ID and an exit callback into the shop panel.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QFramework;

namespace Torvibex
{
    public class UIShopPanelData : UIPanelData
    {
        public int ShopID;
        public Action ExitAction;
    }
}
