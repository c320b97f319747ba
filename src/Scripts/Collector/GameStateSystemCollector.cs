/*
 * Flattens the player model's four typed state dictionaries (bool, int, string and float) into
 * parallel key and value lists, and restores them. Collect and Apply handle each dictionary on its
 * own, in the same fixed order. The i-th key always pairs with the i-th value of the same type.
 * CopyFrom takes all eight list references from another collector of this type and ignores any
 * other collector type.
 */
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    public class GameStateSystemCollector : CollectorBase
    {
        PlayerModel mPlayerModel;
        /// <summary>
        /// Each key list and its value list share indexes and must stay the same length, because
        /// Apply reads the value list at every key index.
        /// </summary>
        public List<string> mBoolStatesKey = new List<string>();
        public List<bool> mBoolStatesValue = new List<bool>();
        public List<string> mIntStatesKey = new List<string>();
        public List<int> mIntStatesValue = new List<int>();
        public List<string> mStringStatesKey = new List<string>();
        public List<string> mStringStatesValue = new List<string>();
        public List<string> mFloatStatesKey = new List<string>();
        public List<float> mFloatStatesValue = new List<float>();
        public GameStateSystemCollector(PlayerModel playerModel)
        {
            mPlayerModel = playerModel;
        }

        /// <summary>
        /// Each pair of lists is cleared first, so calling Collect again replaces the lists instead
        /// of appending to them. For example, flags {A:true, B:false} give keys [A, B] and values
        /// [true, false], in the order the dictionary enumerates them.
        /// </summary>
        public override void Collect()
        {
            mBoolStatesKey.Clear();
            mBoolStatesValue.Clear();
            foreach (var item in mPlayerModel.BoolStates)
            {
                mBoolStatesKey.Add(item.Key);
                mBoolStatesValue.Add(item.Value);
            }
            mIntStatesKey.Clear();
            mIntStatesValue.Clear();
            foreach (var item in mPlayerModel.IntStates)
            {
                mIntStatesKey.Add(item.Key);
                mIntStatesValue.Add(item.Value);
            }
            mStringStatesKey.Clear();
            mStringStatesValue.Clear();
            foreach (var item in mPlayerModel.StringStates)
            {
                mStringStatesKey.Add(item.Key);
                mStringStatesValue.Add(item.Value);
            }
            mFloatStatesKey.Clear();
            mFloatStatesValue.Clear();
            foreach (var item in mPlayerModel.FloatStates)
            {
                mFloatStatesKey.Add(item.Key);
                mFloatStatesValue.Add(item.Value);
            }
        }

        /// <summary>
        /// Each model dictionary is cleared before it is refilled, so any state missing from the
        /// lists is dropped. A duplicate key makes Add throw partway through, and the dictionaries
        /// that come later are left as they were.
        /// </summary>
        public override void Apply()
        {
            mPlayerModel.BoolStates.Clear();
            for (int i = 0; i < mBoolStatesKey.Count; i++)
            {
                mPlayerModel.BoolStates.Add(mBoolStatesKey[i], mBoolStatesValue[i]);
            }
            mPlayerModel.IntStates.Clear();
            for (int i = 0; i < mIntStatesKey.Count; i++)
            {
                mPlayerModel.IntStates.Add(mIntStatesKey[i], mIntStatesValue[i]);
            }
            mPlayerModel.StringStates.Clear();
            for (int i = 0; i < mStringStatesKey.Count; i++)
            {
                mPlayerModel.StringStates.Add(mStringStatesKey[i], mStringStatesValue[i]);
            }
            mPlayerModel.FloatStates.Clear();
            for (int i = 0; i < mFloatStatesKey.Count; i++)
            {
                mPlayerModel.FloatStates.Add(mFloatStatesKey[i], mFloatStatesValue[i]);
            }
        }

        /// <summary>
        /// The lists are shared, not copied. A later Collect on either collector clears and refills
        /// the same list objects for both of them.
        /// </summary>
        public override void CopyFrom(CollectorBase source)
        {
            var target = source as GameStateSystemCollector;
            if (target != null)
            {
                mBoolStatesKey = target.mBoolStatesKey;
                mBoolStatesValue = target.mBoolStatesValue;
                mIntStatesKey = target.mIntStatesKey;
                mIntStatesValue = target.mIntStatesValue;
                mStringStatesKey = target.mStringStatesKey;
                mStringStatesValue = target.mStringStatesValue;
                mFloatStatesKey = target.mFloatStatesKey;
                mFloatStatesValue = target.mFloatStatesValue;
            }
        }
    }
}
