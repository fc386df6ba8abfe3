// The engine stand-in keeps global state (objects, scenes, input, time): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
