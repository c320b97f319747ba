/*
 * A Player-tagged collider entering this trigger is moved to layer 6.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class TunnelsIn : MonoBehaviour
	{
		private void OnTriggerEnter2D(Collider2D collision)
		{
			if (collision.tag == "Player")
				collision.Layer(6);
		}
	}
}
