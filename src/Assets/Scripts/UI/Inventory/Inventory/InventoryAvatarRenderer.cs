/*
 * Empty subclass that gives the inventory dialog its own avatar renderer component, with every
 * behaviour inherited from AvatarRenderer.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Inventory
{
	public class InventoryAvatarRenderer : AvatarRenderer
	{
	}
}
