/*
 * Abstract source of a device identifier string; DeviceManager holds one instance.
 */
namespace TaltaTix.DeviceManagement
{
	public abstract class BaseDeviceInfoProvider
	{
		public abstract string GetDeviceID();
	}
}
