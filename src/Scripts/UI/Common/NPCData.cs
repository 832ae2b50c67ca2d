/*
 * Wraps an NPC with its experience and, at construction, looks up its level and that level's
 * experience figure in the shared game data, so UI can show progress.
 */
namespace TaltaTix.Hope.UI.Common
{
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    
    public class NPCData
    {
        public NPCData(NPC npc, int exp)
        {
            NPC = npc;
            Exp = exp;

            Level = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetNpcLevelByXp(Exp);
            MaxExp = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetNpcXpByLevel(Level);
        }

        public NPC NPC { get; set; }
        public long Level { get; set; }
        public int Exp { get; set; }
        public long MaxExp { get; set; }

        public float GetExpRatio()
        {
            // Level and MaxExp are fixed at construction, so setting Exp later changes this ratio
            // without recomputing the level.
            return (float)Exp / (float)MaxExp;
        }
    }
}
