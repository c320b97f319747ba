//auto generated. Do not modify
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{

	public class UIOperationTipPanelData : QFramework.UIPanelData
	{
	}
}
