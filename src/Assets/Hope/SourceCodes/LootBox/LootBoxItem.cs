/*
 * Sets up and plays one loot box model in the scene. Init looks up the box's game data by its game
 * data ID and hands the symbol and type to LootBoxModelSetUp. That method keeps only the matching
 * symbol and tints the symbol, its FX, the box emission and the circle FX with the colours set for
 * that type. PlayOpenAnimation stores a callback and starts the box and camera animations. The
 * callback runs when LootBoxAnimationEvent forwards the animation's finish event to
 * OnOpeningAnimationFinished.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using static TaltaTix.Hope.UserAuthentication.GameDataLootbox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{
    public class LootBoxItem : MonoBehaviour
    {
        [Serializable]
        private struct LootBoxSymbol
        {
            public GameDataLootbox.LootBoxSymbol Symbol;
            public Transform SymbolTransform;
            public Transform FXSymbolTransform;
        }

        [Serializable]
        private struct RarityColor
        {
            public LootBoxType Type;
            public Color SymbolColor;
            public Color FXColor;
            [ColorUsage(true, true)]
            public Color BGColor;
        }

        public PlayerLootBox PlayerLootBox { get; private set; }

        [SerializeField] List<RarityColor> LootBoxColors;
        [SerializeField] List<LootBoxSymbol> LootBoxSymbols;
        [SerializeField] List<Transform> OpenBoxCircleFXObjects;
        [SerializeField] Transform LootBoxTransform;
        [SerializeField] LootBoxVFXController _vfxController;
        [SerializeField] Animator animator;
        [SerializeField] LootBoxAnimationEvent animationEvent;
        private Action callback;

        /// <summary>
        /// State names are hashed once so Animator.Play does not hash the string on each call.
        /// </summary>
        readonly int openingAnimation = Animator.StringToHash("LootBox_OpenB");
        readonly int camOpeningAnimation = Animator.StringToHash("LootBox_CameraOpen");


        public void Init(PlayerLootBox playerLootBox)
        {
            PlayerLootBox = playerLootBox;

            GameDataLootbox lootbox = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataLootBoxByID(PlayerLootBox.LootBoxGameDataID);

            LootBoxModelSetUp(lootbox.LootBoxModelSymbol, lootbox.LootBoxModelType);

        }

        /// <summary>
        /// Non-matching symbols are destroyed rather than hidden, so a later call cannot bring them
        /// back. The colours set here go on this renderer's own material instance, because
        /// Renderer.material gives each renderer a copy.
        /// </summary>
        public void LootBoxModelSetUp(GameDataLootbox.LootBoxSymbol lootBoxSymbol, LootBoxType lootBoxType)
        {
            LootBoxSymbol selectedLootBoxSymbol = new LootBoxSymbol();

            foreach (LootBoxSymbol item in LootBoxSymbols)
            {
                if (item.Symbol != lootBoxSymbol)
                {
                    Destroy(item.SymbolTransform.gameObject);
                    Destroy(item.FXSymbolTransform.gameObject);

                }
                else
                {
                    item.FXSymbolTransform.gameObject.SetActive(true);
                    item.SymbolTransform.gameObject.SetActive(true);

                    selectedLootBoxSymbol = item;
                }
            }

            RarityColor selectedRaritySetting = new RarityColor();
            // The loop does not stop at a match, so when several entries share the type, the last
            // one in the list wins.
            foreach (RarityColor setting in LootBoxColors)
            {
                if (setting.Type == lootBoxType)
                {
                    selectedRaritySetting = setting;
                }
            }



            _vfxController.FXColor = selectedRaritySetting.FXColor;

            // Symbol and circle FX colours are scaled by 1.5 to brighten them. For example, an FX
            // colour of (0.4, 0.2, 0.6) becomes (0.6, 0.3, 0.9). The background colour is applied
            // unscaled as emission.
            var hLootBoxSymbolMat = selectedLootBoxSymbol.FXSymbolTransform.GetComponent<Renderer>().material;
            hLootBoxSymbolMat.SetColor("_Color", selectedRaritySetting.FXColor * 1.5f);

            var hLootBoxSymbolTransformMat = selectedLootBoxSymbol.SymbolTransform.GetComponent<Renderer>().material;
            hLootBoxSymbolTransformMat.SetColor("_Color", selectedRaritySetting.SymbolColor * 1.5f);

            var hLootBoxTransformMat = LootBoxTransform.GetComponent<Renderer>().material;
            hLootBoxTransformMat.SetColor("_EmissionColor", selectedRaritySetting.BGColor);

            foreach (Transform item in OpenBoxCircleFXObjects)
            {
                var hMat = item.GetComponent<Renderer>().material;
                hMat.SetColor("_Color", selectedRaritySetting.FXColor * 1.5f);
            }


        }


        /// <summary>
        /// Must be called before the animation event fires, since OnOpeningAnimationFinished
        /// invokes the callback stored here.
        /// </summary>
        public void PlayOpenAnimation(Action callback)
        {
            //The callback will be called at the end of the animation by an animation event
            Debug.Assert(callback != null, "Callback must be set");
            this.callback = callback;

            // Wires the event relay back to this item so the clip's finish event reaches
            // OnOpeningAnimationFinished.
            animationEvent.Init(this);
            animator.Play(this.openingAnimation);

            //Play stage background animation 
            Animator camAnimator = GameObject.FindGameObjectWithTag("LootBoxOpeningCam").GetComponent<Animator>();
            if (camAnimator == null) { return; }
            camAnimator.Play(camOpeningAnimation);
        }

        public void OnOpeningAnimationFinished()
        {
            callback.Invoke();
        }
    }
}
