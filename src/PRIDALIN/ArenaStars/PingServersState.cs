/*
 * Measures latency to each listed match server in turn, then hands off to connecting to the
 * fastest one. Entering the state connects to the first server. Each Tick then sends one ping
 * until ten are sent, and moves on after ten answers or thirty seconds. Servers that reject a ping
 * or fail to connect are removed from the lists, while a disconnect only skips ahead. When the
 * list is exhausted, the lowest recorded round-trip time sets bestServerIndex before the switch to
 * ConnectToMatchServerState.
 */
using System.Collections.Generic;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    public class PingServersState : ConnectionState
    {
        /// <summary>
        /// Per-server bookkeeping held as a value type, so every update reads an element, changes
        /// the copy and stores it back into the list.
        /// </summary>
        private struct PingServerResults
        {
            public int sentPings;
            /// <summary>
            /// Counts successful ping answers rather than requests; reaching MAX_PING_ATTEMPTS ends
            /// this server's turn in Tick.
            /// </summary>
            public int pingCount;
            public int serverIndex;
            /// <summary>
            /// Starts at int.MaxValue, so in FindBestServer a server that never answered loses to
            /// any server that did.
            /// </summary>
            public int lowestRoundTripTime;
            /// <summary>
            /// Seconds spent on the current server, compared against PING_ATTEMPT_TIMEOUT_SECONDS
            /// and reset when SwitchToNextPingServer moves to a server.
            /// </summary>
            public float pingTimeoutTimer;
        }

        private const float PING_ATTEMPT_TIMEOUT_SECONDS = 30f;
        private const float MAX_PING_ATTEMPTS            = 10f;

        private List<PingServerResults> _pingServerResults;
        /// <summary>
        /// This is the same list object as serverConnection.ServerList, so removals here also
        /// shorten the connection's list and keep bestServerIndex aligned with it.
        /// </summary>
        private List<ServerSettings>    _serverSettings;

        /// <summary>
        /// Indexes both lists at once, which stay the same length and order because every removal
        /// hits both.
        /// </summary>
        private int _currentPingServerIndex;

        public PingServersState()
        {
        }

        public override void OnFailedToConnect(NetMatchErrorResponse? msg)
        {
            _serverSettings.RemoveAt(_currentPingServerIndex);
            _pingServerResults.RemoveAt(_currentPingServerIndex);
            // Decrementing before SwitchToNextPingServer, which increments, leaves the index on
            // the slot that now holds the next server. With three servers and a failure at index
            // 1, the index goes to 0 and back to 1, which is now the former third server.
            _currentPingServerIndex--;
            SwitchToNextPingServer();
        }

        public override void ForceDisconnect()
        {

        }

        public void CancelPing()
        {
            serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
            serverConnection.Disconnect();
        }

        public override void OnEnterState()
        {
            // With one server there is nothing to compare, so index 0 is chosen without pinging
            // and no ping handler is registered.
            if (serverConnection.ServerList.Count == 1)
            {
                serverConnection.bestServerIndex = 0;
                serverConnection.SetState(new ConnectToMatchServerState());
                return;
            }

            serverConnection.MessageHandler.RegisterMessage<NetMatchPingResponse>(
                NetMessageType.NetMatchPingResponse,
                OnHandlePingResponse);

            _currentPingServerIndex = 0;
            _serverSettings = serverConnection.ServerList;
            _pingServerResults = new List<PingServerResults>(_serverSettings.Count);
            for (int i = 0; i < _serverSettings.Count; i++)
            {
                var pingServerResult =  new PingServerResults();
                pingServerResult.serverIndex = i;
                pingServerResult.pingCount = 0;
                pingServerResult.lowestRoundTripTime = int.MaxValue;
                pingServerResult.pingTimeoutTimer = 0f;
                _pingServerResults.Add(pingServerResult);
            }

            // Only the first server is connected here; later ones are reached through
            // SwitchToNextPingServer.
            serverConnection.ConnectToAddress(
                _serverSettings[_currentPingServerIndex].serverAddress,
                _serverSettings[_currentPingServerIndex].serverPort, 1);
        }

        public override void OnLeaveState()
        {
            serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchPingResponse);
        }

        private void OnHandlePingResponse(NetMatchPingResponse msg)
        {
            // A rejected ping drops the server from both lists, using the same
            // decrement-then-switch step as OnFailedToConnect.
            if (!msg.Success)
            {
                _pingServerResults.RemoveAt(_currentPingServerIndex);
                _serverSettings.RemoveAt(_currentPingServerIndex);
                _currentPingServerIndex--;
                SwitchToNextPingServer();
                return;
            }

            var serverPingResult = _pingServerResults[_currentPingServerIndex];
            // Overwrites the stored value with the peer's lowestRoundTripTime at this answer
            // rather than comparing against the previous value.
            serverPingResult.lowestRoundTripTime = serverConnection.clientPeer.lowestRoundTripTime;
            serverPingResult.pingCount++;
            _pingServerResults[_currentPingServerIndex] = serverPingResult;
        }

        private void SendPing()
        {
            var serverPingResult = _pingServerResults[_currentPingServerIndex];
            serverPingResult.sentPings++;
            _pingServerResults[_currentPingServerIndex] = serverPingResult;

            // Builds the message from the inside out: the version string, the ping request, a
            // NetMessageTable tagging it with its type, a one-element vector, and the outer
            // NetMessage. Finish must come last, and SizedByteArray returns only the bytes
            // written.
            var builder = new FlatBufferBuilder(1024);
            StringOffset clientVersion = builder.CreateString("TITONv0.9.2");
            Offset<NetMatchPingRequest> pingRequest = NetMatchPingRequest.CreateNetMatchPingRequest(builder, clientVersion);
            Offset<NetMessageTable> netMessageOffset = NetMessageTable.CreateNetMessageTable(builder, 
                NetMessageType.NetMatchPingRequest, pingRequest.Value);

            var messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[]{ netMessageOffset });
            var net = NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), 
                serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(net.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
        }
        
        public override void Tick(float dt)
        {
            // After the last server the index sits past the end, so ticks do nothing until the
            // state changes.
            if (_currentPingServerIndex >= _pingServerResults.Count)
                return;

            var serverPingResult = _pingServerResults[_currentPingServerIndex];
            serverPingResult.pingTimeoutTimer += dt;
            _pingServerResults[_currentPingServerIndex] = serverPingResult;
            // One ping is sent per Tick while under the limit, so ten ticks send ten pings. A
            // server's turn ends at ten answers or after thirty seconds, whichever comes first.
            if (serverPingResult.pingTimeoutTimer > PING_ATTEMPT_TIMEOUT_SECONDS ||
                _pingServerResults[_currentPingServerIndex].pingCount >= MAX_PING_ATTEMPTS)
            {
                SwitchToNextPingServer();
            }
            else if (_pingServerResults[_currentPingServerIndex].sentPings < MAX_PING_ATTEMPTS)
            {
                SendPing();
            }
        }

        public override void HandleEvent(ENetEvent e)
        {
            switch (e.type)
            {
                case ENetEventType.E_CONNECT:
                    break;
                case ENetEventType.E_RECEIVE:
                    serverConnection.HandleNetMesage(e.packet);
                    break;
                case ENetEventType.E_DISCONNECT:
                    // A disconnect skips the server but keeps it in the lists, so its results
                    // still count in FindBestServer.
                    SwitchToNextPingServer();
                    break;
            }
        }


        private void SwitchToNextPingServer()
        {
            _currentPingServerIndex++;
            // Past the end, the last connection is closed and the results are compared. Otherwise
            // the next server's timer is reset and that server is connected.
            if (_currentPingServerIndex >= _pingServerResults.Count)
            {
                serverConnection.Disconnect();
                FindBestServer();
            }
            else
            {
                var serverPingResult = _pingServerResults[_currentPingServerIndex];
                serverPingResult.pingTimeoutTimer = 0f;
                _pingServerResults[_currentPingServerIndex] = serverPingResult;
                serverConnection.ConnectToAddress(
                    _serverSettings[_currentPingServerIndex].serverAddress,
                    _serverSettings[_currentPingServerIndex].serverPort, 1);
            }
        }

        private void FindBestServer()
        {
            // Every server was removed by failures, so FailedToConnect is raised instead of
            // choosing a server.
            if (_serverSettings.Count == 0)
            {
                serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
                return;
            }

            int fastestServer = 0;
            int fastestTime = _pingServerResults[fastestServer].lowestRoundTripTime;
            // Strict less-than keeps the earliest server on ties. If no server ever answered, all
            // times are int.MaxValue and index 0 is chosen.
            for (int i = 1; i < _pingServerResults.Count; i++)
            {
                if (_pingServerResults[i].lowestRoundTripTime < fastestTime)
                {
                    fastestServer = i;
                    fastestTime = _pingServerResults[i].lowestRoundTripTime;
                }
            }

            serverConnection.bestServerIndex = fastestServer;
            serverConnection.SetState(new ConnectToMatchServerState());
        }
    }
}
