/*
 * Every test class here derives from Game, so each test gets a new temp data folder and a scene
 * that has already run its first frame. The test then plays through taps, touches and waits, and
 * checks the scene's text, recorded sounds and ads, private fields read by reflection, and the
 * save file. Relaunch rebuilds the scene on the same folder, so any assert made after it checks
 * what was saved. Tests run one at a time because they share static members such as
 * SoundSFX.played, MobileAds.connected and UnityPurchasing.storeReady.
 */
using System;
using System.IO;
using System.Linq;
using com.tallaza.soundsfx;
using GoogleMobileAds.Api;
using Topple;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// One short test a job of jobs.md, through the example's scene as a player drives it.
public class JobTests : Game {
	[Fact]
	public void J1_LaunchShowsTheStartPanel() {
		Assert.Contains("highScoreLabel: High Score: 0", seen);
		Assert.Contains("goldLabel: Gold: 0", seen);
		// The save file already exists after the first frame, before anything has been played.
		Assert.True(File.Exists(Path.Combine(dataFolder, "saveFile")));
		// A banner is up at launch, because ads have not been removed.
		Assert.NotNull(BannerView.onScreen);
		Assert.True(Field<AudioSource>(sm, "bgmAS").isPlaying);
	}

	[Fact]
	public void J2_LevelSelectShowsScoresAndLocks() {
		Tap("playBtn");
		// The level-select score labels end in E, M and H, one for each level.
		foreach (string level in new[] { "E", "M", "H" }) Assert.Contains("highScoreLabel" + level + ": High Score: 0", seen);
		Assert.Contains("goldLabelLevelSelect: Gold: 0", seen);
		Assert.Contains("[mediumBtn: Unlock for 1000 gold]", seen);
		Assert.Contains("[hardBtn: Unlock for 10000 gold]", seen);
	}

	[Fact]
	public void J3_UnlockSpendsGoldOrSaysThereIsTooLittle() {
		// 1500 gold covers the 1000 medium unlock but not the 10000 hard unlock, which leaves 1500
		// - 1000 = 500.
		env.gold = 1500;
		Tap("playBtn");
		Tap("mediumBtn");
		Assert.Contains("[mediumBtn: Medium]", seen);
		Assert.Contains("goldLabelLevelSelect: Gold: 500", seen);
		Assert.True(played("sound: buy at volume 1"));
		Tap("hardBtn");
		Assert.Contains("messageLabel: You don't have enough gold", seen);
		Assert.True(played("sound: unable at volume 1"));
		// After the relaunch, the unlock and the spent gold must still be there, read back from
		// the save file.
		Relaunch();
		Assert.False(env.isMediumLocked);
		Assert.True(env.isHardLocked);
		Assert.Equal(500, env.gold);
	}

	[Fact]
	public void J4_ARoundStartsWithTowerBackgroundTutorialAndCannon() {
		Play();
		Assert.Contains("(inGamePanel)", seen);
		Assert.Contains("(tutorialTouchPanel)", seen);
		// The background has eleven children, and the one at index 10 is the textured triangle.
		Assert.Equal(11, scene.background.transform.childCount);
		Mesh triangle = scene.background.transform.GetChild(10).GetComponent<MeshFilter>().mesh;
		Assert.Equal("Triangle", triangle.name);
		// The texture covers the triangle: each corner takes the texture's point under it.
		Assert.Equal(triangle.vertices.Select(v => new Vector2(v.x + 0.5f, v.y + 0.5f)), triangle.uv);
		Until(() => balls > 0, 5);
		Until(() => played("sound: spawn at volume 0.4"), 2);
		Until(() => Children(scene.script.GetComponent<ParticleManager>().particleSystems).Contains("trailParticle"), 2);
		// Waits until game time 7.1 s, not 7.1 s from now, by which point the touch tutorial has
		// closed.
		scene.Wait(7.1f - Time.time);
		Assert.DoesNotContain("tutorialTouchPanel", seen);
		// The tower is held upright until 12.1 s so the round survives to the boost tutorial.
		KeepUpright(12.1f - Time.time);
		Assert.Contains("(tutorialBoostPanel)", seen);
		Assert.Contains("[nukeBtn]", seen);
		Assert.Contains("[stabilizeBtn]", seen);
		// The first two children of the drop container are skipped, and an energyDrop must be
		// among the rest.
		Assert.Contains("energyDrop", Children(scene.dropContainer).Skip(2));
	}

