/*
 * Shows a collection book with three categories (pets, recipe foods and fish) and a grid of cards
 * for the selected category. OnInit locks the player, clears pointer pop-ups, loads the prefabs
 * and atlas, and builds one menu button more than there are categories; it then fills the menu and
 * cards for index 0. A click on a menu button calls UpdateMenu and then UpdateHandBookCard with
 * the index that button maps to. UpdateMenu places a highlight mask on the selected button one
 * frame later. OnClose releases the loader and controls and unlocks the player.
 */
using System.Collections.Generic;
using cfg.craft;
using cfg.item;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;


namespace Torvibex
{
    public class UIHandBookPanel : UIPanel
    {
        /// <summary>
        /// Owns the three prefabs below; OnClose recycles it, and UpdateMenu still loads the atlas
        /// through it when the delayed mask is built.
        /// </summary>
        private ResLoader mResLoader;
        private GameObject mHandBookMenuBtnPrefab;
        private GameObject mHandBookCardPrefab;
        private GameObject mMenuBtnMaskPrefab;
        
        [SerializeField] public RectTransform TagList;
        [SerializeField] public Image Menu;
        [SerializeField] public Text text_title;
        [SerializeField] public Button btn_Back;
        [SerializeField] public Text text_TagTitle;
        [SerializeField] public Text text_ProgressCount;
        [SerializeField] public ScrollRect sv_HandBookCardList;
        public const string Name = "UIHandBookPanel";

        private MainControls mControls;
        
        /// <summary>
        /// Holds mMenuInfos.Count + 1 buttons, four with the three categories, so the selected
        /// category's slot can be hidden while every other category still has a button.
        /// </summary>
        private List<Button> mHandBookMenus;
        /// <summary>
        /// Index into mMenuInfos of the selected category, in the range 0 to 2.
        /// </summary>
        private int mCurMenuIndex;
        /// <summary>
        /// Per category: the title shown on the mask, the button sprite, and the atlas name of the
        /// sprite used on the selection mask, which is looked up only when the mask is built.
        /// </summary>
        private List<(string, Sprite, string)> mMenuInfos;
        /// <summary>
        /// The mask now on screen; UpdateMenu destroys it before it creates the next one.
        /// </summary>
        private img_MenuBtnMask mCurMask;

