/*
 * Places a grid-snapped placement indicator next to the player and turns its tinted scope red
 * whenever anything on layer 11 overlaps the covered area. InitializeIndicator must run first,
 * because it captures the player transform, the footprint, the grid and the option configs that
 * every later call reads. Each Update recomputes the target cell, mCurIndicatorPosition, from the
 * player's position and last horizontal facing, then recolours the scope. LateUpdate eases the
 * real transform toward that cell. The ICanInteract methods look up the config for their option
 * and invoke its callback with the indicator's own GameObject, and only while mHasHide is false.
 */
using DG.Tweening;
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    public class PlotSelector : ViewController, ICanInteract, IController
	{
		private bool mHasHide = false;

		private Transform mPlayer;
		private Vector2 mLastPlayerPosition;
		private Vector2 mCurIndicatorPosition;
		private Vector2 mOccupiedAreaSzie;
		private Vector2 mGridSzie;

		public Vector2 CurIndicatorPosition => mCurIndicatorPosition;

		// 平滑输出参数
		float smoothTime = 0.05f; // 平滑时间
		Vector3 velocity = Vector3.zero; // 用于SmoothDamp的速度变量

		private List<InteractionOptionBuildConfig> mInteractionOptions;

		private Color mIndicatorColor = Color.white;
		private bool mLastPlayerDirectionIsRight = true;

		public SpriteRenderer sr_Scope;
		public InteractTrigger InteractFocus;

#region Life Circle
		public PlotSelector InitializeIndicator(Vector2 size, Vector2 gridSzie, List<InteractionOptionBuildConfig> configs)
		{
			mPlayer = Player.Instance.transform;
			sr_Scope.color = mIndicatorColor;
			mLastPlayerPosition = mPlayer.position;
			mInteractionOptions = configs;
			mGridSzie = gridSzie;

			UpdateIndicatorSize(size.x, size.y);
			// Passing true snaps the transform straight onto the first cell, so the indicator does
			// not glide there from wherever it was spawned.
			UpdateIndicatorPosition(true);
			return this;
		}

		private void UpdateIndicatorPosition(bool setPosition = false)
		{
			// 检查mPlayer是否被Destroy（Unity对象的destroyed状态）
			if (mPlayer == null)
			{
				return;
			}

			// Facing comes from the movement since the previous call. Standing still or moving
			// purely vertically gives a normalized x of about 0, which falls under the 0.01
			// threshold, so the last facing is kept.
			Vector2 playerMoveDirection = mPlayer.position - (Vector3)mLastPlayerPosition;
			if (Mathf.Abs(playerMoveDirection.normalized.x) > 0.01f)
			{
				mLastPlayerDirectionIsRight = playerMoveDirection.normalized.x > 0;
			}

			// The transform is the bottom-left corner of the area. Facing right puts the left edge
			// at the player, facing left shifts it one width back, and both drop it half a height.
			// Example: size (2,1), grid (1,1), player at (3.4,5.2) facing left gives (1.4,4.7),
			// which snaps to (1,5).
			mCurIndicatorPosition = AlignToGrid(((Vector2)mPlayer.position) + new Vector2(mLastPlayerDirectionIsRight ? 0 : -sr_Scope.size.x, -sr_Scope.size.y / 2));

			if (setPosition)
			{
				transform.position = mCurIndicatorPosition;
			}

			mLastPlayerPosition = mPlayer.position;
		}

		// 更新图片大小
		private void UpdateIndicatorSize(float width, float height)
		{
			// 设置图片的新大小
			mOccupiedAreaSzie = new Vector2(width, height);
			InteractFocus.transform.localScale = new Vector3(width, height, 1);
			// Children are offset by half the size so the sprite and focus trigger fill the area
			// that extends up and right from the transform's corner.
			InteractFocus.transform.localPosition = mOccupiedAreaSzie * 0.5f;
			sr_Scope.size = mOccupiedAreaSzie;
			sr_Scope.transform.localPosition = mOccupiedAreaSzie * 0.5f;
		}

		// 对齐到网格节点
		private Vector2 AlignToGrid(Vector2 position)
		{
			// 计算最近的网格节点
			float snappedX = Mathf.Round(position.x / mGridSzie.x) * mGridSzie.x;
			// Rounds to the nearest multiple of each grid component, for example 4.7 with grid 1
			// becomes 5. Each grid component must be nonzero or the result is NaN.
			float snappedY = Mathf.Round(position.y / mGridSzie.y) * mGridSzie.y;

			return new Vector2(snappedX, snappedY);
		}

		private void SetColor(Color color) 
		{
			sr_Scope.color = color;
		}

		public bool CheckOccupiedArea()
		{
			// The box is centred on the area and shrunk to 90% so that colliders only touching the
			// cell edges are not counted. The method returns true when nothing on layer 11
			// overlaps.
			return Physics2D.OverlapBox((Vector2)transform.position + mOccupiedAreaSzie * 0.5f, mOccupiedAreaSzie * 0.9f, 0, 1 << 11) == null;
		}

		void Start() { }

		private void Update()
		{
			UpdateIndicatorPosition();
			SetColor(CheckOccupiedArea() ? Color.white : Color.red);
		}

		void LateUpdate()
		{
			// The velocity field carries SmoothDamp's state between frames. The transform lags the
			// snapped cell by roughly smoothTime, 0.05s.
			transform.position = Vector3.SmoothDamp(transform.position, mCurIndicatorPosition, ref velocity, smoothTime);
		}

		private void OnDestroy()
		{
		}
#endregion

#region ICanInteract
		public List<InteractTips> GetInteractType()
		{
			// Existing tips are cleared first, so the panel shows exactly one tip per configured
			// option.
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			List<InteractTips> tips = new List<InteractTips>();
			foreach (InteractionOptionBuildConfig config in mInteractionOptions)
			{
				tips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(config.InteractionOptions, config.Icon, config.TipStr, config.NeedTime));
			}
			// The layout is rebuilt at once so the tip list has its final size in the same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return tips;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == interactionOption);
			// An empty string means no config exists for that option.
			return interactionOptionBuildConfig == null ? "" : interactionOptionBuildConfig.AnimationName;
		}

		public void Cancel(GameObject gameObject)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == InteractionOptions.Cancel);
			if(interactionOptionBuildConfig != null && !mHasHide) 
			{ 
				// The callback receives this indicator's GameObject, not the caller passed in as a
				// parameter.
				interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
			}
		}

		public void Collect(GameObject gameObject)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == InteractionOptions.Collect);
			if (interactionOptionBuildConfig != null && !mHasHide)
			{
				interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
			}
		}

		public void Details(GameObject gameObject)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == InteractionOptions.Details);
			if (interactionOptionBuildConfig != null && !mHasHide)
			{
				interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
			}
		}

		public void Interact(GameObject gameObject)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == InteractionOptions.Interact);
			if (interactionOptionBuildConfig != null && !mHasHide)
			{
				interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
			}
		}

		public void SwitchInteractEffect(bool on, InteractTrigger trigger) { }

		public void Work(GameObject gameObject)
		{
			InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => d.InteractionOptions == InteractionOptions.Work);
			if (interactionOptionBuildConfig != null && !mHasHide)
			{
				interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
			}
		}
#endregion

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
