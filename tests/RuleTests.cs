/*
 * Checks the rules behind the jobs by calling game methods directly (endGame, unlockLevel,
 * addNuke, showBetweenLevelAd) and by reading and setting private fields. It also places balls,
 * drops and tilts by hand and then checks the exact numbers that result. PlayLocked gives just
 * enough gold for an unlock, so the game starts on that level with 0 gold left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using Topple;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : Game {
	void PlayLocked(string level, int cost) {
		env.gold = cost;
		Tap("playBtn");
		Tap(level);
		// The first tap unlocks the level and the second one starts it.
		Tap(level);
	}

	[Fact]
	public void SpawnWeightsShiftTheDelayRampsDownAndBothSidesFireTwoTypesOnHard() {
		PlayLocked("hardBtn", 10000);
		// On hard the spawn delay starts at 48 and falls to 16 by the 101st spawn; the 15000-frame
		// cap ends the loop if spawning stalls.
		Assert.Equal(48, Field<int>(scene.sc, "spawnDelay"));
		// A ball from the other side 0.4 s after a first one is its pair, of another type (colour).
		var firsts = new Dictionary<int, (float time, Color color, bool left)>();
		int pairs = 0;
		for (int frames = 0; Field<int>(scene.sc, "spawnCount") < 101 && frames < 15000; frames++) {
			KeepUpright(PlayerLoop.frameTime);
			for (int i = 1; i < scene.cannonContainer.childCount; i++) {
				Transform ball = scene.cannonContainer.GetChild(i);
				if (firsts.ContainsKey(ball.GetInstanceID())) continue;
				var spawned = (time: Time.time, color: ball.GetComponent<Renderer>().material.color, left: ball.localPosition.x < 0);
				// A second ball from the opposite side, within 0.03 s of 0.4 s after a first one,
				// counts as that ball's pair.
				var first = firsts.Values.FirstOrDefault(f => Math.Abs(spawned.time - f.time - 0.4f) < 0.03f && spawned.left != f.left);
				// FirstOrDefault returns a tuple with time 0 when nothing matches, so a time above
				// 0 means a pair was found.
				if (first.time > 0) {
					pairs++;
					Assert.NotEqual(first.color, spawned.color);
					// Storing the pair with time 0 stops it from being matched as the first of
					// another pair.
					spawned.time = 0;
				}
				firsts[ball.GetInstanceID()] = spawned;
			}
		}
		Assert.True(pairs > 0);
		Assert.Equal(16, Field<int>(scene.sc, "spawnDelay"));
		float[] weights = Field<float[]>(scene.sc, "spawnPercentages");
		Assert.Equal(1f, weights.Sum(), 4);
		Assert.True(weights[0] < 0.4f);
		float x = 0;
		for (int i = 0; i < 6; i++) {
			var bar = (RectTransform)scene.sc.spawnPercentageUI.transform.GetChild(i);
			// The six weight bars sit end to end from x 0, and together they are 600 wide.
			Assert.Equal(x, bar.localPosition.x, 2);
			x += bar.sizeDelta.x;
		}
		Assert.Equal(600, x, 2);
	}

	[Fact]
	public void AHitFlipsByMassSpeedAndHeightScoresTimesTheLevelAndCountsOnce() {
		PlayLocked("mediumBtn", 1000);
		GameObject ball = UnityEngine.Object.Instantiate(scene.sc.cannonBall);
		ball.SetActive(true);
		ball.transform.parent = scene.cannonContainer;
		ball.transform.localPosition = new Vector3(-3, 0.5f, 0);
		scene.Frame();
		ball.GetComponent<CollisionDetection>().height = 2;
		ball.GetComponent<Rigidbody>().mass = 6;
		ball.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		Until(() => ball == null, 1);
		// A mass-6 ball moving right at 10 with height 2, on medium, tilts the tower to -46
		// degrees and scores 69, and only once even though the ball keeps touching.
		Assert.Equal(-46f, angle, 3);
		Assert.Equal(69f, realScore, 3);
	}

	[Fact]
	public void NukesAndEnergyAreCappedAndStabilizingStopsWithoutEnergy() {
		Play();
		for (int i = 0; i < 20; i++) {
			scene.mc.addNuke();
			scene.mc.addEnergy();
		}
		scene.Frame();
		// Twenty pickups of each stop at 10 nukes and a full energy bar.
		Assert.Contains("nukeCountLabel: 10/10", seen);
		Assert.Contains("energyBar: 100%", seen);

		KeepUpright(14);
		Knock(30, 5);
		Tap("stabilizeBtn");
		scene.Wait(1);
		// Five energy rights only 5 of 30 degrees, leaving 25; stabilizing then stops and its
		// sound ends.
		Assert.Equal(25f, angle, 3);
		Assert.Equal(0f, Field<float>(scene.mc, "energyAmount"));
		Assert.False(Field<AudioSource>(sm, "dedicatedAS").isPlaying);
	}

	[Fact]
	public void HighScoresAreKeptPerLevelAndSummedAndUnlockingNeedsTheGold() {
		// endGame(score, level) returns true for a new best on that level: 100 beats 0, 50 does
		// not beat 100, and 200 is the first on level 2.
		Assert.True(env.endGame(100, 0));
		Assert.False(env.endGame(50, 0));
		Assert.True(env.endGame(200, 2));
		// Gold is 100 + 50 + 200 = 350, short of the 1000 medium unlock.
		Assert.False(env.unlockLevel(1));
		Relaunch();
		// The start panel shows the sum of the best scores per level, 100 + 200 = 300.
		Assert.Contains("highScoreLabel: High Score: 300", seen);
		Assert.Contains("goldLabel: Gold: 350", seen);
		Tap("playBtn");
		Assert.Contains("highScoreLabelE: High Score: 100", seen);
		Assert.Contains("highScoreLabelH: High Score: 200", seen);
		Tap("mediumBtn");
		Assert.Contains("[mediumBtn: Unlock for 1000 gold]", seen);
	}

	[Theory]
	[InlineData(null, "No save file")]
	[InlineData("3\n10", "Old save file")]
	[InlineData("3\n10\n20\n30\nthree", "corrupted save file")]
	[InlineData("foreign", "cant decrypt file, wrong key or iv")]
	public void ABadSaveFileIsReportedAndTheDefaultsStay(string content, string report) {
		string file = Path.Combine(dataFolder, "saveFile");
		File.Delete(file);
		if (content == "foreign") File.WriteAllText(file, "a file of another program");
		else if (content != null) File.WriteAllBytes(file, SecurityManager.Encrypt(content));
		// Each case is reported on the console, and gold 0, a locked medium level and controlType
		// 3 remain as defaults.
		Assert.Contains(report, Printed(() => Relaunch()));
		Assert.Equal(0, env.gold);
		Assert.True(env.isMediumLocked);
		Assert.Equal(3, env.controlType);
	}

	[Fact]
	public void TheBetweenLevelAdWaitsForALongRoundOutsideTheCooldownWithAdsKept() {
		// At launch the cooldown blocks even a 100 s round; after 120 s a 30 s round is still too
		// short, and a 31 s round shows one ad.
		am.showBetweenLevelAd(100);
		scene.Wait(120);
		am.showBetweenLevelAd(30);
		Assert.Empty(MobileAds.shown);
		am.showBetweenLevelAd(31);
		// Right after an ad, the cooldown blocks another.
		am.showBetweenLevelAd(31);
		Assert.Single(MobileAds.shown);
		env.removedAds = true;
		scene.Wait(126);
		// With ads removed, nothing is shown even after the cooldown has passed.
		am.showBetweenLevelAd(31);
		Assert.Single(MobileAds.shown);
	}

	[Fact]
	public void ARewardedVideoAtRestartDoesNotReviveAnOldRound() {
		Play();
		Lose();
		Tap("reviveButton");
		KeepUpright(126);
		Tap("pauseGameBtn");
		Tap("exitGameBtn");
		Until(() => balls == 0, 10);
		InterstitialAd interstitial = Field<InterstitialAd>(am, "interstitialAd");
		MobileAds.connected = false;
		// The interstitial is shown while offline.
		interstitial.Show();
		MobileAds.connected = true;
		Tap("restartBtn");
		// At restart the last shown ad is still the rewarded video, and after 5 s the start panel
		// remains with no round and no balls.
		Assert.Equal("rewarded video", MobileAds.shown.Last());
		scene.Wait(5);
		Assert.Contains("(startGamePanel)", seen);
		Assert.DoesNotContain("(inGamePanel)", seen);
		Assert.Equal(0, balls);
	}
}
