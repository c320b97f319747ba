/*
 * A Player-tagged collider leaving this trigger is moved to layer 7.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class TunnelsOut : MonoBehaviour
	{
		private void OnTriggerExit2D(Collider2D other)
		{
			if (other.tag == "Player")
				other.Layer(7);
		}

	}
}
