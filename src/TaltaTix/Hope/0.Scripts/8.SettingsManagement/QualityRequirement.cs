/*
 * Serializable row giving the minimum hardware for one quality level on one platform. Its private
 * serialized fields are edited in the inspector and exposed read-only, and QualitySettingsManager
 * checks each one against SystemInfo.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.SettingsManagement
{
    [Serializable]
    public class QualityRequirement
    {
        [SerializeField]
        private RuntimePlatform platform;

        [SerializeField]
        private GraphicSettings quality;

        [SerializeField, Tooltip("Minimum number of CPU cores")]
        private int processorCount;

        [SerializeField, Tooltip("Minimum core clock speed (MHz)")]
        private int processorFrequency;

        [SerializeField, Tooltip("Minimum system memory (MB)")]
        private int systemMemory;

        [SerializeField, Tooltip("Minimum graphic memory (MB)")]
        private int graphicMemory;

        public RuntimePlatform Platform => platform;
        public GraphicSettings Quality => quality;
        public int ProcessorCount => processorCount;
        public int ProcessorFrequency => processorFrequency;
        public int SystemMemory => systemMemory;
        public int GraphicMemory => graphicMemory;
    }
}
