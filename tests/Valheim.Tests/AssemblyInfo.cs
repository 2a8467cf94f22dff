// The plug-in, the link and the stand-in game are process-wide (static state, Harmony patches): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
