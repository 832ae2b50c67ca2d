/*
 * Returns a fixed message in place of a real identifier.
 */
namespace TaltaTix.DeviceManagement
{
	public class UnSupportDeviceInfoProvider : BaseDeviceInfoProvider
	{
		public override string GetDeviceID()
		{
			return "Unsupported device.";
		}
	}
}
