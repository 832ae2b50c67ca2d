/*
 * Asset listing the sound groups, created from the editor's asset menu.
 */
using UnityEngine;

namespace TaltaTix.Sound.Config
{
	[CreateAssetMenu(menuName="TaltaTix/Generics/Sound/SoundConfig")]
	public class SoundConfig : ScriptableObject
	{
		[SerializeField] private SoundGroup[] groups;
		public SoundGroup[] Groups => groups;
	}
}
