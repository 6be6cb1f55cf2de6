using UnityEngine;
using Xunit;

/// <summary>
/// When many balls are lost at once (more than shareMomentSettings.lostBalls within
/// inFrames) the play is captured; the end of the play offers that moment for sharing. No shape is
/// popped here, so the loss is the only capture.
/// </summary>
public class ShareMomentTest : JobTest
{
    [Fact]
    public void ABigLossIsCapturedAndOfferedForSharing()
    {
        PastTutorial();
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1");
        // The balls fall out of the camera's kill zone.
        Run("trigger KillZone Ball exit", "wait 8", "press GameplayScreen.OnNoThanksPressed", "wait 2");
        string shown = Show();
        Assert.Contains("m_title: Share this moment", shown);
        Assert.Contains("cup regular holds 0 balls", shown);

        Run("press PopupShareMomentSpillz.OnSharePressed");
        Assert.Contains(m_log, line => line.StartsWith("[Analytics] share_moment_shared"));
        Assert.DoesNotContain("Share this moment", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
