namespace ClientNet
{
    /// <summary>Link events that NetWork.ClientNetUnityService reports.</summary>
    public enum NETWORK_EVENT { connected, connected_fail, disconnected }

    /// <summary>Protocol ids of the TCP frames (CPacket): handshake, JSON packet strings both ways, TCP state.</summary>
    public enum PROTOCOL : short { BEGIN = 0, PacketStringReq = 1, PacketStringAck = 2, ChangeConnectAck = 3 }
}
