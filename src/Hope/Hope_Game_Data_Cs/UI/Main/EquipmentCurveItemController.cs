/*
 * Curve item controller specialised for EquipmentHolder items, adding no members.
 */
using UnityEngine;

using TaltaTix.Hope.UI.Common;

public class EquipmentCurveItemController : CurveItemController<EquipmentHolder>
{
}
