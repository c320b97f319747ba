/*
 * Plays a capture sequence as a chain of Spine clips, one step per entry of a boolean result
 * array. Init loads three effect prefabs, dresses the player skeleton and starts Catch1. Each
 * clip's Complete event calls Complete again, which reads the entry at mIndex to pick the next
 * clip. True entries repeat Catch2 with effects and a pet shake, a true last entry plays Catch3,
 * and any false entry plays Catch0; mAnimationEnd fires when either closing clip finishes.
 */
using System;
using DG.Tweening;
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class CapturePetAnimation : ViewController, IController
	{
		/// <summary>
		/// One entry per round: true moves on to the next round, false ends the sequence with
		/// Catch0.
		/// </summary>
		bool[] mCaptureResult = null;
		/// <summary>
		/// Points at the entry that the next Complete call will read; it only goes up after a
		/// Catch2 round.
		/// </summary>
		int mIndex = 0;
		Action mAnimationEnd;
		ResLoader mResLoader = null;
		GameObject mEffects_Pet_BuZhuo_1;
		GameObject mEffects_Pet_BuZhuo_2;
		GameObject mEffects_Pet_BuZhuo_3;
		UIFrame_BattlePet mPet = null;

		public Spine.Unity.SkeletonGraphic sp_player;
		public UnityEngine.UI.Image img_Groud;
		public RectTransform Offset;

		private void OnDestroy()
		{
			this.mAnimationEnd = null;
			// Hands the loaded effect prefabs back to the loader cache before the reference is
			// dropped.
			this.mResLoader.Recycle2Cache();
			this.mResLoader = null;
			this.mEffects_Pet_BuZhuo_1 = null;
			this.mEffects_Pet_BuZhuo_2 = null;
			this.mEffects_Pet_BuZhuo_3 = null;
			this.mPet = null;
		}

		public void Init(bool[] captureResult, UIFrame_BattlePet pet, Action animationEnd)
		{
			mCaptureResult = captureResult;
			mIndex = 0;
			mAnimationEnd = animationEnd;
			mResLoader = ResLoader.Allocate();
			mEffects_Pet_BuZhuo_1 = mResLoader.LoadSync<GameObject>("Effects_Pet_BuZhuo_1");
			mEffects_Pet_BuZhuo_2 = mResLoader.LoadSync<GameObject>("Effects_Pet_BuZhuo_2");
			mEffects_Pet_BuZhuo_3 = mResLoader.LoadSync<GameObject>("Effects_Pet_BuZhuo_3");
			mPet = pet;
			// player
			var playerModel = this.GetModel<PlayerModel>();
			// draw player
			var characterCustomizer = this.sp_player.GetComponent<CharacterCustomizer>();
			characterCustomizer.Skeleton = this.sp_player.Skeleton;
			characterCustomizer.AnimationState = this.sp_player.AnimationState;
			characterCustomizer.CustomData = this.SendQuery(new Query_GetCharacterCustomData());
			characterCustomizer.UpdateSkin();
			characterCustomizer.UpdateSlotColor();
			// Complete is subscribed to each Catch1 and Catch2 entry, so every finished round
			// triggers the next decision.
			this.sp_player.AnimationState.SetAnimation(0, "Catch1", false).Complete += Complete;
		}

		private void Complete(Spine.TrackEntry trackEntry)
		{
			// Example with [true, true, true]: Catch1 ends, entry 0 is true so Catch2 plays and
			// mIndex becomes 1. Entry 1 is true and 1 < 2, so Catch2 plays again and mIndex
			// becomes 2. Entry 2 is true but not below 2, so Catch3 plays.
			if (mCaptureResult[mIndex])
			{
				// Entry 0 takes this path even when it is the last entry, so a true first entry
				// always leads into a Catch2 round.
				if (mIndex == 0)
				{
					this.sp_player.AnimationState.SetAnimation(0, "Catch2", false).Complete += Complete;
					mEffects_Pet_BuZhuo_1.InstantiateWithParent(this.Offset);
					mEffects_Pet_BuZhuo_2.InstantiateWithParent(this.Offset);
					Transform petSp = mPet.PetSpine.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().transform;
					Sequence mySequence = DOTween.Sequence();
					// The shake's vibrato grows with the round: (0+1)*5 = 5 on the first round and
					// 10 on the second.
					mySequence.Append(petSp.DOPunchPosition(new Vector3(-5, 0, 0), 0.75f, (mIndex + 1) * 5, 1, false));
					mIndex++;
				}
				else
				{
					if (mIndex < mCaptureResult.Length - 1)
					{
						this.sp_player.AnimationState.SetAnimation(0, "Catch2", false).Complete += Complete;
						mEffects_Pet_BuZhuo_1.InstantiateWithParent(this.Offset);
						mEffects_Pet_BuZhuo_2.InstantiateWithParent(this.Offset);
						Transform petSp = mPet.PetSpine.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().transform;
						Sequence mySequence = DOTween.Sequence();
						mySequence.Append(petSp.DOPunchPosition(new Vector3(-5, 0, 0), 0.75f, (mIndex + 1) * 5, 1, false));
						mIndex++;
					}
					else
					{
						// On success only the end callback runs; this object is not destroyed
						// here, unlike on the Catch0 path.
						this.sp_player.AnimationState.SetAnimation(0, "Catch3", false).Complete += (entry) =>
						{
							this.mAnimationEnd?.Invoke();
						};
						Transform petTrans = mPet.PetSpine;
						// Removes the pet holder's first child, then fades the pet skeleton out
						// while sliding it 50 units left over 0.25 seconds.
						petTrans.GetChild(0).DestroyGameObjGracefully();
						var petSpine = petTrans.GetComponentInChildren<Spine.Unity.SkeletonGraphic>();
						petSpine.DOFade(0, 0.25f);
						petSpine.transform.DOBlendableLocalMoveBy(new Vector3(-50, 0, 0), 0.25F);
					}
				}
			}
			else
			{
				// On a false entry the end callback runs before this object is destroyed, both
				// once Catch0 completes.
				this.sp_player.AnimationState.SetAnimation(0, "Catch0", false).Complete += (entry) =>
				{
					this.mAnimationEnd?.Invoke();
					this.gameObject.DestroySelfGracefully();
				};
				this.mEffects_Pet_BuZhuo_3.InstantiateWithParent(this.Offset);
				this.img_Groud.Hide();
			}
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
