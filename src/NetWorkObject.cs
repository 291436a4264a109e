using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

// The request classes are internal; the tests drive them as the game does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

/// <summary>
/// The game's link to its server. Hands out one request object per packet code, sends requests
/// over HTTP (NetWork.WebClient) or TCP (CNetworkManager) and routes each reply, by the code it
/// carries, to its request's Recv.
/// </summary>
public class NetWorkObject : Singleton<NetWorkObject>
{
    public enum eTcpState { Disable, UnReady, Ready, Enable }

    public static string policy_server_url = string.Empty;
    public static int policy_server_port = 0;
    /// <summary>TCP address of the selected world (its tcp_url).</summary>
    public static string _webgl_uri = string.Empty;

    public long m_UserSeq = 0;
    public long m_AuthSeq = 0;
    public int m_db_index = 0;
    public string m_Token = string.Empty;
    public int world_index = 0;
    public int PacketNum = 0;

    public NetWork_Base LastSendPacket = null;
    public bool LastSendTCP = false;
    public string LastRecvPacket = null;
    public bool LastRecvTCP = false;

    public eTcpState TcpState = eTcpState.Disable;
    /// <summary>TCP messages that no request waits for (chat), with their code and JSON text.</summary>
    public Action<PacketCode, string> OnTcpRecv = null;

    public Dictionary<PacketCode, NetWork_Base> m_Parser = new Dictionary<PacketCode, NetWork_Base>();
    private CNetworkManager tcp = null;

    private static Dictionary<PacketCode, Type> s_Types = null;

