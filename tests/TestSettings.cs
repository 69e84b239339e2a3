using Xunit;

// The phone's stand-in keeps one application, one dispatcher loop and one host record at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