	[Fact]
	public void J5_AHitKnocksTheTowerAndScores() {
		Play();
		Until(() => played("sound: smash 2 at volume 1"), 20);
		// The first hit tilts the tower by 10 degrees either way and scores 10.
		Assert.Equal(10f, Math.Abs(angle), 3);
		Assert.Equal(10f, realScore);
		Assert.Contains("explodeParticle", Children(scene.script.GetComponent<ParticleManager>().particleSystems));
		// The score label lags realScore, so it is read half a second later.
		scene.Wait(0.5f);
		Assert.Contains("scoreLabel: 10", seen);
		Until(() => balls > 0, 10);
		GameObject ball = scene.cannonContainer.GetChild(1).gameObject;
		// With the tower hidden nothing can be hit, yet the ball must still be removed within 10
		// s.
		scene.tower.SetActive(false);
		Until(() => ball == null, 10);
	}

	[Fact]
	public void J6_DropsOnTheTowerArePickedUpAndOthersRemoved() {
		Play();
		float energy = Field<float>(scene.mc, "energyAmount");
		// Drops at x 0 fall onto the tower and are picked up; the nuke at x 4 misses and must
		// still disappear.
		foreach (var (type, x) in new[] { ("nuke", 0f), ("energy", 0f), ("nuke", 4f) }) {
			scene.sc.spawnDrop(type);
			Transform drop = scene.dropContainer.GetChild(scene.dropContainer.childCount - 1);
			drop.localPosition = new Vector3(x, 10, 0);
			Until(() => drop == null, 3);
		}
		// Only one nuke is picked up, and it takes the label to 2/10.
		Assert.Contains("nukeCountLabel: 2/10", seen);
		// The range allows for other changes in energy while the drops fall.
		Assert.InRange(Field<float>(scene.mc, "energyAmount") - energy, 50, 150);
		Assert.True(played("sound: pick up at volume 1"));
	}

	[Fact]
	public void J7_TouchTiltAndAxisTurnTheTower() {
		Play();
		scene.Touch("right");
		scene.Wait(0.5f);
		// A right touch turns z negative, past -20 degrees in half a second.
		Assert.True(angle < -20);
		scene.Touch("off");
		scene.Frame();
		float held = angle;
		scene.Wait(0.5f);
		// With no input the tower keeps its angle.
		Assert.Equal(held, angle);

		Tap("pauseGameBtn");
		// One tap on controlBtn changes touch control to tilt control, and saveBtn resumes the
		// round.
		Tap("controlBtn");
		Tap("saveBtn");
		scene.Tilt(-0.5f);
		scene.Wait(0.5f);
		Assert.True(angle > held + 20);

		// controlType 1 reads the Horizontal axis, and a value of 1 turns the tower the same way
		// as a right touch.
		env.controlType = 1;
		held = angle;
		Input.axes["Horizontal"] = 1f;
		scene.Wait(0.5f);
		Assert.True(angle < held - 20);
	}

	[Fact]
	public void J8_StabilizeRightsTheTowerWithEnergy() {
		Play();
		// Fourteen seconds gets past both tutorials, so the stabilize button is ready.
		KeepUpright(14);
		Knock(-40, 100);
		Tap("stabilizeBtn");
		Assert.True(Field<AudioSource>(sm, "dedicatedAS").isPlaying);
		Until(() => Math.Abs(angle) < 0.01f, 2);
		// Righting 40 degrees costs 40 energy, so 100 - 40 = 60, which the bar shows as 6%; a full
		// bar is therefore 1000.
		Assert.Equal(60f, Field<float>(scene.mc, "energyAmount"), 3);
		Assert.Contains("energyBar: 6%", seen);

		// A second tap turns stabilizing off, so a 30-degree tilt stays at 30.
		Tap("stabilizeBtn");
		pivot.localEulerAngles = new Vector3(0, 0, 30);
		scene.Wait(0.5f);
		Assert.Equal(30f, angle, 3);
	}

