// Stand-ins for the Java classes that SoundManager reaches through the Java bridge, by the same full
// names: the engine's Android player, and the native sound plug-in (a device, not rebuilt). The plug-in
// gives each loaded sound a new id; playing one prints a line naming the sound and the volume, and
// keeps it in `played`.
using System;
using System.Collections.Generic;
using System.IO;

namespace com.unity3d.player {
	public class UnityPlayer {
		public static readonly UnityPlayer currentActivity = new UnityPlayer();
	}
}

namespace com.tallaza.soundsfx {
	public class SoundSFX {
		public static readonly List<string> played = new List<string>();
		readonly List<string> sounds = new List<string>();

		public SoundSFX(object activity) { }

		public int load(string path) {
			sounds.Add(path);
			return sounds.Count - 1;
		}

		public void playOnce(int soundId, float volume) {
			string line = "sound: " + (soundId >= 0 && soundId < sounds.Count ? Path.GetFileNameWithoutExtension(sounds[soundId]) : "none") + " at volume " + volume;
			played.Add(line);
			Console.WriteLine(line);
		}
	}
}
