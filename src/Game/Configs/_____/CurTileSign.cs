/*
 * Marks the tile under the player's cursor and lets a building there be picked up, carried and put
 * down again. A collision with an object tagged "Buildings" makes it the Target, and
 * TargetMoveUpdate then toggles between picking it up and putting it down. Picking up parents the
 * building under MovePin and saves its parent, build state and position in the three private
 * fields. Putting it down restores the parent and state, but only if the building's CheckBuild
 * passes. ResetTarget instead returns both the building and the marker to the saved position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using QFramework;

namespace Torvibex
{
	public class CurTileSign : ViewController, IController
	{
		/// <summary>
		/// Building the marker currently sits on. It is set by the first colliding building and
		/// cleared only when that same object leaves.
		/// </summary>
		public GameObject Target = null;

		private Vector3 mPositiom;
		private BuildState mBuildState;
		private Transform mParent = null;

		public Transform Square;
		public Transform Arrow;
		public Transform MovePin;
		public BoxCollider2D SelfBoxCollider2D;

		private void OnCollisionEnter2D(Collision2D collision)
		{
			if(collision.gameObject.tag != "Buildings")
				return;
			// While a target is held, other buildings that overlap the marker are ignored, so the
			// target never switches mid-overlap.
			if(Target != null)
				return;

			Target = collision.gameObject;

			Square.Hide();
			// Stops the bobbing tween before pinning the arrow at its rest pose, so the tween
			// cannot move the arrow afterwards.
			Arrow.transform.DOKill();
			Arrow.transform.localPosition = new Vector3(0.5f,0.75f,0);

			if(collision.gameObject.tag == "Buildings")
				Target.GetComponent<ICanBuiding>().ShowOccupiedArea(true,Color.white);
		}
		
		private void OnCollisionExit2D(Collision2D collision)
		{
			if(collision.gameObject.tag != "Buildings")
				return;
			// Exits from buildings other than the current target change nothing.
			if(Target != collision.gameObject)
				return;
			if(collision.gameObject.tag == "Buildings")
				Target.GetComponent<ICanBuiding>().ShowOccupiedArea(false,Color.white);

			Target = null;
			Square.Show();
			Arrow.transform.localPosition = new Vector3(0.5f,0.75f,0);
			// Bobs the arrow's local Y between 0.75 and 1 over one second each way; a loop count
			// of -1 repeats it forever.
			Arrow.transform.DOLocalMoveY(1,1).SetLoops(-1,LoopType.Yoyo);
		} 

		private void Start()
		{
			Arrow.transform.localPosition = new Vector3(0.5f,0.75f,0);
			Arrow.transform.DOLocalMoveY(1,1).SetLoops(-1,LoopType.Yoyo);
		}
		
		private void OnDestroy()
		{
			// Kills the arrow's tweens so they do not keep running on a destroyed transform.
			Arrow.transform.DOKill();
		}
		
		public void TargetMoveUpdate()
		{
			if(!HasPickUp())
			{
				PickUpTarget();
			}
			else
			{
				PutDownTarget();
			}
		}

		public bool HasTarget()
		{
			return Target != null;
		}

		public bool HasPickUp()
		{
			// Counts as held only while the target is parented directly under MovePin.
			return Target != null && Target.transform.parent == MovePin;
		}

		public void PickUpTarget()
		{
			if(Target == null)
				return;
			
			// Keeps the original parent so that PutDownTarget and ResetTarget can reattach the
			// building.
			mParent = Target.transform.parent;
			Target.transform.SetParent(MovePin);
			Square.Hide();
			Arrow.Hide();

			if(Target.tag == "Buildings")
			{
				// 更换层数,跟角色同层
				this.gameObject.layer = 2;

				// 更换Building状态为Preview
				mBuildState = Target.GetComponent<ICanBuiding>().GetBuildFsm().CurrentStateId;
				// Saved position is used only by ResetTarget; PutDownTarget leaves placement to
				// UpdatePosition.
				mPositiom = Target.transform.position;
				Target.GetComponent<ICanBuiding>().GetBuildFsm().ChangeState(BuildState.Preview);
			}
		}

		public void PutDownTarget()
		{
			if(Target == null)
				return;
			
			// If CheckBuild fails, the building stays attached to MovePin and only the failure
			// sound plays.
			if(Target.tag == "Buildings" && Target.GetComponent<ICanBuiding>().CheckBuild())
			{
				// 改变层数
				this.gameObject.layer = 1;
				Square.Show();
				Arrow.Show();

				// 更改Building状态
				Target.GetComponent<ICanBuiding>().GetBuildFsm().ChangeState(mBuildState);
				Target.transform.SetParent(mParent);
				// Called after reparenting, so the building recalculates its position under its
				// original parent.
				Target.GetComponent<ICanBuiding>().UpdatePosition();
				mPositiom = Vector3.zero;
				// Preview serves as the cleared value of the saved state until the next pick-up.
				mBuildState = BuildState.Preview;
				mParent = null;
				AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10023].AudioName);// 放置建筑音效
			}
			else
			{
				AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10026].AudioName);// 放置建筑失败音效
			}
		}

		/// <summary>
		/// Cancels a carry without any CheckBuild, restoring the state, parent and position saved
		/// at pick-up. It does nothing unless a target is currently held.
		/// </summary>
		public void ResetTarget()
		{
			if(Target == null)
				return;
			if(!HasPickUp())
				return;
			if(Target.tag == "Buildings")
			{
				// 改变层数
				this.gameObject.layer = 1;
				Square.Show();
				Arrow.Show();

				// 更改Building状态
				Target.GetComponent<ICanBuiding>().GetBuildFsm().ChangeState(mBuildState);
				Target.transform.SetParent(mParent);
				Target.transform.position = mPositiom;
				gameObject.transform.position = mPositiom;
				mPositiom = Vector3.zero;
				mBuildState = BuildState.Preview;
				mParent = null;
			}
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
