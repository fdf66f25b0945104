using Xunit;

// The game's singletons, the engine stand-in's object list and its clock are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
