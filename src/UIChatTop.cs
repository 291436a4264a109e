/*
 * Shows one chat line on screen for a few seconds and then collapses it. PushMessage sets the
 * label text, with an optional NGUI color prefix, and sets a deadline five seconds ahead on the
 * unscaled clock. Update waits for that deadline, then scales the background's Y from 1 to 0 over
 * 0.35 seconds and deactivates the object. UIChatTop_Position toggles the static IsEnableChatTop
 * flag, which gates every push. OpenUI only moves the bar, so positioning and pushing are
 * independent.
 */
using UnityEngine;
using System.Text;
using ClientNet;

public class UIChatTop : MonoBehaviour
{
    public static readonly string prefab_UIChatTop = "UIChatTop";

    // Cached properties.
    public static bool IsEnableChatTop = false;
    /// <summary>
    /// Lazily filled by cachedTransform so repeated access skips the component lookup.
    /// </summary>
    protected Transform mTr;            // NGUI | Transform is a component that is always attached to the GameObject.
    protected GameObject mGo;
    [HideInInspector]
    public Transform cachedTransform { get { if (mTr == null) mTr = transform; return mTr; } }
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    /// <summary>
    /// Reused builder. It is emptied after each push so one message's color tag and text never
    /// carry into the next.
    /// </summary>
    protected StringBuilder sb = new StringBuilder();
    /// <summary>
    /// True while the collapse animation runs. HideTime counts the seconds elapsed in it.
    /// </summary>
    protected bool DoHide = false;
    protected float HideTime = 0f;
    /// <summary>
    /// Collapsed background scale: full width and depth, zero height.
    /// </summary>
    protected Vector3 vHide = new Vector3(1f, 0f, 1f);
    private UIChatTop_Position posParent;

    public UILabel LbMessage;
    public Transform trBG;
    /// <summary>
    /// Absolute Time.realtimeSinceStartup at which the collapse begins. 0 means no hide is pending.
    /// </summary>
    protected float WaitHideTime = 0f;

    void Awake()
    {
        // The background starts at the collapsed scale.
        trBG.localScale = vHide;
    }

    void AttachCamera()
    {
        GameObject uiCamera = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
        if (uiCamera != null)
        {
            Camera uiCam = uiCamera.GetComponent<Camera>();
            //Parent로 붙인 후 Layer 설정을 해야 효력이 있음
            cachedTransform.parent = uiCam.transform;
            NGUITools.SetLayer(cachedGameObject, uiCamera.layer);

            // After reparenting, the local transform is reset so the bar sits at the camera origin
            // with unit scale. OpenUI later offsets it from there.
            cachedTransform.localPosition = Vector3.zero;
            cachedTransform.localRotation = Quaternion.identity;
            cachedTransform.localScale = Vector3.one;
        }
    }

    public void OpenUI(Vector3 vPos)
    {
        // vPos is in the parent's local space; UIChatTop_Position computes it relative to the UI
        // camera.
        cachedTransform.localPosition = vPos;
    }

    public virtual void CloseUI()
    {
        // Unity's null check is true once the GameObject is destroyed, so a close after teardown
        // does nothing.
        if (cachedGameObject == null)
            return;

        // Timers are cleared so a later activation does not resume a stale hide.
        DoHide = false;
        HideTime = 0f;
        WaitHideTime = 0f;

        cachedGameObject.SetActive(false);
    }

    public virtual void PushMessage(string msg, string color = "")
    {
        if (!UIChatTop.IsEnableChatTop || string.IsNullOrEmpty(msg))
            return;

        // A visible bar is reset rather than appended to: the pending collapse is cancelled and
        // the object is deactivated before the SetActive(true) below.
        if (cachedGameObject.activeSelf)
        {
            DoHide = false;
            HideTime = 0f;
            cachedGameObject.SetActive(false);
        }

        // The color is prepended as NGUI markup such as "[00A2FF]", which colors the message that
        // follows.
        if (string.IsNullOrEmpty(color) == false)
            sb.Append(color);

        sb.Append(msg);
        LbMessage.text = sb.ToString();
        sb.Length = 0;

        // Example: a push at 100.0s starts collapsing on the first Update after 105.0s.
        WaitHideTime = Time.realtimeSinceStartup + 5.0f;
        cachedGameObject.SetActive(true);
    }

    protected virtual void Update()
    {
        if (DoHide)
        {
            // HideTime/0.35 runs from 0 to 1. At 0.175s, for instance, the background's Y scale is
            // 0.5.
            trBG.localScale = Vector3.Lerp(Vector3.one, vHide, HideTime / 0.35f);

            // The check comes before the increment, and Lerp clamps t at 1, so the fully collapsed
            // scale is set before deactivation.
            if (HideTime >= 0.35f)
            {
                DoHide = false;
                HideTime = 0f;
                cachedGameObject.SetActive(false);
            }
            HideTime += RealTime.deltaTime;
        }
        else if (WaitHideTime != 0f && WaitHideTime < Time.realtimeSinceStartup)
        {
            // Deadline passed: the collapse starts and the timer is disarmed so this fires once.
            DoHide = true;
            WaitHideTime = 0f;
        }
    }

    public static Object GetPrefab_UIChatTop()
    {
        // Loads the bar prefab by name from the UICommon asset bundle.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, UIChatTop.prefab_UIChatTop, ResourceManager.StringKeys.ext, false);
    }
}
