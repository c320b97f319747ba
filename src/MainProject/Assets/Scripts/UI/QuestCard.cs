/*
 * Shows one quest in a list and keeps a single selection across cards through ClickQuestCardEvent.
 * Init sets the frame, type marker, title, optional NPC icon and status icon from the quest data.
 * The button then broadcasts this card's quest. Each card's listener highlights itself only when
 * the broadcast quest equals its own. A selected card uses the selected frame, shows the select
 * image and has gray title text; the others are white.
 */
using QFramework;
using cfg.quest;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	/// <summary>
	/// This is the broadcast payload; every QuestCard listener compares its QuestData with the
	/// stored one using ==.
	/// </summary>
	public class ClickQuestCardEvent
	{
		public QuestData QuestData;
	}
	public class QuestCard : ViewController, IController
	{
		private QuestData mQuestData;
		public Image img_Select;
		public Image img_Point;
		public Text text_QuestTItle;
		public Image img_NPC;
		public Image img_QuestStatus;
		public Button SelfButton;
		public Image SelfImage;

		public void Init(QuestData questData, bool selected)
		{
			var resLoader = ResLoader.Allocate();

			img_Select.enabled = selected;

			mQuestData = questData;
			SelfImage.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite(selected ? "UI_RenWu_RenWuKuang_1_XuanZhong" : "UI_RenWu_RenWuKuang_1");

			
			// A type other than Main, Side or Daily leaves the marker sprite unchanged.
			switch (mQuestData.GetInfoData().Type)
			{
				case cfg.quest.QuestType.Main:
					img_Point.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhuXian");
					break;
				case cfg.quest.QuestType.Side:
					img_Point.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhiXian");
					break;
				case cfg.quest.QuestType.Daily:
					img_Point.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_RiChang");
					break;
				default:
					break;
			}

			text_QuestTItle.text = mQuestData.GetInfoData().Title.Localized();

			// Gray text marks the selected card and white marks the others, matching the listener
			// further down.
			ColorUtility.TryParseHtmlString(selected ? "#6D6D6D" : "#FFFFFF", out var color);
			text_QuestTItle.color = color;

			img_NPC.Hide();
			// An NpcID of -1 means there is no NPC. Any other id must exist in TBNpc, and an empty
			// Icon keeps the image hidden.
			if (mQuestData.NpcID != -1)
			{
                Debug.Log($"NpcID: {mQuestData.NpcID}");
                var npcIcon = this.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[mQuestData.NpcID].Icon;
                if (npcIcon != "")
				{
					img_NPC.Show();
					img_NPC.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(npcIcon);
				}
			}
			switch (mQuestData.Status)
			{
				// Not accepted, accepted and waiting for reward all share one status icon; only
				// CanBeAccepted picks an icon by quest type.
				case (int)QuestStatus.NotAccept:
				case (int)QuestStatus.Accepted:
				case (int)QuestStatus.WaitForRewardClaim:
					img_QuestStatus.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_RenWu_HuiWenHao");
					break;
				case (int)QuestStatus.CanBeAccepted:
					var iconName = "";
					if (questData.GetInfoData().Type == cfg.quest.QuestType.Main)
					{
						iconName = "UI_Common_RenWu_WenHao_ZhuXian";
					}
					else if (questData.GetInfoData().Type == cfg.quest.QuestType.Side)
					{
						iconName = "UI_Common_RenWu_WenHao_ZhiXian";
					}
					else if (questData.GetInfoData().Type == cfg.quest.QuestType.Daily)
					{
						iconName = "UI_Common_RenWu_WenHao_RiChang";
					}
					img_QuestStatus.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(iconName);
					break;
				default:
					break;
			}

			SelfButton.onClick.AddListener(() =>
			{
				TypeEventSystem.Global.Send(new ClickQuestCardEvent()
				{
					QuestData = mQuestData
				});
			});

			// This also fires for the card's own click, so the clicked card selects itself through
			// the same path. The listener is removed when the card is destroyed.
			TypeEventSystem.Global.Register<ClickQuestCardEvent>((eventData) =>
			{
				img_Select.enabled = eventData.QuestData == mQuestData;
				SelfImage.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite(eventData.QuestData == mQuestData ? "UI_RenWu_RenWuKuang_1_XuanZhong" : "UI_RenWu_RenWuKuang_1");

				ColorUtility.TryParseHtmlString(eventData.QuestData == mQuestData ? "#6D6D6D" : "#FFFFFF", out var color);
				text_QuestTItle.color = color;
			}).UnRegisterWhenGameObjectDestroyed(this);
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
