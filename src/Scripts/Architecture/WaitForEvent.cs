/*
 * A coroutine yield that keeps waiting until Continue is called with a key equal to Keyword. Once
 * released, it stays released.
 */
using UnityEngine;

namespace Torvibex
{
    public class WaitForEvent : CustomYieldInstruction
    {
        bool IsCompleted = false;

        public string Keyword;

        public void Continue(string key)
        {
            if (Keyword == key)
            {
                IsCompleted = true;
            }
        }

        public override bool keepWaiting
        {
            get { return !IsCompleted; }
        }
    }
}
