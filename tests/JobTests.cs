using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void StartARun() {
		Run.Start("Game");
		Assert.Equal(1f, Loader.instance.loadPercent, 1);
		Run.Seconds(2);
		Assert.Equal(GyroManager.GyroState.Riding, GameManager.instance.player.state);
		Assert.True(Loader.instance.loadPercent <= 0f);
	}
}
