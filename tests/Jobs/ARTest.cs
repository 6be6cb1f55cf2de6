using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The AR button waits for the camera permission, lists the AR challenges, and the AR
/// level starts once the device has found a surface and the platform is placed on it; a lost
/// surface holds a timed level's countdown until it is found again.
/// </summary>
public class ARTest : JobTest
{
    [Fact]
    public void AnARChallengeStartsOnThePlacedPlatform()
    {
        PastTutorial();
        Run("press StartScreen.OnARPressed", "wait 1");
        Assert.DoesNotContain("AR challenges", Commands.Show());

        Run("press DeviceCamera.OnCameraAuthorised true", "wait 1");
        Assert.Contains("m_title: AR challenges", Commands.Show());

        Run("press LevelCell.OnPress", "wait 2");
        Assert.Contains("mode AR, level 0, cup ar_regular", Commands.Show());
        Assert.DoesNotContain("Stars needed", Commands.Show());

        // A tap on a surface the device has lost places no platform.
        Run("press UnityARHitTestExample.SurfaceFound", "press UnityARHitTestExample.SurfaceLost", "press UnityARHitTestExample.TapSurface", "wait 1");
        Assert.DoesNotContain("Stars needed", Commands.Show());

        Run("press UnityARHitTestExample.SurfaceFound", "press UnityARHitTestExample.TapSurface", "wait 1");
        Assert.Contains("m_title: Stars needed", Commands.Show());

        Run("press StarRequirementPopup.OnPlayPressed", "wait 1", "touch Shape1", "trigger Finish Cup_ar_regular", "wait 4");
        Assert.Contains("Level complete!", Commands.Show());
        Assert.Equal(3, ChallengesDataManager.Instance.GetLevelStars(LevelManager.AR_DEFAULT_CUP, 0));

        // The timed second level: the countdown holds while the surface is lost and runs on once it is found.
        Run("press GameplayScreen.OnGameOverQuitPressed", "wait 1", "press LevelCell#2.OnPress", "wait 2");
        Run("press UnityARHitTestExample.SurfaceFound", "press UnityARHitTestExample.TapSurface", "wait 1", "press StarRequirementPopup.OnPlayPressed", "wait 2");
        int seconds = TimerSeconds();
        Run("press UnityARHitTestExample.SurfaceLost", "wait 3");
        Assert.Equal(seconds, TimerSeconds());
        Assert.Contains("Title: Looking for a surface", Commands.Show());
        Run("press UnityARHitTestExample.SurfaceFound", "wait 2");
        Assert.True(TimerSeconds() < seconds);
        Assert.Empty(EngineHost.Exceptions);
    }

    static int TimerSeconds()
    {
        return int.Parse(Commands.Show().Split('\n').Single(line => line.Contains("Timer: ")).Split(": ")[1]);
    }
}
