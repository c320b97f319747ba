/*
 * Runs the new-character screen. OnInit seeds mCustomParameter with each customization default
 * from the config table, then wires the category toggles, the name filter and the start button.
 * The same dictionary object is handed to the preview's CharacterCustomizer, and the menus from
 * UpdateOptionsMenu write into it before refreshing the preview. Start sends Command_NewGame with
 * the name and that dictionary, and OnClose releases the loader and controls and sets the
 * dictionary to null.
 */
using System.Text.RegularExpressions;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    public class UINewCharacterPanelData : UIPanelData
    {
    }
    
    public partial class UINewCharacterPanel : UIPanel
    {
        private ResLoader mResLoader;
        private MainControls mControls;

        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UINewCharacterPanelData ?? new UINewCharacterPanelData();
            mResLoader = ResLoader.Allocate();
            foreach (var characterCustomMenu in Game.Interface.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu.DataList)
            {
                foreach (var characterCustom in characterCustomMenu.CharacterCustom)
                {
                    if (characterCustom.Type == cfg.ui.CharacterCustomType.Skin)
                    {
                        // Skin entries are keyed by their Path. Dictionary.Add throws if the same
                        // key was already added by an earlier entry.
                        mCustomParameter.Add(characterCustom.Path, characterCustom.Def);
                    }
                    else if (characterCustom.Type == cfg.ui.CharacterCustomType.Color)
                    {
                        // A Color entry covers several slots. For example, Path "A,B" with Def
                        // "FF0000" stores A→FF0000 and B→FF0000, so one pick can recolor the whole
                        // group.
                        string[] slotList = characterCustom.Path.Split(',');
                        foreach (var slot in slotList)
                        {
                            mCustomParameter.Add(slot, characterCustom.Def);
                        }
                    }
                }
            }
            
            btn_Back.onClick.AddListener(CloseSelf);
            // Each toggle acts only when it turns on. The off event from the toggle that loses
            // selection is ignored, so the menu is rebuilt once per switch.
            toggle_Skin.onValueChanged.AddListener((bool on) =>
            {
                if (!on)
                {
                    return;
                }
                UpdateOptionsMenu(10000);
            });
            toggle_Hair.onValueChanged.AddListener((bool on) =>
            {
                if (!on)
                {
                    return;
                }
                UpdateOptionsMenu(10001);
            });
            toggle_Eyes.onValueChanged.AddListener((bool on) =>
            {
                if (!on)
                {
                    return;
                }
                UpdateOptionsMenu(10002);
            });
            toggle_Clothes.onValueChanged.AddListener((bool on) =>
            {
                if (!on)
                {
                    return;
                }
                UpdateOptionsMenu(10003);
            });
            toggle_Accessories.onValueChanged.AddListener((bool on) =>
            {
                if (!on)
                {
                    return;
                }
                UpdateOptionsMenu(10004);
            });
            if_PlayerName.onValueChanged.AddListener((string s) =>
            {
                string input = Regex.Replace(s, @"[^\u4E00-\u9FA5a-zA-Z\s]", ""); // 去除非中文、字母、空格字符

                // 计算输入字符串的当前长度
                float currentLength = 0;
                foreach (char c in input)
                {
                    // This weighting makes the 10-unit limit hold 10 CJK characters or 20 letters
                    // or spaces.
                    currentLength += (c >= 0x4e00 && c <= 0x9fa5) ? 1 : 0.5f; // 根据字符的 Unicode 范围判断是否为中文字符
                }

                // 如果当前长度超过最大长度，则截取输入字符串至最大长度
                string result = input;
                if (currentLength > 10f)
                {
                    currentLength = 0;
                    int index = 0;
                    // Example: 21 letters total 10.5. The sum reaches 10.0 at index 19 and 10.5 at
                    // index 20, so the loop breaks with index 20 and the first 20 letters are
                    // kept.
                    for (; index < input.Length; index++)
                    {
                        currentLength += (input[index] >= 0x4e00 && input[index] <= 0x9fa5) ? 1 : 0.5f;
                        if (currentLength > 10f)
                        {
                            break;
                        }
                    }
                    result = input.Substring(0, index); // 截取到当前长度对应的位置
                }

                // 更新文本输入框中的值
                if (result != s)
                {
                    // The caret moves left by the number of characters removed and is clamped to
                    // the new length. If assigning text fires onValueChanged again, that pass
                    // finds result equal to s and changes nothing.
                    int caretPos = if_PlayerName.caretPosition;
                    int charCutOut = s.Length - result.Length;
                    if_PlayerName.text = result;
                    if_PlayerName.caretPosition = Mathf.Clamp(caretPos - charCutOut, 0, result.Length);
                }
            });
            btn_Start.onClick.AddListener(() =>
            {
                // An empty name blocks the start. The placeholder shakes for 2 s and the sound
                // from audio row 10026 plays.
                if (if_PlayerName.text == "")
                {
                    text_Placeholder.transform.DOShakePosition(2, 1);
                    AudioKit.PlaySound(Game.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10026].AudioName);
                    return;
                }
                Game.Interface.SendCommand(new Command_NewGame()
                {
                    PlayerName = if_PlayerName.text,
                    CustomParameter = mCustomParameter,
                });
            });

            Game.Interface.GetModel<PlayerModel>();
            // Because the customizer holds the same dictionary object, the UpdateSkin and
            // UpdateSlotColor calls in the menu callbacks draw the values just written.
            var customizer = spine_Preview.GetComponent<CharacterCustomizer>();
            customizer.Skeleton = spine_Preview.Skeleton;
            customizer.AnimationState = spine_Preview.AnimationState;
            customizer.CustomData = mCustomParameter;
            customizer.UpdateSkin();
            customizer.UpdateSlotColor();
            // Opens with menu 10000, the same menu the Skin toggle opens.
            UpdateOptionsMenu(10000);

            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;
        }

        protected override void OnOpen(IUIData uiData = null)
        {
        }

        protected override void OnShow()
        {
        }

        protected override void OnHide()
        {
        }

        protected override void OnClose()
        {
            mResLoader.Recycle2Cache();
            mResLoader = null;
            mControls.Disable();
            mControls.Dispose();
            // After this, the dictionary is gone, so the panel must not be used again without a
            // new OnInit.
            mCustomParameter = null;
        }

        /// <summary>
        /// Looks up the menu row with the DataMap indexer and empties Pin_OptionMenu. It then adds
        /// one SkinMenu or ColorMenu per entry, each starting from the current values in
        /// mCustomParameter.
        /// </summary>
        public void UpdateOptionsMenu(int configID)
        {
            var characterCustomMenu = Game.Interface.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu.DataMap[configID];
            Pin_OptionMenu.DestroyChildren();
            foreach (var characterCustom in characterCustomMenu.CharacterCustom)
            {
                if (characterCustom.Type == cfg.ui.CharacterCustomType.Skin)
                {
                    mResLoader.LoadSync<GameObject>("SkinMenu")
                        .InstantiateWithParent(Pin_OptionMenu)
                        .Self(s =>
                        {
                            s.GetComponent<SkinMenu>().Init(characterCustom, mCustomParameter[characterCustom.Path], (string str) =>
                            {
                                // The choice is written back under the entry's Path, and only the
                                // skin of the preview is refreshed.
                                mCustomParameter[characterCustom.Path] = str;
                                spine_Preview.GetComponent<CharacterCustomizer>().UpdateSkin();
                            });
                        });
                }
                else if (characterCustom.Type == cfg.ui.CharacterCustomType.Color)
                {
                    mResLoader.LoadSync<GameObject>("ColorMenu")
                        .InstantiateWithParent(Pin_OptionMenu)
                        .Self(s =>
                        {
                            // The menu starts from the first slot's color. Both callbacks, button
                            // pick and slider change, write the value to every slot in the group
                            // so they stay equal.
                            string[] slotList = characterCustom.Path.Split(',');
                            s.GetComponent<ColorMenu>().Init(characterCustom, mCustomParameter[slotList[0]], (string str) =>
                            {
                                foreach (var slot in slotList)
                                {
                                    mCustomParameter[slot] = str;
                                }
                                spine_Preview.GetComponent<CharacterCustomizer>().UpdateSlotColor();
                            },(string str) =>
                            {
                                foreach (var slot in slotList)
                                {
                                    mCustomParameter[slot] = str;
                                }
                                spine_Preview.GetComponent<CharacterCustomizer>().UpdateSlotColor();
                            });
                        });
                }
            }
        }

        /// <summary>
        /// The handler unsubscribes before closing, so further Exit presses during the close do
        /// nothing.
        /// </summary>
        void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            mControls.UI.Exit.performed -= OnExitPerformed; 
            CloseSelf();
        }
    }
}
