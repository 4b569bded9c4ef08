/*
 * Plays game audio two ways: short effects go to an Android Java plugin, addressed by integer ids
 * that the plugin returns as each file loads, while the repeating "up" sound and the background
 * music use Unity AudioSources added to this object. Start must run before any other call, since
 * it creates the plugin object, loads the effects and adds the sources. Sound and music settings
 * are read from Environment when an effect starts and, for music, on every frame.
 */
using UnityEngine;

namespace Topple {
	public class SoundManager : MonoBehaviour {
		private AndroidJavaClass			unityActivityClass;
		private AndroidJavaObject			activityObj;
		private AndroidJavaObject			soundsfx;

		private AudioSource					audioSource;
		private AudioSource					dedicatedAS;
		private AudioSource					bgmAS;

		private Environment env;

		public AudioClip					spawnAC;
		public AudioClip					brokenAC;
		public AudioClip					lostAC;
		public AudioClip					nukeAC;
		public AudioClip					unableAC;
		public AudioClip					pickUpAC;
		public AudioClip					clickAC;
		public AudioClip					upAC;
		public AudioClip					buyAC;

		public AudioClip[]					bgmACs;
		private int							bgmIdx;

		/// <summary>
		/// Ids returned by the plugin's load call; playOnce(string) picks one of them by name.
		/// </summary>
		private int							spawnID, brokenID, lostID, nukeID, unableID, pickUpID, clickID, upID, buyID;

		public void playOnce(int soundId, float vol){
			soundsfx.Call ("playOnce", soundId, vol);
		}

		public int loadSound(string soundName){
			return soundsfx.Call<int> ("load", soundName);
		}

		/// <summary>
		/// Creates the Java SoundSFX object bound to the current Unity activity; loadSound and
		/// playOnce(int, float) call into it, so this must run first.
		/// </summary>
		public void initPlugin(){
			unityActivityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			activityObj = unityActivityClass.GetStatic<AndroidJavaObject> ("currentActivity");
			soundsfx = new AndroidJavaObject ("com.tallaza.soundsfx.SoundSFX", activityObj);
		}

		void Start () {
			initPlugin ();

			env = GetComponent<Environment> ();
			spawnID = loadSound ("Resources/Sounds/spawn.ogg");
			brokenID = loadSound ("Resources/Sounds/smash 2.ogg");
			lostID = loadSound ("Resources/Sounds/explosion.mp3");
			nukeID = loadSound ("Resources/Sounds/explosion.mp3");
			unableID = loadSound ("Resources/Sounds/unable.mp3");
			pickUpID = loadSound ("Resources/Sounds/pick up.mp3");
			clickID = loadSound ("Resources/Sounds/click.mp3");
			upID = loadSound ("Resources/Sounds/stabilize.mp3");
			buyID = loadSound ("Resources/Sounds/buy.ogg");

			audioSource = gameObject.AddComponent<AudioSource> ();
			dedicatedAS = gameObject.AddComponent<AudioSource> ();
			bgmAS = gameObject.AddComponent<AudioSource> ();
			// bgmIdx is still 0 here, so playback starts with the first track; bgmACs needs at
			// least one clip.
			bgmAS.clip = bgmACs [bgmIdx];
			// Looping is off so that Update sees the track end and moves on to the next one.
			bgmAS.loop = false;
			playBGM ();
		}

		void Update(){
			bgmAS.volume = env.musicOn ? 0.7f : 0f;

			if (!bgmAS.isPlaying) {
				// Wraps to the first clip after the last; with three clips, index 2 goes to 0.
				// Only isPlaying is checked, so after stopBGM the next track starts on the
				// following frame.
				bgmIdx = (bgmIdx + 1)%bgmACs.Length;
				bgmAS.clip = bgmACs [bgmIdx];
				bgmAS.Play ();
			}
		}

		public void playBGM(){
			bgmAS.Play ();
		}

		public void stopBGM(){
			bgmAS.Stop ();
		}

		public void playOnce(string name, float volume = 1f){
			int soundId = -1;
			AudioClip clip = null;

			if (name.Equals ("spawn")) {
				soundId = spawnID;
				clip = spawnAC;
			} else if (name.Equals ("hit")) {
				soundId = brokenID;
				clip = brokenAC;
			} else if (name.Equals ("lost")) {
				soundId = lostID;
				clip = lostAC;
			} else if (name.Equals ("nuke")) {
				soundId = nukeID;
				clip = nukeAC;
			} else if (name.Equals ("unable")) {
				soundId = unableID;
				clip = unableAC;
			} else if (name.Equals ("click")) {
				soundId = clickID;
				clip = clickAC;
			} else if (name.Equals ("pick up")) {
				soundId = pickUpID;
				clip = pickUpAC;
			} else if (name.Equals ("buy")) {
				soundId = buyID;
				clip = buyAC;
			}

			// An unmatched name leaves the id at -1; with sound off the call still goes out, at
			// volume 0.
			playOnce (soundId, env.soundOn ? volume : 0f);
		}

		public void play(string name, float volume = 1f){
			AudioClip clip = null;

			if (name.Equals ("up")) {
				clip = upAC;
			}

			// A call while the dedicated source is playing is ignored, so the sound is not
			// restarted; names other than "up" set a null clip.
			if (dedicatedAS != null && !dedicatedAS.isPlaying) {
				dedicatedAS.clip = clip;
				dedicatedAS.volume = env.soundOn ? volume : 0f; //Will depend on sound setting
				dedicatedAS.Play ();
			}
		}

		public void stop(){
			if (dedicatedAS != null) {
				dedicatedAS.Stop ();
			}
		}
	}
}
