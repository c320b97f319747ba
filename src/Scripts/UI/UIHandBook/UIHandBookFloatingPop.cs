/*
 * Fills a handbook pop-up for a pet, a food item or a fish from the config tables and places it
 * beside a target UI element. OnInit allocates a ResLoader and loads the icon prefabs, each Update
 * method rebuilds the title, icon, subtitle row, skill and construction sections and description,
 * and OnClose recycles the loader. The three Update methods share the same sections and the same
 * placement math. They differ in which tables feed the subtitle row and which sections are shown.
 * They rely on OnInit having run, since they use mResLoader and the loaded prefabs.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using cfg;
using cfg.pet;
using cfg.tool;
using UnityEngine.U2D;
namespace Torvibex
{
	public class UIHandBookFloatingPop : UIPanel
	{
        /// <summary>
        /// Loader that owns the prefabs and sprite atlases loaded by this panel; OnClose recycles
        /// it and sets it to null, so the Update methods depend on it being allocated again.
        /// </summary>
        ResLoader mResLoader;
        GameObject mElementIconPrefab;
        GameObject mItemIconPrefab;
        GameObject mManageSkillIconPrefab;
        GameObject mConstructionIconPrefab;
        public const string Name = "UIHandBookFloatingPop";
		//bind
		#region Generate Code
		[SerializeField]
		public UnityEngine.RectTransform bg;
		[SerializeField]
		public UnityEngine.UI.Text text_title;
		[SerializeField]
		public UnityEngine.RectTransform Elements;
		[SerializeField]
		public UnityEngine.UI.Image img_Icon;
		[SerializeField]
		public UnityEngine.UI.Text text_Subtitle;
		[SerializeField]
		public UnityEngine.RectTransform img_Subtitle;
		[SerializeField]
		public UnityEngine.UI.Image ManageSkill;
		[SerializeField]
		public UnityEngine.UI.Image Construction;
		[SerializeField]
		public UnityEngine.UI.Image Desc;
		#endregion
		
        /// <summary>
        /// Backing store for mData; it stays null until the setter or the getter's lazy creation
        /// fills it.
        /// </summary>
        private UIHandBookFloatingPopData mPrivateData = null;

        /// <summary>
        /// Keeps the passed data when it is a UIHandBookFloatingPopData and otherwise starts with
        /// an empty one, then loads the icon prefabs synchronously so the Update methods can
        /// instantiate them at once.
        /// </summary>
        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UIHandBookFloatingPopData ?? new UIHandBookFloatingPopData();
            mResLoader = ResLoader.Allocate();
            
            mElementIconPrefab = mResLoader.LoadSync<GameObject>("img_ElementIcon_HB");
            mItemIconPrefab = mResLoader.LoadSync<GameObject>("img_ItemIcon_HB");
            mManageSkillIconPrefab = mResLoader.LoadSync<GameObject>("img_ManageSkillIcon_HB");
            mConstructionIconPrefab = mResLoader.LoadSync<GameObject>("img_ConstructionIcon_HB");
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
        /// The null check means a second close leaves the loader alone instead of recycling it
        /// twice.
        /// </summary>
        protected override void OnClose()
        {
            if (mResLoader != null)
            {
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }

            mElementIconPrefab = null;
            mItemIconPrefab = null;
            mManageSkillIconPrefab = null;
        }

        /// <summary>
        /// Shows pet info for petConfigID; an ID missing from TBPet returns before Show and leaves
        /// the panel untouched. The pet's spine prefab stands in for the icon image, the subtitle
        /// row lists farm harvest items, the manage-skill row is filled, and construction is
        /// hidden.
        /// </summary>
        public void UpdateHandBookPetInfoUI(int petConfigID, RectTransform TargetUI)
        {
            var mTBPet = Game.Interface.GetModel<ConfigModel>().GetTable().TBPet;
            var mTBFarm = Game.Interface.GetModel<ConfigModel>().GetTable().TBFarm;
            var mTbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            var mTBManageSkill = Game.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill;
            var mPlayerModel = Game.Interface.GetModel<PlayerModel>();
            if (mTBPet.DataMap.ContainsKey(petConfigID) == false) return;
            Show();
            #region Title
            {
                text_title.text = mTBPet.DataMap[petConfigID].Name.Localized();
            }
            #endregion

            #region Elements
            {
                // Clears the previous call's element icons before adding one for each element the
                // pet has.
                Elements.DestroyChildren();
                foreach (Element element in System.Enum.GetValues(typeof(Element)))
                {
                    // Flag test: an element counts only when all of its bits are set in the pet's
                    // Elements, e.g. Elements = A|B gives icons for A and B but not C.
                    if ((mTBPet.DataMap[petConfigID].Elements & element) == element)
                    {
                        mElementIconPrefab.InstantiateWithParent(Elements).Self((s) =>
                        {
                            // The sprite name is built from the element's enum name, so each
                            // listed element needs a matching sprite in the pet UI atlas.
                            s.GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + element.ToString() + "_1");
                            s.GetComponentInChildren<Text>().text = element.ToString().Localized();
                        });
                    }
                };
            }
            {
                // The Image itself is disabled so only the instantiated spine child shows; old
                // children are removed first so repeated calls don't stack models.
                img_Icon.enabled = false;
                img_Icon.transform.DestroyChildren();
                mResLoader.LoadSync<GameObject>(mTBPet.DataMap[petConfigID].UiSpine).InstantiateWithParent(img_Icon.transform).Self((s) =>
                {
                    // Shifts the spine model 32 units down inside the icon area.
                    s.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -32f);
                });
            }
            #endregion

            #region GrowProduct
            {
                text_Subtitle.text = "种植收获".Localized();
                img_Subtitle.DestroyChildren();
                // A pet without a TBFarm entry gets an empty subtitle row.
                if (mTBFarm.DataMap.ContainsKey(petConfigID))
                {
                    foreach (var targetInfo in mTBFarm.DataMap[petConfigID].Targets)
                    {
                        // An unknown target item ID returns from the whole method, so the skill,
                        // construction and description sections and the positioning are not
                        // updated in that call.
                        if (mTbItem.DataMap.ContainsKey(targetInfo.TargetId) == false)
                            return;
                        mItemIconPrefab.InstantiateWithParent(img_Subtitle).Self((s) =>
                        {
                            s.GetComponentInChildren<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(mTbItem.DataMap[targetInfo.TargetId].Icon);

                            // Reads the per-item lock flag keyed by the lock prefix and the item
                            // ID; when the query gives false, the same Image that received the
                            // sprite is disabled, hiding the icon.
                            if (Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{targetInfo.TargetId}" }) == false)
                            {
                                s.GetComponentInChildren<Image>().enabled = false;
                            }
                        });
                    }
                }
            }
            #endregion

            #region ManageSkill
            {
                // Shown explicitly because the food and fish views hide it.
                ManageSkill.Show();
                // Starts at index 1, so the first child of ManageSkill survives and only
                // previously added skill icons are destroyed.
                for (int i = 1; i < ManageSkill.transform.childCount; i++)
                {
                    ManageSkill.transform.GetChild(i).gameObject.DestroySelf();
                }
                foreach (var skill in mTBPet.DataMap[petConfigID].ManageSkill)
                {
                    mManageSkillIconPrefab.InstantiateWithParent(ManageSkill).Self((s) =>
                    {
                        // Each skill's Type is the key into TBManageSkill that supplies its icon.
                        s.GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(mTBManageSkill.DataMap[skill.Type].Icon);
                    });
                }
            }
            #endregion

            #region Construction
            {
                Construction.Hide();
            }
            #endregion

            #region Desc
            {
                // The description goes into the first Text found under Desc.
                Desc.GetComponentInChildren<Text>().text = mTBPet.DataMap[petConfigID].Desc.Localized();
            }
            #endregion
            // Forces the bg layout to recompute now, so the rect sizes read below match the
            // content just set.
            LayoutRebuilder.ForceRebuildLayoutImmediate(bg.GetComponent<RectTransform>());// 异步问题 数值错误

            //挂接节点处理
            Vector3 worldPos = TargetUI.position;
            // Starts from the target's world position, then applies offsets in anchored units.
            GetComponent<RectTransform>().position = worldPos;
            float parentWidth = TargetUI.rect.width / 2;
            float width = bg.GetComponent<RectTransform>().rect.width / 2;
            // Moves right by half the target's width plus half the bg's width plus 1; e.g. a
            // target 100 wide and a bg 300 wide give 50 + 150 + 1 = 201.
            GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

            float parentHeight = TargetUI.rect.height / 2;
            float height = bg.GetComponent<RectTransform>().rect.height / 2;
            // The vertical offset is half the target's height minus half the bg's height minus 5;
            // e.g. a target 80 tall and a bg 400 tall give 40 - 200 - 5 = -165.
            GetComponent<RectTransform>().anchoredPosition += new Vector2(0, parentHeight - height - 5);

            // 位置判断，超出屏幕则在下方显示
            Vector3[] corners = new Vector3[4];
            // Reads bg's four world corners; any corner with y at or below 0 triggers the fallback
            // placement.
            bg.GetComponent<RectTransform>().GetWorldCorners(corners);
            foreach (var item in corners)
            {
                if (item.y <= 0)
                {
                    // Fallback keeps the same horizontal offset but moves up by half the bg height
                    // from the target position, e.g. +200 for a bg 400 tall. Because it resets to
                    // worldPos each time, two low corners give the same result as one.
                    GetComponent<RectTransform>().position = worldPos;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

                    parentHeight = TargetUI.rect.height / 2;
                    height = bg.rect.height / 2;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(0, height);
                }
            };
        }
        
        /// <summary>
        /// Shows a food item. Its sprite goes straight onto img_Icon, the subtitle row lists the
        /// craft inputs from TBCraft, skills are hidden, and the construction whose craft list
        /// holds the item is shown. An item missing from TbItem returns before Show.
        /// </summary>
        public void UpdateHandBookFoodInfoUI(int itemID, RectTransform TargetUI)
        {
            var mTbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            var mTBCraft = Game.Interface.GetModel<ConfigModel>().GetTable().TBCraft;
            var mTBConstruction = Game.Interface.GetModel<ConfigModel>().GetTable().TBConstruction;
            if (mTbItem.DataMap.ContainsKey(itemID) == false)
                return;
            Show();
            #region Title
            {
                text_title.text = mTbItem.DataMap[itemID].Name.Localized();
            }
            #endregion

            #region Elements
            {
                Elements.DestroyChildren();
            }
            {
                // Re-enables the image that the pet view disables and removes any spine child that
                // view left.
                img_Icon.enabled = true;
                img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(mTbItem.DataMap[itemID].Icon);
                img_Icon.transform.DestroyChildren();
            }
            #endregion

            #region GrowProduct
            {
                text_Subtitle.text = "所需食材".Localized();
                img_Subtitle.DestroyChildren();
                if (mTBCraft.DataMap.ContainsKey(itemID))
                {
                    // Each entry's Id is an item ID whose icon is added to the row; an item with
                    // no TBCraft entry gets an empty row.
                    foreach (var targetInfo in mTBCraft.DataMap[itemID].ExchangeList)
                    {
                        if (mTbItem.DataMap.ContainsKey(targetInfo.Id) == false)
                            return;
                        mItemIconPrefab.InstantiateWithParent(img_Subtitle).Self((s) =>
                        {
                            s.GetComponentInChildren<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(mTbItem.DataMap[targetInfo.Id].Icon);
                        });
                    }
                }
            }
            #endregion

            #region ManageSkill
            {
                ManageSkill.Hide();
            }
            #endregion

            #region Construction
            {
                // Shown explicitly because the pet and fish views hide it; the loop below keeps
                // the first child, as in the manage-skill row.
                Construction.Show();
                for (int i = 1; i < Construction.transform.childCount; i++)
                {
                    Construction.transform.GetChild(i).gameObject.DestroySelf();
                }
                // Picks the first construction whose CraftIdList contains itemID; when none
                // matches, the section stays shown but holds no icon.
                var constructionInfo = mTBConstruction.DataList.Find((d) => d.CraftIdList.FindIndex(c => c == itemID) != -1);
                if (constructionInfo != null)
                {
                    mConstructionIconPrefab.InstantiateWithParent(Construction.transform).Self(s =>
                    {
                        // The sprite goes onto the child named img inside the prefab instance.
                        s.transform.Find("img").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(constructionInfo.Icon);
                    });
                }
            }
            #endregion

            #region Desc
            {
                Desc.GetComponentInChildren<Text>().text = mTbItem.DataMap[itemID].Desc.Localized();
            }
            #endregion
            LayoutRebuilder.ForceRebuildLayoutImmediate(bg.GetComponent<RectTransform>());// 异步问题 数值错误

            //挂接节点处理
            Vector3 worldPos = TargetUI.position;
            GetComponent<RectTransform>().position = worldPos;
            float parentWidth = TargetUI.rect.width / 2;
            float width = bg.GetComponent<RectTransform>().rect.width / 2;
            GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

            float parentHeight = TargetUI.rect.height / 2;
            float height = bg.GetComponent<RectTransform>().rect.height / 2;
            GetComponent<RectTransform>().anchoredPosition += new Vector2(0, parentHeight - height - 5);

            // 位置判断，超出屏幕则在下方显示
            Vector3[] corners = new Vector3[4];
            // Same corner check and fallback as in the pet view.
            bg.GetComponent<RectTransform>().GetWorldCorners(corners);
            foreach (var item in corners)
            {
                if (item.y <= 0)
                {
                    GetComponent<RectTransform>().position = worldPos;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

                    parentHeight = TargetUI.rect.height / 2;
                    height = bg.rect.height / 2;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(0, height);
                }
            };
        }

        /// <summary>
        /// Shows a fish item: the title, icon and description come from TbItem, the subtitle row
        /// lists fishing rods, and both the skill and construction sections are hidden.
        /// </summary>
        public void UpdateHandBookFishInfoUI(int itemID, RectTransform TargetUI)
        {
            var mTbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            var mTbTool = Game.Interface.GetModel<ConfigModel>().GetTable().TbTool;
            if (mTbItem.DataMap.ContainsKey(itemID) == false)
                return;
            Show();
            #region Title
            {
                text_title.text = mTbItem.DataMap[itemID].Name.Localized();
            }
            #endregion

            #region Elements
            {
                Elements.DestroyChildren();
            }
            {
                img_Icon.enabled = true;
                img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(mTbItem.DataMap[itemID].Icon);
                img_Icon.transform.DestroyChildren();
            }
            #endregion

            #region 出产产品
            {
                text_Subtitle.text = "捕获鱼竿".Localized();
                img_Subtitle.DestroyChildren();
                // Always true here, since itemID was already checked before Show.
                if (mTbItem.DataMap.ContainsKey(itemID))
                {
                    // The rod list does not depend on itemID: every tool of type FishingRod is
                    // listed for every fish.
                    foreach (var tool in mTbTool.DataList.FindAll((d) => d.Type == ToolType.FishingRod))
                    {
                        mItemIconPrefab.InstantiateWithParent(img_Subtitle).Self((s) =>
                        {
                            // Each tool's Id is used as a TbItem key to find its icon.
                            s.GetComponentInChildren<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(mTbItem.DataMap[tool.Id].Icon);
                        });
                    }
                }
            }
            #endregion

            #region ManageSkill
            {
                ManageSkill.Hide();
            }
            #endregion

            #region Construction
            {
                Construction.Hide();
            }
            #endregion

            #region Desc
            {
                Desc.GetComponentInChildren<Text>().text = mTbItem.DataMap[itemID].Desc.Localized();
            }
            #endregion
            LayoutRebuilder.ForceRebuildLayoutImmediate(bg.GetComponent<RectTransform>());// 异步问题 数值错误

            //挂接节点处理
            Vector3 worldPos = TargetUI.position;
            GetComponent<RectTransform>().position = worldPos;
            float parentWidth = TargetUI.rect.width / 2;
            float width = bg.GetComponent<RectTransform>().rect.width / 2;
            GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

            float parentHeight = TargetUI.rect.height / 2;
            float height = bg.GetComponent<RectTransform>().rect.height / 2;
            GetComponent<RectTransform>().anchoredPosition += new Vector2(0, parentHeight - height - 5);

            // 位置判断，超出屏幕则在下方显示
            Vector3[] corners = new Vector3[4];
            // Same corner check and fallback as in the other two views.
            bg.GetComponent<RectTransform>().GetWorldCorners(corners);
            foreach (var item in corners)
            {
                if (item.y <= 0)
                {
                    GetComponent<RectTransform>().position = worldPos;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(parentWidth + width + 1, 0);

                    parentHeight = TargetUI.rect.height / 2;
                    height = bg.rect.height / 2;
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(0, height);
                }
            };
        }

		/// <summary>
		/// Drops the bound component references and the data; going through the mData setter also
		/// clears the base mUIData.
		/// </summary>
		protected override void ClearUIComponents()
		{
			bg = null;
			text_title = null;
			Elements = null;
			img_Icon = null;
			text_Subtitle = null;
			img_Subtitle = null;
			ManageSkill = null;
			Construction = null;
			Desc = null;
			
            mData = null;
		}

        /// <summary>
        /// Read-only public view of the data; reading it while empty creates and stores a fresh
        /// object.
        /// </summary>
        public UIHandBookFloatingPopData Data => mData;

        UIHandBookFloatingPopData mData
        {
            get
            {
                // Lazy creation means the getter never returns null.
                return mPrivateData ?? (mPrivateData = new UIHandBookFloatingPopData());
            }
            set
            {
                // Setting keeps the base class's mUIData and the local field in step.
                mUIData = value;
                mPrivateData = value;
            }
        }
	}
}
