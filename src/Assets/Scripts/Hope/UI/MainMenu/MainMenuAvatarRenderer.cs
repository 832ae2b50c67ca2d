/*
 * Avatar renderer for the main menu that attaches models to named mount points inside the render
 * environment.
 */
using System;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class MainMenuAvatarRenderer : AvatarRenderer
    {
        private const string prefixMountName = "Mount_";

        /// <summary>
        /// Searches the active descendants of RenderEnvironment, the root included, for an object
        /// named "Mount_" plus the index; index 2 finds "Mount_2", and the first match wins. The
        /// model is reparented there with its local position zeroed and its rotation reset, then
        /// added to renderingModels.
        /// </summary>
        public void AddTargetModel(GameObject targetModel, int mountIndex)
        {
            GameObject mountGameObject = null;
            
            foreach (var child in RenderEnvironment.GetComponentsInChildren<Transform>())
            {
                if(child.gameObject.name == prefixMountName + mountIndex)
                {
                    mountGameObject = child.gameObject;
                    break;
                }
            }
            
            Debug.Assert(mountGameObject != null, $"Mount [{prefixMountName + mountIndex}] target not found");
            targetModel.transform.SetParent(mountGameObject.transform);
            targetModel.transform.localPosition = Vector3.zero;
            targetModel.transform.localRotation = new Quaternion();

            renderingModels.Add(targetModel);
        }
    }
}