    /// <summary>Every NetWork_Base subclass by the packet code its constructor sets.</summary>
    public static Dictionary<PacketCode, Type> PacketTypes
    {
        get
        {
            if (s_Types != null)
                return s_Types;
            s_Types = new Dictionary<PacketCode, Type>();
            foreach (Type t in typeof(NetWork_Base).Assembly.GetTypes())
            {
                if (t.IsAbstract || !t.IsSubclassOf(typeof(NetWork_Base)) || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    continue;
                PacketCode code = ((NetWork_Base)Activator.CreateInstance(t, true)).packet_code;
                if (code != PacketCode.NONE && !s_Types.ContainsKey(code))
                    s_Types.Add(code, t);
            }
            return s_Types;
        }
    }

    // The session (account ids, requests, the TCP link) lasts the whole run.
    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>The request object for a code with its callback left as it is (to read its last reply).</summary>
    public NetWork_Base GetPacket(PacketCode code)
    {
        NetWork_Base packet;
        return m_Parser.TryGetValue(code, out packet) ? packet : GetPacket(code, null);
    }

    /// <summary>The request object for a code (one per code, kept between calls), with the callback set.</summary>
    public NetWork_Base GetPacket(PacketCode code, NetworkDelegate callback, float fWaitTime = 0f)
    {
        NetWork_Base packet;
        if (!m_Parser.TryGetValue(code, out packet))
        {
            Type t;
            if (!PacketTypes.TryGetValue(code, out t))
                return null;
            packet = (NetWork_Base)Activator.CreateInstance(t, true);
            m_Parser.Add(code, packet);
        }
        packet.netCallback = callback;
        packet.fWaitTime = fWaitTime;
        return packet;
    }

    /// <summary>Posts the request with the waiting indicator open; its reply comes back through RecvParser.</summary>
    public void Send(NetWork_Base packet)
    {
        if (!m_Parser.ContainsKey(packet.packet_code))
            m_Parser.Add(packet.packet_code, packet);
        Singleton_AssetUI<WaitingIndicator>.instance.SendProtocol(packet.packet_code, packet.fWaitTime);
        LastSendPacket = packet;
        LastSendTCP = false;
        Singleton<NetWork.WebClient>.instance.Send(packet.packet_code, packet.packet, false);
    }

    /// <summary>The JSON text of a request: its code, the account's ids, the packet number and its fields.</summary>
    public string MakeRequest(PacketCode code, Dictionary<string, object> packet)
    {
        JSONObject json = JSONObject.Create();
        json.AddField(packet_string.protocol, (int)code);
        json.AddField(packet_string.user_seq, m_UserSeq);
        json.AddField(packet_string.db_index, m_db_index);
        json.AddField(packet_string.packet_num, ++PacketNum);
        foreach (KeyValuePair<string, object> pair in packet)
        {
            object v = pair.Value;
            if (v is string) json.AddField(pair.Key, (string)v);
            else if (v is bool) json.AddField(pair.Key, (bool)v ? 1 : 0);
            else if (v is float || v is double) json.AddField(pair.Key, Convert.ToDouble(v));
            else if (v is Enum || v is int || v is long || v is short || v is byte) json.AddField(pair.Key, Convert.ToInt64(v));
            else if (v is JSONObject) json.AddField(pair.Key, (JSONObject)v);
            else if (v != null) json.AddField(pair.Key, v.ToString());
        }
        return json.ToString();
    }

    /// <summary>UTF-8, compressed (CLZF2), then encrypted: the wire form of a packet both ways.</summary>
    public static string EncodePacket(string json)
    {
        int len = 0;
        byte[] compressed = CLZF2.Compress(Encoding.UTF8.GetBytes(json), out len);
        return Utility.PacketCryptoServiceProvider.Encrypt(compressed, len);
    }

    public static string DecodePacket(string wire)
    {
        int len = 0;
        byte[] plain = CLZF2.Decompress(Utility.PacketCryptoServiceProvider.DecryptBytes(wire), out len);
        return Encoding.UTF8.GetString(plain, 0, len);
    }

    /// <summary>Decodes a reply and hands it to the request that its code names.</summary>
    public void RecvParser(string packet, bool isTcp)
    {
        string json = DecodePacket(packet);
        LastRecvPacket = json;
        LastRecvTCP = isTcp;
        JSONObject jso = JSONObject.Create(json);
        int protocol = 0;
        jso.GetField(ref protocol, packet_string.protocol);
        PacketCode code = (PacketCode)protocol;
        if (code == PacketCode.TCP_PROTOCOL_ACCOUNT_TOKEN)
        {
            int result = 0;
            jso.GetField(ref result, packet_string.result);
            TcpState = result == 0 ? eTcpState.Enable : eTcpState.Disable;
            return;
        }
        NetWork_Base request;
        if (m_Parser.TryGetValue(code, out request))
        {
            Singleton_AssetUI<WaitingIndicator>.instance.RecvProtocol(code);
            request.Recv(json);
        }
        else if (OnTcpRecv != null)
            OnTcpRecv(code, json);
        // A reply or error may carry a notice ({index, text}); the lobby shows it once a day.
        JSONObject notice = jso.GetField(packet_string.notice);
        if (notice != null && notice.type == JSONObject.Type.OBJECT)
        {
            int index = 0;
            string text = string.Empty;
            notice.GetField(ref index, packet_string.index);
            notice.GetField(ref text, packet_string.text);
            Singleton<AccountInfo>.instance.SetNoticeData(index, text);
        }
    }

    /// <summary>Makes the TCP side (CNetworkManager) that Connect uses.</summary>
    public void WebGlCreate()
    {
        if (tcp == null)
            tcp = gameObject.GetComponent<CNetworkManager>() ?? gameObject.AddComponent<CNetworkManager>();
    }

    /// <summary>Connects the TCP side to the selected world's tcp_url.</summary>
    public void Connect()
    {
        WebGlCreate();
        tcp.ServerIP = _webgl_uri;
        // The selected world's tcp_port goes with the address (host:port); the socket takes it over its default.
        NetWork_AuthCheck.SServer server = ((NetWork_AuthCheck)GetPacket(NetWork_AuthCheck.packetCode)).GetSelectServerInfo();
        if (server != null && server.TcpPort > 0 && !string.IsNullOrEmpty(_webgl_uri) && _webgl_uri.IndexOf(':') < 0)
            tcp.ServerIP = _webgl_uri + ":" + server.TcpPort;
        if (!tcp.IsTryConnect())
            return;
        TcpState = eTcpState.UnReady;
        tcp.connect();
    }

    public bool IsConnected()
    {
        return tcp != null && tcp.m_IsConnected;
    }

    void Update()
    {
        // A connect that failed or dropped leaves the TCP side disabled.
        if (TcpState != eTcpState.Disable && tcp != null && !tcp.m_IsConnected && !tcp.m_IsConnectWaiting)
            TcpState = eTcpState.Disable;
    }

    private void SendChat(PacketCode code, int lang, string text, string nickname)
    {
        if (!IsConnected())
            return;
        Dictionary<string, object> packet = new Dictionary<string, object>();
        packet.Add(packet_string.lang_type, lang);
        packet.Add(packet_string.text, text);
        if (nickname != null)
            packet.Add(packet_string.nickname, nickname);
        LastSendTCP = true;
        PacketNum++;
        tcp.Send(code, packet);
    }

    public void SendNormalChat(int lang, string text) { SendChat(PacketCode.TCP_PROTOCOL_CHAT_NORMAL, lang, text, null); }
    public void SendGuildChat(int lang, string text) { SendChat(PacketCode.TCP_PROTOCOL_CHAT_GUILD, lang, text, null); }
    public void SendWorldChat(int lang, string text) { SendChat(PacketCode.TCP_PROTOCOL_CHAT_WORLD, lang, text, null); }
    public void SendWhisper(string nickname, int lang, string text) { SendChat(PacketCode.TCP_PROTOCOL_CHAT_WHISPER, lang, text, nickname); }
}
