using System;
using System.IO;
using System.Linq;
using System.Reflection;
using com.tallaza.soundsfx;
using Topple;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the example's scene on a fresh, empty data folder and drives it as a player does.
public abstract class Game {
	protected Scene scene;
	protected readonly string dataFolder = Directory.CreateTempSubdirectory("topple").FullName;

	protected Game() => Relaunch();

	// Starts the program again on the same data folder; beforeStart runs before the first frame.
	protected void Relaunch(Action beforeStart = null) {
		Application.persistentDataPath = dataFolder;
		scene = Scene.Build();
		beforeStart?.Invoke();
		scene.Frame();
	}

	protected Topple.Environment env => scene.script.GetComponent<Topple.Environment>();
	protected SoundManager sm => scene.script.GetComponent<SoundManager>();
	protected AdManager am => scene.script.GetComponent<AdManager>();
	protected string seen => scene.Show();
	protected Transform pivot => scene.tower.transform.GetChild(0);
	protected float angle => pivot.localEulerAngles.z > 180 ? pivot.localEulerAngles.z - 360 : pivot.localEulerAngles.z;
	protected int balls => scene.cannonContainer.childCount - 1;
	protected float realScore => Field<float>(scene.mc, "realScore");
	protected bool played(string line) => SoundSFX.played.Contains(line);

	protected void Tap(string button) => Assert.True(scene.Tap(button), button + " can't be seen");

	protected void Play(string level = "easyBtn") {
		Tap("playBtn");
		Tap(level);
	}

	protected void Until(Func<bool> done, float seconds = 60) {
		for (int frames = (int)(seconds / PlayerLoop.frameTime); !done() && frames > 0; frames--) scene.Frame();
		Assert.True(done(), "not within " + seconds + " s");
	}

	// Holds the tower upright while the game runs, as a perfect player would.
	protected void KeepUpright(float seconds) {
		for (int frames = (int)(seconds / PlayerLoop.frameTime); frames > 0; frames--) {
			pivot.localEulerAngles = Vector3.zero;
			scene.Frame();
		}
	}

	protected void Lose() {
		scene.Touch("right");
		Until(() => seen.Contains("(endGamePanel)"), 10);
		scene.Touch("off");
	}

	// Stops the cannon and clears the air, then tilts the tower by that angle with that much energy.
	protected void Knock(float degrees, float energy) {
		scene.sc.stopSpawning();
		for (int i = 1; i < scene.cannonContainer.childCount; i++) UnityEngine.Object.Destroy(scene.cannonContainer.GetChild(i).gameObject);
		pivot.localEulerAngles = new Vector3(0, 0, degrees);
		SetField(scene.mc, "energyAmount", energy);
		scene.Frame();
	}

	// What the program prints while it does that.
	protected static string Printed(Action action) {
		var output = new StringWriter();
		TextWriter standard = Console.Out;
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(standard);
		}
		return output.ToString();
	}

	protected static string[] Children(Transform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name).ToArray();

	protected static T Field<T>(object target, string name) =>
		(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

	protected static void SetField(object target, string name, object value) =>
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
