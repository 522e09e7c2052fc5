/*
 * xUnit tests drive a single-player game with text commands through Run and check what "show"
 * reports. One plays from the start to the coins panel. The other checks that a second game after
 * a loss again has 30 players and a counter of 30.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void ASinglePlayerRunGoesFromTheMenuToAGameAndBack()
    {
        var manager = StartSinglePlayer();
        Assert.Equal(30, manager.Players.Count);
        Assert.Equal(30, manager.Goals.Count);
        Assert.Contains("lblTimer: \"2:59\"", Run("show"));

        Run("enter GoalTrigger#1 Ball(Clone)");
        Assert.Contains("Computer 1 is out", Run("show"));

        // The ball entering goal 30, then a 4-second wait, leads to the coins panel.
        Run("enter GoalTrigger#30 Ball(Clone)", "wait 4");
        Assert.StartsWith("panel SINGLE_PLAYER_COINS", Run("show"));
    }

    [Fact]
    public void ASecondGameAfterALossStartsLikeTheFirst()
    {
        StartSinglePlayer();
        Run("enter GoalTrigger#30 Ball(Clone)", "wait 4");
        Run("click coin0", "click btnExplainOk", "wait 0.2");
        Assert.Equal(30, Get<GameManager>().Players.Count);
        Assert.Contains("lblCounter: \"30\"", Run("show"));
    }
}
