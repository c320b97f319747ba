/*
 * Boots the game from a persistent scene object. Start checks Steam, keeps the object across scene
 * loads, initializes the resource kit and preloads the sprite atlases, sets up the pointer, and
 * asks for the Home scene. It then applies frame pacing and the saved resolution. Update opens a
 * debug console panel on F1 when OpenTest is set, and quitting the app shuts Steam down.
 */
using QFramework;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
    public class GameRoot : ViewController
    {
        private void Start()
        {
            //Steam未开启不启动游戏
            if (SteamAPI.Init())
            {
                // The restart check runs only when SteamAPI.Init succeeds. If Steam reports that
                // the app must be relaunched through the client, the app quits and the rest of
                // Start is skipped. When Init fails, startup carries on as normal.
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(0u)))
                {
                    Application.Quit();
                    return;
                }
            }

            DontDestroyOnLoad(gameObject);
            
            // ResKit has to be initialized before ResLoader.Allocate below can load anything.
            ResKit.Init();

            // 提前Load所有Sprite图集
            {
                // Each atlas loads synchronously on this frame, so Start does not move on until
                // every load call has returned.
                ResLoader loader = ResLoader.Allocate();
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("Effect");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("Icon");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_BeiJing");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_ChangKu");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_ChongWu");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_Common");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_DiTu");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_Emoji");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_HuanZhuang");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_JianZao");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_KaiShi");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_Other");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_Pad");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_RenWu");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_ShangDian");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_TuJian");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("UI_XueFen");
                loader.LoadSync<UnityEngine.U2D.SpriteAtlas>("World");
            }

            // 初始化 鼠标指针
            Pointer.Instance.Init();

            Game.Interface.SendCommand(new Command_ChangeScene()
            {
                NextSceneName = "Home"
            });

            Application.targetFrameRate = 60;
            // With vSyncCount at 1, frames are paced to each display refresh, and Unity uses this
            // setting in place of targetFrameRate while it is non-zero.
            QualitySettings.vSyncCount = 1;

            //分辨率刷新
            ConfigModel configModel = Game.Interface.GetModel<ConfigModel>();
            // FullScreen is stored as an int, and any non-zero value selects full screen.
            Screen.SetResolution(configModel.ResolutionsWidth, configModel.ResolutionsHeight, configModel.FullScreen != 0);
        }

        public bool OpenTest;
        private void Update()
        {
            // Keyboard.current is null when no keyboard is present, so the check avoids a null
            // access. OpenTest is a public field and can be toggled in the Inspector.
            if (OpenTest && Keyboard.current != null && Keyboard.current.f1Key.wasPressedThisFrame)
            {
                UIKit.ClosePanel<UIEscMenuPanel>();
                UIKit.OpenPanel<UIControlConsolePanel>();
            }
        }

        private void OnApplicationQuit()
        {
            SteamAPI.Shutdown();
        }
    }
}
