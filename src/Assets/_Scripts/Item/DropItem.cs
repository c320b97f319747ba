/*
 * A world pickup tied to one inventory entry. Init looks the entry up by container ID and
 * counterfoil, shows its icon and count, and subscribes to global events that refresh the count or
 * remove the object when the entry is unregistered. Start then either plays a jump-and-spin
 * entrance or goes straight to the resting state. Only the resting state wires the trigger
 * handlers that choose a player as target. Once a target is set, Update pulls the object toward it
 * each frame; when close enough, it moves the entry into the bag and destroys itself.
 */
using cfg.item;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class DropItem : QFramework.ViewController,IController,ICanSendCommand,ICanGetSystem
    {
        public SpriteRenderer sprite_Item;
        public Text text_Count;
        public SpriteRenderer sprite_Shadow;
        public BoxCollider2D collider_Hitbox;
        public Rigidbody2D SelfRigidbody2D;
        public BoxCollider2D SelfBoxCollider2D;
        /// <summary>
        /// World position captured when the object comes to rest. The entrance callback rounds it
        /// into the entry's stored coordinates.
        /// </summary>
        private Vector3 mPosition;

        private InventoryItemData mData;

        private Transform TargetTransform;

        /// <summary>
        /// When true, a player already inside the trigger cannot start the pull through the stay
        /// callback; only a trigger enter can.
        /// </summary>
        private bool mNotPickUpOnStay;

        /// <summary>
        /// Set by Init, which runs before Start, so Start knows whether to play the entrance
        /// animation.
        /// </summary>
        private bool mIsNewOnScene;
        public void Start()
        {
            if (mIsNewOnScene)
            {
                PlayBoomOutAnimation();
            }
            else
            {
                EndBoomOutAnimation();
            }
        }

        /// <summary>
        /// Damping time for the pull. It shrinks by 10% on every pulling frame and is never
        /// restored, so the pull speeds up: after 10 frames it is about 0.1 × 0.9^10 ≈ 0.035.
        /// </summary>
        private float smoothTime = 0.1f;
        private Vector3 velocity = Vector3.zero;


        /// <summary>
        /// The pull aims half a unit above the target's pivot, and the pickup distance is measured
        /// to that same point.
        /// </summary>
        private Vector3 offset = new Vector3(0,0.5f,0);

        void Update()
        {
            PickUp();
        }

        private void OnDestroy()
        {
            mData = null;
            TargetTransform = null;
        }

        /// <summary>
        /// Must run right after instantiation, before Start, because it sets mIsNewOnScene. If the
        /// entry is missing, it logs and returns before any sprite, count or event wiring is set
        /// up.
        /// </summary>
        public void Init(string containerID, string counterfoil, bool notPickUpOnStay, bool isNewOnScene)
        {
            this.GetSystem<InventorySystem>().GetInventory(containerID, counterfoil, out mData);
            if (mData == null)
            {
                Debug.Log("掉落道具"+counterfoil+"不存在");
                return;
            }

            mIsNewOnScene = isNewOnScene;
            
            var itemData = mData.GetInfoData();
            
            sprite_Item.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
            text_Count.text = mData.Count.ToString();

            mNotPickUpOnStay = notPickUpOnStay;
            
            // Both subscriptions match events by reference to mData and are removed when this
            // GameObject is destroyed.
            TypeEventSystem.Global.Register<ContainerChangeEvent>((e) =>
            {
                if (e.ItemData == mData)
                {
                    text_Count.text = e.ItemData.Count.ToString();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<UnRegisterInventoryEvent>((e) =>
            {
                if (e.Data == mData)
                {
                    gameObject.DestroySelfGracefully();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }


        private void PickUp()
        {
            if (TargetTransform == null)
            {
                return;
            }

            // The hitbox is switched off on the first pulling frame, so the item stops taking
            // collisions while it flies to the player.
            if (collider_Hitbox.enabled)
            {
                collider_Hitbox.enabled = false;
            }

            //靠近玩家吸附
            transform.position = Vector3.SmoothDamp(transform.position, TargetTransform.position+offset, ref velocity, smoothTime);

            smoothTime *= 0.9f;

            // Within 0.2 units of the aim point the pickup completes. TargetTransform is cleared
            // first so later frames do not repeat the pickup.
            if (Vector3.Distance(transform.position, TargetTransform.position+offset) <= 0.2f)
            {
                // Plays the sound named by audio table entry 10020.
                AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10020].AudioName);
                    
                TargetTransform = null;
                
                // ID and count are read before the transfer command runs, so the event carries the
                // values from before that command.
                var id = mData.ItemID;
                var count = mData.Count;
                
                //物品进入包里
                this.SendCommand(new Command_TransferInventoryIntoBag(){ItemData = mData});

                TypeEventSystem.Global.Send(new TakeItemEvent(){ItemID = id,Count = count});
                
                gameObject.DestroySelfGracefully();
            }
        }

        private void PlayBoomOutAnimation()
        {
            // The landing point is a random offset of -1..1 units sideways and 0.1..0.5 units up.
            var to = transform.position + new Vector3(Random.Range(-1f,1f) ,Random.Range(0.1f,0.5f),0);
            
            var color = sprite_Item.color;
            
            color.a = 0f;
            sprite_Item.color = color;

            var sequence = DOTween.Sequence();

            // The jump, the fade-in from alpha 0 and three full turns (1080°) all run together for
            // one second. The callback runs only after all three have ended.
            sequence.Append(transform.DOLocalJump(to,0.5f,1,1f))
                .Join(sprite_Item.DOFade(1,1f))
                .Join(transform.DOLocalRotate(new Vector3(0f,0f,1080),1f,RotateMode.FastBeyond360).SetEase(Ease.Linear))
                .AppendCallback(() =>
                {
                    EndBoomOutAnimation();
                    
                    // EndBoomOutAnimation has just stored the resting position, so a rest at (2.6,
                    // -0.4) is saved as (3, 0).
                    mData.PositionX = Mathf.RoundToInt(mPosition.x);
                    mData.PositionY = Mathf.RoundToInt(mPosition.y);
                });
        }

        /// <summary>
        /// 不是动画播放出来的时候使用
        /// </summary>
        public void EndBoomOutAnimation()
        {
            text_Count.Show();
            sprite_Shadow.Show();
            
            // Trigger handlers are wired only here, so an item still in its entrance animation
            // cannot be targeted.
            SelfBoxCollider2D.OnTriggerEnter2DEvent((collider) =>
            {
                if (collider.tag == "Player" && TargetTransform == null)
                {
                    TargetTransform = collider.transform;
                }
            });

            SelfBoxCollider2D.OnTriggerStay2DEvent((collider) =>
            {
                if (collider.tag == "Player" && TargetTransform == null && !mNotPickUpOnStay)
                {
                    TargetTransform = collider.transform;
                }
            });
            
            mPosition = transform.position;

            sprite_Item.sortingOrder = 0;
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
