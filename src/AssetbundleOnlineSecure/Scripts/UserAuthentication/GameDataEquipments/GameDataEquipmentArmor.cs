/*
 * An armor equipment type that adds no members beyond GameDataEquipment.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataEquipmentArmor : GameDataEquipment
	{
	}
}
