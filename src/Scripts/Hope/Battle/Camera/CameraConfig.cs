/*
 * Declares a camera mode, an interface that supplies TransformData, and a serializable key-frame
 * struct whose fields all use the FP numeric type.
 */
using System;
using TrueSync;

namespace TaltaTix.Hope.Battle
{
    public enum CameraMode
    {
        Default,
        Execution
    }

    public interface ICameraPositionProvider
    {
        TransformData GetTransformData();
    }

    [Serializable]
    public struct KeyFrameTS
    {
        public FP time;
        public FP value;
        public FP inTangent;
        public FP outTangent;
        public FP tangentMode;
    }
}
