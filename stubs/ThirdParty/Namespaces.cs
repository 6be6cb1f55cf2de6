// Empty namespace stand-ins: these namespaces are only named by using-lines of the game's files
// (no type of theirs is used), so each one holds a single internal placeholder type to exist.

// Stand-in for the Facebook SDK namespace (StartScreen's using-line).
namespace Facebook.Unity
{
    internal static class NamespacePlaceholder { }
}

// Stand-in for the TouchScript gestures namespace (GameplayScreen's using-line).
namespace TouchScript.Gestures
{
    internal static class NamespacePlaceholder { }
}

// Stand-in for the audio assets namespace (S3Manager's using-line).
namespace AudioScriptableObjects
{
    internal static class NamespacePlaceholder { }
}

// The company framework's social module (S3Manager's using-line).
namespace Core.Social
{
    internal static class NamespacePlaceholder { }
}

// The company framework's challenges module (S3Manager's using-line).
namespace Core.Challenges
{
    internal static class NamespacePlaceholder { }
}

// The game's front-end namespace (GameplayScreen's using-line).
namespace Spillz.Frontend
{
    internal static class NamespacePlaceholder { }
}

// The game's canvas constants namespace (Spout's using-line).
namespace Spillz.Constants.Canvas
{
    internal static class NamespacePlaceholder { }
}
