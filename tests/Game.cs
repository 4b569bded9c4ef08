using System.IO;
using System.Reflection;
using Topple;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the example's scene on a fresh, empty data folder.
public abstract class Game {
	protected readonly Scene scene;
	protected readonly string dataFolder = Directory.CreateTempSubdirectory("topple").FullName;

	protected Game() {
		Application.persistentDataPath = dataFolder;
		scene = Scene.Build();
		scene.Frame();
	}

	protected Topple.Environment env => scene.script.GetComponent<Topple.Environment>();

	protected static T Field<T>(object target, string name) =>
		(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
