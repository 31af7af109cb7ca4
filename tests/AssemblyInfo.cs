using Xunit;

// The engine stand-in is one global scene and clock: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
