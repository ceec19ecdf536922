using Xunit;

// Windows Forms under Mono and the program's settings are shared by the whole process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
