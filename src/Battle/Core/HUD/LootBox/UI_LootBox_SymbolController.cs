/*
 * Each frame writes the serialized alpha into _TintColor on every child renderer's material,
 * keeping the RGB of that material's main color.
 */
using UnityEngine;

public class LootBoxSymbolFXController : MonoBehaviour
{
	[SerializeField]
	private float _alphaControl;

	public float AlphaControl
	{
		set
		{
			Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
			foreach (Renderer rd in renderers)
			{
				if (rd == null)
				{
					return;
				}

				Color tempColor = rd.material.color;
				rd.material.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, value));
			}
		}
	}

	private void Update()
	{
		this.AlphaControl = this._alphaControl;
	}
}
