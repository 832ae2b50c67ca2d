/*
 * Defines FX kinds, the bones an effect can attach to, separate left and right weapon point lists,
 * and a serializable pair that binds a target to a Unity Transform.
 */
using System;

using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public enum FXType
    {
        ShaderFX,
        ParticleFX,
        WeaponTrail,
        CameraShake
    }

    // FX Target Bone Enum
    public enum FXTarget
    {
        Root,
        Head,
        Chest,
        ChestFront,
        StomachFront,
        HandL,
        HandR,
        LegL,
        LegR,
        ShoulderSideL,
        ShoulderSideR,
        HeadTop,
        LegSideL,
        LegSideR,
        ToeL,
        ToeR,
        WpnTopL,
        WpnMidL,
        WpnBotL,
        WpnTrailStartL,
        WpnTrailEndL,
        WpnTopR,
        WpnMidR,
        WpnBotR,
        WpnTrailStartR,
        WpnTrailEndR,

        /// <summary>
        /// WpnBladeR follows WpnTrailEndR (25) and takes the next value, 26, so adding members
        /// above it shifts its number.
        /// </summary>
        WpnBladeR,

        /// <summary>
        /// None is -1, so the default value of the enum is Root, not None.
        /// </summary>
        None = -1
    }

    public enum FXTargetWeaponL
    {
        Top,
        Mid,
        Bot,
        TrailA,
        TrailB
    }

    public enum FXTargetWeaponR
    {
        Top,
        Mid,
        Bot,
        TrailA,
        TrailB
    }

    /// <summary>
    /// Serializable lets Unity save and show these pairs in the inspector, for example as an array
    /// that maps each FXTarget to a bone.
    /// </summary>
    [Serializable]
    public struct FXTargetTransform
    {
        public FXTarget Target;
        public Transform Transform;
    }
}
