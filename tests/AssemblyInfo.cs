using Xunit;

// The servers share process-wide state (WorkerSocketCollection, CorrelationIDDictionary) and the
// VDM tests start processes on fixed ports, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