	[Fact]
	public void J9_NukeDestroysTheBallsInTheAir() {
		Play();
		KeepUpright(12.1f);
		Until(() => balls > 0);
		float score = realScore;
		int nukes = Field<int>(scene.mc, "nukeCount");
		Tap("nukeBtn");
		// The nuke removes every ball in the air at once, and the score must not drop.
		Assert.Equal(0, balls);
		Assert.Contains("nukeCountLabel: " + (nukes - 1) + "/10", seen);
		Assert.True(played("sound: explosion at volume 0.3"));
		Assert.Contains("destroyParticle", Children(scene.script.GetComponent<ParticleManager>().particleSystems));
		Assert.True(realScore >= score);
		Until(() => balls > 0);
		SetField(scene.mc, "nukeCount", 0);
		// The sound log is cleared so that only the refusal from this tap can match.
		SoundSFX.played.Clear();
		Tap("nukeBtn");
		Assert.True(played("sound: unable at volume 1"));
		Assert.True(balls > 0);
	}

	[Fact]
	public void J10_LosingEndsTheRoundAndKeepsTheScore() {
		Play();
		Until(() => realScore > 0, 30);
		Lose();
		// The end panel shows the score rounded to a whole number.
		int score = Mathf.RoundToInt(realScore);
		Assert.Contains("endScoreLabel: Score: " + score, seen);
		Assert.Contains("endHighScoreLabel: High Score: " + score, seen);
		Assert.Contains("newRecordLabel: New record!", seen);
		Assert.Contains("tower: down", seen);
		// No balls are left 10 s after the round ends.
		scene.Wait(10);
		Assert.Equal(0, balls);
		Relaunch();
		// Gold started at 0, so after the relaunch it equals exactly this round's score.
		Assert.Equal(score, env.gold);
		Assert.Contains("highScoreLabel: High Score: " + score, seen);
	}

	[Fact]
	public void J11_ReviveOnceAfterAVideo() {
		Play();
		Until(() => realScore > 0, 30);
		Lose();
		float score = realScore;
		Tap("reviveButton");
		Assert.Equal(new[] { "rewarded video" }, MobileAds.shown);
		Assert.Contains("(inGamePanel)", seen);
		// A revive restarts the round upright with the score unchanged.
		Assert.Equal(0f, angle);
		Assert.Equal(score, realScore);
		scene.Wait(1);
		Until(() => balls > 0, 5);
		Lose();
		// A round can be revived only once.
		Assert.DoesNotContain("reviveButton", seen);

		// Going offline before the first frame keeps the video from loading, so the revive tap
		// reports an error instead.
		Relaunch(() => MobileAds.connected = false);
		Play();
		Lose();
		Tap("reviveButton");
		Assert.Contains("messageLabel: Unable to show video, please check internet and try again.", seen);
	}

	[Fact]
	public void J12_RestartShowsAnAdAfterALongRound() {
		// Waiting 120 s first gets past the ad cooldown that starts at launch.
		scene.Wait(120);
		Play();
		// A round longer than 30 s qualifies for the between-level ad, which is shown at restart,
		// not at loss.
		KeepUpright(31);
		Lose();
		Assert.Empty(MobileAds.shown);
		Tap("restartBtn");
		Assert.Contains("(startGamePanel)", seen);
		Assert.Single(MobileAds.shown);
	}

	[Fact]
	public void J13_SettingsAreShownToggledAndKept() {
		Tap("settingsBtn");
		Assert.Contains("[soundToggleBtn: ON]", seen);
		Assert.Contains("[musicToggleBtn: ON]", seen);
		Assert.Contains("[controlBtn: Touchscreen]", seen);
		Assert.Contains("versionLabel: v" + Application.version, seen);
		Tap("soundToggleBtn");
		Tap("musicToggleBtn");
		Tap("controlBtn");
		// With sound off, clicks still play but at volume 0.
		Assert.Equal("sound: click at volume 0", SoundSFX.played.Last());
		Assert.Equal(0f, Field<AudioSource>(sm, "bgmAS").volume);
		// Muted music keeps playing at volume 0.
		Assert.True(Field<AudioSource>(sm, "bgmAS").isPlaying);
		Tap("saveBtn");
		Assert.Contains("(startGamePanel)", seen);
		Relaunch();
		Tap("settingsBtn");
		Assert.Contains("[soundToggleBtn: OFF]", seen);
		Assert.Contains("[musicToggleBtn: OFF]", seen);
		Assert.Contains("[controlBtn: Accelerometer]", seen);
	}

