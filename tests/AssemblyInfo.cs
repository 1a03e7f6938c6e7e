// The code under test keeps process-wide state (singletons, the current directory), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
