/*
 * Holds a shared center position and Y rotation and pushes them to every registered
 * TransformController. The first registration picks the rotation at random, choosing one of the
 * serialized angle ranges and then an angle inside it with the gameplay manager's randomizer. Each
 * registration reapplies the center to every transform registered so far. Update reapplies it
 * whenever the position or rotation differs from what was last applied.
 */
namespace TaltaTix.Hope.MainGameplay
{
    using Manager;
    using Model; 
    using System.Collections.Generic;
    using TrueSync;
    using UnityEngine;
    using Utilities;

    public class PlayersRotationController : MonoBehaviour
    {
        [SerializeField] 
        private FP centerRotationY;
        
        [SerializeField] 
        private List<Vector2> angleConstrains;
        
        public TSQuaternion CenterRotation { get; private set; }
        
        private TSVector centerPosition = TSVector.zero;
        /// <summary>
        /// Kept in registration order; duplicates are not checked.
        /// </summary>
        private List<TransformController> transforms = new List<TransformController>();
        private TSVector appliedCenterPosition;
        private FP appliedCenterRotationY;
        private bool randomisedRotation;

        public void RegisterTransform(TransformController transform)
        {
            if (transform != null)
            {
                transforms.Add(transform);
                // Only the first registration draws a random angle; later ones reuse it.
                RandomizeRotation();
                ApplyCenterPositionAndRotation();
            }
        }

        private void RandomizeRotation()
        {
            if (!randomisedRotation)
            {
                randomisedRotation = true;
                if (angleConstrains.Count == 0)
                {
                    // With no ranges configured, a -20 to 20 range is added to the serialized list
                    // itself.
                    angleConstrains.Add(new Vector2(-20, 20));
                }

                var randomizer = MainGameplayManager.Instance.Randomizer;
                // First picks one range at random, then an angle between that range's x and y.
                Vector2 constrain = angleConstrains[randomizer.Next(0, angleConstrains.Count)];
                centerRotationY = randomizer.Next((FP)constrain.x, (FP)constrain.y);
                CalculateRotation();
            }
        }

        private void Update()
        {
            // Change detection against the last applied values, so an edited centerRotationY is
            // pushed to every transform on the next frame.
            if (appliedCenterPosition != centerPosition ||
                appliedCenterRotationY != centerRotationY)
            {
                ApplyCenterPositionAndRotation();
            }
        }

        private void CalculateRotation()
        {
            CenterRotation =
                TSQuaternion.AngleAxis(centerRotationY, TSVector.up);
        }
        
        private void ApplyCenterPositionAndRotation()
        {
            CalculateRotation();

            foreach (TransformController transformController in transforms)
            {
                transformController.SetCenter(centerPosition, CenterRotation);
            }

            // Recorded so Update only reapplies after a real change.
            appliedCenterPosition = centerPosition;
            appliedCenterRotationY = centerRotationY;
        }
    }
}
