/*
 * Pause menu used during battles. Opening it pauses game time through the game controller. Every
 * button path ends in CloseWindow, which resumes time before the base close. The configuration
 * button takes this window's result delegate and passes it to the configuration popup before
 * closing.
 */
using UnityEngine;

public class Popup_PauseWindow : SingletonUiInterface
{
    protected static Popup_PauseWindow s_Instance;    
    
    public UIButton Button_Continue;   // 계속하기
    public UIButton Button_Exit;       // 나가기
    public UIButton Button_Configuration; // 설정

    public static bool IsInstantiate()
    {
        return s_Instance != null;
    }

    public static Popup_PauseWindow instance
    {
        get
        {
            if (s_Instance == null)
            {
                // An existing pause window in the scene is used first; otherwise the prefab is
                // loaded from the battle UI bundle and initialised.
                s_Instance = FindObjectOfType(typeof(Popup_PauseWindow)) as Popup_PauseWindow;
            }

            if (s_Instance == null)
            {
                GameObject ResetObj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(Popup_PauseWindow).Name, ResourceManager.StringKeys.ext)) as GameObject;
                s_Instance = ResetObj.GetComponent(typeof(Popup_PauseWindow)) as Popup_PauseWindow;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    public static class StringKeys
    {
        public static readonly string Path = "BundleData/UIBattle/";
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_PauseWindow>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void OpenWindow(ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);

        // When there is no game controller, the window still opens but time is not paused.
        if (GameController.gc != null)
            GameController.gc.TimePause();
    }

    // 계속하기
    public void OnClick_Continue()
    {
        CloseWindow(true);
    }

    // 나가기
    public void OnClick_Exit()
    {        
        if (GameController.gc != null)
        {
            // Any running tutorial is closed first, and then the controller returns to the lobby.
            if (TutorialManager.isTutorial)
            {
                Singleton<TutorialManager>.instance.CloseTutorial(false);
            }

            GameController.gc.ReturnLobby();
        }
        CloseWindow(true);
    }

    // 설정
    public void OnClick_Configuration()
    {
        // The delegate is taken off this window before it closes and is then given to the
        // configuration popup, so that popup receives it in place of this window.
        ResultDelegate result = resultDelegate;
        resultDelegate = null;      // 메뉴에서 띄운거라. 닫히지 않도록..

        CloseWindow(true);
        Singleton_AssetUI<Popup_ConfigurationNew>.instance.OpenWindow(true, true, result);
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Time resumes on every close, matching the pause done in OpenWindow.
        if (GameController.gc != null)
            GameController.gc.TimeResume();

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }
}
