/*
 * Places a TSTransform by composing a movable centre pose with a local pose relative to it.
 * Setting either pose recomputes the world pose: position is the centre plus the local offset
 * rotated by the centre rotation, and rotation is centre rotation times local rotation. Awake puts
 * the centre at the origin with identity rotation, so the current world pose becomes the local
 * pose unchanged.
 */
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay
{

    public class TransformController : MonoBehaviour
    {
        private TSTransform tsTransform;

        public TSVector Position { get { return tsTransform.position; } }
        public TSQuaternion Rotation { get { return tsTransform.rotation; } }

        public TSVector LocalPosition { get; private set; }
        public TSQuaternion LocalRotation { get; private set; }

        public TSVector CenterPosition { get; private set; }
        public TSQuaternion CenterRotation { get; private set; }

        private void Awake()
        {
            this.tsTransform = GetComponent<TSTransform>();

            this.CenterPosition = TSVector.zero;
            this.CenterRotation = TSQuaternion.identity;

            this.LocalPosition = this.tsTransform.position;
            this.LocalRotation = this.tsTransform.rotation;
        }

        public void SetEnable(bool isEnable)
        {
            tsTransform.enabled = isEnable;
            enabled = isEnable;
        }

        public void TranslateLocal(FP x, FP y, FP z)
        {
            this.TranslateLocal(new TSVector(x, y, z));
        }

        public void TranslateLocal(TSVector translation)
        {
            // The step is rotated by LocalRotation, so it moves along the object's own axes within
            // the centre frame rather than along the world axes.
            var newLocalPos = this.LocalPosition + TSVector.Transform(translation, TSMatrix.CreateFromQuaternion(this.LocalRotation));
            this.SetLocalPosition(newLocalPos);
        }

        public void SetLocalPosition(TSVector position)
        {
            this.LocalPosition = position;

            this.UpdateWorldSpacePosition();
        }

        public void SetLocalRotation(TSQuaternion rotation)
        {
            this.LocalRotation = rotation;

            this.UpdateWorldSpaceRotation();
        }

        public void SetCenter(TSVector position, TSQuaternion rotation)
        {
            this.CenterPosition = position;
            this.CenterRotation = rotation;

            this.UpdateWorldSpacePosition();
            this.UpdateWorldSpaceRotation();
        }

        private void UpdateWorldSpacePosition()
        {
            // Example: with identity centre rotation, centre (10,0,0) and local (1,0,2) give the
            // world position (11,0,2).
            var newPos = this.CenterPosition + RotateAround(this.LocalPosition, TSVector.zero, this.CenterRotation);
            this.tsTransform.position = newPos;
        }

        private void UpdateWorldSpaceRotation()
        {
            this.tsTransform.rotation = this.CenterRotation * this.LocalRotation;
        }

        private TSVector RotateAround(TSVector position, TSVector centerPoint, TSQuaternion rotation)
        {
            // With centerPoint at zero, as in the only caller, this reduces to rotating the vector
            // itself.
            var localVec = position - centerPoint;

            localVec = TSVector.Transform(localVec, TSMatrix.CreateFromQuaternion(rotation));

            return centerPoint + localVec;
        }
    }
}
