using Xunit;

// The Unity stand-in's engine is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
