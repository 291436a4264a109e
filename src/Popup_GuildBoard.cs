/*
 * Wraps the guild board UI in a singleton popup. OpenPopup opens the board before the window, and
 * CloseWindow clears and closes the board before the base window closes. The instance accessor
 * reuses a scene object or instantiates the prefab from the guild war bundle and calls Init on it.
 */
using UnityEngine;

/// <summary>
/// 길드 - 게시판
/// </summary>
public class Popup_GuildBoard : SingletonUiInterface
{
    #region MonoBehaviour Functions
    static protected Popup_GuildBoard s_Instance;
    #endregion

    [SerializeField]
    UIGuild_Board Board;

    #region Functions
    public void OpenPopup()
    {
        Board.OpenUI();
        OpenWindow();
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // The board's objects are cleared before the base close runs, so every close through this
        // method resets the board.
        Board.ClearObject();
        Board.CloseUI();

        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }
    #endregion

    #region MonoBehaviour Functions
    static public Popup_GuildBoard instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = FindObjectOfType(typeof(Popup_GuildBoard)) as Popup_GuildBoard;

            if (s_Instance == null)
            {
                GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(Popup_GuildBoard).Name);
                GameObject goInstance = Instantiate(prefab) as GameObject;
                s_Instance = goInstance.GetComponent(typeof(Popup_GuildBoard)) as Popup_GuildBoard;
                s_Instance.Init();
            }
            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        // Clearing the static reference lets the next instance access find or load a fresh popup.
        s_Instance = null;
    }

    virtual protected void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<Popup_GuildBoard>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }
    #endregion
}
