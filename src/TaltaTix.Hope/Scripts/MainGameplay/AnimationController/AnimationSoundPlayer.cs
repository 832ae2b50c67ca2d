/*
 * Plays the sounds a fighter's animation asks for and ties them to battle events. Animation sound
 * events from the AnimationController on the same object are resolved through a BattleSoundManager
 * for the bound player, then played either positionally or flat. For sounds marked
 * StopOnInterrupted, the playing IDs are kept so that a hit on that player stops them. Init must
 * run after Awake to bind the PlayerController, which also hooks the parry and debuff-aura sounds.
 * SoundManager's end notifications prune the kept IDs.
 */
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;
namespace TaltaTix.Hope.Battle
{
    public class AnimationSoundPlayer : MonoBehaviour
    {
        [SerializeField]
        private SoundSource source; //3D sound source

        private PlayerController playerController;
        private BattleSoundManager battleSoundManager = new BattleSoundManager();
        /// <summary>
        /// Playing IDs to stop when this player is hit; entries leave on OnInterrupted or when
        /// SoundManager reports that the sound ended.
        /// </summary>
        private List<int> stopOnInterruptedPlayingIDs = new List<int>();

        private void Awake()
        {
            this.GetComponent<AnimationController>().SoundEventTriggered += this.OnSoundEvent;
            SoundManager.Instance.SoundEnded += this.OnSoundEnded;

            Debug.Assert(this.source != null, "Missing 3D sound source");
        }

        public void Init(PlayerController playerController)
        {
            this.playerController = playerController;
            this.playerController.PlayerBattleState.GotHit += this.OnInterrupted;
            playerController.PlayerBattleState.DefenseState.DefenseSuccess += this.OnDefenseSuccess;
            playerController.BattleFx.ShowedAura += this.OnShowedAura;
        }

        private void OnSoundEvent(AnimationSoundEvent e)
        {

            if (e.Sound != null)
            {
                SoundReference currSound = this.battleSoundManager.GetSound(e.Sound, this.playerController);

                // The resolver can return null for this player, in which case nothing plays and
                // nothing is tracked.
                if (currSound == null)
                    return;

                var playingID = this.Play(currSound, e.VolumeMultiplier);

                // IDs are kept only once Init has bound a controller, since without one there is
                // no GotHit subscription to stop them.
                if (e.StopOnInterrupted && playerController != null)
                {
                    this.stopOnInterruptedPlayingIDs.Add(playingID);
                }
            }
            else
            {
                Debug.LogAssertion($"Animation Time: {e.Time}, Missing Sound");
            }
        }

        private int Play(SoundReference sound, float volumeMultiplier = 1)
        {
            int playingID = 0;
            // Positional playback needs a 3D sound per Is3D, an assigned source and an active
            // battle; anything else plays flat through SoundManager.Play.
            if (this.Is3D(sound) && this.source != null && MonoSingleton<MainGameplayManager>.Instance.IsInBattle)
            {
                playingID = SoundManager.Instance.PlayAt(sound, false, source, volumeMultiplier);
            }
            else
            {
                playingID = SoundManager.Instance.Play(sound, false, volumeMultiplier);
            }
            return playingID;
        }

        private bool Is3D(SoundReference soundReference)
        {
            if (playerController == null)
            {
                return soundReference.Is3D;
            }

            // The local player's own sounds are never positional. For example, a 3D-flagged sound
            // from the opponent's controller plays at the source, while the same sound on
            // MyController plays flat.
            return playerController != MonoSingleton<MainGameplayManager>.Instance.MyController && soundReference.Is3D;
        }

        private void OnInterrupted(BattleHitInfo hitInfo)
        {
            // Iterates a copy: if Stop raises SoundEnded synchronously, OnSoundEnded removes from
            // this list and would otherwise break the enumeration.
            foreach (var id in this.stopOnInterruptedPlayingIDs.ToArray())
            {
                SoundManager.Instance.Stop(id, true);
            }

            this.stopOnInterruptedPlayingIDs.Clear();
        }

        private void OnDefenseSuccess(CardDefenseCategory type)
        {
            if( type == CardDefenseCategory.Parry )
            {
                SoundManager.Instance.Play(SoundIDs.Parry.Path);
            }
        }

        private void OnShowedAura(StatusEffectType effect)
        {
            if (effect == StatusEffectType.DecreaseDefense || effect == StatusEffectType.DecreaseAttack || effect == StatusEffectType.DecreaseMaxHP)
            {
                var sound = battleSoundManager.GetSound(SoundIDs.NegativeSup, playerController);
                this.Play(sound);
            }
            else if (effect == StatusEffectType.Curse)
            {
                var sound = battleSoundManager.GetSound(SoundIDs.Curse, playerController);
                this.Play(sound);
            }
        }

        /// <summary>
        /// Every ended sound reaches here, not only tracked ones; for an ID not in the list,
        /// List.Remove does nothing.
        /// </summary>
        private void OnSoundEnded(int playID)
        {
            this.stopOnInterruptedPlayingIDs.Remove(playID);
        }

        private void OnDestroy()
        {
            if (this.playerController != null)
            {
                this.playerController.PlayerBattleState.GotHit -= this.OnInterrupted;
                this.playerController.BattleFx.ShowedAura -= this.OnShowedAura;
            }

            // HasInstance is checked so that teardown skips the unsubscribe when no SoundManager
            // exists.
            if (SoundManager.HasInstance)
            {
                SoundManager.Instance.SoundEnded -= this.OnSoundEnded;
            }
        }
    }
}
