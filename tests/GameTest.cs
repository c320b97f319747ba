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
