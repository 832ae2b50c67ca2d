/*
 * A ScriptableObject that holds name rules and builds two anchored regular expressions by
 * appending a length quantifier to the stored pattern, which applies to whatever that pattern ends
 * with.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    [CreateAssetMenu(fileName = "CharacterNameConfig", menuName = "HOPE/CharacterNameConfig")]
    public class CharacterNameConfig : ScriptableObject
    {
        [SerializeField] private string nameMatchPattern;
        [SerializeField] private int minimumNameLength;
        [SerializeField] private int maximumNameLength;

        public string NameMatchKeyboardPattern => GetFullNameMatchKeyboardPattern();
        public string NameMatchSavePattern => GetFullNameMatchSavePattern();
        public int MinimumNameLength => minimumNameLength;
        public int MaximumNameLength => maximumNameLength;

        /// <summary>
        /// The doubled braces emit literal braces, so a pattern '^[a-z]' with a maximum of 12
        /// becomes '^[a-z]{0,12}$'. The zero minimum lets a partially typed name match.
        /// </summary>
        private string GetFullNameMatchKeyboardPattern()
        {
            return nameMatchPattern +  $@"{{{0},{maximumNameLength}}}$";
        }
        
        private string GetFullNameMatchSavePattern()
        {
            // Same shape with the configured minimum: a minimum of 3 gives '{3,12}$', for checking
            // the finished name.
            return nameMatchPattern +  $@"{{{minimumNameLength},{maximumNameLength}}}$";
        }
    }
}
