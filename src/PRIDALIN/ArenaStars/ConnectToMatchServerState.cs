using System;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars {
/// <summary>
/// Connect To Match Server State
/// </summary>
public class ConnectToMatchServerState : ConnectionState {
	/// <summary>
	/// The whole handshake, from the transport connect through the challenge exchange, must reach
	/// Connected within 30 s or Tick raises ConnectTimeout.
	/// </summary>
	private const float	CONNECTION_TIMEOUT_SECONDS		= 30f;
	private const float DISCONNECTION_TIMEOUT_SECONDS	= 3f;
	private const float LEAVE_MATCHMAKING_TIMEOUT_SECONDS = 3f;

	private eServerConnectionState	_connectionState;						// how connected to the server are we?
	private float					_connectTimer;							// how long have we been connecting
	private float					_disconnectTimer;						// how long have we been disconnecting
	private float					_leaveMatchMakingTimer;
	/// <summary>
	/// Set once the player asks to leave the queue. It makes Disconnected() drop to NullServerState
	/// instead of going on to a game server, and it starts the leave timeout in Tick.
	/// </summary>
	private bool					_leftMatchMaking;

	public Action<NetMatchNumSearchingUpdate> OnNumSearchingUpdated;

	public ConnectToMatchServerState() {
	}

	/// <summary>
	/// Sends a connect request to the server, kicking off the authentication process.
	/// This should be done in response to the connection acknowledgement.
	/// </summary>
	void SendConnectionRequest() {
		// The state moves to ConnectionRequest before sending, so the reply arrives under a state
		// that passes received packets to HandleNetMesage.
		_connectionState = eServerConnectionState.ConnectionRequest;

		// start our client server sequence
		serverConnection.messageSequence = 0;
		// The sequence is reset first so the connection request is the first message of a fresh
		// sequence.
		serverConnection.SendConnectionRequest();
	}

	/// <summary>
	/// Handles the challenge request from the server to respond with the authentication message.
	/// </summary>
	public void OnHandleChallengeRequest(NetMatchChallengeRequest msg) {
		_connectionState = eServerConnectionState.ChallengeResponse;

		var fbb = new FlatBufferBuilder(1024);

		uint playerId = TinyApiServer.PlayerId;
		string playerToken = TinyApiServer.AuthToken;

		var playerTokenString = fbb.CreateString(playerToken);
		// This response carries the player's id and auth token. The remaining fields are left at
		// their defaults.
		var challengeReponseMessage = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, playerId, playerTokenString, false, default(StringOffset), 0);
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchChallengeResponse, challengeReponseMessage.Value);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);

		// update our shared secret key
		Array.Copy(PlayerManager.serverWriteKey, serverConnection.serverWriteKey, TTServerConnection.ENCRYPTION_KEY_SIZE);
		Array.Copy(PlayerManager.clientWriteKey, serverConnection.clientWriteKey, TTServerConnection.ENCRYPTION_KEY_SIZE);
	}

	/// <summary>
	/// Sends our matchmaking criteria to put us in the queue.
	/// </summary>
	public void OnHandleNetMatchConnectionAccepted(NetMatchConnectionAccepted msg) {
		var fbb = new FlatBufferBuilder(1024);
		var roomNameString = fbb.CreateString(serverConnection.roomName);
		var matchstr = NetMatchMatchMakingCriteria.CreateNetMatchMatchMakingCriteria(fbb, roomNameString);
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchMatchMakingCriteria, matchstr.Value);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);

		// Reaching Connected stops the connect timeout in Tick. From then on, queue messages such
		// as NumSearching and JoinReservedRoom are expected.
		_connectionState = eServerConnectionState.Connected;
		serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);
	}

	/// <summary>
	/// We've been matched and have server addresses to retry and join a room.
	/// </summary>
	public void OnHandleJoinReservedRoomRequest(NetMatchJoinReservedRoomRequest msg) {
		// acknowledge the request
		var fbb = new FlatBufferBuilder(1024);
		// The acknowledgement has no body, so the table offset is 0.
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchJoinReservedRoomResponse, 0);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);

		// store our matching info and redirect us
		serverConnection.matchingId = msg.MatchingId;
		serverConnection.roomId = msg.RoomId;
		serverConnection.multiServerAddress = msg.ServerAddres;
		serverConnection.multiServerPort = msg.ServerPort;
		serverConnection.handoffId = msg.HandoffId;
		serverConnection.Disconnect();
	}

	public void SendLeaveMatchMaking() {
		// The flag is set before anything else so that every later disconnect path ends in
		// NullServerState and never joins a room.
		_leftMatchMaking = true;
		// Before Connected there is no queue entry on the server to leave, so the client drops the
		// connection directly without waiting for a response.
		if (_connectionState != eServerConnectionState.Connected) {
			serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
			serverConnection.Disconnect();
			return;
		}

		var fbb = new FlatBufferBuilder(1024);
		
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchLeaveMatchMakingRequest, 0);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);
		
		serverConnection.Send(fbb.SizedByteArray(), 0, true);
	}

	public void OnLeaveMatchMakingResponse(NetMatchLeaveMatchMakingResponse msg) {
		// A successful leave disconnects, and Disconnected() then sees _leftMatchMaking and goes
		// to NullServerState.
		if (msg.Success) {
			serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
			serverConnection.Disconnect();
		} else {
			// The server refused the leave, so the player stays queued. Clearing the flag stops
			// the leave timeout in Tick and lets a later disconnect continue to the game server.
			_leftMatchMaking = false;
		}
	}

	/// <summary>
	/// Called when we receive a match searching update message.
	/// </summary>
	public void OnNumSearchingUpdate(NetMatchNumSearchingUpdate msg) {
		OnNumSearchingUpdated.SafeInvoke(msg);
	}

	/// <summary>
	/// Sends a start ai match request.
	/// </summary>
	public void StartAiMatch() {
		var fbb = new FlatBufferBuilder(1024);
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchStartAiMatchRequest, 0);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );
		
		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);
		
		serverConnection.Send(fbb.SizedByteArray(), 0, true);
	}
	#region - state interface implementation -
	/// <summary>
	/// Handles the event.
	/// </summary>
	/// <param name="e">E.</param>
	public override void HandleEvent(ENetEvent e) {
		// Events are interpreted by handshake progress. A Connect event only matters while
		// Connecting, and in Disconnected every event is dropped.
		switch (_connectionState) {
			case eServerConnectionState.Disconnected:
			break;
			
			case eServerConnectionState.Connecting:
				if (e.type == ENetEventType.Connect) {
					SendConnectionRequest();
				}
			break;
			
			case eServerConnectionState.ConnectionRequest:
			case eServerConnectionState.ChallengeResponse:
			// Once the connection request is out, all packets go to the message handler, which
			// dispatches them to the handlers registered in OnEnterState.
			case eServerConnectionState.Connected:
				switch (e.type) {
					case ENetEventType.Receive:
						serverConnection.HandleNetMesage(e.packet);
					break;

					case ENetEventType.Disconnect:
						Disconnected();
					break;
				}
			break;

			case eServerConnectionState.Disconnecting:
				switch (e.type) {
					case ENetEventType.Receive:
						// While disconnecting, incoming packets are discarded rather than
						// dispatched.
						serverConnection.IgnoreNetMessage(e.packet);
					break;

					case ENetEventType.Disconnect:
						Disconnected();
						// This raises Disconnect after Disconnected() has already chosen the next
						// state.
						serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
					break;
				}
			break;
		}
	}

	/// <summary>
	/// Called when [enter state].
	/// </summary>
	public override void OnEnterState() {
		// The keys are reset because the challenge exchange runs under the default keys, and the
		// shared keys are installed only after the response is sent.
		serverConnection.DefaultWriteKeys();
		serverConnection.MessageHandler.RegisterMessage<NetMatchChallengeRequest>(NetMessageType.NetMatchChallengeRequest, OnHandleChallengeRequest);
		serverConnection.MessageHandler.RegisterMessage<NetMatchConnectionAccepted>(NetMessageType.NetMatchConnectionAccepted, OnHandleNetMatchConnectionAccepted);
		serverConnection.MessageHandler.RegisterMessage<NetMatchJoinReservedRoomRequest>(NetMessageType.NetMatchJoinReservedRoomRequest, OnHandleJoinReservedRoomRequest);
		serverConnection.MessageHandler.RegisterMessage<NetMatchLeaveMatchMakingResponse>(NetMessageType.NetMatchLeaveMatchMakingResponse, OnLeaveMatchMakingResponse);
		serverConnection.MessageHandler.RegisterMessage<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate, OnNumSearchingUpdate);

		// connect
		_connectionState = eServerConnectionState.Disconnected;
		_connectTimer = 0f;
		_disconnectTimer = 0f;
		var servers = serverConnection.ServerList;
		// bestServerIndex must be a valid index into ServerList.
		int indx = serverConnection.bestServerIndex;
		_connectionState = eServerConnectionState.Connecting;
		serverConnection.ConnectToAddress(servers[indx].serverAddress, servers[indx].serverPort, 1);
	}

	/// <summary>
	/// Forces a disconnection
	/// </summary>
	public override void ForceDisconnect() {
		// This only marks the state. Tick then gives the transport 3 s to deliver the Disconnect
		// event before ending the connection itself.
		_connectionState = eServerConnectionState.Disconnecting;
	}

	/// <summary>
	/// Called when [failed to connect].
	/// </summary>
	/// <param name="msg">Error response, if any.</param>
	public override void OnFailedToConnect(NetMatchErrorResponse? msg) {
		_connectionState = eServerConnectionState.Disconnected;

		if (msg.HasValue) {
			// A version mismatch stops here without FailedToConnect, so the caller shows the
			// update prompt instead of retrying.
			if (msg.Value.Code == NMatchError.VersionMismatch) {
				// this was a version mismatch - notify the user and do not retry with this server
				serverConnection.RaiseEvent(eServerConnectionEvent.VersionMismatch, this);

				// NOTE: do not have the serverConnection cycle to the next server automatically, it should be presenting a version mismatch dialog and force the player to update their game
				serverConnection.SetState(new NullServerState());
				return;					// stop right here!
			}
		}
	
		// Any other failure, including one with no error response, raises FailedToConnect and
		// returns to no connection.
		serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
		serverConnection.SetState(new NullServerState());					// default as being disconnected
	}
	
	/// <summary>
	/// Called when [leave state].
	/// </summary>
	public override void OnLeaveState() {
		_connectionState = eServerConnectionState.Disconnected;
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchChallengeRequest);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchConnectionAccepted);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchJoinReservedRoomRequest);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchLeaveMatchMakingResponse);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchNumSearchingUpdate);
	}

	/// <summary>
	/// tick this instance
	/// </summary>
	public override void Tick(float dt) {
		// see what state we are in
		if ((_connectionState != eServerConnectionState.Disconnected) &&
			(_connectionState < eServerConnectionState.Connected)) {
			// we are still connecting, check for a connection timeout
			_connectTimer += dt;

			if (_connectTimer >= CONNECTION_TIMEOUT_SECONDS) {
				serverConnection.RaiseEvent(eServerConnectionEvent.ConnectTimeout, this);
				Disconnected();				// we timed out - disconnect
				return;
			}
		} else if (_connectionState == eServerConnectionState.Disconnecting) {
			// we are disconnecting - only wait a short time to force the disconnect to avoid
			// hanging the applicaton
			_disconnectTimer += dt;
			if (_disconnectTimer >= DISCONNECTION_TIMEOUT_SECONDS) {
				Disconnected();
				serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
			}
		}

		// If no leave response arrives within 3 s, the client leaves anyway, raises
		// LeftMatchMaking and drops to NullServerState.
		if (_leftMatchMaking) {
			_leaveMatchMakingTimer += dt;
			if (_leaveMatchMakingTimer >= LEAVE_MATCHMAKING_TIMEOUT_SECONDS) {
				serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
				serverConnection.Disconnect();
				serverConnection.SetState(new NullServerState());
			}
		}
	}
	#endregion
	
	#region - state -
	/// <summary>
	/// Used to shutdown this state
	/// </summary>
	private void Disconnected() {
		//reset our state
		_connectionState = eServerConnectionState.Disconnected;

		// go back to the connect state - unless the user has disconnected, then remove this
		// state so we do not automatically reconnect.
		if (_leftMatchMaking) {
			// Because the player chose to leave, reconnecting is suppressed.
			serverConnection.SetState(new NullServerState());
		} else {
			// Otherwise the connection moves on to the assigned game server as a fresh join, not a
			// rejoin.
			serverConnection.SetState(new JoinMultiServerState(false));
		}
	}
	#endregion
}
}