        protected override void OnInit(IUIData uiData = null)
        {
            // Falls back to empty data when the caller passes none or another data type.
            mData = uiData as UIHandBookPanelData ?? new UIHandBookPanelData();
            Player.Instance.LockPlayer(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
            mControls = new MainControls();
            mControls.Enable();
            // Exit input leaves the book the same way as the back button.
            mControls.UI.Exit.performed += OnExitPerformed;
            mResLoader = ResLoader.Allocate();
            mHandBookMenuBtnPrefab = mResLoader.LoadSync<GameObject>("btn_TopMenu");
            mHandBookCardPrefab = mResLoader.LoadSync<GameObject>("HandBookCard");
            mMenuBtnMaskPrefab = mResLoader.LoadSync<GameObject>("img_MenuBtnMask");
            SpriteAtlas uiTuJian = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_TuJian);
            mMenuInfos = new List<(string, Sprite, string)>();
            mMenuInfos.Add(("Torvibex", uiTuJian.GetSprite("UI_TuJian_ChongWu_1"), "UI_TuJian_ChongWu_2"));
            mMenuInfos.Add(("食物", uiTuJian.GetSprite("UI_TuJian_ShiPu_1"), "UI_TuJian_ShiPu_2"));
            mMenuInfos.Add(("鱼", uiTuJian.GetSprite("UI_TuJian_Yu_1"), "UI_TuJian_Yu_2"));
            mHandBookMenus = new List<Button>();
            // Loops Count + 1 times, so four buttons are created for three categories.
            for (int i = 0; i < mMenuInfos.Count + 1; i++)
            {
                mHandBookMenuBtnPrefab.InstantiateWithParent(Menu.transform).Self(s =>
                {
                    mHandBookMenus.Add(s.GetComponent<Button>());
                });
            }

            btn_Back.onClick.AddListener(() =>
            {
                CloseSelf();
                UIKit.OpenPanel<UIEscMenuPanel>();
            });
            // The first view is always the pet category.
            mCurMenuIndex = 0;
            UpdateMenu(mCurMenuIndex);
            UpdateHandBookCard(mCurMenuIndex);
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
            // The loader is null after a first close, so a repeated close skips the release step.
            if (mResLoader != null)
            {
                mHandBookMenuBtnPrefab = null;
                mHandBookCardPrefab = null;
                mMenuBtnMaskPrefab = null;
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
            
            Player.Instance.LockPlayer(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
            if (mControls != null)
            {
                mControls.Disable();
                mControls.Dispose();
                mControls = null;
            }
        }
        
        private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            // Unsubscribes before closing, so a second Exit press in the same frame does not close
            // again and open a second menu panel.
            mControls.UI.Exit.performed -= OnExitPerformed;
            mControls.GamePlay.Shortcut_Quest.performed -= OnExitPerformed;
            CloseSelf();
            UIKit.OpenPanel<UIEscMenuPanel>();
        }
        
        /// <summary>
        /// For each button other than the selected one, the button's category is its own index when
        /// it lies before the selection and i - 1 when it lies after. For example, with selection
        /// 1: button 0 maps to 0, button 1 is hidden, button 2 maps to 1 and button 3 maps to 2.
        /// Listeners are cleared first, so each rebuild leaves exactly one handler on a button.
        /// </summary>
        private void UpdateMenu(int index)
        {
            mCurMenuIndex = index;
            for (int i = 0; i < mHandBookMenus.Count; i++)
            {
                mHandBookMenus[i].onClick.RemoveAllListeners();
                if (i == mCurMenuIndex)
                {
                    mHandBookMenus[i].image.enabled = false;
                    mHandBookMenus[i + 1].image.enabled = false;
                }
                else
                {
                    // Copied into a local so each lambda captures its own value, not the loop
                    // variable.
                    int newIndex = i < mCurMenuIndex ? i : i - 1;
                    mHandBookMenus[i].image.enabled = true;
                    mHandBookMenus[i].image.sprite = mMenuInfos[newIndex].Item2;
                    mHandBookMenus[i].onClick.AddListener(() =>
                    {
                        UpdateMenu(newIndex);
                        UpdateHandBookCard(newIndex);
                    });
                }
            }

            // Runs one frame later and is bound to this panel by Start(this).
            ActionKit.DelayFrame(1, () =>
            {
                if (mCurMask != null)
                {
                    mCurMask.gameObject.DestroySelfGracefully();
                }
                // Creates the mask under the selected button's pin_Mask child to take its
                // position.
                mMenuBtnMaskPrefab.InstantiateWithParent(mHandBookMenus[mCurMenuIndex].transform.Find("pin_Mask")).Self(s =>
                {
                    mCurMask = s.GetComponent<img_MenuBtnMask>();
                    mCurMask.Init(mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_TuJian).GetSprite(mMenuInfos[mCurMenuIndex].Item3),
                        mMenuInfos[mCurMenuIndex].Item1);
                    // SetParent keeps the world position by default, so the mask stays over the
                    // button while moving into Menu's parent. AsLastSibling draws it above the
                    // menu.
                    mCurMask.transform.SetParent(Menu.transform.parent);
                    mCurMask.transform.AsLastSibling();
                });
            }).Start(this);
        }

        /// <summary>
        /// Destroys every existing card, then builds one card per entry of the chosen category. It
        /// also writes the progress text as unlocked count over total. Any index outside 0 to 2
        /// leaves the list empty and the progress text unchanged.
        /// </summary>
        private void UpdateHandBookCard(int index)
        {
            sv_HandBookCardList.content.DestroyChildren();
            PlayerModel playerModel = Game.Interface.GetModel<PlayerModel>();
            TBPet tbPet = Game.Interface.GetModel<ConfigModel>().GetTable().TBPet;
            TbItem tbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            TBCraft tbCraft = Game.Interface.GetModel<ConfigModel>().GetTable().TBCraft;
            switch (index)
            {
                case 0:
                {
                    // Only pets whose Show flag is set are listed and counted.
                    foreach (cfg.pet.Pet petInfo in tbPet.DataList.FindAll(d => d.Show))
                    {
                        // A separate game-state flag is read for each pet Id; the card receives
                        // the negated flag.
                        bool petLock = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>(){Key = $"{ConfigModel.Flag_PlayerModel_PetLock}_{petInfo.Id}"});
                        mHandBookCardPrefab.InstantiateWithParent(sv_HandBookCardList.content).Self(s =>
                        {
                            HandBookCard handBookCard = s.GetComponent<HandBookCard>();
                            // Pet icons use the sprite name with the suffix _1 added.
                            handBookCard.Init(petInfo.Icon + "_1", petInfo.Name.Localized(), !petLock);
                            handBookCard.PointerEnterAction = () =>
                            {
                                Pointer.Instance.HandBookFloatingPop.UpdateHandBookPetInfoUI(petInfo.Id,
                                    handBookCard.GetComponent<RectTransform>());
                            };
                            handBookCard.PointerExitAction = () =>
                            {
                                Pointer.Instance.HideAllPop();
                            };
                        });
                        
                    }

                    // Pets take the unlocked figure from a stored counter flag, while the other
                    // two cases count true flags in their loops.
                    int unlockCount = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>(){Key = ConfigModel.Flag_PlayerModel_PetLock_Count});
                    text_ProgressCount.text = $"{unlockCount}/{tbPet.DataList.FindAll(d => d.Show).Count}";
                    break;
                }
                
