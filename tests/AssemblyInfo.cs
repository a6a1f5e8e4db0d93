using Xunit;

// Forms, the simulator and static program state are shared: those tests run one at a time, in the
// assembly's one collection. The libraries' tests share none of it and run beside them in "Libraries".
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]
