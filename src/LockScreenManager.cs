/*
 * Singleton that shows and hides a lock-screen overlay under the UI camera. Enable makes the lock
 * buttons usable. PressLockButton sets bLocked from the CT_LockScreen wanted setting and
 * ReleaseLockButton clears it, and each then calls OnPressEvent, which builds the overlay on first
 * need and toggles its active state. Disable destroys the overlay and blocks both buttons until
 * Enable is called again.
 */
using UnityEngine;

public class LockScreenManager
{
    public static class StringKeys
    {
        public static readonly string UI_LockScreen = "LockScreen";
    }

    static LockScreenManager Instance = null;
    public static LockScreenManager instance
    {
        get
        {
            if (Instance == null)
            {
                Instance = new LockScreenManager();
            }

            return Instance;
        }
    }

    // 잠금 실행 되었는가
    bool bUsable = false;
    // 잠금
    bool bLocked = false;    
    // 잠금화면
    GameObject LockScreen;

    public void Enable()
    {
        bUsable = true;
        // Brings the overlay in line with the current bLocked, which Enable leaves unchanged.
        OnPressEvent();
    }
    public void Disable()
    {
        bUsable = false;
        if (LockScreen != null)
        {
            Object.Destroy(LockScreen);
        }
        LockScreen = null;
    }
    
    public bool IsLockScreen()
    {
        bool bConfig = ConfigManager.instance.GetWantedBool(ConfigType.CT_LockScreen);
        // Turning the setting off clears bLocked here, but the overlay is not hidden until
        // OnPressEvent runs again.
        if (bLocked)
        {
            if (!bConfig)
            {
                bLocked = false;
            }
        }

        return bLocked;
    }
    
    // 잠금화면 만들기
    void CreateLockScreenUI()
    {
        // Without an object tagged as the UI camera, nothing is created and OnPressEvent gives up
        // for this press.
        GameObject goUICam = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
        if (goUICam == null)
        {
            return;
        }

        LockScreen = Object.Instantiate(GetLockScreenPrefab()) as GameObject;
        
        // UIAnchor.uiCamera is [SerializeField] 
        var anchorArray = LockScreen.gameObject.GetComponentsInChildren<UIAnchor>();
        Camera cam = goUICam.GetComponent<Camera>();

        // Parented under the camera on its layer, then reset to an identity local transform so it
        // sits at the camera's origin.
        LockScreen.transform.parent = cam.transform;
        NGUITools.SetLayer(LockScreen.gameObject, goUICam.layer);

        LockScreen.transform.localPosition = Vector3.zero;
        LockScreen.transform.localRotation = Quaternion.identity;
        LockScreen.transform.localScale = Vector3.one;

        for (int i = 0; i < anchorArray.Length; i++)
        {
            // Each anchor found in the overlay is pointed at the UI camera.
            anchorArray[i].uiCamera = cam;
        }
    }
    void OnPressEvent()
    {
        if (bLocked)
        {
            // 만든다
            if (LockScreen == null)
            {
                CreateLockScreenUI();
            }
            // Covers a creation attempt that failed above.
            if (LockScreen == null)
            {
                return;
            }
            
            // 잠겨있으면 열어준다
            if (!LockScreen.activeSelf)
            {
                LockScreen.SetActive(true);
            }
        }
        else
        {
            // 잠금해제되었따
            if (LockScreen != null)
            {
                if (LockScreen.activeSelf)
                {
                    LockScreen.SetActive(false);
                }
            }
        }
        
    }

	public bool IsEnableConfigValue()
	{
		return ConfigManager.instance.GetWantedBool(ConfigType.CT_LockScreen);
	}
    public void ReleaseLockButton()
    {
        // Acts only when the manager is usable and currently locked.
        if (!bUsable) {return;}
        if (!bLocked){return;}

        bLocked = false;
        OnPressEvent();
    }
    public void PressLockButton()
    {
        bool bConfigValue = ConfigManager.instance.GetWantedBool(ConfigType.CT_LockScreen);
        if (!bUsable)
        {
            return;
        }
        
        // With the setting off, pressing unlocks rather than locks.
        if (!bConfigValue)
        {
            bLocked = false;
        }
        else
        {
            bLocked = true;
        }

        OnPressEvent();
    }

    static public Object GetLockScreenPrefab()
    {
        // Loaded from the UICommon bundle each time the overlay has to be built.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon,
            StringKeys.UI_LockScreen, ResourceManager.StringKeys.ext, false);
    }
}
