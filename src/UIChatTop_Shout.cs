/*
 * Shout version of the chat top bar. It shows the message as given, with no color prefix, for
 * three seconds instead of five. Closing it also empties ChatManager's shoutQueue.
 */
using UnityEngine;

public class UIChatTop_Shout : UIChatTop
{
    public static readonly string prefab_UIChatTopShout = "UIChatTopShout";

    public const float ShoutWaitTime = 3f;

    public override void CloseUI()
    {
        base.CloseUI();
        // Pending shouts are dropped whenever the bar is closed, including when UIChatTop_Position
        // is disabled.
        ClearShoutData();
    }

    // 일반 ChatTop과 달리 Shout은 UI가 보이는 동안 다른 UI를 띄우면 텍스트 만큼만 늘어나지 않고, 시간이 다시 세팅된다.
    // 따라서 시간 세팅이 필요.
    public override void PushMessage(string msg, string color = "")
    {
        if (!UIChatTop.IsEnableChatTop || string.IsNullOrEmpty(msg))
            return;

        if (cachedGameObject.activeSelf)
        {
            DoHide = false;
            HideTime = 0f;
            cachedGameObject.SetActive(false);
        }

        LbMessage.text = msg;

        // Example: a push at 50s starts collapsing after 53s. A second push while visible restarts
        // that three-second window from its own time.
        WaitHideTime = Time.realtimeSinceStartup + ShoutWaitTime;
        cachedGameObject.SetActive(true);
    }

    private void ClearShoutData()
    {
        // The queue is cleared only when it holds something.
        if (Singleton<ChatManager>.instance.shoutQueue.Count > 0)
            Singleton<ChatManager>.instance.shoutQueue.Clear();
    }

    public static Object GetPrefab_UIChatTopShout()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, UIChatTop_Shout.prefab_UIChatTopShout, ResourceManager.StringKeys.ext, false);
    }
}
