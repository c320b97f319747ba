/*
 * Holds the two option menus that UINewCharacterPanel places under Pin_OptionMenu. Each Init
 * splits the entry's comma-separated Options, instantiates one button per option in the scroll
 * content, marks the button that matches the current value, and passes picks back through the
 * caller's callbacks. ColorMenu also syncs three HSV sliders with the chosen color and reports
 * slider edits as hex RGB strings without '#'.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    public class ColorMenu : ViewController, IController
    {
        public Text text_ColorMenuTitle;
        public ScrollRect sv_Color;
        public Slider slider_H;
        public Slider slider_S;
        public Image img_SliderFG_S;
        public Slider slider_V;
        public Image img_SliderFG_V;

        /// <summary>
        /// Holds every option button created by Init, so SelectOption can clear the highlight on
        /// all of them.
        /// </summary>
        private List<Button> mOptions = new();
        
        public void Init(cfg.ui.CharacterCustom characterCustom, string curColor, System.Action<string> buttonClickAction, System.Action<string> valueChangedAction)
        {
            text_ColorMenuTitle.text = characterCustom.Title.Localized();
            
            var resLoader = ResLoader.Allocate();
            var prefab = resLoader.LoadSync<GameObject>("btn_ColorCustomOption");
            string[] options = characterCustom.Options.Split(',');

            foreach (var option in options)
            {
                string optionalColor = option;
                prefab.InstantiateWithParent(sv_Color.content)
                    .Self(s =>
                    {
                        // Options are stored as bare hex such as "FF8800", so '#' is added to make
                        // a string that TryParseHtmlString accepts.
                        ColorUtility.TryParseHtmlString("#" + optionalColor, out Color c);
                        s.GetComponent<btn_ColorCustomOption>().img_Icon.color = c;
                        Button btn = s.GetComponent<Button>();
                        mOptions.Add(btn);
                        btn.onClick.AddListener(() =>
                        {
                            SelectOption(mOptions, btn);
                            buttonClickAction?.Invoke(optionalColor);
                            UpdateSliderColor(optionalColor);
                        });
                        // Highlights the option that equals the color passed in, so the menu opens
                        // showing the current choice.
                        if (optionalColor == curColor)
                        {
                            SelectOption(mOptions, btn);
                        }
                    });
            }
            
            // Moving hue tints the S and V bars with that hue at full saturation and value. Any
            // slider change reports all three values as one color. For example, H=0, S=1, V=1
            // sends "FF0000".
            slider_H.onValueChanged.AddListener((float h) =>
            {
                img_SliderFG_S.color = Color.HSVToRGB(h, 1, 1); 
                img_SliderFG_V.color = Color.HSVToRGB(h, 1, 1);
                valueChangedAction?.Invoke(ColorUtility.ToHtmlStringRGB(Color.HSVToRGB(slider_H.value, slider_S.value, slider_V.value)));
            });
            slider_S.onValueChanged.AddListener((float s) =>
            {
                valueChangedAction?.Invoke(ColorUtility.ToHtmlStringRGB(Color.HSVToRGB(slider_H.value, slider_S.value, slider_V.value)));
            });
            slider_V.onValueChanged.AddListener((float v) =>
            {
                valueChangedAction?.Invoke(ColorUtility.ToHtmlStringRGB(Color.HSVToRGB(slider_H.value, slider_S.value, slider_V.value)));
            });
            UpdateSliderColor(curColor);
        }

        /// <summary>
        /// Converts the hex to HSV and moves the sliders to match. Setting Slider.value fires
        /// onValueChanged when the value changes, so this may also invoke valueChangedAction and
        /// retint the bars.
        /// </summary>
        public void UpdateSliderColor(string optionalColor)
        {
            ColorUtility.TryParseHtmlString("#" + optionalColor, out Color color);
            Color.RGBToHSV(color, out float h, out float s, out float v);
            img_SliderFG_S.color = color;
            img_SliderFG_V.color = color;
            slider_H.value = h;
            slider_S.value = s;
            slider_V.value = v;
        }
        
        /// <summary>
        /// Turns off img_Selected on every button, then on for the chosen one, so exactly one is
        /// marked.
        /// </summary>
        private void SelectOption(List<Button> options, Button selectedOption)
        {
            foreach (var option in options)
            {
                option.transform.Find("img_Selected").GetComponent<Image>().enabled = false;
            }
            selectedOption.transform.Find("img_Selected").GetComponent<Image>().enabled = true;
        }

        /// <summary>
        /// Points this controller at the game's architecture, so IController helpers reach the same
        /// models and commands the panels use.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }

    public class SkinMenu : ViewController, IController
    {
        public Text text_SkinMenuTitle;
        public ScrollRect sv_Skin;

        private List<Button> mOptions = new();
        
        public void Init(cfg.ui.CharacterCustom characterCustom, string curSkinName, System.Action<string> buttonClickAction)
        {
            text_SkinMenuTitle.text = characterCustom.Title.Localized();

            ResLoader res = ResLoader.Allocate();
            var prefab = res.LoadSync<GameObject>("btn_CharacterCustomOption");
            string[] options = characterCustom.Options.Split(',');
            foreach (var option in options)
            {
                prefab.InstantiateWithParent(sv_Skin.content)
                    .Self(s =>
                    {
                        // The icon sprite name is "Icon_Spine_" followed by the option text taken
                        // from the config.
                        s.GetComponent<btn_CharacterCustomOption>().img_Icon.sprite = res.LoadSync<UnityEngine.U2D.SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite("Icon_Spine_" + option);
                        Button btn = s.GetComponent<Button>();
                        mOptions.Add(btn);
                        btn.onClick.AddListener(() =>
                        {
                            SelectOption(mOptions, btn);
                            buttonClickAction?.Invoke(option);
                        });
                        // Highlights the skin that matches curSkinName when the menu opens.
                        if (option == curSkinName)
                        {
                            SelectOption(mOptions, btn);
                        }
                    });
            }
        }

        private void SelectOption(List<Button> options, Button selectedOption)
        {
            foreach (var option in options)
            {
                option.transform.Find("img_Selected").GetComponent<Image>().enabled = false;
            }
            selectedOption.transform.Find("img_Selected").GetComponent<Image>().enabled = true;
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
