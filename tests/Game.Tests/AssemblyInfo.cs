using Xunit;

// The stand-in engine is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
