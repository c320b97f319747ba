/*
 * Fills a pet card. Init resolves the pet by ID through PetSystem and sets its icon, gender icon
 * and level once. Update then refreshes the mood text every frame from the same PetData until
 * OnDestroy drops the reference. If the ID has no data, Init returns early and the card stays
 * blank.
 */
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using cfg.pet;

namespace Torvibex
{
    public class PetWorkInfo : ViewController, IController
    {
        public Image img_PetIcon;
        public Image img_GenderIcon;
        public Text text_Level;
        public Text text_San;

        PetData mPetData;

        public void Init(string petID)
        {
            this.GetSystem<PetSystem>().GetPetData(petID, out var petData);
            if (petData == null) { return; }
            mPetData = petData;
            img_PetIcon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(petData.GetInfoData().Icon);
            // Gender 0 picks sprite suffix 1; any other value picks 2.
            img_GenderIcon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(petData.Gender == 0 ? 1 : 2)}");//1男2女
            text_Level.text = $"LV.{petData.Level}";
        }

        void Update()
        {
            if (mPetData != null)
            {
                text_San.Show();
                // Mood and its maximum are rounded for display, e.g. 37.6 of 100 shows "38/100".
                text_San.text = $"{Mathf.RoundToInt(mPetData.CurrentMood)}/{Mathf.RoundToInt(mPetData.GetMoodMax())}";
            }
        }

        void OnDestroy()
        {
            mPetData = null;
        }

        IArchitecture IBelongToArchitecture.GetArchitecture() { return Architecture<Game>.Interface; }
    }
}
