using Xunit;

// The game keeps singletons and settings in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
