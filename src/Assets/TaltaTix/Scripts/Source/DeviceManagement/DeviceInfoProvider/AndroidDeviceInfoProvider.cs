/*
 * Returns the Unity device unique identifier with hyphens added, and caches it after the first
 * call.
 */
using UnityEngine;

namespace TaltaTix.DeviceManagement
{
	public class AndroidDeviceInfoProvider : BaseDeviceInfoProvider
	{
		private string deviceID;

		public override string GetDeviceID()
		{
			if (!string.IsNullOrEmpty(deviceID)) 
			{
				return deviceID;
			}

			deviceID = SystemInfo.deviceUniqueIdentifier;
			// Each index counts the hyphens already inserted, so a 32-character id becomes
			// 8-4-4-4-12 groups; the id must be at least 20 characters long or the last Insert
			// throws.
			deviceID = deviceID.Insert(8, "-").Insert(13, "-").Insert(18, "-").Insert(23, "-");

			return deviceID;
		}
	}
}
