/*
 * Copies the world X and/or Y of the followed RectTransform onto this object, but only in frames
 * where the target has moved since the last copy.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.Npc
{
	public class UIFollower : MonoBehaviour 
	{
		[SerializeField]
		bool isFollowX;
		[SerializeField]
		bool isFollowY;

		[SerializeField]
		RectTransform following;

		/// <summary>
		/// Starts at zero, so the first Update copies unless the target sits at the origin.
		/// </summary>
		Vector3 pos;

		void Follow()
		{
			transform.position = new Vector2(isFollowX ? following.position.x : transform.position.x,
				isFollowY ? following.position.y : transform.position.y);
			pos = following.position;
		}

		void Update()
		{
			if (pos != following.position)
				Follow();
		}
	}
}
