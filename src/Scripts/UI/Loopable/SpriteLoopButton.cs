/*
 * Loop button that shows each entry's sprite on the button's image, with SpriteLoopEntry holding
 * that sprite.
 */
namespace TaltaTix.UI
{
    public class SpriteLoopButton : LoopButtonBase<SpriteLoopEntry>
    {
        protected override void OnIndexChanged(SpriteLoopEntry entry)
        {
            image.sprite = entry.entryData;
        }
    }

    public class SpriteLoopEntry : LoopEntryBase<UnityEngine.Sprite>
    {
    }
}
