/*
 * Sets the shared static flag dontSync to the opposite of a toggle's value.
 */
using UnityEngine;

public class MecanicSyncToggle : MonoBehaviour {
	public static bool dontSync;

	public void ToggleValue(bool value)
	{
		dontSync = !value;
    }
}
