/*
 * Asset holding the list of quality requirements that auto-detection scans; since the highest
 * passing level wins, the order of entries does not change the result.
 */
using UnityEngine;

namespace TaltaTix.Hope.SettingsManagement
{
    [CreateAssetMenu(menuName = "HOPE/Quality requirement settings")]
    public class QualityRequirementSettings : ScriptableObject
    {
        [SerializeField]
        private QualityRequirement[] requirements;

        public QualityRequirement[] Requirements => requirements;
    }
}
