using System;
using System.IO;
using QFramework;
using Torvibex;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torvibex.Tests
{
    /// <summary>Each test: a fresh engine, architecture, event system and save folder; frames stepped as the host does.</summary>
    public abstract class GameTest : IDisposable
    {
        protected const float Dt = 1f / 30f;
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "torvibex-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(SaveFolder);
            Engine.Reset();
            Application.persistentDataPath = SaveFolder;
            Game.ResetArchitecture();
            TypeEventSystem.Global.Clear();
        }

        protected static T Model<T>() where T : class, IModel => Game.Interface.GetModel<T>();
        protected static T System<T>() where T : class, ISystem => Game.Interface.GetSystem<T>();

        /// <summary>The first scene as the host makes it: GameRoot (DontDestroyOnLoad) with the Pointer under it; the title opens.</summary>
        protected static void StartGame()
        {
            var root = new GameObject("GameRoot");
            UnityEngine.Object.Instantiate(PrefabFactory.Get("Pointer"), root.transform);
            root.AddComponent<GameRoot>();
            Frames(1f);
        }

        /// <summary>From the title: New game, a name, Start; the CG plays and the player wakes in the room.</summary>
        protected static void NewGame(string name = "Alice")
        {
            StartGame();
            Click(UIKit.GetPanel<UIHomePanel>().btn_NewGame);
            UIKit.GetPanel<UINewCharacterPanel>().if_PlayerName.text = name;
            Click(UIKit.GetPanel<UINewCharacterPanel>().btn_Start);
            Frames(8f);
        }

        /// <summary>The save files once the game's background save task has written them (it runs beside the frames).</summary>
        protected string[] SaveFiles(int atLeast = 1)
        {
            var dir = Path.Combine(SaveFolder, "Saves");
            string[] files = null;
            global::System.Threading.SpinWait.SpinUntil(() => (files = Directory.Exists(dir) ? Directory.GetFiles(dir, "save_*.dat") : new string[0]).Length >= atLeast, 10000);
            return files;
        }

        protected static void Click(Component target, int button = 0)
        {
            UnityEngine.EventSystems.HostPointer.Click(target.gameObject, button);
            Frames(0.2f);
        }

        protected static void Frames(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / Dt)); i < n; i++) Engine.Step(Dt);
        }

        public void Dispose()
        {
            Engine.Reset();
            Game.ResetArchitecture();
            TypeEventSystem.Global.Clear();
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }
    }
}
