/// <summary>
/// A kind of ArenaObject that adds no members of its own.
/// </summary>
public class Knub : ArenaObject {
    
}
