/*
 * Holds one interaction option's icon, callback, animation name, tip text and required time.
 */
using System;
using UnityEngine;

namespace Torvibex
{
	public class InteractionOptionBuildConfig
	{
		public InteractionOptions InteractionOptions;
		public string Icon;
		public Action<GameObject> CallBack;
		public string AnimationName;
		public string TipStr;
		public float NeedTime;
	}
}
