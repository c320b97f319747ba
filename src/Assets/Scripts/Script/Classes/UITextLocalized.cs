/*
 * Localizes a Text component from the text it had at Start, once then and again on every
 * ChangeLanguageEvent.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UITextLocalized : MonoBehaviour
	{
		
		/// <summary>
		/// Kept unchanged so each switch localizes the source text, not an already translated
		/// string.
		/// </summary>
		private string    mOriginalText;
		
		void Start()
		{
			mOriginalText = GetComponent<Text>().text;
			Refresh();
			TypeEventSystem.Global.Register<ChangeLanguageEvent>(eventData =>
			{
				Refresh();
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
		}

		public void Refresh()
		{
			GetComponent<Text>().text = mOriginalText.Localized();

		}
	}
}
