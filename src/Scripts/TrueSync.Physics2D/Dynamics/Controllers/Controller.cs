/*
 * Gives each controller type its own bit, from 1 to 8, so several types combine into one flags
 * value.
 */
using System;

namespace TrueSync.Physics2D
{
    [Flags]
    public enum ControllerType
    {
        GravityController = (1 << 0),
        VelocityLimitController = (1 << 1),
        AbstractForceController = (1 << 2),
        BuoyancyController = (1 << 3),
    }
}
