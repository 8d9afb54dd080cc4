using Xunit;

// The tests run one at a time: under Mono a run once stalled with tests of several classes starting side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
