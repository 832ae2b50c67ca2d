/*
 * Loop button that writes each entry's string into an assigned Text, with StringLoopEntry holding
 * that string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI
{
    public class TextLoopButton : LoopButtonBase<StringLoopEntry>
    {
        [SerializeField]
        private Text changeTarget;
        
        protected override void OnIndexChanged(StringLoopEntry entry)
        {
            // With no target assigned, cycling still runs the callbacks but shows nothing.
            if (changeTarget != null)
            {
                changeTarget.text = entry.entryData;
            }
        }
    }

    public class StringLoopEntry : LoopEntryBase<string>
    {
    }
}
