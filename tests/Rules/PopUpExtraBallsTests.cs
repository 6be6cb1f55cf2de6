/*
 * Builds a PopUpExtraBalls on a new object, with settings for its offers and timing, sets the play
 * count for one level through SaveDataManager, and calls TryShowPopUp. The tests read the popup's
 * private visual lists and button text through Get to see which offer it showed, and read the
 * analytics lines through EngineHost.Log.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// PopUpExtraBalls.TryShowPopUp: offered on the play that equals attemptsBeforePopUpShows and then
/// every showAfterEveryXAttempts plays, as the offer the settings enable, when a video can play.
/// </summary>
public class PopUpExtraBallsTests : RulesTest
{
    /// <summary>
    /// Any level number works, since plays are stored per level.
    /// </summary>
    const int LEVEL = 7;

    PopUpExtraBalls BuildPopUp(bool extraBalls, bool helperCup, int attempts, int every)
    {
        ApplySettings("{ \"numBallsInChallengeSpout\": 15, \"popUpRewardSettings\": { \"extraBalls\": " + (extraBalls ? "true" : "false")
            + ", \"helperCup\": " + (helperCup ? "true" : "false") + ", \"attemptsBeforePopUpShows\": " + attempts
            + ", \"showAfterEveryXAttempts\": " + every + " } }");
        GameObject popUp = new GameObject("PopUpExtraBalls");
        PopUpExtraBalls component = popUp.AddComponent<PopUpExtraBalls>();
        EngineHost.FillUnsetReferences(popUp);
        return component;
    }

    static void SetPlays(int plays)
    {
        // The count is stored under the prefix plus the level number, and TryShowPopUp is then
        // given that same level.
        SaveDataManager.SetInt("extra_balls_level_played_", LEVEL.ToString(), plays);
    }

    [Theory]
    [InlineData(2, 3, "FFTFFTFFTFFTF")]
    [InlineData(3, 2, "FFFTFTFTFTFTF")]
    public void ShowsOnTheFirstDueAttemptThenEveryXAttempts(int attempts, int every, string expected)
    {
        PopUpExtraBalls popUp = BuildPopUp(true, false, attempts, every);
        string shown = string.Empty;
        for (int plays = 0; plays <= 12; plays++)
        {
            SetPlays(plays);
            shown += popUp.TryShowPopUp(LEVEL, null, null) ? "T" : "F";
        }
        Assert.Equal(expected, shown);
    }

    [Theory]
    [InlineData(true, false, true, true, "extra")]
    [InlineData(false, true, true, true, "helper")]
    [InlineData(false, false, true, false, "unchanged")]
    [InlineData(true, false, false, false, "hidden")]
    public void ShowsTheEnabledOfferOnlyWhenAVideoCanPlay(bool extraBalls, bool helperCup, bool online, bool shown, string state)
    {
        // attemptsBeforePopUpShows 0 makes play 0 due, so only the offer settings and the
        // connection decide.
        PopUpExtraBalls popUp = BuildPopUp(extraBalls, helperCup, 0, 5);
        EngineHost.InternetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        SetPlays(0);

        Assert.Equal(shown, popUp.TryShowPopUp(LEVEL, null, null));
        GameObject extraVisual = Get<List<GameObject>>(popUp, "m_extraBallsVisuals")[0];
        GameObject helperVisual = Get<List<GameObject>>(popUp, "m_helperCupVisuals")[0];
        // extra and helper show only that offer's visual. unchanged means nothing is enabled while
        // online: refused, but the popup object stays active. hidden means offline: refused, with
        // the object deactivated.
        Assert.Equal(state != "hidden", popUp.gameObject.activeSelf);
        if (state == "extra" || state == "helper")
        {
            Assert.Equal(state == "extra", extraVisual.activeSelf);
            Assert.Equal(state == "helper", helperVisual.activeSelf);
        }
        if (state == "extra")
        {
            // 15 comes from numBallsInChallengeSpout in the settings.
            Assert.Equal("Start with 15 more balls", Get<Text>(popUp, "m_extraBallsButtonText").text);
        }
    }

    [Fact]
    public void BothOffersEnabledAreChosenAtRandom()
    {
        PopUpExtraBalls popUp = BuildPopUp(true, true, 0, 5);
        SetPlays(0);
        Random.InitState(3);
        GameObject extraVisual = Get<List<GameObject>>(popUp, "m_extraBallsVisuals")[0];
        int extra = 0;
        for (int i = 0; i < 200; i++)
        {
            Assert.True(popUp.TryShowPopUp(LEVEL, null, null));
            extra += extraVisual.activeSelf ? 1 : 0;
        }
        // With both offers enabled, 200 offers should split near 100 each, and 70 to 130 allows
        // for chance under the fixed seed.
        Assert.InRange(extra, 70, 130);
    }

    [Fact]
    public void AnOfferDeclinedAfterAWatchedOneIsSentAsDeclined()
    {
        List<string> log = new List<string>();
        EngineHost.Log = log.Add;
        PopUpExtraBalls popUp = BuildPopUp(false, true, 0, 5);
        SetPlays(0);

        popUp.TryShowPopUp(LEVEL, () => { }, null);
        popUp.OnHelperCupPressed();
        // The step runs a frame after the watch press, before the second offer is shown and
        // declined.
        EngineHost.Step();
        popUp.TryShowPopUp(LEVEL, () => { }, null);
        popUp.NoThanks();
        // Only the helper_cup_popup lines count, compared from their first brace on; the later
        // decline must be logged as no_thanks, not as the earlier watch.
        Assert.Equal(new[] { "{choice=watch_vid}", "{choice=no_thanks}" }, log.Where(line => line.Contains("helper_cup_popup")).Select(line => line.Substring(line.IndexOf('{'))));
    }
}
