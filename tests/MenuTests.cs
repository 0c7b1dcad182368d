using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartGameLoadsTheFurthestLevelWithItsPowersAndMusic()
    {
        Engine.LoadNow("IntroMenu");
        Run(0.1f);
        Assert.True(Audio.IsPlaying("MainTheme"));
        Info.furthestLevel = 2;

        Find<IntroButtons>("MainMenuCanvas").StartGame();

        Assert.True(RunUntil(() => Scene == "Level2", 5));
        Assert.True(Info.hasPushPower);
        Assert.False(Info.hasMagnetPower);
        Assert.Equal("Anonymous", SavedGame().playerName);
        Assert.True(Audio.getSound("Main").isPlaying);
        Assert.Empty(Engine.Errors);
    }
}