	[Fact]
	public void J14_PauseStopsTimeUntilResumeOrExit() {
		Play();
		Tap("pauseGameBtn");
		Assert.Contains("[saveBtn: Resume]", seen);
		Assert.Contains("[exitGameBtn]", seen);
		float time = Time.time;
		scene.Wait(1);
		// Game time does not move while paused.
		Assert.Equal(time, Time.time);
		Tap("saveBtn");
		Assert.Contains("(inGamePanel)", seen);
		Assert.True(Time.time > time);
		Tap("pauseGameBtn");
		Tap("exitGameBtn");
		Assert.Contains("(endGamePanel)", seen);
		// Leaving through the pause menu ends the round without offering a revive.
		Assert.DoesNotContain("reviveButton", seen);
	}

	[Fact]
	public void J15_RemoveAdsOnlyWhenPaid() {
		Tap("settingsBtn");
		// With the store ready but the purchase unpaid, ads stay on.
		Tap("buyBtn");
		Assert.Contains("[buyBtn: Remove]", seen);
		Assert.NotNull(BannerView.onScreen);

		Relaunch(() => UnityPurchasing.storeReady = false);
		Tap("settingsBtn");
		Tap("buyBtn");
		Assert.Contains("messageLabel: Store is not initialized, please try again", seen);
		UnityPurchasing.storeReady = true;
		Tap("buyBtn");
		UnityPurchasing.nextPurchasePaid = true;
		// Only the tap after nextPurchasePaid is set removes the ads, and the relaunch shows that
		// the removal was saved.
		Tap("buyBtn");
		Assert.Contains("[buyBtn: Active]", seen);
		Assert.Null(BannerView.onScreen);
		Relaunch();
		Assert.True(env.removedAds);
		Assert.Null(BannerView.onScreen);
	}

	[Fact]
	public void J16_LegalLinksAreOpened() {
		// Opening the links prints them to the console, so the test captures that output.
		string output = Printed(() => {
			Tap("settingsBtn");
			Tap("PPBtn");
			Tap("TCBtn");
		});
		Assert.Contains("open URL: https://legal.example/privacy-policy", output);
		Assert.Contains("open URL: https://legal.example/terms-and-conditions", output);
	}

	[Fact]
	public void J17_TheSaveFileIsEncrypted() {
		Play();
		Until(() => realScore > 0, 30);
		Lose();
		byte[] saved = File.ReadAllBytes(Path.Combine(dataFolder, "saveFile"));
		string gold = env.gold.ToString();
		// The plain text "True" must not appear in the saved bytes.
		Assert.DoesNotContain("True", System.Text.Encoding.UTF8.GetString(saved));
		// The decrypted file is newline-separated, and its tenth line holds the gold.
		Assert.Equal(gold, SecurityManager.Decrypt(saved).Split('\n')[9]);
		// Flipping one bit in the middle makes the file unreadable, so the relaunch falls back to
		// 0 gold.
		saved[saved.Length / 2] ^= 1;
		File.WriteAllBytes(Path.Combine(dataFolder, "saveFile"), saved);
		Relaunch();
		Assert.Equal(0, env.gold);
	}

	[Fact]
	public void J18_MusicRotatesAndWrapsEvenWhenMuted() {
		AudioSource music = Field<AudioSource>(sm, "bgmAS");
		Assert.Equal("track 1", music.clip.name);
		scene.Wait(60.1f);
		Assert.Equal("track 2", music.clip.name);
		Tap("settingsBtn");
		Tap("musicToggleBtn");
		scene.Wait(120);
		// The track list wraps back to track 1 even while the music is muted.
		Assert.Equal("track 1", music.clip.name);
		Assert.Equal(0f, music.volume);
		Assert.True(music.isPlaying);
	}
}
