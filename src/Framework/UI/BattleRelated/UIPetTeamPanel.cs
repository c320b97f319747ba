/*
 * Shows the pets travelling with the player as a list of buttons, plus a detail view for the
 * selected pet. OnInit locks the player, hooks the exit inputs and loads three prefabs. It then
 * builds the list with UpdateTeamInfo and hands off to SelectCurIndex. Each list button's click
 * handler stores its position in mCurIndex and calls UpdatePetInfo, which blanks every detail
 * widget and refills it from that pet's data. The skill-sort event handler also reads mCurIndex to
 * pick its pet, and OnClose unlocks the player, releases loaded resources and disposes the input
 * controls.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class UIPetTeamPanel : UIPanel
    {
        /// <summary>
        /// Allocated in OnInit and recycled in OnClose; every prefab, atlas and spine load in this
        /// panel goes through it.
        /// </summary>
        private ResLoader mResLoader;

        [SerializeField] public Image img_Coin;

        [SerializeField] public RectTransform TeamList;

        [SerializeField] public Text text_PetName;
        [SerializeField] public Image img_Element_1;
        [SerializeField] public Image img_Element_2;
        [SerializeField] public Image img_Gender;
        [SerializeField] public RectTransform SpineContent;
        [SerializeField] public Text text_Level;
        [SerializeField] public Text text_Exp;
        [SerializeField] public RectTransform ExpBar;
        [SerializeField] public Slider slider_ExpBar;
        [SerializeField] public RectTransform ManageSkill;

        [SerializeField] public RectTransform HPBar;
        [SerializeField] public Slider slider_HPBar;
        [SerializeField] public Text text_Hp;
        [SerializeField] public RectTransform StaminaBar;
        [SerializeField] public Slider slider_StaminaBar;
        [SerializeField] public Text text_Stamina;
        [SerializeField] public RectTransform Attr;
        [SerializeField] public Text text_ATK;
        [SerializeField] public Text text_DEF;
        [SerializeField] public Text text_SATK;
        [SerializeField] public Text text_SDEF;
        [SerializeField] public Text text_SPE;
        [SerializeField] public RectTransform BattleSkill;

        [SerializeField] public Text text_San;

        private GameObject mPetView_1Prefab;
        private GameObject mManageSkillIconPrefab;
        private GameObject mBattleSkillIPrefab;

        public const string Name = "UIPetTeamPanel";

        /// <summary>
        /// One button per team pet, in SlotIndex order, rebuilt by UpdateTeamInfo; mCurIndex is a
        /// position in this list.
        /// </summary>
        private List<btn_PetView_1> mPetView_1s;
        /// <summary>
        /// Position in mPetView_1s of the pet whose details are shown. Button clicks set it,
        /// SelectCurIndex clamps it, and the sort-change handler reads it.
        /// </summary>
        private int mCurIndex;
        /// <summary>
        /// Created and enabled in OnInit, disabled while the skill edit panel is open, and disposed
        /// in OnClose.
        /// </summary>
        private MainControls mControls;

        private UIPetTeamPanelData mPrivateData = null;

        public UIPetTeamPanelData Data
        {
            get { return mData; }
        }

        /// <summary>
        /// The getter lazily creates empty data, so it never returns null. The setter writes the
        /// base mUIData too, keeping both references on the same object.
        /// </summary>
        private UIPetTeamPanelData mData
        {
            get { return mPrivateData ?? (mPrivateData = new UIPetTeamPanelData()); }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void OnInit(IUIData uiData = null)
        {
            // Falls back to fresh data when the caller passes nothing or a different data type.
            mData = uiData as UIPetTeamPanelData ?? new UIPetTeamPanelData();
            
            // Held for as long as the panel is open; OnClose releases the lock.
            Player.Instance.LockPlayer(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();

            mControls = new();
            mControls.Enable();
            
            // Both the UI exit action and the pet shortcut close the panel through the same
            // handler.
            mControls.UI.Exit.performed += OnExitPerformed;
            mControls.GamePlay.Shortcut_Pet.performed +=  OnExitPerformed;

            mResLoader = ResLoader.Allocate();

            // Loaded once here and reused by every rebuild in UpdateTeamInfo and UpdatePetInfo.
            mPetView_1Prefab = mResLoader.LoadSync<GameObject>("btn_PetView_1");
            mManageSkillIconPrefab = mResLoader.LoadSync<GameObject>("img_ManageSkillIcon");
            mBattleSkillIPrefab = mResLoader.LoadSync<GameObject>("img_BattleSkillI");

            mPetView_1s = new();
            mCurIndex = 0;

            // The list must exist before SelectCurIndex indexes into it. With no pets, mCurIndex
            // goes from 0 to -1 and the detail view is blanked.
            UpdateTeamInfo();
            SelectCurIndex();
            
            // Sets the starting coin count; later changes arrive through the GameStateChangedEvent
            // handler below.
            img_Coin.GetComponentInChildren<Text>().text = Game.Interface.GetModel<PlayerModel>().Coin.ToString();

            // Unregistered when the GameObject is destroyed, not in OnClose.
            TypeEventSystem.Global.Register<GameStateChangedEvent>((e) =>
            {
                if (e.Flag == ConfigModel.Flag_PlayerModel_Coin) //update ui
                    img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            // Applies the reorder to whichever pet mCurIndex points at, passing the previous and
            // next positions through unchanged.
            TypeEventSystem.Global.Register<PetManageSkillSortChangeEvent>((eventData) =>
            {
                // 使用 eventData 中的值
                Game.Interface.SendCommand(new Command_ChangePetManageSkillSort()
                {
                    PetData = mPetView_1s[mCurIndex].mData,
                    PrevIndex = eventData.PrevIndex,
                    NextIndex = eventData.NextIndex
                });
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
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

        /// <summary>
        /// Setting mData to null also clears mUIData; a later read of Data then creates new empty
        /// data.
        /// </summary>
        protected override void ClearUIComponents()
        {
            img_Coin = null;

            TeamList = null;
            text_PetName = null;
            img_Element_1 = null;
            img_Element_2 = null;
            img_Gender = null;
            SpineContent = null;
            text_Level = null;
            text_Exp = null;
            ExpBar = null;
            slider_ExpBar = null;
            ManageSkill = null;
            HPBar = null;
            slider_HPBar = null;
            text_Hp = null;
            StaminaBar = null;
            slider_StaminaBar = null;
            text_Stamina = null;
            Attr = null;
            text_ATK = null;
            text_DEF = null;
            text_SATK = null;
            text_SDEF = null;
            text_SPE = null;
            BattleSkill = null;
            text_San = null;
            mData = null;
        }

        protected override void OnClose()
        {
            // After this, mResLoader is null, so no further loads can go through it.
            mResLoader.Recycle2Cache();
            mResLoader = null;
            mPetView_1s = null;
            Player.Instance.LockPlayer(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();


            // Disabling before disposing stops both exit actions from reaching OnExitPerformed.
            mControls.Disable();
            mControls.Dispose();
        }

        /// <summary>
        /// Steps mCurIndex back by one when it is past the end. For example, with 3 buttons and
        /// index 3 it becomes 2. With an empty list it becomes -1 and every detail widget is
        /// cleared.
        /// </summary>
        public void SelectCurIndex()
        {
            if (mCurIndex > mPetView_1s.Count - 1)
            {
                mCurIndex--;
            }

            if (mCurIndex < 0)
            {
                text_PetName.text = "";
                img_Element_1.enabled = false;
                img_Element_2.enabled = false;
                img_Gender.enabled = false;
                text_Level.text = "";
                text_Exp.text = "";
                ExpBar.Hide();
                ManageSkill.Hide();
                text_Hp.text = "";
                HPBar.Hide();
                text_Stamina.text = "";
                StaminaBar.Hide();
                text_ATK.text = "";
                text_DEF.text = "";
                text_SATK.text = "";
                text_SDEF.text = "";
                text_SPE.text = "";
                BattleSkill.Hide();
                Attr.Hide();
                SpineContent.Hide();

                return;
            }

            // Passes the choice to the button's own Select.
            mPetView_1s[mCurIndex].Select();
        }

        /// <summary>
        /// Clears the highlight on every button and then sets it on the given one.
        /// </summary>
        public void ResetSelect(btn_PetView_1 btn_PetView_1)
        {
            foreach (var b in mPetView_1s)
            {
                b.SwitchSelect(false);
            }

            btn_PetView_1.SwitchSelect(true);
        }

        public void UpdateTeamInfo()
        {
            // Both the button list and the child objects are cleared before the rebuild, so old
            // buttons don't pile up.
            mPetView_1s.Clear();

            TeamList.DestroyChildren();
            // Only pets whose location status is WithPlayer are fetched.
            Game.Interface.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, "", "",
                out List<PetData> allPetDatas);
            // Sorting by SlotIndex makes list position follow slot order. For example, slots 2, 0,
            // 1 are laid out as 0, 1, 2, and mCurIndex counts positions in this sorted order.
            var petDatas =
                    allPetDatas
                        .OrderBy(d => d.SlotIndex)
                        .ToList()
                ;
            for (int i = 0; i < petDatas.Count; i++)
            {
                (mPetView_1Prefab.InstantiateWithParent(TeamList) as GameObject).Self(s =>
                {
                    var btnPetView1 = s.GetComponent<btn_PetView_1>();
                    // The button is identified by slot rather than pet ID and redraws itself in
                    // Refresh.
                    btnPetView1.SlotIndex = petDatas[i].SlotIndex;
                    btnPetView1.Refresh();
                    mPetView_1s.Add(btnPetView1);

                    // Copies the loop variable, because OnClick runs after the loop, when the
                    // shared i already equals petDatas.Count.
                    int index = i;

                    // Highlights the button first, then fills the details, then records the
                    // position.
                    btnPetView1.OnClick = () =>
                    {
                        ResetSelect(btnPetView1);
                        UpdatePetInfo(petDatas[index].ID);
                        mCurIndex = index;
                    };
                });
            }
        }

        /// <summary>
        /// Blanks every widget first, so an unknown pet ID leaves the detail view empty.
        /// </summary>
        public void UpdatePetInfo(string petID)
        {
            text_PetName.text = "";
            img_Element_1.enabled = false;
            img_Element_2.enabled = false;
            img_Gender.enabled = false;
            text_Level.text = "";
            text_Exp.text = "";
            ExpBar.Hide();
            ManageSkill.Hide();
            text_Hp.text = "";
            HPBar.Hide();
            text_Stamina.text = "";
            StaminaBar.Hide();
            text_ATK.text = "";
            text_DEF.text = "";
            text_SATK.text = "";
            text_SDEF.text = "";
            text_SPE.text = "";
            BattleSkill.Hide();
            Attr.Hide();
            SpineContent.Hide();
            text_San.Hide();


            PetData petData;
            Game.Interface.GetSystem<PetSystem>().GetPetData(petID, out petData);
            if (petData == null) return;
            
            var infoData = petData.GetInfoData();

            // An empty nickname falls back to the localized species name.
            text_PetName.text = petData.NickName == "" ? infoData.Name.Localized() : petData.NickName;

            List<cfg.pet.Element> elements;
            // The first element icon is always set. The second is shown only when the pet has more
            // than one element.
            petData.GetElement(out elements);
            
            img_Element_1.enabled = true;
            img_Element_1.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                .GetSprite("UI_ChongWu_ShuXing_" + elements[0]);
            if (elements.Count > 1)
            {
                img_Element_2.enabled = true;
                img_Element_2.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                    .GetSprite("UI_ChongWu_ShuXing_" + elements[1]);
            }
            else
            {
                img_Element_2.enabled = false;
            }

            img_Gender.enabled = true;
            // Gender 0 maps to sprite suffix 1, and any other value to 2.
            img_Gender.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
                .GetSprite($"UI_ChongWu_Gender_{(petData.Gender == 0 ? 1 : 2)}");

            SpineContent.Show();
            // Removes the previous pet's spine before adding the new one.
            SpineContent.DestroyChildren();
            mResLoader.LoadSync<GameObject>(infoData.UiSpine)
                .InstantiateWithParent(SpineContent);

            text_Level.text = $"<Size=14>Lv.</Size>{petData.Level}";

            // Experience is shown relative to the current level. For example, Exp 150, threshold
            // 100 and next level 200 give "50/100".
            text_Exp.text =
                $"<Color=#98D4FD>{"EXP".Localized()} {petData.Exp - petData.GetCurLevelThresholdExp()}</Color><Color=#6992E5>/{petData.GetNextLevelExp() - petData.GetCurLevelThresholdExp()}</Color>";
            ExpBar.Show();

            // Uses the same ratio as the text, so the example above fills the bar to 0.5.
            slider_ExpBar.value = (float)(petData.Exp - petData.GetCurLevelThresholdExp()) /
                                  (float)(petData.GetNextLevelExp() - petData.GetCurLevelThresholdExp());

            ManageSkill.Show();
            ManageSkill.DestroyChildren();
            // One icon per manage skill, each built from its id and level.
            foreach (var skill in petData.ManageSkills)
            {
                (mManageSkillIconPrefab.InstantiateWithParent(ManageSkill) as GameObject).Self(s =>
                {
                    s.GetComponent<img_ManageSkillIcon>().Init(skill.skillId, skill.level);
                });
            }

            text_Hp.text =
                $"<size=15><b>{Mathf.RoundToInt(petData.CurrentHP)}</b></size>/{Mathf.RoundToInt(petData.GetAttr_HP())}";

            HPBar.Show();

            // Fraction of maximum HP; the text above shows both values rounded.
            slider_HPBar.value = (float)petData.CurrentHP / (float)petData.GetAttr_HP();

            text_Stamina.text =
                $"<size=15><b>{Mathf.RoundToInt(petData.CurrentSTM)}</b></size>/{Mathf.RoundToInt(petData.GetAttr_STM())}";

            StaminaBar.Show();

            slider_StaminaBar.value = (float)petData.CurrentSTM / (float)petData.GetAttr_STM();

            Attr.Show();

            // The n0 format adds group separators and shows no decimal places.
            text_ATK.text = $"{petData.GetAttr_ATK():n0}";
            text_DEF.text = $"{petData.GetAttr_DEF():n0}";
            text_SATK.text = $"{petData.GetAttr_SATK():n0}";
            text_SDEF.text = $"{petData.GetAttr_SDEF():n0}";
            text_SPE.text = $"{petData.GetAttr_SPE():n0}";

            BattleSkill.Show();
            BattleSkill.DestroyChildren();
            
            // At most four battle skill icons are shown, however many skills the pet has.
            for (int i = 0;i < petData.BattleSkills.Count && i < 4; i++)
            {
                int battleSkillID = petData.BattleSkills[i];
                (mBattleSkillIPrefab.InstantiateWithParent(BattleSkill) as GameObject).Self(s =>
                {
                    var btnBattle = s.GetComponent<img_BattleSkill>(); 
                    btnBattle.BattleSkillID = battleSkillID;
                    btnBattle.Refresh();
                    
                    // Only a pet with more than four skills gets clickable icons, each opening the
                    // skill edit panel for its own slot.
                    if (petData.BattleSkills.Count > 4)
                    {
                        // Copies i, because the listener runs later, after the loop has moved on.
                        int skillIndex = i;
                        btnBattle.SelfButton.onClick.AddListener(() =>
                        {
                            // Disabled so the exit inputs can't close this panel underneath the
                            // edit panel. The edit panel's OnClose re-enables them and redraws the
                            // same pet.
                            mControls.Disable();
                            UIKit.OpenPanel<UISkillEditPanel>(new UISkillEditPanelData()
                            {
                                PetData = petData,
                                ReplaceSkillIndex = skillIndex,
                                OnClose = () =>
                                {
                                    mControls.Enable();
                                    UpdatePetInfo(petID);
                                }
                            });
                        });
                    }
                });
            }

            text_San.Show();
            // Mood is shown as rounded current over rounded maximum.
            text_San.text =
                $"{Mathf.RoundToInt(petData.CurrentMood)}/{Mathf.RoundToInt(petData.GetMoodMax())}";
        }


        /// <summary>
        /// Unsubscribes both actions first so the close runs only once, then opens the escape menu
        /// and closes this panel.
        /// </summary>
        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            mControls.UI.Exit.performed -= OnExitPerformed;
            mControls.GamePlay.Shortcut_Pet.performed -=  OnExitPerformed;
            UIKit.OpenPanel<UIEscMenuPanel>();
            this.CloseSelf();
        }
    }
}
