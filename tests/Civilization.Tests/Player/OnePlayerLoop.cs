using Xunit;

// The Unity stand-in keeps one player loop for the whole process, as the engine does, so tests
// that build scenes and run frames must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
