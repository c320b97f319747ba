/*
 * Swaps a closed sprite for an open one while the Player or a Pet stands in the trigger.
 * mDoorSwitch records the shown state so the sprites change only on a transition, not on every
 * stay callback.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class Door : ViewController
    {

        private bool mDoorSwitch;

        public Transform sp_Close;
        public Transform sp_Open;
        void Start()
        {
            mDoorSwitch = false;

            sp_Close.Show();
            sp_Open.Hide();
        }

        void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.tag == "Player" || collision.tag == "Pet")
            {
                if (mDoorSwitch == false)
                {
                    mDoorSwitch = true;
                    sp_Close.Hide();
                    sp_Open.Show();
                }

            }

        }

        /// <summary>
        /// One tagged collider leaving closes the door even if another is still inside; that one's
        /// next stay callback reopens it.
        /// </summary>
        void OnTriggerExit2D(Collider2D collision)
        {

            if (collision.tag == "Player" || collision.tag == "Pet")
            {
                if (mDoorSwitch == true)
                {
                    mDoorSwitch = false;
                    sp_Close.Show();
                    sp_Open.Hide();
                }

            }
        }
    }
}
