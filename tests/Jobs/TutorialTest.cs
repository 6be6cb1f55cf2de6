/*
 * Runs the first-run tutorial from the splash tap. The hand guides the two shape touches. A play
 * that loses every ball replays the tutorial level with its shapes restored and leaves the
 * first-play flag unset. A play that keeps its balls sets the flag and offers Continue back to the
 * start screen.
 */
using UnityEngine;
using Xunit;

public class TutorialTest : JobTest
{
    [Fact]
    public void AFailedFirstAttemptReplaysAndAPassSetsTheFirstPlayFlag()
    {
        Run("tap", "wait 1");
        Assert.Contains("Tap the blocks to clear a way for the balls", Show());
        Assert.NotNull(Active<FtueHand>());

        Run("touch Shape1", "touch Shape2");
        Assert.Contains("Get the cup to the finish", Show());
        Assert.Null(Active<FtueHand>());

        // Every ball leaves the cup: the count after 3 s misses the first star and the level replays.
        Run("trigger Cup_regular Ball exit", "trigger Finish Cup_regular", "wait 4");
        Assert.Contains("So close! Try again", Show());
        Assert.Contains("mode FTUE, level -1, cup regular holds 30 balls, 3 shapes", Show());
        Assert.False(FtueSystem.Instance.GetFtueFirstPlayComplete());

        // This time no ball leaves the cup before the finish, and the flag is set within the 6 s
        // wait.
        Run("touch Shape1", "touch Shape2", "trigger Finish Cup_regular", "wait 6");
        Assert.True(FtueSystem.Instance.GetFtueFirstPlayComplete());
        Assert.Contains("m_challengeCompleteLevelSelectText: Continue", Show());

        Run("press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        Assert.Contains("[StartScreen(Clone)]", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
