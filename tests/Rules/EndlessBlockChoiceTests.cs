/*
 * Builds an EndlessArena from settings with milestone entries and one block prefab per given
 * difficulty. It then calls the arena's non-public GenerateBlock by reflection, with the main
 * camera placed at a chosen depth. Seeding Random before each run makes the draws repeat, so the
 * counted ranges stay fixed.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// EndlessArena picks each new block's difficulty from the highest milestone the distance has
/// reached, by that milestone's probabilities, then a block of that difficulty.
/// </summary>
public class EndlessBlockChoiceTests : RulesTest
{
    /// <summary>
    /// The instantiated copy of the arena; the prefab built in BuildArena is never asked for
    /// blocks.
    /// </summary>
    EndlessArena m_arena;

    /// <summary>
    /// difficulties is the JSON array placed under endlessSettings. Each value in blockDifficulties
    /// gives one block, so a repeated value gives that difficulty more than one block.
    /// </summary>
    void BuildArena(string difficulties, params int[] blockDifficulties)
    {
        ApplySettings("{ \"endlessSettings\": { \"difficulties\": " + difficulties + " } }");
        // Generate moves Camera.main, so a camera tagged MainCamera is created before the arena.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject arena = EngineHost.CreatePrefab("EndlessArena");
        EndlessBlock[] blocks = blockDifficulties.Select(difficulty =>
        {
            GameObject block = EngineHost.CreatePrefab("Block" + difficulty);
            block.AddComponent<RectTransform>().sizeDelta = new Vector2(10, 100);
            EndlessBlock endlessBlock = block.AddComponent<EndlessBlock>();
            Set(endlessBlock, "m_difficulty", difficulty);
            return endlessBlock;
        }).ToArray();
        Set(arena.AddComponent<EndlessArena>(), "m_blocks", blocks);
        m_arena = Object.Instantiate(arena).GetComponent<EndlessArena>();
    }

    /// <summary>
    /// The difficulties of count new blocks with the camera fallen that far from the start.
    /// </summary>
    int[] Generate(float distance, int count)
    {
        // A distance d puts the camera at y = -d.
        Camera.main.transform.position = new Vector3(0, -distance, 0);
        MethodInfo generate = typeof(EndlessArena).GetMethod("GenerateBlock", BindingFlags.Instance | BindingFlags.NonPublic);
        return Enumerable.Range(0, count).Select(i => ((EndlessBlock)generate.Invoke(m_arena, null)).GetDifficulty()).ToArray();
    }

    [Theory]
    [InlineData(49, 0)]
    [InlineData(50, 1)]
    [InlineData(200, 2)]
    public void TheHighestMilestoneReachedChoosesTheDifficulty(float distance, int difficulty)
    {
        // The milestones are listed out of order, so the choice must come from the highest
        // milestone reached, not the last one listed. At 49 only milestone 0 is reached, giving
        // difficulty 0; 50 gives 1 and 200 gives 2.
        BuildArena(@"[ { ""milestone"": 50, ""probabilities"": [ 0, 1, 0 ] },
                       { ""milestone"": 0, ""probabilities"": [ 1, 0, 0 ] },
                       { ""milestone"": 200, ""probabilities"": [ 0, 0, 1 ] } ]", 0, 1, 0, 2);
        Random.InitState(1);
        Assert.All(Generate(distance, 20), d => Assert.Equal(difficulty, d));
    }

    [Fact]
    public void ProbabilitiesWeighTheDifficultiesAndAMissingOneFallsBackToAllBlocks()
    {
        BuildArena(@"[ { ""milestone"": 0, ""probabilities"": [ 1, 3 ] },
                       { ""milestone"": 100, ""probabilities"": [ 0, 0, 2 ] } ]", 0, 1, 3);
        Random.InitState(7);

        // At milestone 0 the weights 1 and 3 give difficulty 1 about 3/4 of the time: 300 of 400
        // expected, with 270 to 330 accepted. No draw may be 3, since no weight names it.
        int[] weighed = Generate(0, 400);
        Assert.Equal(400, weighed.Count(d => d == 0 || d == 1));
        Assert.InRange(weighed.Count(d => d == 1), 270, 330);

        // At 100 the only weighted difficulty is 2, which has no block. The choice falls back to
        // all blocks, so 0, 1 and 3 all turn up in 300 draws.
        int[] fallback = Generate(100, 300);
        Assert.Equal(new[] { 0, 1, 3 }, fallback.Distinct().OrderBy(d => d));
    }
}
