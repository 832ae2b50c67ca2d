/*
 * Per-pool settings: sizes bound growth and idle queue length, expirations are seconds added to
 * Time.unscaledTime, and ForceReturn reclaims overdue rentals.
 */
using System;
using UnityEngine;

namespace TaltaTix.Pooling
{
    [Serializable]
    public class PoolOptions
    {
        public bool WorldPositionStays;
        public int InitialSize = 4;
        public int MaximumSize = 16;
        public float RentingExpiration = 5;
        public float PooledExpiration = 10;
        public bool ForceReturn = true;
        public GrowStrategy GrowStrategy = GrowStrategy.Double;
        public bool AutoActivate = true;
    }
}
