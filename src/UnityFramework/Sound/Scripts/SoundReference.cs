/*
 * Describes one playable sound as a ScriptableObject asset: its clip, the sound type that decides
 * its group and clip limits in SoundManager, a 3D flag and a 0 to 1 volume multiplier, all exposed
 * read-only.
 */
using UnityEngine;
using RangeAttribute = UnityEngine.RangeAttribute;

using TaltaTix.Sound.Enum;

#region namespace
namespace TaltaTix.Sound
{
#endregion // namespace

#region classes
// Sound Definition & Description
[CreateAssetMenu(menuName = "TaltaTix/Generics/Sound/SoundReference")]
public class SoundReference : ScriptableObject
{
	[SerializeField] private AudioClip clip;

	[SerializeField] private SoundTypeID.Serializable soundTypeID;

	[SerializeField] private bool is3D;
	/// <summary>
	/// Multiplied into the per-call multiplier when SoundManager plays this sound.
	/// </summary>
	[SerializeField, Range(0, 1)] private float volumeMultiplier = 1;

	#region properties

	public AudioClip Clip { get { return this.clip; } }
	public SoundTypeID SoundTypeID { get { return this.soundTypeID; } }
	public float VolumeMultiplier { get { return this.volumeMultiplier; } }
	public bool Is3D { get { return this.is3D; } }

	#endregion // properties
}
#endregion // classes
#region namespace
}
#endregion // namespace
