using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NetWork
{
    /// <summary>
    /// The HTTP side: sends a request's encoded packet (query field "p") to the server and hands the reply to
    /// NetWorkObject.RecvParser. Log-in requests (WEB_*) go to the address in the GAME_SERVER_URL
    /// setting, the others to the selected world's web_url.
    /// </summary>
    public class WebClient : Singleton<WebClient>
    {
        public static string LoginURL
        {
            get { return Environment.GetEnvironmentVariable("GAME_SERVER_URL"); }
        }

        public static string WorldURL
        {
            get
            {
                NetWork_Base auth;
                if (Singleton<NetWorkObject>.instance.m_Parser.TryGetValue(NetWork_AuthCheck.packetCode, out auth))
                {
                    NetWork_AuthCheck.SServer server = ((NetWork_AuthCheck)auth).GetSelectServerInfo();
                    if (server != null && !string.IsNullOrEmpty(server.WebURL))
                        return server.WebURL;
                }
                return LoginURL;
            }
        }

        // Requests in flight outlive a scene change.
        public override void Init()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>bSilent: a request whose reply may be lost without telling the player.</summary>
        public void Send(PacketCode code, Dictionary<string, object> packet, bool bSilent)
        {
            string url = code.ToString().StartsWith("WEB_") ? LoginURL : WorldURL;
            string body = NetWorkObject.EncodePacket(Singleton<NetWorkObject>.instance.MakeRequest(code, packet));
            StartCoroutine(Request(url, body, code, bSilent));
        }

        private IEnumerator Request(string url, string body, PacketCode code, bool bSilent)
        {
            string reply = null;
            if (!string.IsNullOrEmpty(url))
            {
                using (WWW www = new WWW(url + "?p=" + WWW.EscapeURL(body)))
                {
                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                        reply = www.text;
                    else
                        Debug.LogError("WebClient " + code + ": " + www.error);
                }
            }
            if (!string.IsNullOrEmpty(reply))
            {
                Singleton<NetWorkObject>.instance.RecvParser(reply, false);
                yield break;
            }
            Singleton_AssetUI<WaitingIndicator>.instance.RecvProtocol(code);
            NetWork_Base request;
            if (!bSilent && Singleton<NetWorkObject>.instance.m_Parser.TryGetValue(code, out request))
                request.ErrorResult(ErrorCode.Network_Fail);
        }

        /// <summary>Sends a diagnostic text to the server's dump log.</summary>
        public static void SendDump(string msg)
        {
            if (!string.IsNullOrEmpty(LoginURL))
                instance.StartCoroutine(instance.Dump(LoginURL.TrimEnd('/') + "/dump", msg));
        }

        private IEnumerator Dump(string url, string msg)
        {
            using (WWW www = new WWW(url + "?p=" + WWW.EscapeURL(msg)))
                yield return www;
        }
    }
}
