/*
 * Sets up a placed decoration object. On Start it builds its list of interaction options and sizes
 * its trigger collider, occupied-area sprite and that sprite's collider from the decoration's size
 * config. The interaction system then asks it for tips, animation names and highlight toggling,
 * and calls the per-option methods. Each of those methods looks up the matching option and runs
 * its callback. Only a Cancel option is added; its callback returns the decoration through
 * Command_GetDecorationBack and destroys the object. DecorationData must be assigned before Start
 * runs, since Start reads its size config.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    public  class DecorationItem : ViewController,ICanInteract
    {
        public DecorationData DecorationData;
        /// <summary>
        /// Holds the same width and height that Start applies to the colliders and the sprite.
        /// </summary>
        private Vector2 mOccupiedAreaSzie;
        public Transform InteractTrigger;
        public SpriteRenderer OccupiedArea;
        /// <summary>
        /// Built in Start, so every lookup below relies on Start having run first.
        /// </summary>
        private List<InteractionOptionBuildConfig> mInteractionOptions;
        public AudioSource SoundEffect;
        public Transform Facade_Pin;
        public HighlightEffect SelfHighlightEffect;
       
        void Start()
        {
            mInteractionOptions = new List<InteractionOptionBuildConfig>();

            // The Cancel tip shows a 2-second need time and plays the "Work" animation; its
            // callback sends the data back before it removes the object.
            mInteractionOptions.Add(new InteractionOptionBuildConfig() { InteractionOptions = InteractionOptions.Cancel, Icon = ConfigModel.InteractTipsIcon_Cancel, AnimationName = "Work", TipStr = "收回".Localized(), NeedTime = 2f,
                    CallBack = go =>
                    {
                        this.SendCommand(new Command_GetDecorationBack() { DecorationData = DecorationData });
                        gameObject.DestroySelfGracefully();
                    } });
            // Width and Height come from the size config picked by VariantIndex, so each variant
            // has its own footprint; for example, a 2 by 1 variant gives a 2 by 1 trigger, sprite
            // and sprite collider.
            float width = DecorationData.GetDecorationInfoData().SizeConfigs[DecorationData.VariantIndex].Width;
            float height = DecorationData.GetDecorationInfoData().SizeConfigs[DecorationData.VariantIndex].Height;
            mOccupiedAreaSzie = new Vector2(((float)width), ((float)height));
            InteractTrigger.GetComponent<BoxCollider2D>().size = new Vector2(((float)width), ((float)height));
            OccupiedArea.size = new Vector2(((float)width), ((float)height));
            OccupiedArea.GetComponent<BoxCollider2D>().size= new Vector2(((float)width), ((float)height));
        }



        public List<InteractTips> GetInteractType()
        {
            // Clears tips left by whatever was targeted before, so only this decoration's tips are
            // listed.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> mCurInteractTips = new List<InteractTips>();
            foreach (var item in mInteractionOptions)
            {
                mCurInteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(item.InteractionOptions, item.Icon, item.TipStr, item.NeedTime));
            }
            // Forces the tip list layout to recalculate now, so the new tips are positioned in the
            // same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return mCurInteractTips;
        }

        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            // Returns the animation of the first option with the matching enum value, or an empty
            // string when there is none.
            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == interactionOption; });

            if (interactionOptionBuildConfig == null)
            {
                return "";
            }
            else
            {
                return interactionOptionBuildConfig.AnimationName;
            }

        }

        /// <summary>
        /// The trigger argument is not used; the highlight follows only the on flag.
        /// </summary>
        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            SelfHighlightEffect.ShowEffect(on);
        }




        /// <summary>
        /// Each of these five methods invokes the matching option's callback with this decoration's
        /// own GameObject, not the one passed in. Since only Cancel is configured, the other four
        /// find nothing and do nothing.
        /// </summary>
        public void Cancel(GameObject gameObject)
        {
            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == InteractionOptions.Cancel; });
            if (interactionOptionBuildConfig != null)
            {
                interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
            }
        }
        public void Collect(GameObject gameObject)
        {
            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == InteractionOptions.Collect; });
            if (interactionOptionBuildConfig != null)
            {
                interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
            }
        }
        public void Details(GameObject gameObject)
        {
            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == InteractionOptions.Details; });
            if (interactionOptionBuildConfig != null)
            {
                interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
            }
        }
        public void Interact(GameObject gameObject)
        {
            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == InteractionOptions.Interact; });
            if (interactionOptionBuildConfig != null)
            {
                interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
            }
        }
        public void Work(GameObject gameObject)
        {

            InteractionOptionBuildConfig interactionOptionBuildConfig = mInteractionOptions.Find(d => { return d.InteractionOptions == InteractionOptions.Work; });
            if (interactionOptionBuildConfig != null)
            {
                interactionOptionBuildConfig.CallBack.Invoke(this.gameObject);
            }
        }

        public IArchitecture GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
