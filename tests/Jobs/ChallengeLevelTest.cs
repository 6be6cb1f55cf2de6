/*
 * Plays the regular cup's first challenge level end to end through the job harness: opening it
 * from the challenges list, playing, pausing and retrying, failing, finishing, and then restarting
 * the game. Each Run argument is a scripted input or a wait, and Show gives the text that the
 * assertions search. The test checks when the result appears and that a retry counts one play for
 * interstitial pacing. It also checks that the best star count survives a lost retry and a
 * restart, both in local progress and in the server store file.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ChallengeLevelTest : JobTest
{
    [Fact]
    public void APlayIsCountedThreeSecondsAfterTheFinishAndItsStarsAreKept()
    {
        PastTutorial();
        // A cup whose spawner sits above its origin spills the balls around the spawner.
        LevelManager.Instance.GetCurrentCup().GetBallSpawner().transform.localPosition = new Vector3(0f, 200f, 0f);
        // LevelCell#21 opens the star requirement popup, and the camera is still moving towards
        // the cup when the popup appears.
        Run("press StartScreen.OnChallengesPressed", "wait 1", "press LevelCell#21.OnPress");
        Assert.Contains("m_title: Stars needed\n  Row1: 5\n  Row2: 15\n  Row3: 25", Show());
        Assert.True(LevelManager.Instance.GetCameraTracker().GetLerping());

        // The camera pans to the cup meanwhile; the popup's play button starts the play.
        Run("wait 3", "press StarRequirementPopup.OnPlayPressed", "touch Shape1");
        Assert.False(LevelManager.Instance.GetCameraTracker().GetLerping());
        // The touch removed one of the three shapes; the retry below brings all three back.
        Assert.Contains("mode CHALLENGE, level 0, cup regular holds 30 balls, 2 shapes", Show());
        Vector3[] corners = new Vector3[4];
        ((RectTransform)Active<BallSpawner>().transform).GetWorldCorners(corners);
        // corners[0] and corners[1] are the spawner's bottom-left and top-left world corners.
        // Every ball must therefore lie between the spawner's bottom and top edges, even with the
        // spawner moved 200 units up.
        Assert.All(Object.FindObjectsOfType<Ball>(), ball => Assert.InRange(ball.transform.position.y, corners[0].y, corners[1].y));

        Run("press GameplayScreen.OnPausePressed");
        // The pause text counts levels from 1, so level 0 shows as Level 1.
        Assert.Contains("m_pauseLevelText: Level 1", Show());
        Run("press GameplayScreen.OnPauseRetryPressed false", "wait 1");
        Assert.Contains("mode CHALLENGE, level 0, cup regular holds 30 balls, 3 shapes", Show());

        // All balls lost: no star; retry.
        Run("trigger Cup_regular Ball exit", "trigger Finish Cup_regular", "wait 3.5");
        Assert.Contains("m_title: Level failed", Show());
        // plays is read after the failure and before the retry, so the retry alone must add
        // exactly one.
        int plays = PlayerPrefs.GetInt("challenges_since_last_interstitial", 0);
        Run("wait 2", "press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        Assert.Contains("mode CHALLENGE, level 0, cup regular holds 30 balls, 3 shapes", Show());
        Assert.Equal(plays + 1, PlayerPrefs.GetInt("challenges_since_last_interstitial", 0));

        // Quit and retry wait while the balls are counted.
        Run("trigger Finish Cup_regular", "wait 1", "press GameplayScreen.OnGameOverQuitPressed", "press GameplayScreen.OnGameOverRetryPressed", "wait 1.8");
        Assert.DoesNotContain("Level complete", Show());
        Run("wait 0.2");
        Assert.Contains("m_title: Level complete!", Show());
        Assert.Equal(3, Active<StarsWidget>().GetStarsAwarded());
        // The three stars also reached the server store file as max_stars.
        Assert.Contains("\"max_stars\":3", File.ReadAllText(Path.Combine(m_dataFolder, "ServerStore.json")));

        // A retry that loses shows none of the stars of the play before.
        Run("wait 2", "press GameplayScreen.OnGameOverRetryPressed", "wait 1", "trigger Cup_regular Ball exit", "trigger Finish Cup_regular", "wait 5.5");
        Assert.Contains("m_title: Level failed", Show());
        // The failed retry has no StarAnimation active, so the three stars of the earlier play are
        // not shown again.
        Assert.Null(Active<StarAnimation>());

        Run("wait 2", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        // The lost retry leaves the stars owned at 3.
        Assert.Contains("m_uiStarsOwned: 3", Show());
        Assert.Empty(EngineHost.Exceptions);

        // After a restart, the stars come back from saved progress, both in the list and for level
        // 0 of the regular cup.
        Restart();
        Run("tap", "wait 1", "press StartScreen.OnChallengesPressed", "wait 1");
        Assert.Contains("m_uiStarsOwned: 3", Show());
        Assert.Equal(3, ChallengesDataManager.Instance.GetLevelStars("regular", 0));
    }
}
