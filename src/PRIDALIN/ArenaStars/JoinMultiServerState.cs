using System;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars {
/// <summary>
/// Join Multi Server State
/// </summary>
public class JoinMultiServerState : ConnectionState {
	/// <summary>
	/// The game server handshake gets 15 s to reach Connected.
	/// </summary>
	private const float CONNECTION_TIMEOUT_SECONDS  = 15f;

	private const float DISCONNECTION_TIMEOUT_SECONDS   = 3f;

	/// <summary>
	/// When true, the first Connect event sends a rejoin request instead of the normal connection
	/// request.
	/// </summary>
	public bool                     reconnecting;					// true if we are reconnecting to the battle

	private eServerConnectionState  _connectionState;				// how connected to the server are we?
	private float                   _connectTimer;					// how long have we been connecting
	private float                   _disconnectTimer;				// how long have we been disconnecting

	public Action<byte[]> OnReceiveNetPacket;
	public Action<NetMultiJoinRoomResponse> OnJoinedRoom;
	public Action OnRejoinedRoom;					// we've successfully rejoined the room and can continue
	public Action<SummonTeamFighterResponse> OnSummonTeamFighter;

	public JoinMultiServerState(bool reconnect = false) {
		reconnecting = reconnect;
	}

	public eServerConnectionState ConnectionState {
		get { return _connectionState; }
	}

	/// <summary>
	/// Sends a connect request to the server, kicking off the authentication process.
	/// This should be done in response to the connection acknowledgement.
	/// </summary>
	void SendConnectionRequest() {
		_connectionState = eServerConnectionState.ConnectionRequest;

		// The rejoin path skips the challenge exchange, so Connected is set in
		// OnRejoinRoomResponse rather than OnHandleNetMatchConnectionAccepted. The flag is cleared
		// so any later connect goes through the normal handshake.
		if (reconnecting) {
			reconnecting = false;

			// on a reconnect, we should immediately request to rejoin our room so we can get back into it
			SendRejoinMessage();
		} else {
			// start our client server sequence
			serverConnection.messageSequence = 0;
			serverConnection.SendConnectionRequest();
		}
	}

	/// <summary>
	/// Handles the challenge request from the server to respond with the authentication message.
	/// </summary>
	public void OnHandleChallengeRequest(NetMatchChallengeRequest msg) {
		_connectionState = eServerConnectionState.ChallengeResponse;

		var fbb = new FlatBufferBuilder(1024);

		// The response has no player id or token here. The room is identified by the matching,
		// room and handoff ids sent in the join request.
		var challengeReponseMessage = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, 0, default(StringOffset), false, default(StringOffset), 0);
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchChallengeResponse, challengeReponseMessage.Value);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);
	}

	/// <summary>
	/// Requests to join our reserved room.
	/// </summary>
	public void OnHandleNetMatchConnectionAccepted(NetMatchConnectionAccepted msg) {
		var fbb = new FlatBufferBuilder(1024);
		// These ids and the server address were stored by ConnectToMatchServerState when the
		// reserved room was assigned.
		var joinRoomRequest =   PRIDALIN.ArenaStars.fb.NetMultiJoinRoomRequest.CreateNetMultiJoinRoomRequest(fbb, serverConnection.matchingId, serverConnection.roomId, serverConnection.handoffId);
		var messageOffset = NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMultiJoinRoomRequest, joinRoomRequest.Value);
		var messageVector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { messageOffset } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);

		// Connected is set as soon as the join request is sent. The room data arrives later
		// through OnJoinedRoom.
		_connectionState = eServerConnectionState.Connected;
		serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);

		// update our shared secret key
		Array.Copy(PlayerManager.serverWriteKey, serverConnection.serverWriteKey, TTServerConnection.ENCRYPTION_KEY_SIZE);
		Array.Copy(PlayerManager.clientWriteKey, serverConnection.clientWriteKey, TTServerConnection.ENCRYPTION_KEY_SIZE);
	}

	/// <summary>
	/// We've received the join room response and have fully joined the match.
	/// </summary>
	public void OnJoinRoomResponse(NetMultiJoinRoomResponse msg) {
		OnJoinedRoom.SafeInvoke(msg);
	}

	/// <summary>
	/// We've received the leave and join back to the match making.
	/// </summary>
	public void OnLeaveJoin() {
		// The caller sees LeftMatchMaking before the connection is dropped.
		serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
		serverConnection.Disconnect();
	}

	/// <summary>
	/// Sends a rejoin match message for this match to rejoin into a running battle.
	/// </summary>
	public void SendRejoinMessage() {
		var fbb = new FlatBufferBuilder(1024);
		var rejoinRoomRequest =    NetMultiRejoinRoomRequest.CreateNetMultiRejoinRoomRequest(fbb, serverConnection.matchingId, serverConnection.roomId, serverConnection.handoffId);
		var messageTable = PRIDALIN.ArenaStars.fb.NetMessageTable.CreateNetMessageTable(fbb, PRIDALIN.ArenaStars.fb.NetMessageType.NetMultiRejoinRoomRequest, rejoinRoomRequest.Value);
		var messageVector = PRIDALIN.ArenaStars.fb.NetMessage.CreateMessageVector(fbb, new Offset<PRIDALIN.ArenaStars.fb.NetMessageTable>[] { messageTable } );

		var message = NetMessage.CreateNetMessage(fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
		fbb.Finish(message.Value);

		serverConnection.Send(fbb.SizedByteArray(), 0, true);
	}

	/// <summary>
	/// Received when we've successfully rejoined the running room.
	/// </summary>
	public void OnRejoinRoomResponse(NetMultiRejoinRoomResponse msg) {
		// A rejoin never passes through ConnectionAccepted, so this response is what ends the
		// connect timeout.
		_connectionState = eServerConnectionState.Connected;
		serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);
		OnRejoinedRoom.SafeInvoke();
	}

	/// <summary>
	/// An AI has been summoned back into our team.
	/// </summary>
	public void OnSummonTeamFighterResponse(SummonTeamFighterResponse msg) {
		OnSummonTeamFighter.SafeInvoke(msg);
	}

	#region - state interface implementation -

	/// <summary>
	/// Called whenever we receive a packet directly from the connection.
	/// </summary>
	public override void OnNetPacket(byte[] buffer) {
		// Raw packets go straight to subscribers without message dispatch.
		OnReceiveNetPacket.SafeInvoke(buffer);
	}

	/// <summary>
	/// Handles the event.
	/// </summary>
	/// <param name="e">E.</param>
	public override void HandleEvent(ENetEvent e) {
		switch (_connectionState) {
			case eServerConnectionState.Disconnected:
			break;

			case eServerConnectionState.Connecting:
			// While Connecting, only the transport Connect event matters, and it starts the
			// handshake.
			if (e.type == ENetEventType.Connect) {
				SendConnectionRequest();
			}
			break;

			case eServerConnectionState.ConnectionRequest:
			case eServerConnectionState.ChallengeResponse:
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
					serverConnection.IgnoreNetMessage(e.packet);
					break;

					case ENetEventType.Disconnect:
					Disconnected();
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
		// The default keys are needed for the handshake before the shared keys are copied in.
		serverConnection.DefaultWriteKeys();
		serverConnection.MessageHandler.RegisterMessage<NetMatchChallengeRequest>(NetMessageType.NetMatchChallengeRequest, OnHandleChallengeRequest);
		serverConnection.MessageHandler.RegisterMessage<NetMatchConnectionAccepted>(NetMessageType.NetMatchConnectionAccepted, OnHandleNetMatchConnectionAccepted);
		serverConnection.MessageHandler.RegisterMessage<NetMultiJoinRoomResponse>(NetMessageType.NetMultiJoinRoomResponse, OnJoinRoomResponse);
		serverConnection.MessageHandler.RegisterMessage<NetMultiRejoinRoomResponse>(NetMessageType.NetMultiRejoinRoomResponse, OnRejoinRoomResponse);
		serverConnection.MessageHandler.RegisterMessage<SummonTeamFighterResponse>(NetMessageType.SummonTeamFighterResponse, OnSummonTeamFighterResponse);

		// connect
		_connectionState = eServerConnectionState.Disconnected;
		_connectTimer = 0f;
		_disconnectTimer = 0f;
		// These values come from the reserved room assignment made on the match server.
		var address = serverConnection.multiServerAddress;
		var port = serverConnection.multiServerPort;
		_connectionState = eServerConnectionState.Connecting;
		// Connecting is set before the call so the Connect event is recognised in HandleEvent.
		serverConnection.ConnectToAddress(address, port, 1);
	}

	/// <summary>
	/// Forces a disconnection
	/// </summary>
	public override void ForceDisconnect() {
		_connectionState = eServerConnectionState.Disconnecting;
	}

	/// <summary>
	/// Called when [failed to connect].
	/// </summary>
	/// <param name="msg">Error response, if any.</param>
	public override void OnFailedToConnect(NetMatchErrorResponse? msg) {
		_connectionState = eServerConnectionState.Disconnected;
		// Unlike the match server state, this step does not change the connection state itself.
		// Leaving it is up to whoever handles FailedToConnect.
		serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
	}

	/// <summary>
	/// Called when [leave state].
	/// </summary>
	public override void OnLeaveState() {
		_connectionState = eServerConnectionState.Disconnected;
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchChallengeRequest);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchConnectionAccepted);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMultiJoinRoomResponse);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMultiRejoinRoomResponse);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchLeaveMatchMakingResponse);
		serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.SummonTeamFighterResponse);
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
				Disconnected();             // we timed out - disconnect
				return;
			}
		} else if (_connectionState == eServerConnectionState.Disconnecting) {
			// we are disconnecting - only wait a short time to force the disconnect to avoid
			// hanging the applicaton
			_disconnectTimer += dt;
			// If the transport never reports the disconnect, the state is ended after 3 s so the
			// application does not hang.
			if (_disconnectTimer >= DISCONNECTION_TIMEOUT_SECONDS) {
				Disconnected();
				serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
			}
		}
	}
	#endregion

	#region - state -

	/// <summary>
	/// Used to shutdown this state
	/// </summary>
	private void Disconnected() {
		// reset our state
		_connectionState = eServerConnectionState.Disconnected;

		// What happens after a lost game server connection is decided by serverConnection, not by
		// this state.
		serverConnection.Disconnected();
	}
	#endregion
}
}
