namespace TaltaTix.Hope.Enums
{
    // The game states, numbered from 1 in the order MainLoader registers them; other files use the raw numbers.
    public enum GameStateID
    {
        Loading = 1,
        MainMenu = 2,
        BattleMatchmaking = 3,
        BattleIntroduction = 4,
        BattleRound = 5,
        BattleRoundResult = 6,
        BattleResult = 7,
        BattleReconnection = 8,
        BattleReplayPreparation = 9,
        BattleReconnectionMatchmaking = 10,
        InAppPurchase = 11,
        SpecialOffers = 12,
        BattleTutorialStart = 13,
        BattleFriendlyMatchStart = 14
    }
}
