using Xunit;

/// <summary>
/// ShareMomentCheck keeps inFrames + delayFrames ball counts in a ring buffer and asks for a
/// capture when the count dropped by more than lostBalls between the oldest sample and the one
/// delayFrames back.
/// </summary>
public class ShareMomentCheckTests : RulesTest
{
    [Theory]
    // Buffer of 5: the drop at frame 5 shows only after the 2 frames of delay, while the oldest
    // sample is still from before it.
    [InlineData(5, 3, 2, 94, "FFFFFFFTTF")]
    // A drop equal to lostBalls does not capture.
    [InlineData(6, 3, 2, 94, "FFFFFFFFFF")]
    // With no frames set, nothing is measured.
    [InlineData(0, 0, 0, 0, "FFFFFFFFFF")]
    public void CapturesWhenMoreThanLostBallsDropWithinTheWindow(int lostBalls, int inFrames, int delayFrames, int droppedTo, string captures)
    {
        ApplySettings("{ \"shareMomentSettings\": { \"lostBalls\": " + lostBalls + ", \"inFrames\": " + inFrames + ", \"delayFrames\": " + delayFrames + " } }");
        ShareMomentCheck check = new ShareMomentCheck();
        check.Init();

        string actual = string.Empty;
        for (int frame = 0; frame < captures.Length; frame++)
        {
            check.Update(frame < 5 ? 100 : droppedTo);
            actual += check.ShouldCaptureScreen() ? "T" : "F";
        }
        Assert.Equal(captures, actual);
    }
}
