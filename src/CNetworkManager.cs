/*
 * Wraps a ClientNetUnityService component to keep one game-server connection, tracks that
 * connection with three flags, and turns incoming packets into calls on the NetWorkObject
 * singleton. Awake creates the service and subscribes both callbacks. connect starts an attempt,
 * and on_status_changed updates the flags and sends the account token once connected. on_message
 * dispatches incoming packets by protocol id, while Send wraps a dictionary as JSON with session
 * fields from NetWorkObject, compresses and encrypts it, and ships it as a single PacketStringReq
 * string.
 */
using UnityEngine;
using System.Collections.Generic;
using ClientNet;
using NetWork;
using Utility;

public class CNetworkManager : MonoBehaviour
{
    /// <summary>
    /// Returns a constant true.
    /// </summary>
    public static bool isReleaseServer { get { return true; } }

    public string ServerIP = string.Empty;

    private NetWork.ClientNetUnityService gameserver = null;

    private string received_msg;

    public bool m_IsConnectWaiting = false;
    public bool m_IsConnected = false;
    public bool m_IsReady = false;

    void Awake()
    {
        received_msg = string.Empty;
        // The service is added to this same GameObject, so it is tied to this manager's lifetime;
        // both handlers are attached here, before any connect call can raise events.
        gameserver = this.gameObject.AddComponent<NetWork.ClientNetUnityService>();
        gameserver.appcallback_on_status_changed += new ClientNetUnityService.StatusChangedHandler(on_status_changed);
        gameserver.appcallback_on_message += new ClientNetUnityService.MessageHandler(on_message);
    }

    public bool IsReady()
    {
        return m_IsReady;
    }

    public void connect()
    {
        // Ignores the call while a connection exists or is pending, or when no address is set.
        if (m_IsConnected || m_IsConnectWaiting || string.IsNullOrEmpty(ServerIP))
            return;

        // Connects to the fixed port 50001; the waiting flag takes the service's return value, so
        // a start the service refuses leaves the manager free to retry.
        m_IsConnectWaiting = gameserver.connect(ServerIP, 50001);
    }

    public void disconnect()
    {
        gameserver.disconnect();
    }

    /// <summary>
    /// True exactly when connect would start an attempt, because it checks the same three
    /// conditions.
    /// </summary>
    public bool IsTryConnect()
    {
        return (!string.IsNullOrEmpty(ServerIP)) && !m_IsConnectWaiting && !m_IsConnected;
    }

    void on_status_changed(NETWORK_EVENT status)
    {
        switch (status)
        {
            case NETWORK_EVENT.connected:
                {
                    received_msg += "on connected\n";

                    // The first message on a new connection carries the token and auth sequence
                    // held by NetWorkObject; the flags change only after Send has queued it.
                    Dictionary<string, object> packet = new Dictionary<string, object>();
                    packet.Add(packet_string.token, Singleton<NetWorkObject>.instance.m_Token);
                    packet.Add(packet_string.auth_seq, Singleton<NetWorkObject>.instance.m_AuthSeq);
                    Send(PacketCode.TCP_PROTOCOL_ACCOUNT_TOKEN, packet);

                    m_IsConnected = true;
                    m_IsConnectWaiting = false;
                }
                break;
            case NETWORK_EVENT.connected_fail:
                {
                    // A failed attempt clears all three flags, so IsTryConnect becomes true again
                    // and connect may retry.
                    m_IsConnected = false;
                    m_IsConnectWaiting = false;
                    m_IsReady = false;
                }
                break;
            case NETWORK_EVENT.disconnected:
                {
                    received_msg += "disconnected\n";
                    m_IsConnectWaiting = false;
                    m_IsConnected = false;
                    m_IsReady = false;
                }
                break;
            default:
                break;
        }
    }

    void on_message(ClientNet.CPacket msg)
    {
        // The first int16 read from the packet selects the handler; ids not listed below are
        // ignored.
        PROTOCOL protocol = (PROTOCOL)msg.pop_protocol_id();
        switch (protocol)
        {
            case PROTOCOL.BEGIN:
                {
                    // BEGIN is answered by sending a BEGIN packet with no payload back to the
                    // server.
                    ClientNet.CPacket send_msg = ClientNet.CPacket.create((short)PROTOCOL.BEGIN);
                    send(send_msg);
                }
                break;
            case PROTOCOL.PacketStringAck:
                {
                    string packet = msg.pop_string();
                    // The string payload goes to NetWorkObject.RecvParser, with true passed as is.
                    Singleton<NetWorkObject>.instance.RecvParser(packet, true);
                }
                break;

            case PROTOCOL.ChangeConnectAck:
                {
                    int ack = msg.pop_int32();
                    // Only 0 gives UnReady; any other value, for example 1 or -1, sets the TCP
                    // state to Ready.
                    Singleton<NetWorkObject>.instance.TcpState = ((NetWorkObject.eTcpState)((ack == 0) ? NetWorkObject.eTcpState.UnReady : NetWorkObject.eTcpState.Ready));
                }
                break;
            default:
                break;
        }
    }

    public void send(ClientNet.CPacket msg)
    {
        this.gameserver.send(msg);
    }

    public bool Send(PacketCode protocol, Dictionary<string, object> packet)
    {
        JSONObject json_data = JSONObject.Create();
        // Every JSON message carries protocol, user sequence, database index and packet number
        // before the caller's fields.
        json_data.AddField(packet_string.protocol,(int)protocol);
        json_data.AddField(packet_string.user_seq, (double)Singleton<NetWorkObject>.instance.m_UserSeq);
        json_data.AddField(packet_string.db_index, Singleton<NetWorkObject>.instance.m_db_index);
        json_data.AddField(packet_string.packet_num, (double)Singleton<NetWorkObject>.instance.PacketNum);

        foreach (var value in packet)
        {
            // Values are matched by exact runtime type; only int, string, float, double and long
            // are written, so others such as bool or short are dropped without notice, and every
            // value must be non-null because GetType is called on it.
            if(value.Value.GetType() == typeof(int))
            {
                json_data.AddField(value.Key, (int)value.Value);
            }
            else if(value.Value.GetType() == typeof(string))
            {
                json_data.AddField(value.Key, (string)value.Value);
            }
            else if(value.Value.GetType() == typeof(float))
            {
                // float and long values are widened to double, so they go out as JSON numbers.
                json_data.AddField(value.Key, (double)((float)value.Value));
            }
            else if (value.Value.GetType() == typeof(double))
            {
                json_data.AddField(value.Key, (double)value.Value);
            }
            else if (value.Value.GetType() == typeof(long))
            {
                json_data.AddField(value.Key, (double)((long)value.Value));
            }
        }

        byte[] json_byte = System.Text.Encoding.UTF8.GetBytes(json_data.ToString());
        int out_len = 0;
        // The JSON text is UTF-8 encoded and compressed with CLZF2. Encrypt receives the length
        // that Compress reports in out_len and yields the string that becomes the packet's only
        // field.
        string json_string = Utility.PacketCryptoServiceProvider.Encrypt(CLZF2.Compress(json_byte, out out_len), out_len);
        ClientNet.CPacket send_msg = ClientNet.CPacket.create((short)PROTOCOL.PacketStringReq);
        send_msg.push(json_string);
        
        send(send_msg);


        // Always returns true.
        return true;
    }

}
