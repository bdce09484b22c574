using Xunit;

// The program keeps one running application's state in statics (the security system, GlobalData,
// the default data layer, the image loader), as a desktop program does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
