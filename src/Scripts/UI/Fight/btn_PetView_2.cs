/*
 * Fills one pet entry button from a BattlePetData: name, one or two element icons, gender,
 * portrait, level, HP text, HP and stamina bars, and a condition icon. Sprites are looked up by
 * name in SpriteAtlas assets loaded through a ResLoader. The stored BattlePetData lets
 * BattleMenu's team callback compare this entry with the active pet and lock the button.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class
        btn_PetView_2 : ViewController
    {
        public Text text_Level;
        public Text text_Name;
        public Image img_Element_1;
        public Image img_Element_2;
        public Image img_Element_bg;
        public Image img_Icon;
        public Image img_Condition;
        public Image img_Mask;
        public Image img_Gender;
        public Image img_Abnormal;
        public RectTransform HPBar;
        public Slider slider_HPBar;
        public Text text_Hp;
        public RectTransform StaminaBar;
        public Slider slider_StaminaBar;
        public Image img_Tag;
        /// <summary>
        /// Set by Init and read by BattleMenu to decide whether this entry can be picked.
        /// </summary>
        public BattlePetData BattlePetData { get; set; }

        public void Init(BattlePetData data)
        {
            BattlePetData = data;
            ResLoader resLoader = ResLoader.Allocate();
            var petData = data.GetInfoData();
            text_Name.text = petData.Name.Localized();
            // tempList[0] is always read. A second element shows img_Element_2; otherwise that
            // image is hidden.
            data.GetElement(out var tempList);
            img_Element_1.enabled = true;
            img_Element_1.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                .GetSprite("UI_ChongWu_ShuXing_" + tempList[0]);
            if (tempList.Count > 1)
            {
                img_Element_2.gameObject.SetActive(true);
                img_Element_2.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                    .GetSprite("UI_ChongWu_ShuXing_" + tempList[1]);
            }
            else
            {
                img_Element_2.gameObject.SetActive(false);
            }

            img_Gender.enabled = true;
            img_Gender.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                .GetSprite($"UI_ChongWu_Gender_{(data.Gender == 0 ? 1 : 2)}");
            img_Icon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite($"{petData.Icon}_1");
            text_Level.text = $"<size=14>Lv.</size>{data.Level}";
            // CurrentHP 45.5 with HP 120 shows a bold "46" over "120", and the HP slider is set to
            // about 0.379.
            text_Hp.text = $"<size=15><b>{Mathf.RoundToInt(data.CurrentHP)}</b></size>/{Mathf.RoundToInt(data.HP)}";
            slider_HPBar.value = (float)data.CurrentHP / data.HP;
            slider_StaminaBar.value = (float)data.CurrentSTM / data.STM;
            // A condition value of 0 hides the icon. Any other value is cast to
            // cfg.pet.ConditionsType, and the enum's text forms the end of the sprite name.
            if (this.BattlePetData.Condition.Value != 0)
            {
                img_Condition.enabled = true;
                img_Condition.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                    .GetSprite($"UI_ChongWu_ZhuangTai_{(cfg.pet.ConditionsType)this.BattlePetData.Condition.Value}");
            }
            else
            {
                img_Condition.enabled = false;
            }
        }
    }
}
