// The engine stand-in is one process-wide world (static player loop, scenes, GameManager singleton): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
