/*
 * Makes an NPC speak lines on its own while On is set. A countdown periodically loads every line
 * of one dialogue table entry into a queue. A separate wait timer pops one queued line at a time
 * and passes its localized text to NPC.Talk. Both timers run independently in Update, so a refill
 * can arrive while earlier lines are still queued.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    //npc的自言自语
    public class NPCSoliloquy : MonoBehaviour
    {
        public int DialogueID;
        public NPC NPC;
        public bool On;

        private float mTalkCountDown;
        private Queue<string> TextQueue = new Queue<string>();

        void Start()
        {
            // Unity's integer Range excludes the upper bound, so the first refill comes after 5 to
            // 9 whole seconds.
            mTalkCountDown = Random.Range(5, 10);
        }
        
        private float mWaitTime = 2f;
        
        void Update()
        {
            if (On == false)
            {
                return;
            }
            if (mTalkCountDown > 0f)
            {
                mTalkCountDown -= Time.deltaTime;
            }
            else
            {
                // With DialogueID 0 the countdown stays at or below zero, so this check repeats
                // every frame without enqueuing anything.
                if (DialogueID != 0)
                {
                    mTalkCountDown = Random.Range(10, 20);
                    var dataController = Game.Interface.GetModel<ConfigModel>();
                    var tables = dataController.GetTable();
                    // The lookup expects DialogueID to exist as a key in the dialogue table.
                    var dialogueData = tables.TBDialogue.DataMap[DialogueID];
                    var contents = dialogueData.Contents;
                    foreach (var content in contents)
                    {
                        TextQueue.Enqueue(content);
                    }
                }
            }

            if (mWaitTime > 0f)
            {
                mWaitTime -= Time.deltaTime;
            }
            else
            {
                if (TextQueue.Count > 0)
                {
                    // Each line stays up at least 4 seconds before the next is popped. The very
                    // first line can appear after only the initial 2-second wait.
                    mWaitTime = 4f;
                    var content = TextQueue.Dequeue();
                    NPC.Talk(StringExtensions.Localized(content));
                }
            }
        }
    }
}
