using SpillzServerObjects;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// BossHand: while the cup is above the target height, the hand taps blocks between the screen
/// bottom and that height, a cooldown apart, for as long as the level lasts.
/// </summary>
public class BossHandTests : RulesTest
{
    [Fact]
    public void ABlockIsTargetedOnceAndTheHandGoesOnAfterIt()
    {
        // A tapped block leaves its effect from Resources and is destroyed at once.
        EngineHost.RegisterPrefab("VFX", EngineHost.CreatePrefab("VFX"));
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";
        Cup cup = new GameObject("Cup").AddComponent<Cup>();
        cup.transform.position = new Vector3(0f, 4f, 0f);
        Shape inReach = new GameObject("InReach").AddComponent<Shape>();
        inReach.transform.position = new Vector3(0f, -2f, 0f);
        Shape belowScreen = new GameObject("BelowScreen").AddComponent<Shape>();
        belowScreen.transform.position = new Vector3(0f, -10f, 0f);

        GameObject handObject = new GameObject("BossHand");
        handObject.AddComponent<Animator>();
        BossHand hand = handObject.AddComponent<BossHand>();
        Set(hand, "m_animator", handObject.AddComponent<UIAnimator>());
        // Two targets a round, so the one block in reach is picked twice.
        SpillzLevel.BossSettings settings = new SpillzLevel.BossSettings { cooldown = 1f, speed = 10f, destroyBlockProbabilities = new[] { 0f, 1f } };
        hand.Configure(settings, new[] { inReach, belowScreen }, 0.5f, cup);
        GameplayEvents.SendShapeInteractionEvent(true);

        EngineHost.Run(2f);
        Assert.True(inReach == null);
        Assert.True(belowScreen != null);

        belowScreen.transform.position = new Vector3(0f, -2f, 0f);
        EngineHost.Run(2f);
        Assert.True(belowScreen == null);
        Assert.Empty(EngineHost.Exceptions);
    }
}
