/*
 * Fetches the server's version reply and keeps its values on a singleton that lives for the rest
 * of the run. CheckVersion is a coroutine: it clears isChecked and error, builds the address from
 * the GAME_SERVER_URL environment variable and waits for the download. It then hands the parsed
 * JSON to Read, which copies each field into the member of the same name and rebuilds servers.
 * Callers poll isChecked for success and error for a failure message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One physical server the player may pick (Popup_SelectPhysicalServer); its key names its title text.</summary>
public class VersionInfo
{
    public string ServerLocKey;
}

/// <summary>
/// The values the server hands the game before log-in: patch and download addresses, the battle
/// calculation assembly (dllURL, className), switches for optional screens. CheckVersion reads them
/// from the server's version reply (GET "version" at the GAME_SERVER_URL address); each reply field
/// has its member's name.
/// </summary>
public class VersionChecker : Singleton<VersionChecker>
{
    public enum eVungleShowType { NONE = 0, OPEN_CHAT_ALARM = 1, OPEN_OPTION_SETTING = 2 }

    /// <summary>
    /// True only after a reply has been downloaded and read in full; each CheckVersion resets it
    /// first.
    /// </summary>
    public bool isChecked = false;
    /// <summary>
    /// Null unless the last CheckVersion failed, either because the environment variable was
    /// missing or because the download reported an error.
    /// </summary>
    public string error = null;
    public string SelectedServer = string.Empty;
    public List<VersionInfo> servers = new List<VersionInfo>();

    public string patchURL = string.Empty, dllURL = string.Empty, className = string.Empty, appURL = string.Empty;
    public string appMD5 = string.Empty, csUrl = string.Empty, introURL = string.Empty, inAppSecret = string.Empty, kakaoChatMsgID = string.Empty;
    public int dllDownloadCount = 0, InAppRestoreTest = 0, vungleShowType = 0, kakaoRefreshCycleSeconds = 0;
    public bool IsAllowGuestLogin = false, isDontShowConnectPackage = false, isDontShowCoupon = false, isDontShowEvent = false;
    public bool isShowErrorWindow = false, isShowRedfresca = false, isVungleShowOnce = false;
    public string[] ignoreExceptions = new string[0], updateExceptions = new string[0], receiptErrors = new string[0];
    public string[] replaceStrings = new string[0];

    // The server's values are kept for the whole run (the battle calculation is fetched at each battle's loading).
    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator CheckVersion()
    {
        isChecked = false;
        error = null;
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(url))
        {
            error = "GAME_SERVER_URL is not set";
            yield break;
        }
        // An address with or without a trailing slash gives the same request: "host/" and "host"
        // both become "host/version".
        using (WWW www = new WWW(url.TrimEnd('/') + "/version"))
        {
            // WWW is a yield instruction, so the coroutine resumes only once the download has
            // finished or failed.
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                error = www.error;
                yield break;
            }
            Read(JSONObject.Create(www.text));
        }
        // Reached only when no error was set above; both failure paths leave with isChecked still
        // false.
        isChecked = true;
    }

    public void Read(JSONObject jso)
    {
        jso.GetField(ref patchURL, "patchURL"); jso.GetField(ref dllURL, "dllURL"); jso.GetField(ref className, "className");
        jso.GetField(ref appURL, "appURL"); jso.GetField(ref appMD5, "appMD5"); jso.GetField(ref csUrl, "csUrl");
        jso.GetField(ref introURL, "introURL"); jso.GetField(ref inAppSecret, "inAppSecret"); jso.GetField(ref kakaoChatMsgID, "kakaoChatMsgID");
        jso.GetField(ref dllDownloadCount, "dllDownloadCount"); jso.GetField(ref InAppRestoreTest, "InAppRestoreTest");
        jso.GetField(ref vungleShowType, "vungleShowType"); jso.GetField(ref kakaoRefreshCycleSeconds, "kakaoRefreshCycleSeconds");
        jso.GetField(ref IsAllowGuestLogin, "IsAllowGuestLogin"); jso.GetField(ref isDontShowConnectPackage, "isDontShowConnectPackage");
        jso.GetField(ref isDontShowCoupon, "isDontShowCoupon"); jso.GetField(ref isDontShowEvent, "isDontShowEvent");
        jso.GetField(ref isShowErrorWindow, "isShowErrorWindow"); jso.GetField(ref isShowRedfresca, "isShowRedfresca");
        jso.GetField(ref isVungleShowOnce, "isVungleShowOnce");
        ignoreExceptions = Strings(jso, "ignoreExceptions"); updateExceptions = Strings(jso, "updateExceptions");
        receiptErrors = Strings(jso, "receiptErrors"); replaceStrings = Strings(jso, "replaceStrings");
        // servers is emptied before refilling, so a second Read replaces the list instead of
        // appending to it. The string arrays above are likewise replaced whole by Strings.
        servers.Clear();
        JSONObject list = jso.GetField("servers");
        for (int i = 0; list != null && i < list.Count; i++)
        {
            VersionInfo info = new VersionInfo();
            // Each server entry contributes only its ServerLocKey; no other field of the entry is
            // read.
            list[i].GetField(ref info.ServerLocKey, "ServerLocKey");
            servers.Add(info);
        }
    }

    private static string[] Strings(JSONObject jso, string name)
    {
        JSONObject list = jso.GetField(name);
        // A reply without the named array gives an empty array rather than null, so callers can
        // loop over these members without a null check.
        if (list == null || list.Count < 0)
            return new string[0];
        string[] result = new string[list.Count];
        for (int i = 0; i < result.Length; i++)
            result[i] = list[i].str;
        return result;
    }

    public void PrintLog(string log)
    {
        Debug.Log(log);
    }
}
