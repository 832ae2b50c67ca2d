/*
 * Lays loot box models out in a row along x and eases a camera along that row to the selected one,
 * pushing the other models back in depth. AddTargetModel and RemoveTargetModel keep models one
 * spacing apart, MoveCameraToIndex sets the camera target and the selected index, and Update moves
 * the camera and every model part of the way each frame. Init records the camera's starting
 * position, which Refresh snaps back to.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using TaltaTix.UI;
	using UnityEngine;

	public class LootBoxInventoryRenderer : RenderToTextureRenderer
	{
		private const float spaceBetweenLootBox = 2f;
		private const float cameraMoveSpeed = 0.25f;

		private Vector3 initCameraPosition;
		private Vector3 cameraTargetPosition;

		private int currentIndex;

		public LootBoxInventoryRenderer()
		{
		}

		/// <remarks> Must call <see cref="Init"/> everytime after opening a <see cref="LootBoxDialog"/>. </remarks>
		public override void Init()
		{
			base.Init();
			this.initCameraPosition = this.environmentCamera.transform.localPosition;
			this.cameraTargetPosition = this.initCameraPosition;
		}

		/// <summary>
		/// This will reset the camera position to initial position.
		/// </summary>
		public void Refresh()
		{
			this.cameraTargetPosition.x = 0f;
			this.currentIndex = 0;
			this.environmentCamera.transform.localPosition = this.initCameraPosition;
		}

		public override void AddTargetModel(GameObject targetModel)
		{
			base.AddTargetModel(targetModel);
			// With the new model counted in renderingModels, Count - 1 is its index, so models sit
			// at x = 0, -2, -4 and so on.
			targetModel.transform.localPosition =
					Vector3.left * (float) (this.renderingModels.Count - 1) * spaceBetweenLootBox;
		}

		public override void RemoveTargetModel(GameObject targetModel)
		{
			if (this.renderingModels.Contains(targetModel))
			{
				int removeModelIndex = this.renderingModels.IndexOf(targetModel);
				this.renderingModels.Remove(targetModel);
				targetModel.transform.SetParent(null);

				// Each model that followed the removed one moves one spacing along its right axis,
				// closing the gap.
				for (int i = removeModelIndex; i < this.renderingModels.Count; i++)
				{
					this.renderingModels[i].transform.Translate(Vector3.right * spaceBetweenLootBox);
				}
			}
		}

		public void MoveCameraToIndex(int index)
		{
			// Negative x matches the layout: index 2 gives a target x of -4, the x of the third
			// model.
			this.cameraTargetPosition.x = -index * spaceBetweenLootBox;
			this.currentIndex = index;
		}

		private void Update()
		{
			Vector3 currentCameraPosition = this.environmentCamera.transform.localPosition;
			// Lerp by 0.25 covers a quarter of the remaining distance each frame, so motion eases
			// out and its speed depends on frame rate.
			this.environmentCamera.transform.localPosition =
					Vector3.Lerp(currentCameraPosition, this.cameraTargetPosition, cameraMoveSpeed);

			for (int i = 0; i < this.renderingModels.Count; i++)
			{
				Vector3 oldPosition = this.renderingModels[i].transform.localPosition;
				Vector3 newPosition = oldPosition;

				if (i == this.currentIndex)
				{
					newPosition.z = 0f;
				}
				else
				{
					// Depth grows with distance from the selected index: one away gives z = -2,
					// two away about -3.46.
					newPosition.z = -Mathf.Pow(Mathf.Abs(i - this.currentIndex), 1.3f) - 1;
				}

				this.renderingModels[i].transform.localPosition = Vector3.Lerp(oldPosition, newPosition, cameraMoveSpeed);
			}
		}
	}
}
