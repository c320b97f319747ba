/*
 * Keeps references to a character custom option's selection and icon images; Start does nothing.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    public class btn_CharacterCustomOption : ViewController
    {
        public Image img_Selected;
        public Image img_Icon;

        void Start()
        {
        }
    }
}
