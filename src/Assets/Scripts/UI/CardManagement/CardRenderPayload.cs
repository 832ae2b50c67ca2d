/*
 * Pairs a card panel with the grid row where its rows start, so grid cells can be mapped to card
 * indices.
 */
namespace TaltaTix.UI.CardManagement
{
    public class CardRenderPayload
    {
        public readonly BaseCardsPanel Panel;
        public readonly int PanelStartRowIndex;
        
        public CardRenderPayload(BaseCardsPanel panel, int rowIndex)
        {
            Panel = panel;
            PanelStartRowIndex = rowIndex;
        }
    }
}
