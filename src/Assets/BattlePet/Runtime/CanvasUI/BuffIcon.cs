/*
 * Fills a buff icon widget: it takes the icon sprite by name from the icon atlas and an up or down
 * arrow from the common UI atlas, and it reports Game.Interface as its architecture.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using QFramework;

namespace Torvibex
{
    public class BuffIcon : ViewController, IController
    {
        public Image img_Icon;
        public Image img_Arrow;

        public void Init(string spriteName, bool isUpBuff)
        {
            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(spriteName);
            img_Arrow.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(isUpBuff ? "UI_Common_JianTouTiSheng" : "UI_Common_JianTouXiaJiang");
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
