/*
 * Defines the base for the states a server connection moves through. Each state reacts to entry,
 * exit, per-frame ticks, network events and connect failures, and packet handling is optional.
 */
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public abstract class ConnectionState
    {
        public abstract void OnFailedToConnect(NetMatchErrorResponse? msg);
        public abstract void ForceDisconnect();
        public abstract void OnEnterState();
        public abstract void OnLeaveState();
        public abstract void Tick(float dt);
        public abstract void HandleEvent(ENetEvent e);

        public TTServerConnection serverConnection;

        public virtual void OnNetPacket(byte[] buffer)
        {

        }

    }
}
