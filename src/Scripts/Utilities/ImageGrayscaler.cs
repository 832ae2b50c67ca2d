/*
 * Fades a set of UI Images toward grayscale by writing one shader float on their materials. Init
 * must run first: it gives each Image its own copy of the shared material, so changing the amount
 * does not touch the source material. Init does this at most once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Utilities
{
    public class ImageGrayscaler : MonoBehaviour
    {
        private const string grayscaleAmountField = "_GreyscaleAmount";
        [SerializeField] private Material material;

        [SerializeField] private Image[] sprites;

        private bool isInitialize;

        public void SetGrayscaleAmount(float amount)
        {
            // Amount ranges from 0 to 1 and requires Init to have run.
            Debug.Assert(amount >= 0 && amount <= 1 && isInitialize);

            foreach (var sprite in sprites)
            {
                sprite.material.SetFloat(grayscaleAmountField, amount);
                
                // Re-enabling an active Image marks it for a rebuild so the new value shows;
                // inactive ones only get the material value.
                if (sprite.gameObject.activeInHierarchy)
                {
                    sprite.gameObject.SetActive(false);
                    sprite.gameObject.SetActive(true);
                }
            }
        }

        public void Init()
        {
            if (isInitialize)
            {
                return;
            }
            
            foreach (var sprite in sprites)
            {
                sprite.material = new Material(material);
            }

            isInitialize = true;
        }
    }
}
