/*
 * Makes an NPC that can be interacted with and opens a dialogue panel configured by DialogueID,
 * NpcID and IsShowDaily. Of the interaction callbacks, only Interact has an effect, and it closes
 * the escape menu before opening the dialogue. GetInteractType rebuilds the tip list shown by
 * UITipsPop with a single Interact tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class DialogueTrigger : ViewController,ICanInteract,IController
	{
		public int DialogueID = 0;		// 对话ID
		public string InteractTips;						// 交互提示
		public int NpcID;
		public bool IsShowDaily;
		/// <summary>
		/// Flags value that is tested with a bitwise AND. Only Interact is set, so only one tip is
		/// ever built.
		/// </summary>
		InteractionOptions mInteractionOptions =  InteractionOptions.Interact;
		public void StartDialogue()
		{
			UIKit.ClosePanel<UIEscMenuPanel>();
			UIKit.OpenPanel<UIDialoguePanel>(new UIDialoguePanelData(){ DialogueID = DialogueID, NpcID = NpcID, IsShowDaily = IsShowDaily });	    
		}
		public void Cancel(GameObject gameObject)
		{
		}

		public List<InteractTips> GetInteractType()
		{
			// Clears existing tips first. The null check covers a panel that is not open, but the
			// lines below use the panel without a check.
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			List<InteractTips> interactTipsList = new List<InteractTips>();
			if ((mInteractionOptions & InteractionOptions.Interact) != 0)
			{
				// InteractTips is used as a localization key for the tip text.
				interactTipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact,ConfigModel.InteractTipsIcon_Interact,InteractTips.Localized()));
			}

			// Forces an immediate layout rebuild so the new tip is sized in this frame rather than
			// the next one.
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return interactTipsList;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string animName = "";
			// Every case leaves the name empty, so no interaction animation is requested for any
			// option.
			switch (interactionOption)
			{
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Cancel:
					break;
				case InteractionOptions.Interact | InteractionOptions.Cancel:
					break;
				case InteractionOptions.Work:
					break;
				case InteractionOptions.Collect:
					break;
			}
			return animName;
		}

		public void SwitchInteractEffect(bool on, InteractTrigger trigger)
		{
		}

		public void Interact(GameObject gameObject)
		{
			StartDialogue();
		}

		public void Work(GameObject gameObject)
		{
		}

		public void Collect(GameObject gameObject)
		{
		}
		
		public void Details(GameObject gameObject)
		{
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
