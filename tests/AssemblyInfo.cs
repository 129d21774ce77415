// The app's state lives in statics (globals, the engine stand-in), so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
