using Xunit;

// Forms, the simulator and static program state are shared: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
