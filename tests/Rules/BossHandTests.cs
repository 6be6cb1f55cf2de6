using System.Linq;
using Core.Events;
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
        Shape inReach = Block("InReach", -2f);
        Shape belowScreen = Block("BelowScreen", -10f);
        // Two targets a round, so the one block in reach is picked twice.
        BossHand hand = Hand(new SpillzLevel.BossSettings { cooldown = 1f, speed = 10f, destroyBlockProbabilities = new[] { 0f, 1f } }, inReach, belowScreen);
        GameplayEvents.SendShapeInteractionEvent(true);

        EngineHost.Run(2f);
        Assert.True(inReach == null);
        Assert.True(belowScreen != null);

        belowScreen.transform.position = new Vector3(0f, -2f, 0f);
        EngineHost.Run(2f);
        Assert.True(belowScreen == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BlocksDestroyedByPlayBeforeTheHandReachesThemArePassedOver()
    {
        Shape[] blocks = { Block("A", -2f), Block("B", -2f), Block("C", -10f) };
        // Six picks a round take both blocks in reach; a move takes 2 s.
        BossHand hand = Hand(new SpillzLevel.BossSettings { cooldown = 1f, speed = 0.5f, destroyBlockProbabilities = new[] { 0f, 0f, 0f, 0f, 0f, 1f } }, blocks);
        GameplayEvents.SendShapeInteractionEvent(true);

        // On the way to the first target, the play destroys the second one.
        EngineHost.Run(2f);
        Shape first = Get<Shape>(hand, "m_target");
        Object.Destroy((first == blocks[0] ? blocks[1] : blocks[0]).gameObject);
        EngineHost.Run(2f);
        Assert.True(first == null);

        // The hand looks again once past it.
        blocks[2].transform.position = new Vector3(0f, -2f, 0f);
        EngineHost.Run(6f);
        Assert.True(blocks[2] == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AnAdDuringAMoveLeavesOneHandAtWork()
    {
        Shape[] blocks = { Block("A", -2f), Block("B", -2f), Block("C", -2f), Block("D", -2f) };
        // One target a round, a move of 1 s and a cool-down of 1 s: taps at about 2 s and 4 s.
        BossHand hand = Hand(new SpillzLevel.BossSettings { cooldown = 1f, speed = 1f, destroyBlockProbabilities = new[] { 1f } }, blocks);
        GameplayEvents.SendShapeInteractionEvent(true);
        EngineHost.Run(1.5f);
        AdEvents.SendAdStartedShow();
        AdEvents.SendAdShown();
        GameplayEvents.SendShapeInteractionEvent(true);
        EngineHost.Run(2.3f);
        Assert.Equal(1, blocks.Count(block => block == null));
        Assert.Empty(EngineHost.Exceptions);
    }

    static Shape Block(string name, float y)
    {
        Shape block = new GameObject(name).AddComponent<Shape>();
        block.transform.position = new Vector3(0f, y, 0f);
        return block;
    }

    /// <summary>
    /// The boss hand over the given blocks, with a camera and a cup high enough for it to work, on a
    /// fixed random sequence. A tapped block leaves its effect from Resources and is destroyed at once.
    /// </summary>
    BossHand Hand(SpillzLevel.BossSettings settings, params Shape[] blocks)
    {
        Random.InitState(7);
        EngineHost.RegisterPrefab("VFX", EngineHost.CreatePrefab("VFX"));
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";
        Cup cup = new GameObject("Cup").AddComponent<Cup>();
        cup.transform.position = new Vector3(0f, 4f, 0f);
        GameObject handObject = new GameObject("BossHand");
        handObject.AddComponent<Animator>();
        BossHand hand = handObject.AddComponent<BossHand>();
        Set(hand, "m_animator", handObject.AddComponent<UIAnimator>());
        hand.Configure(settings, blocks, 0.5f, cup);
        return hand;
    }
}
