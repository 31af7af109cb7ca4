using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;
using EnetCito;
using Org.BouncyCastle.Crypto.TlsExt;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Client side of the ENet match connection: owns the host and peer, drives a ConnectionState
	/// machine, and encrypts payloads with ChaCha20-Poly1305.
	/// </summary>
	public class TTServerConnection
	{
		#region Constants

		const float MATCHMAKING_CONNECTION_DELAY_SECONDS = 2.0f;

		// EXPECTED PACKET SIZES
		public const ushort ENCRYPTION_KEY_SIZE = 32;
		public const ushort NONCE_SIZE = 12;
		/// <summary>
		/// Size of the scratch buffer used for each encrypt and decrypt; a payload plus its tag has
		/// to fit in it.
		/// </summary>
		public const uint MAX_BUFFER_SIZE = 65536;
		public const ushort FILLER_VECTOR_SIZE = 908;
		public const ushort MAC_BYTES = 16;
		
		// CONNECTION PACKET
		public const ushort CONNECT_PACKET_SIZE = 1024;
		/// <summary>
		/// Added to the local Unix time in seconds to form the expiry written into the connection
		/// request.
		/// </summary>
		public const ulong CONNECT_EXPIRE_TIME = 5; // 5 seconds from the current time the connection request expires

		/// <summary>
		/// Low-nibble packet type that sends a decrypted payload to the state's OnNetPacket instead
		/// of the message handler.
		/// </summary>
		private const byte CUSTOM_NET_PACKET = 0x02;
		#endregion

		#region member vars
		ENet _enet;
		ENetHost _clientHost = null;
		public ENetPeer clientPeer = null;

		string _host;
		ushort _port;
		int _numChannels;
		int _connectionType;

		public string roomName;

		public byte[] serverWriteKey;
		public byte[] clientWriteKey;
		/// <summary>
		/// Used as the nonce for each outgoing packet and incremented after every send, so it only
		/// ever grows.
		/// </summary>
		public ulong messageSequence;

		uint _messageVersion = 1;

		List<ServerSettings> _serverSettings;

		public ConnectionState state = null;
		MessageHandler _messageHandler;

		public int bestServerIndex;

		#endregion

		#region events
		public event Action<eServerConnectionEvent, ConnectionState> OnServerEvent;
		public event Action<ConnectionState, ConnectionState> OnStateChange;
		#endregion
		#region accessors
		public List<ServerSettings> ServerList { get { return _serverSettings; } }
		public MessageHandler MessageHandler { get { return _messageHandler; } }
		#endregion

		#region constructor

		/// <summary>
		/// Order matters: the key arrays must exist before DefaultWriteKeys copies into them, and
		/// the handler must exist before SetState enters the first state.
		/// </summary>
		public TTServerConnection() 
		{
			//register handlers for the different message types in/out
			_messageHandler = new MessageHandler();

			serverWriteKey = new byte[ENCRYPTION_KEY_SIZE];
			clientWriteKey = new byte[ENCRYPTION_KEY_SIZE];

			//on receiving an error message back, handle it as a connection error
			_messageHandler.RegisterMessage<fb.NetMatchErrorResponse>(fb.NetMessageType.NetMatchErrorResponse, OnConnectionRequestError);

			DefaultWriteKeys();

			SetState(new NullServerState());
		}
		#endregion

		#region Encryption Handling

		static byte[] InitialPrivateKey = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
												 	  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		
		/// <summary>
		/// Copies into the existing arrays instead of replacing them, so any holder of these arrays
		/// sees the reset.
		/// </summary>
		public void DefaultWriteKeys()
		{
			//copy over keys from the initial write key
			Array.Copy(InitialPrivateKey, serverWriteKey, ENCRYPTION_KEY_SIZE);
			Array.Copy(InitialPrivateKey, clientWriteKey, ENCRYPTION_KEY_SIZE);
		}

		#endregion

		#region State Handling
		public string multiServerAddress;
		public ushort multiServerPort;
		public ulong matchingId;
		public ulong roomId;
		public ulong handoffId;

		/// <summary>
		/// The old state leaves before the new one enters; serverConnection is set first so
		/// OnEnterState can use it. Listeners get (new, previous), and previous is null on the
		/// first call.
		/// </summary>
		public void SetState(ConnectionState newState)
		{
			if (state != null) 
			{
				state.OnLeaveState();				
			}

			ConnectionState prevState = state;
			state = newState;
			state.serverConnection = this;	
			state.OnEnterState();

			OnStateChange.SafeInvoke(state, prevState);
		}
		#endregion

		#region helper funcs
		/// <summary>
		/// Whole seconds since the Unix epoch in UTC; the fraction is truncated.
		/// </summary>
		public ulong GetLocalTimeStamp()
		{
			DateTime startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return (ulong)(DateTime.UtcNow - startDate).TotalSeconds;
		}

		public uint GetMessageVersion()
		{
			return _messageVersion;
		}
		#endregion
		#region connection methods

		/// <summary>
		/// Looks up the host to see if it uses IPv4 or IPv6
		/// </summary>
		/// <returns>The connection type. 0 for IPv4 and 1 for IPv6</returns>
		/// <param name="host">Host.</param>
		int DetectConnectionType(string host)
		{
			// Only the first resolved address decides, and anything not IPv4 is treated as IPv6.
			// Throws if lookup fails, which ConnectToAddress catches.
			IPAddress[] hostAddresses = Dns.GetHostAddresses(host);
			return hostAddresses[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? 0 : 1;
		}

		/// <summary>
		/// ENet is created and initialized once and kept; if initialization fails, the server list
		/// is not stored and no state change happens.
		/// </summary>
		public void ConnectToBestServer(List<ServerSettings> serverSettings, string roomName, int numChannels = 1) 
		{
			this.roomName = roomName;
			if (_enet == null) 
			{
				_enet = new ENet();
				_enet.SetPlatform(new ENetPlatformDotNet());
				_enet.debugCallback = DebugCallback;
				if (_enet.enet_initialize() != 0) 
				{
					return;
				}
			}

			_serverSettings = serverSettings;
			SetState(new PingServersState());
		}

		public void DebugCallback(string msg)
		{
			
			if (ScreenGame.instance != null) {
				
				ScreenGame.instance.DebugLabel_UILabel.text = msg;
			}

		}

		/// <summary>
		/// Every failure path reports through state.OnFailedToConnect(null); returning normally
		/// only means the connect attempt has started.
		/// </summary>
		public void ConnectToAddress(string host, ushort port, int numChannels = 1) 
		{
			_host = host;
			_port = port;
			_numChannels = numChannels;

			//If the host name is empty, we're not connected to the server, move straight to failure state.
			if (host.IsNullOrEmpty())
			{
				if (state != null)
				{
					state.OnFailedToConnect(null);
				}
				return;
			}

			//Lookup host name to see if it is IPv4 or IPv6
			//DO THIS BEFORE YOU CREATE A HOST, IT WILL GIVE AN AGGRESSIVE IPv4/IPv6 WARNING
			

			try
			{
				_connectionType = DetectConnectionType(host);
			}
			catch (Exception)
			{
				if (state != null)
				{
					state.OnFailedToConnect(null);
				}
				return;
			}
			// One outgoing peer; the address family found by the lookup picks the socket type.
			_clientHost = _enet.enet_host_create(null, 1, _numChannels, 0, 0, _connectionType);

			//Connect to the requested address and port
			ENetAddress address = new ENetAddress();
			int retVal = _enet.enet_address_set_host(address, _host);
			if (retVal < 0)
			{
				// Destroys the host just created so a failed attempt leaves nothing for
				// PumpService to service.
				CleanupClientHost();
				if (state != null)
				{
					state.OnFailedToConnect(null);
				}
				return;
			}
			address.port = _port;

			clientPeer = _enet.enet_host_connect(_clientHost, address, _numChannels, 0);
			if (clientPeer == null)
			{
				CleanupClientHost();
				if (state != null)
				{
					state.OnFailedToConnect(null);
				}
				return;
			}

			//if we are here, we should be connecting until the ENET_EVENT_CONNECT event is sent
		}

		/// <summary>
		/// Only requests a graceful disconnect; clearing the peer and host is done in Disconnected.
		/// </summary>
		public void Disconnect() 
		{
			if (clientPeer != null)
			{
				_enet.enet_peer_disconnect(clientPeer, 0);
			}
		}

		/// <summary>
		/// The peer is reset before the host is destroyed because the peer belongs to that host.
		/// </summary>
		public void Disconnected()
		{
			CleanupClientPeer();
			CleanupClientHost();

			//if we were in a game, go back to the main screen and display connection error to server here
			if (state != null && state is JoinMultiServerState && Game.instance.results == null)
			{
				// Only a match with no results yet is abandoned; a disconnect after results keeps
				// the current state.
				SetState(new NullServerState());
				Game.instance.OnGamePlayLostConnection();
			}
		}

		/// <summary>
		/// Forces the disconnect.
		/// </summary>
		public void ForceDisconnect()
		{
			Disconnect();

			if (state != null)
			{
				state.ForceDisconnect();
			}
		}

		/// <summary>
		/// Raises the event. We piped this event down so that it can be handled by someone other than the states
		/// </summary>
		/// <param name="e">E.</param>
		public void RaiseEvent(eServerConnectionEvent e, ConnectionState state)
		{
            OnServerEvent.SafeInvoke(e, state); 
		}
		#endregion

		#region helper funcs
		#region stuff to move out of class
		/// <summary>
		/// The given state ticks first; events then go to whatever the current state is, which one
		/// event can change mid-loop.
		/// </summary>
		public void PumpService(ConnectionState state, float dt)
		{
			if (state != null) {

				state.Tick(dt);
			}

			if (_clientHost == null)
			{
				return;
			}

			ENetEvent inEvent = new ENetEvent();
			// The host is checked on every pass because handling an event can destroy it through
			// Disconnected. Waits at most 1 ms per call.
			while (_clientHost != null && _enet.enet_host_service(_clientHost, inEvent, 1) > 0) 
			{
				// The current state: one event can switch it (a match server's disconnect starts the join).
				if (this.state != null)
				{
					this.state.HandleEvent(inEvent);
				}

				// A fresh event each pass so fields from the previous event cannot carry into the
				// next.
				inEvent = new ENetEvent();
			}

		}

		/// <summary>
		/// Frees a packet no handler wants; the caller must not use it afterwards.
		/// </summary>
		public void IgnoreNetMessage(ENetPacket packet)
		{
			_enet.enet_packet_destroy(packet);
		}

		/// <summary>
		/// Returns 0 if the cipher throws.
		/// </summary>
		int EncryptPacket(byte[] buffer, int packetDataLength, byte[] additionalData, byte[] nonce, byte[] key, byte[] outputBuffer)
		{
			try
			{
				int encryptedLength = AEAD_Chacha20_Poly1305.Encrypt(
				buffer, 0, packetDataLength, additionalData, nonce, key, outputBuffer);
				return encryptedLength;
			}
			catch (Exception e)
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns -1 on any failure, including a failed tag check, so callers test for a negative
		/// result.
		/// </summary>
		int DecryptPacket(byte[] buffer, int packetDataLength, byte[] additionalData, byte[] nonce, byte[] key, byte[] outputBuffer)
		{
			try
			{
				int decryptedLength = AEAD_Chacha20_Poly1305.Decrypt(
				buffer, 0, packetDataLength, additionalData, nonce, key, outputBuffer);
				return decryptedLength;
			}
			catch (Exception e)
			{
				return -1;
			}
		}

		/// <summary>
		/// Gets the number of bytes we need to write into the packet for the msg sequence included
		/// </summary>
		/// <returns>The number of bytes for sequence.</returns>
		/// <param name="sequence">Sequence.</param>
		int GetNumberOfBytesForSequence(ulong sequence)
		{
			//from LSB -> MSB, Read byte and shift while the sequence > 0
			int bytesNeeded = 0;
			for (ulong tmpSequence = sequence; tmpSequence > 0; tmpSequence >>= 8)
			{
				bytesNeeded++;
			}

			//Any remaining sequence will be 0, make sure we write at least one byte of the sequence
			if (bytesNeeded == 0)
			{
				bytesNeeded = 1;
			}
			return bytesNeeded;
		}
		#endregion

		#region connection requests
		public void OnConnectionRequestError(fb.NetMatchErrorResponse msg)
		{
			if (state != null)
			{
				state.OnFailedToConnect(msg);
			}
		}

		/// <summary>
		/// SendConnectionRequest sends the initial connection request. A standard packet is sent so no special
		/// header is attached in the packet.
		/// </summary>
		public void SendConnectionRequest()
		{
			if (clientPeer == null)
			{
				return;
			}

			// create packet
			// -------------------------------------------------
			// 1B   |  1B  | VARIABLE | VARIABLE | VARIABLE |
			// 0x00 | 0x00 | VERSION  | TIMESTAMP| FILLER  |
			// -------------------------------------------------

			// make header
			byte[] headerBytes = new byte[2 + "TITONv0.9.2".Length + sizeof(ulong)];
			// The first two bytes are followed by the version bytes and the 8-byte expiry, filling
			// the array exactly.
			BinaryWriter header = new BinaryWriter(new MemoryStream(headerBytes));
			header.Write((byte)0); //the first byte separates different packets types, request type == 0x00
			header.Write((byte)0); //the second byte is so that we can have variable client hello messages

			byte[] version = System.Text.Encoding.ASCII.GetBytes("TITONv0.9.2");
			header.Write(version);

			ulong connectionExpireTime = GetLocalTimeStamp() + CONNECT_EXPIRE_TIME; //epoch time and post the time out
			header.Write(connectionExpireTime);

			// make data
			byte[] dataBytes = new byte["TITONv0.9.2".Length + sizeof(ulong)];
			BinaryWriter data = new BinaryWriter(new MemoryStream(dataBytes));

			data.Write(version);
			data.Write(connectionExpireTime);
			
			// make nonce
			byte[] nonceBytes = new byte[NONCE_SIZE];
			BinaryWriter nonce  = new BinaryWriter(new MemoryStream(nonceBytes));
			// 4 + 8 bytes fill the 12-byte nonce.
			nonce.Write((UInt32)0);
			nonce.Write((UInt64)0); //nonce is 0 for this packet only

			// make filler
			byte[] fillerBytes = new byte[CONNECT_PACKET_SIZE];

			// make encypted buffer
			byte[] localOutputBuffer = new byte[MAX_BUFFER_SIZE];
			// Only 1024 - 16 = 1008 bytes of zero filler are encrypted; the 16-byte tag brings the
			// ciphertext to 1024 bytes.
			int encryptedLength = EncryptPacket(fillerBytes, CONNECT_PACKET_SIZE - MAC_BYTES, dataBytes, nonceBytes, clientWriteKey, localOutputBuffer);

			// make final message
			byte[] packetData = new byte[encryptedLength + headerBytes.Length];
			MemoryStream memoryBuffer = new MemoryStream(packetData);
			memoryBuffer.Write(headerBytes, 0, headerBytes.Length);
			memoryBuffer.Write(localOutputBuffer, 0, encryptedLength);
			
			ENetPacket packet = _enet.enet_packet_create(packetData, packetData.Length, (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE);
			_enet.enet_peer_send(clientPeer, 0, packet);

			// The request always uses nonce 0, whatever messageSequence holds, but it still
			// advances the sequence.
			messageSequence++;
		}

		#endregion

		#region Sending/Receiving net messages
		public void Send(byte[] data, byte channelId, bool reliable = true)
		{
			reliable = true; //override reliablity currently, build for it to be what we need eventually
			if (clientPeer == null)
			{
				return;
			}

			// GENERIC NETNAME PACKET
			// 
			// the first header byte holds the packet type in its low 4 bits and the
			// number of sequence bytes in its high 4 bits, followed by the sequence
			// written from the least significant byte up
			// 
			// ------------------------------------------------
			// 1B   |   1-8B    |  VARIABLE
			// HEADER| PACKET  |  PAYLOAD
			// ------------------------------------------------
			
			int numBytes = GetNumberOfBytesForSequence(messageSequence);
			// Type 1 in the low nibble and the byte count in the high nibble; e.g. sequence 300
			// needs 2 bytes, giving 0x21.
			byte curByte = (byte)((1 | (numBytes << 4)));
			
			byte[] header = new byte[1 + numBytes];
			MemoryStream headerStream = new MemoryStream(header); // we could keep this memory stream around instead of create it every packet

			headerStream.WriteByte(curByte);
			
			//write each byte at a time due to memory stream if BigEdian
			ulong tmpMessageSequence = messageSequence;
			// Sequence 0 still takes one byte, matching the minimum from
			// GetNumberOfBytesForSequence.
			if(tmpMessageSequence == 0) //the for loop does not handle this case well
			{
				headerStream.WriteByte( 0x00 );
			}
			else
			{
				for(; tmpMessageSequence > 0; tmpMessageSequence >>= 8)
				{
					// Least significant byte first; 300 is written as 0x2C 0x01.
					headerStream.WriteByte( (byte)((tmpMessageSequence & 0xFF)) );
				}		
			}
			
			// encrypt and send a custom net message
			byte[] additionalData = new byte[0];
			byte[] nonceBytes = new byte[NONCE_SIZE];
			BinaryWriter nonce  = new BinaryWriter(new MemoryStream(nonceBytes));
			// Four zero bytes, then the 8-byte sequence in BinaryWriter's little-endian order;
			// HandleNetMesage builds the same layout from the received sequence.
			nonce.Write((UInt32)0);
			nonce.Write(messageSequence);
			
			// make encypted buffer
			byte[] localOutputBuffer = new byte[MAX_BUFFER_SIZE];
			int encryptedLength = EncryptPacket(data, data.Length, additionalData, nonceBytes, clientWriteKey, localOutputBuffer);

			
			// make final message
			byte[] packetData = new byte[header.Length + encryptedLength];
			MemoryStream memoryBuffer = new MemoryStream(packetData);
			memoryBuffer.Write(header, 0, header.Length);
			memoryBuffer.Write(localOutputBuffer, 0, encryptedLength);
			
			
			ENetPacket packet = _enet.enet_packet_create(packetData, packetData.Length, reliable ? (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE : (int)ENetPacketFlag.ENET_PACKET_FLAG_UNRELIABLE_FRAGMENT);

			_enet.enet_peer_send(clientPeer, channelId, packet);

			// Incremented only after sending, so the next packet gets a new nonce.
			messageSequence++;
		}

		/// <summary>
		/// Reads the layout Send writes: info byte, sequence bytes, then ciphertext decrypted with
		/// serverWriteKey.
		/// </summary>
		public void HandleNetMesage(ENetPacket packet)
		{
			if (packet.dataLength == 0 || packet.data == null)
			{
				return;
			}

			//Read message the same way they are when we send it
			MemoryStream packetBuffer = new MemoryStream(packet.data);


			//read Packet Header
			//read 1-8Byte Sequence
			byte info = (byte)packetBuffer.ReadByte();
			if (info == 0) //logic is incorrect if we receive a 0 byte in this field
			{
				return;
			}

			// e.g. info 0x21 means type 1 with 2 sequence bytes.
			byte type = (byte)(info & 0x0F);
			int numBytes = (info & 0xF0) >> 4;

			//the sequence is written with 1 to 8 bytes and must fit inside the packet
			if (numBytes < 1 || numBytes > sizeof(ulong) || packet.dataLength < numBytes + 1)
			{
				// The count must be 1 to 8 and fit inside the packet; otherwise the packet is
				// dropped.
				_enet.enet_packet_destroy(packet);
				return;
			}

			ulong sequence = 0;
			for (int i = 0; i < numBytes; ++i)
			{
				// Rebuilds the little-endian sequence; bytes 0x2C 0x01 give 300.
				sequence |= (ulong)packetBuffer.ReadByte() << (i * 8); //shift the n bytes
			}

			byte[] nonceBytes = new byte[NONCE_SIZE];
			BinaryWriter nonce  = new BinaryWriter(new MemoryStream(nonceBytes));
			nonce.Write((UInt32)0);
			nonce.Write(sequence);

			// Everything after the info byte and the sequence bytes is ciphertext.
			byte[] encryptedBuffer = new byte[packet.dataLength - numBytes - 1];
			MemoryStream encryptedMemoryBuffer = new MemoryStream(encryptedBuffer);
			packetBuffer.Read(encryptedBuffer, 0, encryptedBuffer.Length);
			byte[] localOutputBuffer = new byte[MAX_BUFFER_SIZE];
			byte[] additionalData = new byte[0];

			int decryptedLength = DecryptPacket(encryptedBuffer, encryptedBuffer.Length, additionalData, nonceBytes, serverWriteKey, localOutputBuffer);
			if (decryptedLength < 0)
			{
				_enet.enet_packet_destroy(packet);
				return;
			}

			// Only the decrypted bytes are copied, so handlers get an array of exact length.
			byte[] finalOutputBuffer = new byte[decryptedLength];
			Array.Copy(localOutputBuffer, finalOutputBuffer, decryptedLength);

			// Type 2 goes to the current state; every other type goes to the message handler.
			if (type == CUSTOM_NET_PACKET)
			{
				OnNetPacket(finalOutputBuffer);
			}
			else
			{
				_messageHandler.GetIncomingMessages(finalOutputBuffer);
			}
			// Freed only after the handlers have consumed the copied plaintext.
			_enet.enet_packet_destroy(packet);
		}
		#endregion

		#region network packet
		void OnNetPacket(byte[] packetBuffer)
		{
			if (state != null)
			{
				state.OnNetPacket(packetBuffer);
			}
		}
		#endregion

		public void Tick(float dt)
		{
			PumpService(state, dt);
		}

		/// <summary>
		/// Clears the field even when it is already null, so calling this twice does no harm.
		/// </summary>
		void CleanupClientPeer()
		{
			if (clientPeer != null)
			{
				_enet.enet_peer_reset(clientPeer);
			}
			clientPeer = null;
		}

		void CleanupClientHost()
		{
			if (_clientHost != null)
			{
				_enet.enet_host_destroy(_clientHost);
			}
			_clientHost = null;
		}
		#endregion
	}
}
