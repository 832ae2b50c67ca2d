/*
 * Base for match history entry views. It holds the shared name, clan and button references and
 * stores the match result passed to Init. The clan badge is instantiated from its placeholder on
 * the first Init only, so reusing the entry for another result keeps the same badge. Subclasses
 * extend Init to fill in their fields.
 */
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MatchHistory
{
    public abstract class BaseMatchHistoryInfo : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder clanBadgePlaceholder = null;
        
        [SerializeField]
        protected Text          userName    = null;
        
        [SerializeField]
        protected Text          clanName    = null;
        
        [SerializeField]
        protected Text          clanRole    = null;
        
        [SerializeField]
        protected Text          winCount = null;
        
        [SerializeField]
        protected HopeButton    playerInfoButton = null;
        
        [SerializeField]
        protected HopeButton    clanInfoButton   = null;

        protected MatchResult matchResult;

        protected ClanBadge clanBadge;
        
        public virtual void Init(MatchResult matchResult)
        {   
            this.matchResult = matchResult;

            // Only the first Init creates the badge; its anchors are centered inside the
            // placeholder's RectTransform.
            if (clanBadge == null)
            {
                clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
                (clanBadge.transform as RectTransform).CenterAnchors();
            }
        }
    }
}
