/*
 * Runs a hide-and-seek pet that flees between preset spots. Start restores the saved spot index
 * and places the pet there. A trigger on this object calls RunAway when the player enters, unless
 * a pet travelling with the player has the Dark element. RunAway advances the index cyclically and
 * plays a DOTween sequence: it locks the player, moves the pet, saves the new index and shows a
 * player remark, then unlocks. The saved index keeps the pet at its last spot across loads.
 */
using System.Collections.Generic;
using cfg.pet;
using DG.Tweening;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    //捉迷藏
    public class HideAndSeek : MonoBehaviour
    {
        public GameObject HideGameObject;
        public List<Vector3> HidePosition;

        private int mCurHideIndex;
        private Collider2D mCollider;
        private Pet mPet;

        void Start()
        {
            // Defaults to 0 when no index has been saved. The value read must be a valid index
            // into HidePosition.
            mCurHideIndex = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>()
            {
                Key = ConfigModel.Flag_PlayerModel_PlotSequenceRecord + "_HideAndSeekIndex",
                DefaultValue = 0,
            });
            mPet = HideGameObject.GetComponentInChildren<Pet>();
            mPet.Position(HidePosition[mCurHideIndex]);
            
            mCollider = GetComponent<Collider2D>();
            mCollider.OnTriggerEnter2DEvent((c) =>
            {
                if (c.tag == "Player")
                {
                    
                    var model = Game.Interface.GetSystem<PetSystem>();

                    model.GetAllPetData(LocationStatus.WithPlayer, "", "", out var petDatas);

                    List<PetData> pet_DatasSelect = petDatas;

                    List<Element> pet_Element = new List<Element>();
                    foreach (var petData in pet_DatasSelect)
                    {
                        List<Element> pet_Elements;
                        petData.GetElement(out pet_Elements);
                        pet_Element.AddRange(pet_Elements);
                    }

                    
                    // The elements of all accompanying pets are pooled, so a single Dark element
                    // among them keeps the pet from fleeing.
                    if (pet_Element.Contains(Element.Dark))
                    {
                        return;
                    }
                    
                    RunAway();
                    
                }
                    
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }
        
        void Update()
        {
            
        }

        private void RunAway()
        {
            mCurHideIndex += 1;
            // Wraps around: with three positions, index 2 advances to 3 and is then reset to 0.
            if (mCurHideIndex >= HidePosition.Count)
            {
                mCurHideIndex = 0;
            }
            // Timeline: lock and react at 0s, start moving and save at 0.5s, player remark at
            // 1.5s, unlock at 3.5s.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                Player.Instance.LockPlayer(true);
                mPet.SetAnimation("Idle", true);
                mPet.PlayEmojiAnimation("Emoji_HaiPa");
            });
            mySequence.AppendInterval(0.5f);
            
            mySequence.AppendCallback(() =>
            {
                StartCoroutine(mPet.AutoMove(HidePosition[mCurHideIndex]));
                
                // Saved under the plot-sequence flag group with the same key Start reads, so the
                // pet reappears at this spot next time.
                Game.Interface.SendCommand(new Command_SetGameStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_PlotSequenceRecord,
                    Key = ConfigModel.Flag_PlayerModel_PlotSequenceRecord + "_HideAndSeekIndex",
                    DefaultValue = mCurHideIndex,
                });
            });
            mySequence.AppendInterval(1f);
            mySequence.AppendCallback(() =>
            {
                Player.Instance.PlayerAnimation.Talk(StringExtensions.Localized("它好像被我吓跑了。。。"),true);
            });
            mySequence.AppendInterval(2f);
            mySequence.OnComplete((() =>
            {
                Player.Instance.LockPlayer(false);
            }));
        }
    }
}
