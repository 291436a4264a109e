using System.Collections.Generic;
using System.Text;

public delegate void NetworkDelegate(ErrorCode Code);

/// <summary>
/// Base of the request classes: the request's fields in `packet`, its code, the caller's callback,
/// and the reply (Recv) and error (HandlingError) handling that NetWorkObject calls.
/// </summary>
public class NetWork_Base
{
    public enum eErrorAction { None, Restart }

    /// <summary>The packet keys, reachable as NetWork_Base.packet_string too.</summary>
    public class packet_string : global::packet_string { }

    /// <summary>Date format of times sent to the server.</summary>
    public const string STR_Dt_to_server = "yyyy-MM-dd HH:mm:ss";
    public static StringBuilder sb = new StringBuilder();

    public PacketCode packet_code = PacketCode.NONE;
    public Dictionary<string, object> packet = new Dictionary<string, object>();
    public NetworkDelegate netCallback = null;
    /// <summary>The waiting indicator's show time that the caller passed to GetPacket, handed to it at the send.</summary>
    public float fWaitTime = 0f;

    /// <summary>Called with the reply's JSON text.</summary>
    public virtual void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);
        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != 0)
        {
            ErrorResult((ErrorCode)result, Packet);
            return;
        }
        if (netCallback != null)
            netCallback((ErrorCode)result);
        ClearData();
    }

    /// <summary>Shows the error; codes that leave the game in an unknown state send it back to the title.</summary>
    public virtual eErrorAction HandlingError(ErrorCode _code, string Packet = null)
    {
        bool restart = _code == ErrorCode.ERROR_Restart_Account_Changed || _code == ErrorCode.ERROR_Restart_Run_Kakao_Unlink
            || _code == ErrorCode.ERROR_SHUTDOWN_Dll_Code || _code == ErrorCode.Network_Fail;
        ResultDelegate onClose = null;
        if (restart)
            onClose = delegate (bool bResult) { Utility.Game.GoTitle(); };
        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, onClose, null, GetNetErrorMessage(_code));
        return restart ? eErrorAction.Restart : eErrorAction.None;
    }

    /// <summary>Runs the error handling, then (unless the game restarts) the caller's callback with the code.</summary>
    public void ErrorResult(ErrorCode _code, string Packet = null)
    {
        eErrorAction action = HandlingError(_code, Packet);
        if (action != eErrorAction.Restart && netCallback != null)
            netCallback(_code);
        ClearData();
    }

    public void ClearData()
    {
        packet.Clear();
        netCallback = null;
    }

    public static string GetNetErrorMessage(ErrorCode code)
    {
        return Localization.Get(code.ToString());
    }
}
