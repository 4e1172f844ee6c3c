using Xunit;

// The engine stand-in is static: the tests drive it one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
