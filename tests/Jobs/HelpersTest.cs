using System.Linq;
using UI;
using UnityEngine;
using Xunit;

public class HelpersTest : JobTest
{
    [Fact]
    public void SplashBallsSpinnerHapticsEffectsAndKillZonesDoTheirPart()
    {
        // The splash spawns its balls at once and every 4 s; its collider removes those reaching it.
        Assert.Equal(5, SplashBalls());
        Run("wait 4");
        Assert.Equal(10, SplashBalls());
        Run("trigger SplashCollider Ball", "wait 0.1");
        Assert.Equal(0, SplashBalls());

        // The ranking's sign-in shows the loading spinner; the game hides it when the sign-in fails.
        PastTutorial();
        Run("press StartScreen.OnRankingPressed");
        Assert.Contains(m_log, line => line.StartsWith("[SignIn]"));
        Assert.False(FullScreenLoading.Instance.IsActive());

        // The customise screen's list scrolls to a place the game names.
        Run("press StartScreen.OnChallengesPressed", "wait 1", "press ChallengeMapScreen.OnFooterPreseed", "wait 1", "press ScrollViewHelpers.ScrollToPositionY 500", "wait 0.5");
        Assert.Equal(500f, GameObject.Find("Content").transform.localPosition.y);
        Run("press CustomiseScreen.OnBackPressed", "wait 1");

        // A tapped shape buzzes and leaves an effect that removes itself; buttons pick their buzz.
        StartLevel(21);
        m_log.Clear();
        Run("touch Shape1", "press HapticTrigger.TriggerLightImpactHapticFeedback HEAVY_IMPACT", "press HapticTrigger.TriggerHapticNotification SUCCESS");
        Assert.Equal(new[] { "[Haptics] LIGHT_IMPACT", "[Haptics] HEAVY_IMPACT", "[Haptics] NOTIFICATION_SUCCESS" }, m_log.Where(line => line.StartsWith("[Haptics]")));
        Assert.NotNull(GameObject.Find("VFX(Clone)"));
        Run("wait 1.1");
        Assert.Null(GameObject.Find("VFX(Clone)"));

        // Balls and shapes leaving the camera's kill zone are removed.
        Run("trigger KillZone Ball exit", "trigger KillZone Shape2 exit", "wait 0.1");
        Assert.Contains("cup regular holds 0 balls, 1 shapes", Show());
        Assert.Empty(EngineHost.Exceptions);
    }

    static int SplashBalls()
    {
        return EngineHost.LiveObjects().Count(go => go.name == "Ball" && go.activeInHierarchy);
    }
}
