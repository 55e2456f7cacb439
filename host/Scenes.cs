// The host's scene layouts: one JSON file per scene in Scenes/ (the objects and components that
// scene's scripts use, with their inspector fields set), built when the game loads the scene.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		static string Folder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scenes"); } }

		public static void Install()
		{
			// The game's scripts, which the layouts name.
			System.Reflection.Assembly.Load("Game");
			EnginePlayer.SceneNames = Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();
			EnginePlayer.SceneBuilder = name => {
				string file = Path.Combine(Folder, name + ".json");
				if (!File.Exists(file))
					return false;
				EnginePlayer.BuildLayout(File.ReadAllText(file));
				return true;
			};
		}
	}
}
