/*
 * Process-wide singleton that, in Init, creates the Android identifier provider and keeps the
 * first device detector in its list that reports a match. GetDeviceID forwards to that provider,
 * so Init must run before it.
 */
using System.Collections.Generic;

using TaltaTix.Utilities;

namespace TaltaTix.DeviceManagement
{
    public class DeviceManager : Singleton<DeviceManager>
    {
        public DeviceDetector matchedDevice { get; private set; }

        private List<DeviceDetector> detectors;

        private BaseDeviceInfoProvider deviceInfo;

        public void Init()
        {
            deviceInfo = new AndroidDeviceInfoProvider();

            detectors = new List<DeviceDetector>();
            // When no detector matches, matchedDevice stays null.
            SetMatchedDevice();
        }

        public string GetDeviceID()
        {
            return deviceInfo.GetDeviceID();
        }

        private void SetMatchedDevice()
        {
            // The first match wins, so list order decides between detectors that could both match.
            foreach (var detector in detectors)
            {
                if (detector.IsDeviceMatched())
                {
                    matchedDevice = detector;
                    return;
                }
            }
        }
    }
}
