/*
 * On Awake, passes this object and its inspector-set GraphicSettings to ApplyObjectSettings on the
 * QualitySettingsManager singleton.
 */
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Utilities
{
    public class ApplyQualitySettings : MonoBehaviour
    {
        [SerializeField] protected GraphicSettings EnableOnSettings;

        private void Awake()
        {
            Singleton<QualitySettingsManager>.Instance.ApplyObjectSettings(EnableOnSettings, gameObject);
        }
    }
}
