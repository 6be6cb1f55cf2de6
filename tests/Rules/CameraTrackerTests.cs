using UnityEngine;
using Xunit;

/// <summary>
/// CameraTracker: the scripted move to a height takes longer for each further started 1000 units
/// (capped), and sounds fade with the vertical distance from the camera.
/// </summary>
public class CameraTrackerTests : RulesTest
{
    const float FRAME = 0.125f;

    [Theory]
    [InlineData(1000, 2)]
    [InlineData(2500, 4)]
    [InlineData(20000, 10)]
    public void TheMoveTakesLongerForGreaterHeights(float height, float seconds)
    {
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.AddComponent<Camera>();
        CameraTracker tracker = cameraObject.AddComponent<CameraTracker>();
        Set(tracker, "m_curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        Arena arena = new GameObject("Arena").AddComponent<Arena>();
        Set(arena, "m_cup", new GameObject("Cup").AddComponent<Cup>());
        tracker.SetArena(arena);
        tracker.transform.position = new Vector3(0, 700, 0);

        float calledAt = -1;
        tracker.LerpToPosition(new Vector3(0, height, 0), () => calledAt = Time.time);
        float halfway = -1;
        while (tracker.GetLerping() && Time.time < 20)
        {
            EngineHost.Step(FRAME);
            if (Time.time == seconds / 2)
            {
                halfway = tracker.transform.position.y;
            }
        }

        Assert.Equal(seconds, Time.time);
        Assert.Equal(height, tracker.transform.position.y, 3);
        // The move starts from 0, whatever the camera's height.
        Assert.Equal(height / 2, halfway, 3);
        // The callback comes once the move is 90% done.
        Assert.InRange(calledAt, seconds * 0.9f, seconds * 0.9f + FRAME);
    }

    [Theory]
    [InlineData(0, 2.9f, 1)]
    [InlineData(30, -6, 0.5f)]
    [InlineData(0, 9.1f, 0)]
    public void SoundsFadeWithVerticalDistance(float x, float y, float volume)
    {
        CameraTracker tracker = new GameObject("Camera").AddComponent<CameraTracker>();
        tracker.transform.position = new Vector3(0, 100, 0);
        Assert.Equal(volume, tracker.AudioDistanceAttenuation(new Vector3(x, 100 + y, 5)), 5);
    }
}
