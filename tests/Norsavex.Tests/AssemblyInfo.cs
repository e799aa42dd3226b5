using Xunit;

// The tests open WinForms windows; Mono's WinForms is not safe to drive from parallel test classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
