using System.IO;
using GoogleMobileAds.Api;
using Topple;
using UnityEngine;
using Xunit;

// One short test a job of jobs.md, through the example's scene as a player drives it.
public class JobTests : Game {
	[Fact]
	public void J1_LaunchShowsTheStartPanel() {
		string seen = scene.Show();
		Assert.Contains("highScoreLabel: High Score: 0", seen);
		Assert.Contains("goldLabel: Gold: 0", seen);
		Assert.True(File.Exists(Path.Combine(dataFolder, "saveFile")));
		Assert.NotNull(BannerView.onScreen);
		Assert.True(Field<AudioSource>(scene.script.GetComponent<SoundManager>(), "bgmAS").isPlaying);
	}
}
