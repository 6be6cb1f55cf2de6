using System.IO;
using System.Linq;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeMapTest : JobTest
{
    [Fact]
    public void ZonesScrollCellsLockCupsChangeAndAFreePrizeComes()
    {
        PastTutorial();
        Run("press StartScreen.OnChallengesPressed", "wait 1");
        Assert.Contains("m_cupName: regular\n  m_uiZoneName: Zone 1\n  m_uiStarsOwned: 0\n  m_uiStarsTotal: / 60", Show());

        // The top zone's cells come first: cell 21 is level 1, open; cell 22 is level 2, locked.
        Assert.False(Cell(1).GetLocked());
        Assert.True(Cell(2).GetLocked());
        Run("press LevelCell#22.OnPress");
        Assert.Contains("[ChallengeMapScreen(Clone)]", Show());

        Run("drag -1500", "wait 3");
        Assert.Contains("m_uiZoneName: Zone 2", Show());
        Run("drag 1500", "wait 3");
        Assert.Contains("m_uiZoneName: Zone 1", Show());

        Run("press ChallengeMapScreen.OnFooterPreseed", "wait 1", "press CustomiseScreen.OnNextItemPressed cup");
        Assert.Contains("[CustomiseScreen(Clone)]\n  Cup: beginner", Show());
        Run("press CustomiseScreen.OnBackPressed", "wait 1");
        Assert.Contains("m_cupName: beginner", Show());

        // Each mode shows and plays its own cup: the endless screen keeps regular, the map beginner.
        Run("press ChallengeMapScreen.OnBackClicked", "press StartScreen.OnEndlessModePressed", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1");
        Assert.Contains("mode ENDLESS, level 0, cup regular", Show());
        Run("press GameplayScreen.OnPausePressed", "press GameplayScreen.OnPauseQuitPressed", "wait 1", "press StartScreen.OnChallengesPressed", "wait 1");
        Assert.Contains("m_cupName: beginner", Show());

        // A level done for the first time counts towards the free prize (3 in the settings).
        SaveDataManager.SetInt("number_of_levels_since_free_prize_shown", 2);
        Run("press LevelCell#21.OnPress", "wait 1");
        Assert.Contains("mode CHALLENGE, level 0, cup beginner holds 30 balls", Show());
        Run("press StarRequirementPopup.OnPlayPressed", "wait 3", "trigger Finish Cup_beginner", "wait 5.5", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        Assert.Contains("m_uiStarsOwned: 3", Show());
        Assert.Contains("Title: Free prize", Show());
        Assert.False(Cell(2).GetLocked());

        // Claimed with no video, nothing; with the video, the XP to the next XP level (100), shown
        // on the bar; the popup hides and the map scrolls.
        Run("offline", "press FreePrizePopUp.OnClaimPressed", "online");
        Assert.Contains("Title: Free prize", Show());
        Run("press FreePrizePopUp.OnClaimPressed", "wait 2", "drag -1500", "wait 3");
        Assert.Equal(100, SaveDataManager.GetInt("xp_total", 0));
        Assert.Contains("m_levelUpText: Level up!", Show());
        Assert.Contains("m_uiZoneName: Zone 2", Show());
        Assert.DoesNotContain("Free prize", Show());
        Assert.Equal(0, SaveDataManager.GetInt("number_of_levels_since_free_prize_shown", 0));

        // Closed, no prize; the count starts again too.
        SaveDataManager.SetInt("number_of_levels_since_free_prize_shown", 2);
        Run("press LevelCell#22.OnPress", "wait 1", "press StarRequirementPopup.OnPlayPressed", "wait 3", "trigger Finish Cup_beginner", "wait 5.5", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        int xp = SaveDataManager.GetInt("xp_total", 0);
        Run("press FreePrizePopUp.OnClosePressed");
        Assert.DoesNotContain("Free prize", Show());
        Assert.Equal(xp, SaveDataManager.GetInt("xp_total", 0));
        Assert.Equal(0, SaveDataManager.GetInt("number_of_levels_since_free_prize_shown", 0));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheLevelsAreAskedForAgainWhenTheMapOpensOnceTheNetworkIsBack()
    {
        // A first start without a network: the login's level requests fail.
        Directory.Delete(m_dataFolder, true);
        Restart(true);
        Run("tap", "wait 1", "touch Shape1", "touch Shape2", "trigger Finish Cup_regular", "wait 6", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        Assert.Null(LevelManager.Instance.GetLevelSettings(false));

        Run("online", "press StartScreen.OnChallengesPressed", "wait 1");
        Assert.Contains("m_uiZoneName: Zone 1", Show());
        Assert.False(Cell(1).GetLocked());
        StartLevel(21);
        Assert.Contains("mode CHALLENGE, level 0, cup regular holds 30 balls", Show());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ATallMapStopsAtItsLastZoneAndACupChangeFitsTheMapToThatCup()
    {
        PastTutorial();
        // A map taller than a zone: the last zone's top passes its end line before the scroll stops.
        Resources.Load<GameObject>("Prefabs/Screens/ChallengeMapScreen").transform.Find("MapContainer").GetComponent<RectTransform>().sizeDelta = new Vector2(1242f, 2400f);
        Run("press StartScreen.OnChallengesPressed", "wait 1", "drag -1800", "wait 3");
        Assert.Contains("m_uiZoneName: Zone 2", Show());
        Assert.Empty(EngineHost.Exceptions);

        // The beginner cup has done 45 levels, so its map goes on to 65 (20 generated past them) and
        // opens in the third zone.
        for (int level = 0; level < 45; level++)
        {
            ChallengesDataManager.Instance.SetLevelStars("beginner", level, 30, 3);
        }
        Run("press ChallengeMapScreen.OnFooterPreseed", "wait 1", "press CustomiseScreen.OnNextItemPressed cup", "press CustomiseScreen.OnBackPressed", "wait 1");
        Assert.Contains("m_cupName: beginner\n  m_uiZoneName: Zone 3", Show());
        Assert.Empty(EngineHost.Exceptions);
    }

    static LevelCell Cell(int number)
    {
        return EngineHost.LiveObjects().Select(go => go.GetComponent<LevelCell>())
            .First(cell => cell != null && cell.gameObject.activeInHierarchy && cell.transform.Find("m_number").GetComponent<Text>().text == number.ToString());
    }
}
