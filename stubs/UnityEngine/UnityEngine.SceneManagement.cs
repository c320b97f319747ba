// Stand-in for UnityEngine.SceneManagement: scenes are not written; loading one unloads the previous scene's objects after a frame, written from the game's calls.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		private static Scene sActive = new Scene { name = "Main" };
		private static int sGeneration;

		static SceneManager()
		{
			Engine.Resetting += () => { sActive = new Scene { name = "Main" }; sGeneration++; };
		}

		public static Scene GetActiveScene() => sActive;

		/// <summary>Completes at the next frame: the previous scene's roots (not DontDestroyOnLoad) are destroyed, then `completed` fires.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var operation = new AsyncOperation();
			int generation = sGeneration;
			System.Action load = null;
			load = () =>
			{
				Engine.PreUpdate -= load;
				if (generation != sGeneration) return;
				Engine.UnloadScene();
				sActive = new Scene { name = sceneName };
				operation.Complete();
			};
			Engine.PreUpdate += load;
			return operation;
		}
	}
}
