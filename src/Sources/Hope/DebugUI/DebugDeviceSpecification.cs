/*
 * Fills the debug text fields once, on Start, with the device's processor count and frequency and
 * its system and graphics memory sizes as SystemInfo reports them, plus the quality level that
 * QualitySettingsManager auto-detects.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.DebugUI {
	public class DebugDeviceSpecification : MonoBehaviour 
	{
		[SerializeField]
		Text processorCountValueText;
		[SerializeField]
		Text processorFrequencyValueText;
		[SerializeField]
		Text systemMemoryValueText;
		[SerializeField]
		Text graphicMemoryValueText;
		[SerializeField]
		Text autoDetectQualityValueText;

		void Start () 
		{
			processorCountValueText.text = SystemInfo.processorCount.ToString();
			// Values are shown raw: the frequency in MHz and the memory sizes in megabytes, as
			// SystemInfo gives them.
			processorFrequencyValueText.text = SystemInfo.processorFrequency.ToString();
			systemMemoryValueText.text = SystemInfo.systemMemorySize.ToString();
			graphicMemoryValueText.text = SystemInfo.graphicsMemorySize.ToString();
			autoDetectQualityValueText.text = Singleton<QualitySettingsManager>.Instance.GetAutoDetectQualityLevel().ToString();
		}
	}
}
