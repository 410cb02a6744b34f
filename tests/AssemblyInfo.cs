using Xunit;

// The tests share one emulated registry (MONO_REGISTRY_PATH, HOME): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
