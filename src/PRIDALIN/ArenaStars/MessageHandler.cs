/*
 * Routes the entries of an incoming FlatBuffers NetMessage to callbacks keyed by each entry's
 * union type. RegisterMessage wraps a typed callback in a lambda that extracts the union data as
 * T. GetIncomingMessages parses a byte array and invokes the matching lambda for each entry in
 * order. registeredTypes records every registration, while registeredCallbacks holds only those
 * with a callback.
 */
using System;
using System.Collections.Generic;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    public class MessageHandler
    {
        public Dictionary<NetMessageType, Action<NetMessageTable>> registeredCallbacks =
            new Dictionary<NetMessageType, Action<NetMessageTable>>();
        public Dictionary<NetMessageType, Type> registeredTypes = new Dictionary<NetMessageType, Type>();

        public void RegisterMessage<T>(NetMessageType messageType, Action<T> callback) where T : struct, IFlatbufferObject
        {
            // A second registration for the same type is ignored, so the first callback stays
            // until UnRegisterMessage.
            if (registeredTypes.ContainsKey(messageType))
                return;

            if (callback != null)
            {
                registeredCallbacks.Add(messageType, (msg) =>
                {
                    var value = msg.Data<T>();
                    // Entries whose union holds no data are dropped without calling back.
                    if(!value.HasValue)
                        return;
                    callback(value.Value);
                });
            }

            registeredTypes.Add(messageType, typeof(T));
        }
        
        public void UnRegisterMessage(NetMessageType messageType)
        {
            if(!registeredTypes.ContainsKey(messageType))
                return;
            
            registeredCallbacks.Remove(messageType);
            registeredTypes.Remove(messageType);
        }

        public void GetIncomingMessages(byte[] buffer)
        {
            ByteBuffer byteBuffer = new ByteBuffer(buffer);
            NetMessage netMessage = NetMessage.GetRootAsNetMessage(byteBuffer);

            for (var i = 0; i < netMessage.MessageLength; i++)
            {
                NetMessageType netMessageType = netMessage.Message(i).Value.DataType;
                // Types without a callback, including ones registered with a null callback, are
                // skipped.
                if (registeredCallbacks.ContainsKey(netMessageType))
                {
                    registeredCallbacks[netMessageType](netMessage.Message(i).Value);
                }
            }
        }
    }
}
