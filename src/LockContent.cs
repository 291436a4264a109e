using UnityEngine;

/// <summary>
/// Keeps a button locked (lock mark shown, button disabled) until its content is open by stage
/// progress (ResourceManager.CheckContentsUnlock). Disabling this component unlocks the button.
/// </summary>
public class LockContent : MonoBehaviour
{
    public ResLockContents.eContents content;
    public GameObject LockMark;
    bool bForceUnlock;

    void OnEnable()
    {
        UpdateLock();
    }

    void OnDisable()
    {
        SetLocked(false);
    }

    public void UpdateLock()
    {
        SetLocked(enabled && !bForceUnlock && !Singleton<ResourceManager>.instance.CheckContentsUnlock(content));
    }

    public void ForceUnlock()
    {
        bForceUnlock = true;
        UpdateLock();
    }

    void SetLocked(bool locked)
    {
        if (LockMark != null)
            LockMark.SetActive(locked);
        UIButton button = GetComponent<UIButton>();
        if (button != null)
            button.isEnabled = !locked;
    }
}
