/*
 * Drives one pet's body in the scene: its Spine animation and skin, left or right facing taken
 * from horizontal motion each frame, NavMeshAgent walking, emoji popups and fading. Start
 * allocates the resource loader and leaves the agent disabled. AutoMove enables the agent only for
 * a trip, and StopAutoMove disables it again and returns to Idle. The pet's visible root is its
 * parent object: DestroySelf, FadeOut and FadeIn act on transform.parent. A global removal event
 * carrying this pet's ID destroys it.
 */
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using QFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace Torvibex
{
	public class Pet : ViewController, IController
	{
		public PetData mPetData = null;
		private Vector3 mLastPosition;
		private bool mIsFacingRight = false;
		private ResLoader mResLoader;
		public SpriteRenderer Shadow;
		public Transform Pin_Selected;
		public Transform Pin_PetFarm;
		public Transform Pin_PetWork;
		public Transform Pin_PetEmoji;
		public BoxCollider2D InteractTrigger;
		public SkeletonAnimation SelfSkeletonAnimation;
		public Rigidbody2D SelfRigidbody2D;
		public NavMeshAgent SelfNavMeshAgent;
		public CapsuleCollider2D SelfCapsuleCollider2D;


		void Start ()
		{
			mResLoader = ResLoader.Allocate ();
			// Stop the agent from tilting or rotating the transform so it can steer a 2D sprite in
			// the XY plane.
			SelfNavMeshAgent.updateUpAxis = false;
			SelfNavMeshAgent.updateRotation = false;
			// The agent stays off until AutoMove so it does not drive the transform while the pet
			// is idle. Speed falls back to 4 when there is no data or ConfigID is 0.
			SelfNavMeshAgent.enabled = false;
			SelfNavMeshAgent.speed = (mPetData != null && mPetData.ConfigID != 0) ? mPetData.GetInfoData ().MoveSpeed : 4;
			// 获取初始的localScale.x正负值以确定面部方向
			mLastPosition = transform.position;
			// Only a scale.x of exactly 1 counts as facing right; any other value, such as 2 or
			// -1, starts as left. Flip keeps the magnitude when it turns.
			mIsFacingRight = SelfSkeletonAnimation.transform.localScale.x == 1;
			TypeEventSystem.Global.Register<PetRemovedFromTheSceneEvent> (e => {
				// mPetData must be assigned by the time this event fires, since its ID is read
				// here.
				if (e.PetID == mPetData.ID) {
					DestroySelf ();
				}
			}).UnRegisterWhenGameObjectDestroyed (gameObject);
		}

		void Update ()
		{
			Flip ();
		}

		public void DestroySelf ()
		{
			// The loader is recycled and nulled before the parent goes away, so nothing may load
			// through this instance afterwards.
			mResLoader.Recycle2Cache ();
			mResLoader = null;
			transform.parent.gameObject.DestroySelf ();
		}

		public void SetAnimation (string AniName, bool loop = true)
		{
			SelfSkeletonAnimation.loop = loop;
			// Clearing the name first makes the assignment below a change, so asking for the
			// current animation restarts it with the new loop flag.
			if (SelfSkeletonAnimation.AnimationName == AniName) {
				SelfSkeletonAnimation.AnimationName = "";
			}
			SelfSkeletonAnimation.AnimationName = AniName;
		}

		public void SetSkin (string SkinName)
		{
			SelfSkeletonAnimation.skeleton.SetSkin (SkinName);
			// Resetting slots drops attachments left from the old skin, and Apply re-poses the
			// skeleton with the current animation so the setup pose does not show.
			SelfSkeletonAnimation.skeleton.SetSlotsToSetupPose ();
			SelfSkeletonAnimation.AnimationState.Apply (SelfSkeletonAnimation.skeleton);
		}

		public void PlayEmojiAnimation (string emojiName)
		{
			if (string.IsNullOrEmpty (emojiName)) {
				return;
			}
			// Only one emoji is shown at a time; any earlier one is removed.
			Pin_PetEmoji.DestroyChildren ();

			mResLoader.LoadSync<GameObject> (emojiName).InstantiateWithParent (Pin_PetEmoji).Self (s => {
				s.transform.localScale = Vector3.zero;
				// Timeline: grow 0→1 in 0.25s, hold 1s, shrink in 0.25s, then clear the pin, 1.5s
				// in all.
				var mSequence = DOTween.Sequence ();
				mSequence.Append (s.transform.DOScale (1, 0.25f));
				mSequence.AppendInterval (1f);
				mSequence.Append (s.transform.DOScale (0, 0.25f));
				mSequence.OnComplete (() => {
					Pin_PetEmoji.DestroyChildren ();
				});
			});
		}

		/// <summary>
		/// 翻转动画
		/// </summary>
		void Flip ()
		{
			// Example: x going from 2.0 to 1.9 gives -0.1, so the pet faces left and scale.x
			// becomes -|x|. Moves of 0.0001 or less leave facing as it is.
			var offset = transform.position.x - mLastPosition.x;
			if (Mathf.Abs (offset) > 0.0001f) {
				bool faceRight = offset > 0f;
				if (faceRight != mIsFacingRight) {
					mIsFacingRight = faceRight;
					Vector3 currentScale = SelfSkeletonAnimation.transform.localScale;
					currentScale.x = Mathf.Abs (currentScale.x) * (mIsFacingRight ? 1 : -1);
					SelfSkeletonAnimation.transform.localScale = currentScale;
				}
			}
			mLastPosition = transform.position;
		}

		/// <summary>
		/// 自动移动
		/// </summary>
		/// <param name="vector3"></param>
		/// <param name="speed"></param>
		/// <returns></returns>
		public IEnumerator AutoMove (Vector3 vector3, float speed = -1f)
		{
			// A speed of 0 or less, the default -1, keeps the agent's current speed.
			if (speed > 0) {
				SelfNavMeshAgent.speed = speed;
			}
			if (!SelfNavMeshAgent.enabled) {
				SelfNavMeshAgent.enabled = true;
			}

			if (!SelfNavMeshAgent.isOnNavMesh) {
				TypeEventSystem.Global.Send<PetMoveStuckEvent> (new PetMoveStuckEvent {
					PetID = mPetData.ID,
				});
				yield break;
			}
			try {
				if (SelfNavMeshAgent.SetDestination (vector3)) {
					SetAnimation ("Walk");
					// While walking, the collider is a trigger so the pet passes through other
					// bodies; StopAutoMove restores it.
					SelfCapsuleCollider2D.isTrigger = true;
				} else {
					Debug.LogError ($"寻路失败：{vector3}");
					TypeEventSystem.Global.Send<PetMoveStuckEvent> (new PetMoveStuckEvent {
						PetID = mPetData.ID,
					});
					yield break;
				}
			} catch (System.Exception e) {
				Debug.LogError ("寻路报错了：" + e.Message);
				TypeEventSystem.Global.Send<PetMoveStuckEvent> (new PetMoveStuckEvent {
					PetID = mPetData.ID,
				});
				yield break;
			}
			// remainingDistance is only valid once the path is computed. The second wait also ends
			// if the agent is disabled elsewhere, and allows 0.3 slack: a stoppingDistance of 0.5
			// stops at 0.8.
			yield return new WaitUntil (() => !SelfNavMeshAgent.pathPending);
			yield return new WaitUntil (() => !SelfNavMeshAgent.isActiveAndEnabled || SelfNavMeshAgent.remainingDistance <= SelfNavMeshAgent.stoppingDistance + 0.3f);
			StopAutoMove ();
		}

		public void StopAutoMove ()
		{
			SelfCapsuleCollider2D.isTrigger = false;
			// isStopped is only set on an active agent.
			if (SelfNavMeshAgent.isActiveAndEnabled) {
				SelfNavMeshAgent.isStopped = true;
			}
			SelfNavMeshAgent.enabled = false;
			SetAnimation ("Idle");
		}


		public IEnumerator FadeOut ()
		{
			// Alpha starts at 1 whatever it was: after 0.5s it is 0.75. The shadow fades in
			// parallel, and the parent is hidden at the end.
			float fadeTime = 2f;
			float elapsedTime = 0f;
			Color currentColor = SelfSkeletonAnimation.Skeleton.GetColor ();
			Shadow.DOFade (0, fadeTime);
			while (elapsedTime < fadeTime) {
				elapsedTime += Time.deltaTime;
				currentColor.a = Mathf.Clamp01 (1f - elapsedTime / fadeTime);
				SelfSkeletonAnimation.Skeleton.SetColor (currentColor);
				yield return null;
			}
			currentColor.a = 0f;
			SelfSkeletonAnimation.Skeleton.SetColor (currentColor);
			transform.parent.gameObject.SetActive (false);
		}

		public IEnumerator FadeIn ()
		{
			// The parent is shown with the skeleton and shadow already at alpha 0, so nothing pops
			// in before the fade starts.
			transform.parent.gameObject.SetActive (true);
			float fadeTime = 2f;
			float elapsedTime = 0f;
			Color currentColor = SelfSkeletonAnimation.Skeleton.GetColor ();
			currentColor.a = 0;
			SelfSkeletonAnimation.Skeleton.SetColor (currentColor);
			Shadow.Alpha (0);
			Shadow.DOFade (1, fadeTime);
			while (elapsedTime < fadeTime) {
				elapsedTime += Time.deltaTime;
				currentColor.a = Mathf.Clamp01 (0f + elapsedTime / fadeTime);
				SelfSkeletonAnimation.Skeleton.SetColor (currentColor);
				yield return null;
			}
			currentColor.a = 1f;
			SelfSkeletonAnimation.Skeleton.SetColor (currentColor);
		}

		public void ShowSelectEffect (bool show)
		{
			Pin_Selected.gameObject.SetActive (show);
		}

		/// <summary>
		/// Binds this controller to the Game architecture for GetSystem, SendQuery and SendCommand
		/// calls.
		/// </summary>
		IArchitecture IBelongToArchitecture.GetArchitecture ()
		{
			return Architecture<Game>.Interface;
		}
	}
}
