/*
 * Region keys; the service and toolbar modules register their MainView in MainRegion.
 */
namespace solvivio.gripper.infrastructure.Region
{
    public static class RegionNames
    {
        public const string MainRegion = "MainRegion";
        public const string GripperSummaryRegion = "GripperSummaryRegion";
        public const string TeachingRegion = "TeachingRegion";
    }
}
