using Xunit;

// One SQL Server stand-in (SQLite, one writer at a time) serves the whole run: test classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
