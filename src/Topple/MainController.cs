/*
 * Runs the game's screens, input and round lifecycle on one GameObject whose sibling components
 * handle spawning, particles, ads, saved settings, background, sound and purchases. Start wires
 * every button to a handler, and those handlers move between the start, level-select,
 * settings/pause, in-game and end panels through showPanel. A round begins in startGame, which
 * resets state via restart, starts the tutorial coroutine and enters gameState 1. While in that
 * state, Update reads input and animates the score, FixedUpdate tilts and optionally straightens
 * the tower, and LateUpdate's detectLose ends the round. Other components report progress back
 * through the public methods addScore, isNewCollision, addEnergy, addNuke and revive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Topple {
	public class MainController : MonoBehaviour {
		public Button nukeBtn;
		public Button stabilizeBtn;
		public Button restartBtn;
		public Button playBtn;
		public Button settingsBtn;
		public Button saveBtn;
		public Button soundToggleBtn;
		public Button musicToggleBtn;
		public Button controlBtn;
		public Button reviveButton;
		public Button pauseGameBtn;
		public Button exitGameBtn;
		public Button easyBtn;
		public Button mediumBtn;
		public Button hardBtn;
		public Button buyBtn;
		public Button PPBtn;
		public Button TCBtn;

		public Canvas canvas;
		public GameObject background;

		public Image energyBar;
		public Text nukeCountLabel;
		public Text scoreLabel;
		public Text endScoreLabel;
		public Text highScoreLabel;
		public Text endHighScoreLabel;
		public Text newRecordLabel;
		public Text goldLabel;
		public Text messageLabel;
		public Text goldLabelLevelSelect;
		public Text versionLabel;

		public Text highScoreLabelE;
		public Text highScoreLabelM;
		public Text highScoreLabelH;

		public Image startGamePanel;
		public Image inGamePanel;
		public Image endGamePanel;
		public Image settingsPanel;
		public Image tutorialTouchPanel;
		public Image tutorialAccPanel;
		public Image tutorialBoostPanel;
		public Image levelSelectPanel;

		/// <summary>
		/// Child 0 of the tower is the pivot; restart and revive put each child i at local position
		/// (0, i, 0), so block height equals its child index.
		/// </summary>
		public GameObject tower;

		/// <summary>
		/// Rotating this child tilts the whole tower; both player input and stabilizing act on it
		/// in FixedUpdate.
		/// </summary>
		private GameObject pivot;

		private SpawnControl sc;
		private ParticleManager pm;
		private AdManager am;
		private Environment env;
		private BackgroundManager bm;
		private SoundManager sm;
		private IAPManager iapManager;

		/// <summary>
		/// Kept so detectLose can stop the tutorial when a round ends early; null when no tutorial
		/// is running.
		/// </summary>
		private System.Collections.IEnumerator runningTutorial;
		private int numTicksToAnimateScore;
		/// <summary>
		/// score is the displayed value, which climbs toward realScore by scoreStep each frame;
		/// realScore is the amount actually earned.
		/// </summary>
		private float score;
		private float realScore;
		private float scoreStep;
		/// <summary>
		/// Steering input in the range -1 to 1 that handleInput writes and FixedUpdate reads.
		/// </summary>
		private float horizontalMovement;

		private bool isStabilizing;
		private int gameState; // 0 for not started, 1 for started, 2 for ended, 3 for paused
		private int nukeCount;
		private int maxNukeCount;

		/// <summary>
		/// True once the single revive of a round is used, or on a forced exit; the end panel hides
		/// the revive button while it is set.
		/// </summary>
		private bool isRevived;

		/// <summary>
		/// Spent one unit per degree of stabilizing correction and capped at maxEnergyAmount.
		/// </summary>
		private float energyAmount;
		private float maxEnergyAmount;

		/// <summary>
		/// Ids already counted this round; only initValues clears it.
		/// </summary>
		private System.Collections.Generic.List<int> collidedObjects;

		/// <summary>
		/// Set by the exit button so detectLose ends the round even while the tower is still
		/// standing.
		/// </summary>
		private bool forceExit;
		private int difficulty;
		/// <summary>
		/// Indexed by difficulty: 0 gives 1x, 1 gives 1.5x, 2 gives 2x points.
		/// </summary>
		private float[] scoreMult;

		private void Start () {
			pm = GetComponent<ParticleManager> ();
			env = GetComponent<Environment> ();
			sc = GetComponent<SpawnControl> ();
			am = GetComponent<AdManager> ();
			bm = GetComponent<BackgroundManager> ();
			sm = GetComponent<SoundManager> ();
			iapManager = GetComponent<IAPManager> ();
			// Must run before the first showPanel and before any handler reads counters or pivot.
			initValues ();
			showPanel ("start");

			// A nuke is only used up when nukeAll reports success; with no nukes, or outside play,
			// the button just plays the refusal sound.
			nukeBtn.onClick.AddListener (delegate {
				if (nukeCount > 0 && gameState == 1) {
					bool success = GetComponent<SpawnControl> ().nukeAll ();
					if (success) {
						nukeCount--;
						sm.playOnce ("lost", 0.3f);
					} else {
						sm.playOnce ("unable");
					}
				} else {
					sm.playOnce ("unable");
				}
			});

			stabilizeBtn.onClick.AddListener (delegate {
				if (isStabilizing) {
					unStabilize ();
				} else {
					stabilize ();
				}
			});

			restartBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				// The value passed grows with difficulty: 0 gives round time x1, 2 gives x1.67.
				am.showBetweenLevelAd(sc.getRoundTime() * (difficulty / 3f + 1f));
				showPanel ("start");
			});

			playBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				showPanel ("level");
			});

			easyBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				difficulty = 0;
				startGame();
			});

			mediumBtn.onClick.AddListener (delegate {
				// A locked level is bought here instead of started; on success the level panel is
				// redrawn so the button shows its playable label.
				if (env.isMediumLocked) {
					bool success = env.unlockLevel(1);
					if (success) {
						showPanel ("level");
						sm.playOnce ("buy");
					} else {
						showPopup("You don't have enough gold");
						sm.playOnce ("unable");
					}
				} else {
					sm.playOnce ("click");
					difficulty = 1;
					startGame();
				}
			});

			hardBtn.onClick.AddListener (delegate {
				if (env.isHardLocked) {
					bool success = env.unlockLevel(2);
					if (success) {
						showPanel ("level");
						sm.playOnce ("buy");
					} else {
						showPopup("You don't have enough gold");
						sm.playOnce ("unable");
					}
				} else {
					sm.playOnce ("click");
					difficulty = 2;
					startGame();
				}
			});

			settingsBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				showPanel ("settings");	
			});

			pauseGameBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				showPanel ("pause");
				pauseGame ();
			});

			// The same button reads "Resume" in pause mode, where it returns to play; from
			// settings it goes back to the start screen. Settings are saved either way.
			saveBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				if (gameState == 3) {
					// resume if game is paused
					resumeGame ();
					showPanel("ingame");
				} else {
					showPanel ("start");
				}
				env.save ();
			});

			soundToggleBtn.onClick.AddListener (delegate {
				env.toggleSound ();
				sm.playOnce ("click");
				soundToggleBtn.GetComponentInChildren<Text> ().text = env.soundOn ? "ON" : "OFF";
			});

			musicToggleBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				env.toggleMusic ();
				musicToggleBtn.GetComponentInChildren<Text> ().text = env.musicOn ? "ON" : "OFF";
				if (env.musicOn) sm.stopBGM ();
			});


			controlBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				env.toggleControl ();
				controlBtn.GetComponentInChildren<Text> ().text = env.controlType == 2 ? "Accelerometer" : "Touchscreen";
			});

			reviveButton.onClick.AddListener (delegate {
				sm.playOnce ("click");
				bool success = am.showReviveVideo ();
				if (!success) {
					showPopup ("Unable to show video, please check internet and try again.");
				}
			});

			// Resuming returns to state 1 so detectLose in LateUpdate sees forceExit and runs the
			// end sequence; isRevived is set so the end panel offers no revive.
			exitGameBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				forceExit = true;
				isRevived = true;
				resumeGame ();
			});

			buyBtn.onClick.AddListener (delegate {
				sm.playOnce ("click");
				if (!env.removedAds) {
					string err = iapManager.buySku("remove_ads");
					if (err != null) showPopup(err);
				}
			});

			PPBtn.onClick.AddListener (delegate {
				Application.OpenURL ("https://legal.example/privacy-policy");
			});

			TCBtn.onClick.AddListener (delegate {
				Application.OpenURL ("https://legal.example/terms-and-conditions");
			});

			// Random starting angle; Update then turns it 0.05 degrees per frame.
			background.transform.Rotate (new Vector3 (0, 0, Random.Range (0.0f, 360.0f)));
		}

		/// <summary>
		/// difficulty must already be set, because restart passes it to the spawner.
		/// </summary>
		private void startGame() {
			restart ();
			bm.generateBackground (10);
			runningTutorial = showTutorial ();
			StartCoroutine (runningTutorial);
			showPanel ("ingame");
		}

		/// <summary>
		/// Continues the same round: realScore and difficulty are kept, but the tower, particles
		/// and spawner are reset. Because isRevived stays true until the next initValues, a round
		/// can be revived only once.
		/// </summary>
		public void revive () {
			isRevived = true;
			horizontalMovement = 0f;
			isStabilizing = false;
			scoreStep = 0;
			score = realScore;

			pivot = tower.transform.GetChild (0).gameObject;
			nukeBtn.gameObject.SetActive (true);
			stabilizeBtn.gameObject.SetActive (true);
			sc.revive ();
			pm.restart ();
			// restore tower to original position
			for (int i = 0; i < tower.transform.childCount; i++) {
				tower.transform.GetChild (i).localEulerAngles = Vector3.zero;
				tower.transform.GetChild (i).localPosition = new Vector3 (0, i, 0);
			}
			tower.gameObject.SetActive (true);
			gameState = 1;

			showPanel ("ingame");
		}

		/// <summary>
		/// Clones the hidden messageLabel template, centres it on the canvas, fades it to 0.2 alpha
		/// over 3 seconds without regard to timeScale, and destroys it after 3 seconds.
		/// </summary>
		public void showPopup (string msg) {
			Text t = Instantiate(messageLabel);
			t.gameObject.SetActive (true);
			t.text = msg;
			t.gameObject.transform.parent = canvas.transform;
			t.transform.localPosition = Vector3.zero;
			t.transform.localScale = Vector3.one;
			t.CrossFadeAlpha (0.2f, 3.0f, true);
			Destroy (t.gameObject, 3.0f);
		}

		/// <summary>
		/// A timeScale of 0 halts FixedUpdate and the tutorial's WaitForSeconds timers, but Update
		/// still runs; handleInput is skipped because the state is 3.
		/// </summary>
		public void pauseGame() {
			Time.timeScale = 0.0f;
			gameState = 3;
		}

		public void resumeGame() {
			Time.timeScale = 1.0f;
			gameState = 1;
		}


		/// <summary>
		/// Resets every per-round value; energy and nuke counts start from the saved environment
		/// values.
		/// </summary>
		private void initValues() {
			isRevived = false;
			runningTutorial = null;
			horizontalMovement = 0f;
			isStabilizing = false;
			forceExit = false;

			energyAmount = env.initEnergy;
			maxEnergyAmount = 1000f;
			maxNukeCount = 10;
			nukeCount = env.initNuke;

			gameState = 0;
			numTicksToAnimateScore = 20;
			scoreStep = 0;
			score = 0;
			realScore = 0;

			scoreMult = new float[]{1.0f, 1.5f, 2.0f};
			collidedObjects = new System.Collections.Generic.List<int> ();

			pivot = tower.transform.GetChild (0).gameObject;
		}

		private void start() {
			sc.startSpawning();
			tower.gameObject.SetActive(true);
			gameState = 1;

			showPanel ("ingame");
		}

		/// <summary>
		/// Stores the purchase, hides the banner and relabels the buy button; it is public so it
		/// can be called from outside this class.
		/// </summary>
		public void removeAdsCallback() {
			env.removedAds = true;
			env.save();
			am.removeBannerAd();
			buyBtn.GetComponentInChildren<Text>().text = env.removedAds ? "Active" : "Remove";
			sm.playOnce ("buy");
		}

		/// <summary>
		/// Turns on just the one panel matching type and hides the other four; an unknown type
		/// hides all five. Each case refreshes its labels before the panel is shown.
		/// </summary>
		private void showPanel (string type) {
			bool toShowStart = false;
			bool toShowInGame = false;
			bool toShowEnd = false;
			bool toShowSettings = false;
			bool toShowLevel = false;

			switch (type) {
				case "start":
					highScoreLabel.text = "High Score: " + env.getHighScore(-1);
					goldLabel.text = "Gold: " + env.gold.ToString();
					toShowStart = true;
					break;
				case "ingame":
					toShowInGame = true;
					break;
				case "end":
					toShowEnd = true;
					reviveButton.gameObject.SetActive(!isRevived);
					break;
				case "settings":
				// Pause reuses the settings panel, relabelling save as "Resume" and showing the
				// exit button only in this mode.
				case "pause":
					soundToggleBtn.GetComponentInChildren<Text> ().text = env.soundOn ? "ON" : "OFF";
					musicToggleBtn.GetComponentInChildren<Text> ().text = env.musicOn ? "ON" : "OFF";
					controlBtn.GetComponentInChildren<Text> ().text = env.controlType == 2 ? "Accelerometer" : "Touchscreen";
					saveBtn.GetComponentInChildren<Text> ().text = type.Equals ("pause") ? "Resume" : "Save";
					buyBtn.GetComponentInChildren<Text>().text = env.removedAds ? "Active" : "Remove";
					exitGameBtn.gameObject.SetActive (type.Equals ("pause"));
					versionLabel.GetComponentInChildren<Text>().text = "v" + Application.version;
					toShowSettings = true;
					break;
				case "level":
					toShowLevel = true;
					highScoreLabelE.GetComponent<Text>().text = "High Score: " + env.getHighScore(0);
					highScoreLabelM.GetComponent<Text>().text = "High Score: " + env.getHighScore(1);
					highScoreLabelH.GetComponent<Text>().text = "High Score: " + env.getHighScore(2);

					goldLabelLevelSelect.text = "Gold: " + env.gold.ToString();
					// unlockCost[0] prices medium and unlockCost[1] prices hard, while unlockLevel
					// takes the level numbers 1 and 2.
					mediumBtn.GetComponentInChildren<Text>().text = env.isMediumLocked ? "Unlock for " + env.unlockCost[0] + " gold" : "Medium";
					hardBtn.GetComponentInChildren<Text>().text = env.isHardLocked ? "Unlock for " + env.unlockCost[1] + " gold" : "Hard";
					mediumBtn.GetComponentInChildren<Text>().fontSize = env.isMediumLocked ? 60 : 100;
					hardBtn.GetComponentInChildren<Text>().fontSize = env.isHardLocked ? 60 : 100;
					break;
			}
			startGamePanel.gameObject.SetActive (toShowStart);
			inGamePanel.gameObject.SetActive (toShowInGame);
			endGamePanel.gameObject.SetActive (toShowEnd);
			settingsPanel.gameObject.SetActive (toShowSettings);
			levelSelectPanel.gameObject.SetActive (toShowLevel);
		}

		/// <summary>
		/// Hides the nuke and stabilize buttons and shows the control hint for 7 seconds. After a
		/// further 5 seconds it shows the boost hint, restores the buttons and spawns an energy
		/// drop, then hides the hint 7 seconds later. The timers use scaled time, so pausing
		/// stretches them.
		/// </summary>
		private System.Collections.IEnumerator showTutorial() {
			Image tutorial1 = env.controlType == 2
				? tutorialAccPanel : tutorialTouchPanel;

			nukeBtn.gameObject.SetActive(false);
			stabilizeBtn.gameObject.SetActive(false);

			tutorial1.gameObject.SetActive(true);
			yield return new WaitForSeconds(7f);
			tutorial1.gameObject.SetActive(false);

			yield return new WaitForSeconds(5f);
			// Skipped if the round is no longer in play, so the boost hint and buttons are not
			// shown over another screen.
			if (gameState == 1) {
				tutorialBoostPanel.gameObject.SetActive(true);

				nukeBtn.gameObject.SetActive(true);
				stabilizeBtn.gameObject.SetActive(true);
				sc.spawnDrop ("energy");
				yield return new WaitForSeconds(7f);
				tutorialBoostPanel.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Resets values, spawner, particles and tower, then puts the round in play.
		/// </summary>
		private void restart() {
			initValues ();
			sc.restart (difficulty);
			pm.restart ();
			// restore tower to original position
			for (int i = 0; i < tower.transform.childCount; i++) {
				tower.transform.GetChild (i).localEulerAngles = Vector3.zero;
				tower.transform.GetChild (i).localPosition = new Vector3 (0, i, 0);
			}
			tower.gameObject.SetActive (true);
			gameState = 1;

			showPanel ("ingame");
		}

		/// <summary>
		/// Example on medium: 10 points makes realScore 15, so with score at 0 the step is 0.75 and
		/// the label reaches 15 after 20 frames.
		/// </summary>
		public void addScore(float points) {
			realScore += points * scoreMult [difficulty];
			scoreStep = (realScore - score) / numTicksToAnimateScore;
		}
		
		/// <summary>
		/// Returns true only on the first call for an id in a round, so each object is counted
		/// once.
		/// </summary>
		public bool isNewCollision(int id) {
			if (collidedObjects.Contains (id))
				return false;
			collidedObjects.Add (id);
			return true;
		}

		/// <summary>
		/// Adds 50 to 150 energy at random, clamped to 1000.
		/// </summary>
		public void addEnergy() {
			energyAmount += Random.Range (50f, 150f);
			if (energyAmount > maxEnergyAmount) {
				energyAmount = maxEnergyAmount;
			}
		}

		/// <summary>
		/// Nuke count is capped at 10.
		/// </summary>
		public void addNuke() {
			nukeCount++;
			if (nukeCount > maxNukeCount) nukeCount = maxNukeCount;
		}

		/// <summary>
		/// Score animation runs in every state; the step overshoots on the last frame, so it is
		/// clamped to realScore.
		/// </summary>
		private void Update () {
			score += scoreStep;
			if (score > realScore) score = realScore;
			scoreLabel.text = Mathf.RoundToInt(score).ToString();
			if (gameState == 1) {
				handleInput ();
			}
			background.transform.Rotate (new Vector3 (0, 0, 0.05f));
		}

		private void FixedUpdate () {
			if (gameState == 1) {
				if (isStabilizing) {
					// check how far is center of mass away from the top block
					int count = tower.transform.childCount;
					Transform lastBlock = tower.transform.GetChild (count - 1);
					// Angle in degrees of the top block from vertical relative to the pivot; a top
					// block at (1, 10) gives about 5.71.
					float offset = Mathf.Rad2Deg * Mathf.Atan (lastBlock.localPosition.x / lastBlock.localPosition.y);
					Vector3 rot = pivot.transform.localEulerAngles;
					// Both angles are brought into 0 to 360 so they can be compared: an offset of
					// 5.71 gives angle2 of 354.29, and -3 gives 3.
					float angle1 = rot.z < 0 ? 360 + rot.z : rot.z;
					float angle2 = offset <= 0 ? -offset : 360 - offset;
					float dist = Mathf.Abs (angle1 - angle2);

					// smoothly gets limit the rotate to fraction of max hardness
					float amount = Mathf.Min (Mathf.Abs (offset), env.towerPower / 100.0f * 2);

					if (energyAmount > 0) {
						// With less energy left than needed, only the remaining energy is turned,
						// leaving the bar at 0.
						if (energyAmount < amount) amount = energyAmount;
						// when is stabilizing, adjust the pivot's angle
						rot.z += Mathf.Sign (offset) * amount;
						pivot.transform.localEulerAngles = rot;
						energyAmount -= amount;

						// Once the pivot is within 1 degree of the target, every block above it is
						// snapped onto a straight line at the pivot's angle; at 90 degrees, block
						// 1 goes to (-1, 0).
						if (dist < 1.0f) {
							// reassign the block angle and position if within dist < 1.0f
							float rad = rot.z * Mathf.Deg2Rad;
							for (int i = 1; i < tower.transform.childCount; i++) {
								Transform block = tower.transform.GetChild (i);
								block.localEulerAngles = rot;
								block.localPosition = new Vector3 (
									-i * Mathf.Sin (rad),
									i * Mathf.Cos (rad),
									0
								);
							}
						}

						if (amount > 0.2f) {
							sm.play("up");
						} else {
							sm.stop();
						}
					} else {
						sm.stop();
					}
				} else {
					sm.stop();
				}
				// Steering turns the pivot by up to towerPower/100 degrees per physics step,
				// against the sign of the input.
				pivot.GetComponent<Rigidbody> ().transform.Rotate (new Vector3 (0, 0, -horizontalMovement * env.towerPower / 100.0f));
			}
			energyBar.fillAmount = energyAmount / maxEnergyAmount;
			nukeCountLabel.text = nukeCount.ToString () + "/" + maxNukeCount.ToString ();
		}

		public void stabilize () {
			isStabilizing = true;
		}

		public void unStabilize () {
			isStabilizing = false;
		}

		/// <summary>
		/// Control type 1 reads the keyboard axis, 2 the accelerometer and 3 touch; with type 3 and
		/// no touch, the previous value stays.
		/// </summary>
		private void handleInput () {
			int control = env.controlType;
			/* Control handling */
			if (control == 1) {
				horizontalMovement = Input.GetAxis ("Horizontal");
			} else if (control == 2) {
				// Quadratic response with the sign kept: a tilt of 0.1 gives 0.2, and any tilt
				// from about 0.224 up gives the full 1.
				horizontalMovement = Mathf.Sign(Input.acceleration.x) * Mathf.Min(Mathf.Pow (Input.acceleration.x, 2) * 20.0f, 1.0f);
			} else if (control == 3 && Input.touchCount > 0) {
				// Touches over UI elements are ignored so pressing buttons does not steer.
				if (!EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
					if (Input.GetTouch (0).phase == TouchPhase.Began ||
						Input.GetTouch (0).phase == TouchPhase.Moved ||
						Input.GetTouch (0).phase == TouchPhase.Stationary) {
						if (Input.GetTouch (0).position.x < Camera.main.pixelWidth / 2f) {
							horizontalMovement = -1.0f;
						} else {
							horizontalMovement = 1.0f;
						}
					} else 
					if (Input.GetTouch (0).phase == TouchPhase.Ended ||
						Input.GetTouch (0).phase == TouchPhase.Canceled) {
						horizontalMovement = 0.0f;
					}
				}
			}
		}
		/// <summary>
		/// Ends the round once, because gameState becomes 2: it bursts each block into particles,
		/// stops the tutorial and spawning, records the score and shows the end panel.
		/// </summary>
		private void detectLose () {
			if (gameState == 1) {
				int count = tower.transform.childCount;
				// The top block dropping below the pivot's height counts as a fall.
				if (tower.transform.GetChild (count - 1).localPosition.y < 0 || forceExit) {
					for (int i = 0; i < count; i++) {
						GameObject block = tower.transform.GetChild (i).gameObject;
						float mag = block.GetComponent<Rigidbody> ().velocity.magnitude * 5;
						// A forced exit has no falling motion, so a fixed burst speed is used.
						if (forceExit) mag = 10;
						pm.create ("destroy", mag, block.transform.localPosition, Quaternion.Euler (-90, 0, 0), block.GetComponent<Renderer> ().material.color);
					}
					tutorialAccPanel.gameObject.SetActive(false);
					tutorialBoostPanel.gameObject.SetActive(false);
					tutorialTouchPanel.gameObject.SetActive(false);
					if (runningTutorial != null) {
						StopCoroutine(runningTutorial);
						runningTutorial = null;
					}
					sm.playOnce("lost", 0.3f);
					tower.SetActive(false);

					// Records the score for this difficulty and reports whether it set a record.
					bool isNewRecord = env.endGame (realScore, difficulty);
					gameState = 2;
					sc.stopSpawning();

					showPanel ("end");
					endScoreLabel.text = "Score: " + Mathf.RoundToInt (realScore).ToString ();
					endHighScoreLabel.text = "High Score: " + env.getHighScore(difficulty);
					newRecordLabel.gameObject.SetActive (isNewRecord);
				}
			}
		}

		/// <summary>
		/// Runs after Update each frame, so the loss check sees this frame's input and state
		/// changes.
		/// </summary>
		private void LateUpdate () {
			detectLose ();
		}
	}
}
