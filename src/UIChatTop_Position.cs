/*
 * Anchors the chat top bars to this object's screen position and opens the chat window when
 * clicked. While enabled it sets UIChatTop.IsEnableChatTop. On disable it closes both the normal
 * and shout bars held by ChatManager, then clears the flag. Each frame it converts its world
 * position into the UI camera's local space and passes it, plus a per-bar offset, to that bar's
 * OpenUI. It does this only when the position has moved since the bar was last placed.
 */
using UnityEngine;

public class UIChatTop_Position : MonoBehaviour
{
    private Transform cachedTransform;
    public Vector3 position = new Vector3(32.9f, -47.8f, 0f);
    public Vector3 positionShout = new Vector3(32.9f, -47.8f, 0f);

    /// <summary>
    /// Last positions sent to the normal and shout bars. Comparing against them skips the
    /// conversion while this object stays still.
    /// </summary>
    private Vector3 worldPos = Vector3.zero;
    private Vector3 worldPos2 = Vector3.zero;

    void Start()
    {
        cachedTransform = transform;
    }

    private Camera FindUiCamera()
    {
        if (UICamera.mainCamera != null)
        {
            return UICamera.mainCamera;
        }
        GameObject uiCamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
        if (uiCamera != null)
        {
            return uiCamera.GetComponent<Camera>();
        }
        return null;
    }

    void OnEnable()
    {
        UIChatTop.IsEnableChatTop = true;
    }

    void OnDisable()
    {
        if (ChatManager.IsInstantiate())
        {
            if (Singleton<ChatManager>.instance.GetChatTop(false) != null)
                Singleton<ChatManager>.instance.GetChatTop(false).CloseUI();
            if (Singleton<ChatManager>.instance.GetChatTop_Shout(false) != null)
                Singleton<ChatManager>.instance.GetChatTop_Shout(false).CloseUI();
        }
        UIChatTop.IsEnableChatTop = false;
    }

    void Update()
    {
        // The else-if places at most one bar per frame. When both bars exist and this object
        // moves, the normal bar updates first and records worldPos. On the next frame the first
        // test fails, so the shout bar catches up.
        if (cachedTransform.position != worldPos
          && Singleton<ChatManager>.instance.GetChatTop(false) != null)
        {
#region 텍스트 웹뷰 변환은 특정 해상도에 (처음 랜딩을 시도한) 기기만 버벅거리는 현상 NGUI 버그로 추정되어 개선
            Camera cam = FindUiCamera();
            // The round trip world to viewport to world lands the point in front of the UI camera.
            // InverseTransformPoint then gives a point in the camera's local space, matching a bar
            // parented to that camera.
            Vector3 pos = cam.WorldToViewportPoint(cachedTransform.position);
            pos = cam.ViewportToWorldPoint(pos);
            pos = cam.transform.InverseTransformPoint(pos);
#endregion

            worldPos = cachedTransform.position;
            Singleton<ChatManager>.instance.GetChatTop(false).OpenUI(pos + position);
        }
        else if (cachedTransform.position != worldPos2
             &&  Singleton<ChatManager>.instance.GetChatTop_Shout(false) != null)
        {
#region 텍스트 웹뷰 변환은 특정 해상도에 (처음 랜딩을 시도한) 기기만 버벅거리는 현상 NGUI 버그로 추정되어 개선
            Camera cam = FindUiCamera();
            Vector3 pos = cam.WorldToViewportPoint(cachedTransform.position);
            pos = cam.ViewportToWorldPoint(pos);
            pos = cam.transform.InverseTransformPoint(pos);
#endregion

            worldPos2 = cachedTransform.position;
            Singleton<ChatManager>.instance.GetChatTop_Shout(false).OpenUI(pos + positionShout);
        }
    }

    void OnClick()
    {
        // Clicks are ignored while all buttons are disabled, while a waiting indicator plays, or
        // while the chat UI is unavailable.
        if( UIButton.DisableAll
        ||  WaitingIndicator.PlayIndicator ||  !ChatManager.CanUseChatUI)
            return;

        Singleton<ChatManager>.instance.OpenChat(string.Empty, false);

        if(Singleton<VersionChecker>.instance.vungleShowType == 3)
        {
            Vungle.playAd(
                Singleton<VersionChecker>.instance.isVungleShowOnce,
                false,
                string.Empty, 6);
        }
    }
}
