/*
 * Handles battle encounters with the same step-based chance as the grass area, but without the
 * grass mask and without closing the escape menu. The player's step event is subscribed on entry
 * and unsubscribed on exit, and the step count resets on exit and after each battle. Steps are
 * ignored during the first second after Start.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using QFramework;

namespace Torvibex
{
	public class Env_Trigger_Encounter_HideBattle : ViewController, IController
	{
		public int EnemyEncounterConfigID;
		public float BaseProbability = 0.08f;
		public float StepIncrement = 0.03f;
		public float MaxProbability = 0.5f;

		private int mCurrentSteps = 0;
		private bool mInGrassArea = false;

		public PolygonCollider2D SelfPolygonCollider2D;
		
		private void Start()
		{
			// Cooldown starts once in Start and is counted down by Update over one second.
			mCoolingDown = true;
			SelfPolygonCollider2D.OnTriggerEnter2DEvent(other =>
			{
				if (other.CompareTag("Player"))
				{
					mInGrassArea = true;
					Player.Instance.PlayerState.OnValidStep += HandleStep;
				}
			});

			SelfPolygonCollider2D.OnTriggerExit2DEvent(other =>
			{
				if (other.CompareTag("Player"))
				{
					mInGrassArea = false;
					mCurrentSteps = 0;
					Player.Instance.PlayerState.OnValidStep -= HandleStep;
				}
			});
		}
		
		private bool mCoolingDown;
		private float mCoolingDownTime = 1f;
		
		void Update()
		{
			if (mCoolingDown)
			{
				mCoolingDownTime -= Time.deltaTime;
				
				if (mCoolingDownTime < 0f)
				{
					mCoolingDown = false;
				}
			}
		}
		
		private void HandleStep()
		{
			if (!mInGrassArea || mCoolingDown) return;
			
			// Example with the defaults and a change value of 0: the third step gives min(0.08 + 3
			// × 0.03, 0.5) = 0.17. A change value of 0.5 raises the base term to 0.12.
			mCurrentSteps++;
			
			// 动态计算概率
			float probability = Mathf.Min(BaseProbability * (1 + this.GetModel<PlayerModel>().PlayerEncounterBattleChangeValue)+ (mCurrentSteps * StepIncrement), MaxProbability);
			
			// 概率判定
			if (UnityEngine.Random.value < probability)
			{
				mCurrentSteps = 0;
				this.SendCommand<Command_EnterBattle>(new Command_EnterBattle() { BattleID = EnemyEncounterConfigID});
			}
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
