using System;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIScorePanel : UIPanel
	{
		[SerializeField] public RectTransform TagList;
		[SerializeField] public Button btn_ScoreTag_0;
		[SerializeField] public Button btn_ScoreTag_1;
		[SerializeField] public Button btn_ScoreTag_2;
		[SerializeField] public Button btn_ScoreTag_3;
		[SerializeField] public Button btn_ScoreTag_4;
		[SerializeField] public Text text_CurrentPoint;
		[SerializeField] public Text text_NextLevelPoint;
		[SerializeField] public Slider sr_Progress;
		[SerializeField] public RectTransform CurrentTitleCard;
		[SerializeField] public RectTransform NextTitleCard;
		[SerializeField] public RectTransform UpgradeScoreTitleTips;
		[SerializeField] public RectTransform TipsTitleCard;
		[SerializeField] public Text text_TagTitle;
		[SerializeField] public Text text_ProgressCount;
		[SerializeField] public ScrollRect sv_ScoreTagetCardList;
		public const string Name = "UIScorePanel";

		private ResLoader mResLoader;
		private GameObject mTitleCardPrefab;
		private GameObject mScoreTagetCardPrefab;
		private GameObject mScoreTagetCardHidePrefab;
		private MainControls mControls;
		
		private UIScorePanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIScorePanelData ?? new UIScorePanelData();
			Player.Instance.LockPlayer(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			mResLoader = ResLoader.Allocate();
			mTitleCardPrefab = mResLoader.LoadSync<GameObject>("TitleCard");
			mScoreTagetCardPrefab = mResLoader.LoadSync<GameObject>("ScoreTagetCard");
			mScoreTagetCardHidePrefab = mResLoader.LoadSync<GameObject>("ScoreTagetCard_Hide");
			btn_ScoreTag_0.onClick.AddListener(() =>
			{
				UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_0);
			});
			btn_ScoreTag_1.onClick.AddListener(() =>
			{
				UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_1);
			});
			btn_ScoreTag_2.onClick.AddListener(() =>
			{
				UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_2);
			});
			btn_ScoreTag_3.onClick.AddListener(() =>
			{
				UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_3);
			});
			btn_ScoreTag_4.onClick.AddListener(() =>
			{
				UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_4);
			});
			InitUI();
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
			if (mResLoader != null) 
			{
				mTitleCardPrefab = null;
				mScoreTagetCardPrefab = null;
				mScoreTagetCardHidePrefab = null;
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
			mControls.UI.Exit.performed -= OnExitPerformed;
			mControls.GamePlay.Shortcut_Quest.performed -= OnExitPerformed;
			CloseSelf();
			UIKit.OpenPanel<UIEscMenuPanel>();
		}

		private void InitUI()
		{
			var playerModel = Game.Interface.GetModel<PlayerModel>();
			var scoreSystem = Game.Interface.GetSystem<ScoreSystem>();
			var tbScore = Game.Interface.GetModel<ConfigModel>().GetTable().TbScore;
			var tbScoreTitleLevel = Game.Interface.GetModel<ConfigModel>().GetTable().TbScoreTitleLevel;
			var curScoreTitleLevel = scoreSystem.CurrentScoreTitleLevel;
			var nextScoreTitleLevel = scoreSystem.NextScoreTitleLevel;
			text_CurrentPoint.text = string.Format("{0} <size=10>分</size>".Localized(), scoreSystem.CurrentScore);
			text_NextLevelPoint.text = nextScoreTitleLevel == null? "" :nextScoreTitleLevel.ScoreValue.ToString();
			sr_Progress.value = nextScoreTitleLevel == null? 1: (float)(scoreSystem.CurrentScore - curScoreTitleLevel.ScoreValue) / (float)(nextScoreTitleLevel.ScoreValue - curScoreTitleLevel.ScoreValue);
			mTitleCardPrefab.InstantiateWithParent(CurrentTitleCard).Self(s =>
			{
				s.GetComponent<TitleCard>().Init(curScoreTitleLevel.Icon, curScoreTitleLevel.Title.Localized());
				s.transform.Find("img_BG").GetComponent<RectTransform>().pivot = new Vector2(0,0.5f);
				s.transform.Find("img_BG").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
				s.transform.Find("img_BG").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
			});
			mTitleCardPrefab.InstantiateWithParent(NextTitleCard).Self(s =>
			{
				if (nextScoreTitleLevel == null)
				{
					return;
				}
				s.GetComponent<TitleCard>().Init(nextScoreTitleLevel.Icon, nextScoreTitleLevel.Title.Localized());
				s.transform.Find("img_BG").GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
				s.transform.Find("img_BG").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
				s.transform.Find("img_BG").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
			});
			bool isUpgradable = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>() { Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade });
			if (isUpgradable)
			{
				UpgradeScoreTitleTips.Show();
				mTitleCardPrefab.InstantiateWithParent(TipsTitleCard).Self(s =>
				{
					s.GetComponent<TitleCard>().Init(nextScoreTitleLevel.Icon, nextScoreTitleLevel.Title.Localized());
				});
			}
			UpdateScoreTagetCardList(cfg.score.ScoreType.ScoreTag_0);
		}
		public void UpdateScoreTagetCardList(cfg.score.ScoreType scoreType)
		{
			var playerModel = Game.Interface.GetModel<PlayerModel>();
			var scoreSystem = Game.Interface.GetSystem<ScoreSystem>();
			var tbScore = Game.Interface.GetModel<ConfigModel>().GetTable().TbScore;
			text_TagTitle.text = scoreType.ToString().Localized();
			var targetCount = scoreSystem.GetScoreTargetCompleteCountByType(scoreType);
			text_ProgressCount.text = $"{targetCount.Item1}/{targetCount.Item2}";
			sv_ScoreTagetCardList.content.DestroyChildren();
			foreach (var score in tbScore.DataList.FindAll(d=> (d.Type == scoreType && HasMetDisplayConditions(d.Id))).OrderBy(d=> (!Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{d.Id}" }))).ThenBy(d=> CheckScoreCompleted(d.Id)).ToList())
			{
				if (Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{score.Id}" }))
				{
					var scoreValue = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{score.Id}" });
					mScoreTagetCardPrefab.InstantiateWithParent(sv_ScoreTagetCardList.content).Self(s =>
					{
						bool isCompleted = score.TargetCount <= scoreValue;
						s.GetComponent<ScoreTagetCard>()
							.Init(isCompleted,score.Title.Localized(),
								score.Icon,
								score.Desc.Localized(),
								$"<size=15>+</size> {score.ScoreValue}<size=10>{"分".Localized()}</size>",
								$"({scoreValue}/{score.TargetCount})",
								score.BgSprite,
								(float)scoreValue / (float)score.TargetCount
							);
					});
				}
				else
				{
					mScoreTagetCardHidePrefab.InstantiateWithParent(sv_ScoreTagetCardList.content);
				}
			}
			
			sv_ScoreTagetCardList.verticalNormalizedPosition = 1;
		}

		public bool CheckScoreCompleted(int scoreID)
		{
			var tbScore = Game.Interface.GetModel<ConfigModel>().GetTable().TbScore;
			int targetCount = tbScore[scoreID].TargetCount;
			var scoreValue = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{scoreID}" });
			return scoreValue >= targetCount;
		}
		//判断成就出现的前置条件
		public bool HasMetDisplayConditions(int scoreID)
		{
			bool isMetConditions = true;
			var tbScore = Game.Interface.GetModel<ConfigModel>().GetTable().TbScore;
			if (tbScore.DataMap.ContainsKey(scoreID) && tbScore.DataMap[scoreID].Preconditions.Count > 0)
			{
				foreach (var item in tbScore.DataMap[scoreID].Preconditions)
				{
					var strs = item.Split(',');
					if (strs[0] == "another_score_completed")
					{
						isMetConditions = CheckScoreCompleted(int.Parse(strs[1]));
					}
					if (!isMetConditions)
					{
						break;
					}
				}
			}
			return isMetConditions;
		}
		protected override void ClearUIComponents()
		{
			TagList = null;
			btn_ScoreTag_0 = null;
			btn_ScoreTag_1 = null;
			btn_ScoreTag_2 = null;
			btn_ScoreTag_3 = null;
			btn_ScoreTag_4 = null;
			text_CurrentPoint = null;
			text_NextLevelPoint = null;
			sr_Progress = null;
			CurrentTitleCard = null;
			NextTitleCard = null;
			UpgradeScoreTitleTips = null;
			TipsTitleCard = null;
			text_TagTitle = null;
			text_ProgressCount = null;
			sv_ScoreTagetCardList = null;
			mData = null;
		}
		
		public UIScorePanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		private UIScorePanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIScorePanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
