using Xunit;

// The stand-in's engine state is global: tests run one at a time and reset it first.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
