/*
 * Describes a serializable condition that is set up as data and evaluated by IsMet against live
 * game state. IsMet dispatches on Type to a check that queries the game architecture for a state
 * flag, quest data, the current time range or the weekday. Composite conditions recurse into
 * SubConditions.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
	[Serializable]
	public class GameCondition
	{
		public enum ComparisonOperator
		{
			Equal,
			NotEqual,
			GreaterThan,
			LessThan,
			GreaterOrEqual,
			LessOrEqual,
		}

		public enum CompositeOperator
		{
			AND,
			OR,
			NOT,
		}

		public enum ConditionType
		{
			BoolState,
			IntState,
			StringState,
			FloatState,
			Composite,
			QuestState,
			TimeRangeState,
			DateState_Weekday,
		}

		public ConditionType Type;
		public string StateKey;
		public bool BoolValue = true;
		/// <summary>
		/// Also used as the comparison operator by the float and weekday checks.
		/// </summary>
		public ComparisonOperator IntComparison = ComparisonOperator.GreaterOrEqual;
		public int IntValue;
		public string StringValue;
		public float FloatValue;
		public int QuestStateValue;
		public TimeRange TimeRangeValue;
		public List<GameCondition> SubConditions;
		public CompositeOperator ConditionCompositeOperator;

		public bool IsMet()
		{
			switch (Type)
			{
				case ConditionType.BoolState:
					return CheckBoolState();
				case ConditionType.IntState:
					return CheckIntState();
				case ConditionType.StringState:
					return CheckStringState();
				case ConditionType.FloatState:
					return CheckFloatState();
				case ConditionType.Composite:
					return CheckComposite();
				case ConditionType.QuestState:
					return CheckQuestState();
				case ConditionType.TimeRangeState:
					return CheckTimeRangeState();
				case ConditionType.DateState_Weekday:
					return CheckDateState_Weekday();
				default:
					// A Type without a case counts as met.
					return true;
			}
		}

		private bool CheckBoolState()
		{
			// Compares the stored bool flag for StateKey with BoolValue, so BoolValue false means
			// "flag is false".
			return Game.Interface.SendQuery<bool>(new Query_GetGameStateFlag<bool>() { Key = StateKey }) == BoolValue;
		}

		private bool CheckIntState()
		{
			int value = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>() { Key = StateKey });
			switch (IntComparison)
			{
				case ComparisonOperator.Equal:
					return value == IntValue;
				case ComparisonOperator.NotEqual:
					return value != IntValue;
				case ComparisonOperator.GreaterThan:
					return value > IntValue;
				case ComparisonOperator.LessThan:
					return value < IntValue;
				case ComparisonOperator.GreaterOrEqual:
					return value >= IntValue;
				case ComparisonOperator.LessOrEqual:
					return value <= IntValue;
				default:
					return false;
			}
		}

		private bool CheckStringState()
		{
			// String equality is ordinal and case-sensitive.
			return Game.Interface.SendQuery<string>(new Query_GetGameStateFlag<string>() { Key = StateKey }) == StringValue;
		}

		private bool CheckFloatState()
		{
			float value = Game.Interface.SendQuery<float>(new Query_GetGameStateFlag<float>() { Key = StateKey });
			switch (IntComparison)
			{
				case ComparisonOperator.Equal:
					return value == FloatValue;
				case ComparisonOperator.NotEqual:
					return value != FloatValue;
				case ComparisonOperator.GreaterThan:
					return value > FloatValue;
				case ComparisonOperator.LessThan:
					return value < FloatValue;
				case ComparisonOperator.GreaterOrEqual:
					return value >= FloatValue;
				case ComparisonOperator.LessOrEqual:
					return value <= FloatValue;
				default:
					return false;
			}
		}

		private bool CheckComposite()
		{
			// An empty or null list of subconditions counts as met, whatever the operator.
			if (SubConditions == null || SubConditions.Count == 0)
				return true;

			switch (ConditionCompositeOperator)
			{
				case CompositeOperator.AND:
					// AND stops at the first failing subcondition, and OR stops at the first
					// passing one.
					foreach (var condition in SubConditions)
					{
						if (!condition.IsMet())
							return false;
					}
					return true;
				case CompositeOperator.OR:
					foreach (var condition in SubConditions)
					{
						if (condition.IsMet())
							return true;
					}
					return false;
				// Any operator other than AND or OR returns false.
				default:
					return false;
			}
		}

		private bool CheckQuestState()
		{
			// If a quest record exists, its Status must equal QuestStateValue. Otherwise a quest
			// that can be accepted counts as state 1, and any other quest counts as state 0.
			QuestData questData = Game.Interface.SendQuery<QuestData>(new Query_QuestData() { QuestID = StateKey });
			if (questData != null)
				return questData.Status == QuestStateValue;

			// StateKey must parse as an integer here, or int.Parse throws a FormatException.
			if (Game.Interface.SendQuery<bool>(new Query_CanAcceptQuest() { QuestID = int.Parse(StateKey) }))
				return QuestStateValue == 1;

			return QuestStateValue == 0;
		}

		private bool CheckTimeRangeState()
		{
			TimeRange timeRange = Game.Interface.SendQuery<TimeRange>(new Query_CurrentTimeRange());
			// Passes when TimeRangeValue's flags include the current range, so one condition can
			// cover several ranges.
			return TimeRangeValue.HasFlag(timeRange);
		}

		private bool CheckDateState_Weekday()
		{
			// Compares the current weekday number with IntValue using IntComparison.
			int weekday = Game.Interface.SendQuery<int>(new Query_CurrentWeekday());
			switch (IntComparison)
			{
				case ComparisonOperator.Equal:
					return weekday == IntValue;
				case ComparisonOperator.NotEqual:
					return weekday != IntValue;
				case ComparisonOperator.GreaterThan:
					return weekday > IntValue;
				case ComparisonOperator.LessThan:
					return weekday < IntValue;
				case ComparisonOperator.GreaterOrEqual:
					return weekday >= IntValue;
				case ComparisonOperator.LessOrEqual:
					return weekday <= IntValue;
				default:
					return false;
			}
		}
	}
}
