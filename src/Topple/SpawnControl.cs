/*
 * Runs the ball-spawning loop: a 50 ms repeating tick counts down a delay, picks a ball type from
 * weighted odds, launches one or two balls from the screen edges, and now and then drops a nuke or
 * energy pickup. After each spawn the picked type passes part of its weight to the next two
 * heavier types, so the mix drifts toward heavier balls, while the delay shrinks as the spawn
 * count grows. initValues must run before any tick; restart reloads it, while revive keeps the
 * current odds and counters.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

namespace Topple {

	public class SpawnControl : MonoBehaviour {
		private ParticleManager pm;
		public GameObject		cannonBall;
		public GameObject		nukeDrop;
		public GameObject		energyDrop;

		public Transform		cannonContainer;
		public Transform		dropContainer;

		public GameObject		spawnPercentageUI;
		private float			edgeX;

		private SoundManager	sm;
		private MainController	mc;

		private float[]	spawnPercentages;
		private float[]	massArray;
		private float[]	colorArray;

		private int		difficulty;

		private float	giveAwayPercentage;
		private float	giveAwaySplitPercentage;
		private float	bothSideSpawnPercentage;
		private int		minSpawnDelay;
		private int		maxSpawnDelay;
		private int		dropRateDelay;

		private int		tickCount;
		private int		spawnDelay;
		private int		spawnCountDown;
		private int		spawnCount;

		private int 	maxHeight;
		private int 	minSpeed;
		private int 	maxSpeed;
		private float	balance;

		void Start () {
			sm = GetComponent<SoundManager> ();
			pm = GetComponent<ParticleManager> ();
			mc = GetComponent<MainController> ();
			initValues (1);
			getRandomBall ();
		}

		public float getRoundTime(){
			// Ticks are 50 ms apart, so 20 ticks make one second; 300 ticks give 15.0.
			return tickCount / 20.0f;
		}

		private void initValues(int diff){
			// Camera aspect is width over height and 0.5625 is 9/16: at 16:9 deltaAspect is 1 and
			// edgeX 11.5; at 4:3 deltaAspect is about 1.333 and edgeX about 8.63, so balls spawn
			// nearer the centre on narrower screens.
			float deltaAspect = (1.0f / Camera.main.aspect) / 0.5625f;
			edgeX = 11.5f / deltaAspect;

			tickCount = 0;
			difficulty = diff;
			// Only difficulties 0, 1 and 2 set the tuning values; any other value leaves them as
			// they were. Fresh arrays are needed because spawnTick changes spawnPercentages in
			// place.
			if (diff == 0) {
				spawnPercentages = new float[] {1.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f};
				giveAwayPercentage = 0.11f;
				giveAwaySplitPercentage = 0.6f;
				minSpawnDelay = 15;
				maxSpawnDelay = 60;
				maxHeight = 0;
				minSpeed = 5;
				maxSpeed = 5;
				bothSideSpawnPercentage = 0.0f;
				dropRateDelay = 100;
			} else if (diff == 1) {
				spawnPercentages = new float[] {0.5f, 0.25f, 0.125f, 0.125f, 0.0f, 0.0f};
				giveAwayPercentage = 0.13f;
				giveAwaySplitPercentage = 0.55f;
				minSpawnDelay = 14;
				maxSpawnDelay = 50;
				maxHeight = 1;
				minSpeed = 7;
				maxSpeed = 9;
				bothSideSpawnPercentage = 0.0f;
				dropRateDelay = 80;
			} else if (diff == 2) {
				spawnPercentages = new float[] {0.4f, 0.3f, 0.2f, 0.1f, 0.0f, 0.0f};
				giveAwayPercentage = 0.15f;
				giveAwaySplitPercentage = 0.5f;
				minSpawnDelay = 16;
				maxSpawnDelay = 48;
				maxHeight = 2;
				minSpeed = 10;
				maxSpeed = 12;
				bothSideSpawnPercentage = 0.3f;
				dropRateDelay = 60;
			}
			
			massArray = new float[]{2f, 4f, 6f, 8f, 10f, 12f};
			// Hue in degrees per ball type, divided by 360 in spawnBall; mass grows with the
			// index, so higher types are heavier.
			colorArray = new float[]{118f, 187f, 59f, 20f, 0f, 256f};

			spawnCount = 0;
			spawnDelay = maxSpawnDelay;
			spawnCountDown = spawnDelay;
		}

		public void restart(int diff){
			initValues (diff);

			//Destroy the spawned balls and drops
			for(int i=1; i<cannonContainer.childCount; i++){
				// Starting at index 1 keeps child 0 of cannonContainer; Destroy takes effect after
				// the frame, so childCount stays fixed while the loop runs.
				Destroy (cannonContainer.GetChild (i).gameObject);
			}
			// Starting at 2 keeps the first two children of dropContainer.
			for(int i=2; i<dropContainer.childCount; i++){
				Destroy (dropContainer.GetChild (i).gameObject);
			}

			getRandomBall ();
			startSpawning ();
		}

		/// <summary>
		/// Clears the field like restart but skips initValues, so the drifted odds, tickCount and
		/// spawnCount carry over.
		/// </summary>
		public void revive(){
			for(int i=1; i<cannonContainer.childCount; i++){
				Destroy (cannonContainer.GetChild (i).gameObject);
			}
			for(int i=2; i<dropContainer.childCount; i++){
				Destroy (dropContainer.GetChild (i).gameObject);
			}

			getRandomBall ();
			startSpawning ();
		}

		private string printArray(float[] arr){
			string str = string.Empty;
			foreach (float f in arr) {
				str += f + ",";
			}

			return str;
		}

		private void updateSpawnUI(float[] perc){
			// perc holds 7 cumulative bounds, so 6 bars: child i is placed at bound i times 600
			// and sized to the gap up to bound i+1; a weight of 0.25 gives a bar 150 wide.
			for (int i = 0; i < perc.Length - 1; i++) {
				RectTransform trans = (RectTransform)spawnPercentageUI.transform.GetChild (i);
				trans.localPosition = new Vector3 (perc[i]*600, trans.localPosition.y, trans.localPosition.z);
				trans.sizeDelta = new Vector2 ((perc[i + 1] - perc[i]) * 600, trans.sizeDelta.y);
			}
		}

		private int getRandomBall(){
			// Difficulty 1 weights {0.5, 0.25, 0.125, 0.125, 0, 0} become bounds {0, 0.5, 0.75,
			// 0.875, 1, 1, 1}; a roll of 0.8 falls in [0.75, 0.875] and returns type 2.
			float[] spawnPercentagesWithCommulative = new float[spawnPercentages.Length + 1];
			spawnPercentagesWithCommulative [0] = 0.0f;

			for (int i = 1; i < spawnPercentagesWithCommulative.Length; i++) {
				spawnPercentagesWithCommulative [i] = spawnPercentagesWithCommulative [i - 1] + spawnPercentages [i - 1];
			}

			updateSpawnUI (spawnPercentagesWithCommulative);

			float randomFloat = UnityEngine.Random.Range (0.0f, 1.0f);

			for (int i = 0; i < spawnPercentagesWithCommulative.Length - 1; i++) {
				// Both ends are inclusive, so a roll on a shared bound takes the lower index; a
				// roll above the last bound reaches the throw below.
				if(randomFloat >= spawnPercentagesWithCommulative[i] && randomFloat <= spawnPercentagesWithCommulative[i+1]){
					return i;
				}
			}

			throw new Exception ();
		}

		public void startSpawning(){
			InvokeRepeating ("spawnTick", 0, 0.05f); //50ms cycle time
		}

		public void stopSpawning(){
			CancelInvoke ("spawnTick");
		}

		private void spawnTick(){
			tickCount++;
			spawnCountDown--;

			if (spawnCountDown <= 0) {
				//Send a ball
				//Give away the probability, weighted between next 2 balls
				int ball = getRandomBall ();
				bool isLeft = UnityEngine.Random.Range(0, 2) == 0;

				if (UnityEngine.Random.Range (0.0f, 1.0f) < bothSideSpawnPercentage) {
					spawnBall (ball, isLeft, 0.0f);

					int ball2 = getRandomBall ();
					// A second ball of the same type is replaced: types 0 to 2 pick from the three
					// above (type 2 gives 3 to 5), types 3 to 5 from the three below (type 5 gives
					// 2 to 4), as the int Range excludes its upper end.
					if (ball == ball2) {
						if (ball <= 2) {
							ball2 = UnityEngine.Random.Range (ball + 1, ball + 4);
						} else {
							ball2 = UnityEngine.Random.Range (ball - 3, ball);
						}
					}
					spawnBall (ball2, !isLeft, 0.4f);
				} else {
					spawnBall (ball, isLeft, 0.0f);
				}

				// Only the first ball's type gives weight away, and the total is kept. At
				// difficulty 1, type 0 at 0.5 gives 0.065: it falls to 0.435, type 1 gains
				// 0.03575, type 2 gains 0.02925. A share with no type beyond the end returns to
				// the picked type, so type 5 keeps all its weight.
				float amount = spawnPercentages [ball]*giveAwayPercentage;

				spawnPercentages [ball] -= amount;

				if (ball + 1 < spawnPercentages.Length) {
					spawnPercentages [ball + 1] += amount * giveAwaySplitPercentage;
				} else {
					spawnPercentages [ball] += amount * giveAwaySplitPercentage;
				}

				if(ball + 2 < spawnPercentages.Length){
					spawnPercentages [ball + 2] += amount * (1.0f - giveAwaySplitPercentage);
				} else {
					spawnPercentages [ball] += amount * (1.0f - giveAwaySplitPercentage);
				}


				// Falls linearly from maxSpawnDelay to minSpawnDelay over the first 100 balls; at
				// difficulty 1 after 50 balls it is 50 - (int)(0.5 * 36) = 32 ticks, 1.6 s. A
				// two-sided spawn counts as two balls.
				spawnDelay = Mathf.Max (maxSpawnDelay - (int)(spawnCount / 100.0f * (maxSpawnDelay - minSpawnDelay)), minSpawnDelay);

				spawnCountDown = spawnDelay;
			}

			// Every dropRateDelay ticks after the first period there is a 70% chance of a drop,
			// 40% of them nukes; at difficulty 2 the first check is at tick 120.
			if(tickCount > dropRateDelay && tickCount%dropRateDelay == 0 && UnityEngine.Random.Range(0.0f, 1.0f) < 0.7f){
				spawnDrop(UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f ? "nuke" : "energy");
			}
		}

		/// <summary>
		/// Height ranges over 1 to maxHeight + 1 and speed over minSpeed to maxSpeed, both
		/// inclusive since the int Range excludes its upper end; spawnCount rises here, before the
		/// coroutine's delay.
		/// </summary>
		private void spawnBall (int type, bool leftSide, float delay){
			Color ballcolor = UnityEngine.Color.HSVToRGB (colorArray [type] / 360, 1, 1);
			float ballmass = massArray [type];

			//Random height-based
			int ballheight = UnityEngine.Random.Range (0, maxHeight + 1) + 1;

			//Random speed
			int ballspeed = UnityEngine.Random.Range(minSpeed, maxSpeed + 1);

			spawnCount++;

			StartCoroutine (spawnBall (leftSide, ballheight, ballmass, ballspeed, ballcolor, delay));
		}


		void FixedUpdate(){
		}

		public bool nukeAll(){
			int childCount = cannonContainer.childCount;
			// Child 0 is kept, so a single child means nothing to destroy and the call returns
			// false.
			if (childCount <= 1) return false;

			for(int i=1; i<childCount; i++){
				GameObject child = cannonContainer.GetChild (i).gameObject;
				Rigidbody rbody = child.GetComponent<Rigidbody>();

				pm.create ("destroy", 10f, child.transform.localPosition, 
					Quaternion.Euler(-90f, 0f, 0f),
					child.GetComponent<Renderer> ().material.color);

				Destroy (child);
				// Destroy is deferred to the end of the frame, so the rigidbody's mass and
				// velocity are still readable for the score.
				mc.addScore(rbody.mass*rbody.velocity.magnitude);
			}

			return true;
		}

		private IEnumerator spawnBall(bool isLeft, int height, float mass, float speed, Color ballcolor, float delay){
			if (delay != 0.0f) {
				yield return new WaitForSeconds (delay);
			}
			int sign = isLeft ? -1 : 1;

			GameObject newball = Instantiate (cannonBall);
			newball.gameObject.SetActive (true);
			// sign is -1 for the left edge; the ball sits at that edge, is turned to face inward,
			// and after the wait is pushed toward the centre.
			newball.transform.localPosition = new Vector3 (sign * edgeX, height, 0);
			newball.transform.Rotate (new Vector3 (0, -sign * 90, 0));
			newball.transform.parent = cannonContainer;
			newball.GetComponent<Renderer> ().material.color = ballcolor;
			newball.GetComponent<Renderer> ().material.SetColor ("_MainTexColor", ballcolor);

			pm.create ("spawn", 5f, newball.transform.localPosition, 
				Quaternion.Euler(-45f, -sign * 90, 0f), ballcolor);

			yield return new WaitForSeconds (1.0f);


			// The ball may be destroyed during the 1 s wait, for example by nukeAll, restart or
			// revive, and Unity's null check then skips the launch.
			if (newball != null) {
				newball.GetComponent<Rigidbody> ().AddForce (new Vector3 (-sign * speed, 0, 0), ForceMode.Impulse);
				newball.GetComponent<Rigidbody> ().mass = mass;
				newball.GetComponent<CollisionDetection> ().height = height;
				sm.playOnce ("spawn", 0.4f);
			}
		}

		public void spawnDrop(string type){
			GameObject drop = null;
			if (type.Equals ("nuke")) {
				drop = Instantiate (nukeDrop);
			} else if (type.Equals ("energy")) {
				drop = Instantiate (energyDrop);
			}

			// An unknown type leaves drop null and nothing happens; a created pickup appears at a
			// random x from -5 to 5 at height 10 and is destroyed after 10 s if still present.
			if (drop != null) {
				drop.gameObject.SetActive (true);
				drop.transform.localPosition = new Vector3 (UnityEngine.Random.Range(-5f, 5f), 10, 0);
				drop.transform.parent = dropContainer;
				Destroy (drop, 10.0f);
			}
		}
	}

}
