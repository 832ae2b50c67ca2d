/*
 * Abstract profile of a device: four screen margins plus a check on the running device;
 * DeviceManager keeps the first detector in its list whose IsDeviceMatched returns true.
 */
namespace TaltaTix.DeviceManagement
{
    public abstract class DeviceDetector
    {
        public abstract float LeftMargin { get; }
        public abstract float RightMargin { get; }
        public abstract float TopMargin { get; }
        public abstract float BottomMargin { get; }

        public abstract bool IsDeviceMatched();
    }
}
