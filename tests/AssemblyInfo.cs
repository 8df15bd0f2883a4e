using Xunit;

// The repair tools read the version of the database opened last, a process-wide value, so the tests
// run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
