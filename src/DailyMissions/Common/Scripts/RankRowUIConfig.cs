/*
 * Maps a player's rank to the background and order sprites for a ranking row. Entries are set in
 * the asset and copied into a dictionary keyed by RankingType on the first lookup; ranks 1 to 3
 * select their own entry and every higher rank the Default one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    [CreateAssetMenu(fileName = "RankRowUIConfig", menuName = "HOPE/RankRowUIConfig")]
    /// <summary>
    /// This config setup rank 1,2,3 rank UI.
    /// </summary>
    public class RankRowUIConfig : ScriptableObject
    {
        #region Enum
        /// <summary>
        /// The values of First to Third are 1 to 3, which lets GetRowBackgroundByRank cast a rank
        /// straight to this enum.
        /// </summary>
        public enum RankingType
        {
            Default,
            First,
            Second,
            Third
        }
        #endregion

        #region Struct
        [System.Serializable]
        public struct RankRowSpriteData
        {
            public RankingType type;
            public Sprite bgSprite;
            public Sprite orderSprite;
        }
        #endregion

        #region Constant
        private const int topRank = 3;
        #endregion

        #region Serialized Field
        [SerializeField] 
        private RankRowSpriteData[] rowRankUIConfig;
        #endregion

        #region Private Field
        /// <summary>
        /// Lookup table tuend for easy search. 
        /// </summary>
        private Dictionary<RankingType, RankRowSpriteData> rankRowDataLookup;
        #endregion

        #region Public Properties
        public RankRowSpriteData GetRowBackgroundByRank(int rank)
        {
            // Built once and cached, so later changes to rowRankUIConfig are not seen; Add throws
            // if two entries share a RankingType.
            if (rankRowDataLookup == null)
            {
                rankRowDataLookup = new Dictionary<RankingType, RankRowSpriteData>();

                foreach (var item in rowRankUIConfig)
                {
                    rankRowDataLookup.Add(item.type, item);
                }
            }

            Debug.Assert(rank > 0, "Player's rank should not lower than 1");
            // For example rank 2 casts to Second and rank 7 falls back to Default.
            RankingType type = rank > topRank ? RankingType.Default : (RankingType)rank;

            if (rankRowDataLookup.ContainsKey(type))
            {
                return rankRowDataLookup[type];
            }

            Debug.LogAssertion(string.Format("Cannot found RankRowSpriteData. Ranking : {0}", rank));
            // When no entry matches, a default struct with null sprites is returned after the log.
            return new RankRowSpriteData();
        }
        #endregion
    }
}
