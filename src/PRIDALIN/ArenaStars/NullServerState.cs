/*
 * Implements every connection-state callback as a no-op, so a connection holding this state
 * ignores ticks, network events, disconnect requests and connect failures, and packets fall
 * through to the base's empty handler.
 */
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class NullServerState : ConnectionState
    {
        public NullServerState()
        {

        }

        public override void ForceDisconnect()
        {

        }

        public override void HandleEvent(ENetEvent e)
        {

        }

        public override void OnEnterState()
        {

        }

        public override void OnFailedToConnect(NetMatchErrorResponse? msg)
        {

        }

        public override void OnLeaveState()
        {

        }

        public override void Tick(float dt)
        {

        }
    }
}
