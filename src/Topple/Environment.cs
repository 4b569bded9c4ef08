using System.Collections.Generic;
using UnityEngine;
using System.IO;

/*
This class contains all settings for the game while it is running. Also, high score and other settings are
saved and loaded in this class.
    High Score -- Highest score on each level
    unlockCost -- cost in gold for mid size and large tower
    controlType -- controllers on the main screen? 2=above and below, 3=left and right (more than 3 controllers is not tested)
    soundOn -- whether to play sounds
    musicOn -- whether to play background music
    removedAds -- if true the user has paid to remove ads
    isMediumLocked / isHardLocked -- whether the mid size and large tower are still locked
    initEnergy -- initial energy
    initNuke -- initial nuke
    gold -- gold currency in the game (earned from the score of each game)
    towerPower -- unused tower power variable to increase the Topple power
*/
namespace Topple {
    /// <summary>
    /// Holds settings and progress. The save file is read once in Start and rewritten by every
    /// save().
    /// </summary>
    public class Environment : MonoBehaviour {
        public float[] highScore;
        public int[] unlockCost;
        public int controlType;
        private string filePath;
        public bool soundOn;
        public bool musicOn;
        public bool removedAds;
        public bool isMediumLocked;
        public bool isHardLocked;
        public int initEnergy;
        public int initNuke;
        public int gold;
        public float towerPower;

        // Use this for initialization
        void Start() {
            // Keeps the screen from dimming or locking during play.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            this.highScore = new float[3]; // 0 = low, 1 = med, 2 = high
            this.unlockCost = new int[2] { 1000, 10000 };
            this.controlType = 3;
            this.soundOn = true;
            this.musicOn = true;
            this.isMediumLocked = true;
            this.isHardLocked = true;
            this.initEnergy = 50;
            this.initNuke = 1;
            this.towerPower = 100;
            this.gold = 0;
            this.removedAds = false;
            this.filePath = Application.persistentDataPath + "/saveFile";
            // The defaults above remain for any field load() cannot read. Saving right away
            // rewrites the file in the current layout.
            this.load();
            this.save();

        }

        // Update is called once per frame
        void Update() {

        }

        // save settings in save file
        public void save() {
            // Layout, one value per line: score count, that many scores, then ten fields in
            // load()'s order. With 3 scores, controlType sits at index 4 and isHardLocked at index
            // 13.
            List<string> allStrings = new List<string>();
            allStrings.Add(highScore.Length.ToString());
            for(int k=0; k<highScore.Length; k++) {
                allStrings.Add(highScore[k].ToString());
            }
            // Adding or reordering a field here needs the same change in load(). Bools are written
            // as "True"/"False", which bool.Parse accepts.
            string[] otherStrings = new string[10] { controlType+"", soundOn+"", musicOn+"", initEnergy+"", initNuke + "", gold+"", towerPower+"", removedAds+"",  isMediumLocked+"", isHardLocked+"" };
            allStrings.AddRange(otherStrings);
            byte[] encrypted = SecurityManager.Encrypt(string.Join("\n",allStrings.ToArray()));

            File.WriteAllBytes(this.filePath, encrypted);

        }

        // load game settings
        public void load() {
            try {
                byte[] encrypted = File.ReadAllBytes(this.filePath);
                string decryptedString = SecurityManager.Decrypt(encrypted);
                string[] lines = decryptedString.Split('\n');
                int count = int.Parse(lines[0]);
                // The array length follows the file, not the 3 set in Start.
                this.highScore = new float[count];
                for(int k=0; k<count; k++) {
                    this.highScore[k] = float.Parse(lines[k + 1]);
                }
                int offset = count;
                this.controlType = int.Parse(lines[offset + 1]);
                this.soundOn = bool.Parse(lines[offset + 2]);
                this.musicOn = bool.Parse(lines[offset + 3]);
                this.initEnergy = int.Parse(lines[offset + 4]);
                this.initNuke = int.Parse(lines[offset + 5]);
                this.gold = int.Parse(lines[offset + 6]);
                this.towerPower = float.Parse(lines[offset + 7]);
                this.removedAds = bool.Parse(lines[offset + 8]);
                this.isMediumLocked = bool.Parse(lines[offset + 9]);
                this.isHardLocked = bool.Parse(lines[offset + 10]);
            } catch (IOException) {
                print("No save file");
            } catch (System.IndexOutOfRangeException) { // ignore old save files without updated io
                print("Old save file");
            } catch (System.FormatException) {
                print("corrupted save file");
            } catch (System.Security.Cryptography.CryptographicException) {
                print("cant decrypt file, wrong key or iv");
            } catch (System.Exception e) {
                print("load file exception "+e.Message);
            }
        }

        // submit score, return true if new high score
        public bool endGame(float score, int difficulty) {
            // Gold grows on every game. Mathf.RoundToInt rounds halves to even, so 12.5 gives 12
            // and 13.5 gives 14.
            this.gold += Mathf.RoundToInt(score);
            if (score > this.highScore[difficulty]) {
                this.highScore[difficulty] = score;
                this.save();
                return true;
            } else {
                // Saving in both branches makes the added gold persist.
                this.save();
                return false;
            }
        }

        // get highscore, -1 returns cumulative score
        public int getHighScore(int difficulty) {
            // Scores are summed before rounding: 10.4 + 10.4 gives 21, not 20.
            if (difficulty == -1) {
                float sum = 0;
                foreach(float h in highScore) {
                    sum += h;
                }
                return Mathf.RoundToInt(sum);
            }
            return Mathf.RoundToInt(this.highScore[difficulty]);
        }

        // toggle sound returns new toggle value
        public bool toggleSound() {
            this.soundOn = !this.soundOn;
            return this.soundOn;
        }
        // toggle music, return new toggle value
        public bool toggleMusic() {
            this.musicOn = !this.musicOn;
            return this.musicOn;
        }

        // toggle controller type and return true if landscape mode
        public bool toggleControl() {
            // Any value other than 2 or 3 becomes 2.
            if (this.controlType == 2) {
                this.controlType = 3;
            } else if (this.controlType == 3) {
                this.controlType = 2;
            } else {
                this.controlType = 2;
            }
            return this.controlType == 2;
        }

        // unlock medium/large depending on level
        public bool unlockLevel(int level) {
            // Level 1 costs unlockCost[0] = 1000 gold and level 2 costs unlockCost[1] = 10000;
            // other levels throw. Gold is deducted only when there is enough.
            if (this.gold >= this.unlockCost[level - 1]) {
                this.gold -= this.unlockCost[level - 1];
                if (level == 1) {
                    this.isMediumLocked = false;
                }
                if(level == 2) {
                    this.isHardLocked = false;
                }
                this.save();
                return true;
            } else {
                return false;
            }
        }
    }
}
