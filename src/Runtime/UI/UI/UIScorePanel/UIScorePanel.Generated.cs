/*
 * Declares UIScorePanelData, a UIPanelData subtype with no fields of its own.
 */
using QFramework;
using UnityEngine.UI;
using UnityEngine;
namespace Torvibex
{
    public class UIScorePanelData : UIPanelData
    {
    }
}