                case 1:
                {
                    int unlockCount = 0;
                    // Food cards come from craft entries of type Recipe; each card's item data is
                    // the item whose Id equals the recipe's Id.
                    foreach (cfg.craft.Craft foodInfo in tbCraft.DataList.FindAll(d => d.CraftType == CraftType.Recipe))
                    {
                        // Find returns null when no item shares the recipe's Id.
                        Item tempItemInfo = tbItem.DataList.Find(d => d.Id.Equals(foodInfo.Id));
                        bool itemLock = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>(){Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{foodInfo.Id}"});
                        // A true flag adds to the unlocked count, and the card is initialised with
                        // the negated value.
                        if (itemLock)
                        {
                            unlockCount++;
                        }
                        mHandBookCardPrefab.InstantiateWithParent(sv_HandBookCardList.content).Self(s =>
                        {
                            HandBookCard handBookCard = s.GetComponent<HandBookCard>();
                            handBookCard.Init(tempItemInfo.Icon, tempItemInfo.Name.Localized(), !itemLock);
                            // Item icons are resized to 32 by 32 and raised 18.5 units. Pet cards
                            // keep the prefab's icon layout.
                            handBookCard.img_Icon.rectTransform.sizeDelta = new Vector2(32, 32);
                            handBookCard.img_Icon.rectTransform.anchoredPosition = new Vector2(0, 18.5f);
                            handBookCard.PointerEnterAction = () =>
                            {
                                Pointer.Instance.HandBookFloatingPop.UpdateHandBookFoodInfoUI(foodInfo.Id,
                                    handBookCard.GetComponent<RectTransform>());
                            };
                            handBookCard.PointerExitAction = () =>
                            {
                                Pointer.Instance.HideAllPop();
                            };
                        });
                        
                    }

                    text_ProgressCount.text = $"{unlockCount}/{tbCraft.DataList.FindAll(d => d.CraftType == CraftType.Recipe).Count}";
                    break;
                }
                
                case 2:
                {
                    int unlockCount = 0;
                    // Fish are the items whose ItemType is FISH; each fish Id has its own flag
                    // under the same key prefix as recipe items.
                    foreach (Item fishInfo in tbItem.DataList.FindAll(d => d.ItemType == cfg.item.ItemType.FISH))
                    {
                        bool itemLock = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>(){Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{fishInfo.Id}"});
                        if (itemLock)
                        {
                            unlockCount++;
                        }
                        mHandBookCardPrefab.InstantiateWithParent(sv_HandBookCardList.content).Self(s =>
                        {
                            HandBookCard handBookCard = s.GetComponent<HandBookCard>();
                            handBookCard.Init(fishInfo.Icon, fishInfo.Name.Localized(), !itemLock);
                            handBookCard.img_Icon.rectTransform.sizeDelta = new Vector2(32, 32);
                            handBookCard.img_Icon.rectTransform.anchoredPosition = new Vector2(0, 18.5f);
                            handBookCard.PointerEnterAction = () =>
                            {
                                Pointer.Instance.HandBookFloatingPop.UpdateHandBookFishInfoUI(fishInfo.Id,
                                    handBookCard.GetComponent<RectTransform>());
                            };
                            handBookCard.PointerExitAction = () =>
                            {
                                Pointer.Instance.HideAllPop();
                            };
                        });
                    }
                    text_ProgressCount.text = $"{unlockCount}/{tbItem.DataList.FindAll(d => d.ItemType == cfg.item.ItemType.FISH).Count}";
                    break;
                }
            }
        }
        
        /// <summary>
        /// Drops the serialized references and the panel data.
        /// </summary>
        protected override void ClearUIComponents()
        {
            TagList = null;
            Menu = null;
            text_title = null;
            btn_Back = null;
            text_TagTitle = null;
            text_ProgressCount = null;
            sv_HandBookCardList = null;
            
            mData = null;
        }
        
        public UIHandBookPanelData Data => mData;

        private UIHandBookPanelData mPrivateData = null;
        /// <summary>
        /// The getter creates empty data on first read, so Data never returns null. The setter
        /// writes the base mUIData as well as the private copy.
        /// </summary>
        private UIHandBookPanelData mData
        {
            get => mPrivateData ?? (mPrivateData = new UIHandBookPanelData());
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
