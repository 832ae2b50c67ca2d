/*
 * Declares a player update controller: a SyncedStart event, master-client and local checks, card
 * use, activation and a round-start signal.
 */
using System;

namespace TaltaTix.Hope.MainGameplay.Controller
{
    public interface IPlayerUpdateController
    {
        event Action SyncedStart;

        bool IsMasterClient();

        bool IsLocalController();

        void UseCard(string GameDataCardID);
        void Activate(bool status);
        void SendStartRoundSignal();
    }
}
