/*
 * Shows a screen whose content, under Mover, scrolls upward on its own. OpenUI resets Mover to
 * StartPosY and starts a random battle track. Update then moves Mover up each frame until it
 * reaches EndPosY, and at that point activates FilmDragCollider, which also stops the automatic
 * scroll. CloseUI switches back to the lobby music and hides the object. Clicks on the logo are
 * counted until the Boss object is revealed.
 */
using UnityEngine;

public class UICreator : MonoBehaviour, IManagerUI
{
    protected GameObject mGo;

    [UnityEngine.HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    [SerializeField]
    private GameObject FilmDragCollider;

    [SerializeField]
    private GameObject Boss;

    int iCount = 0;

    [SerializeField]
    private float StartPosY = -475;

    [SerializeField]
    private float EndPosY = 2368;

    [SerializeField]
    private float Speed = 50.0f;

    [SerializeField]
    private Transform Mover;

    [SerializeField]
    private GameObject MiniGame;

    /// <summary>
    /// Working copy of Mover's local position; Update advances its y and writes it back, so OpenUI
    /// resets both together.
    /// </summary>
    private Vector3 vPos;

    public void OpenUI()
    {
        Mover.localPosition = new Vector3(0,StartPosY,0);
        vPos = Mover.localPosition;

        FilmDragCollider.SetActive(false);
        cachedGameObject.SetActive(true);

        // sharedSB is one builder shared by many callers, so it is emptied before and after
        // building the track name.
        Utility.Game.sharedSB.Length = 0;
        Singleton<MusicManager>.instance.StopAllMusic(1.0f);
        Utility.Game.sharedSB.Append(Music.BGM_Battle);
        // Random.Range with int arguments excludes the maximum, so the suffix appended to the
        // BGM_Battle prefix is 1 to 9.
        Utility.Game.sharedSB.Append(UnityEngine.Random.Range(1, 10));
        Singleton<MusicManager>.instance.PlayMusic(Utility.Game.sharedSB.ToString(), 1.0f);
        Utility.Game.sharedSB.Length = 0;
    }

    public void OnClickReturn()
    {
        if (MainLobbyController.mc != null)
            MainLobbyController.mc.PopUIStack(0.2f, 0.05f, null);
    }

    public void CloseUI(bool bDontDestroy)
    {
        Singleton<MusicManager>.instance.StopAllMusic(1.0f);
        Singleton<MusicManager>.instance.PlayLobbyBGM();

        cachedGameObject.SetActive(false);
    }

    void Update()
    {
        // An active FilmDragCollider doubles as the "scroll finished" flag: OpenUI clears it, and
        // once Update sets it the scrolling stops.
        if (FilmDragCollider.activeSelf)
            return;

        // With the default values, Speed 50 covers the 2843 units from -475 to 2368 in about 57
        // seconds.
        vPos.y+=(Time.deltaTime*Speed);
        if(vPos.y >= EndPosY)
        {
            vPos.y = EndPosY;
            FilmDragCollider.SetActive(true);
        }

        Mover.localPosition = vPos;

    }

    public void OnClick_Logo()
    {
        // The first five clicks only raise iCount and the sixth shows Boss; while Boss stays
        // active, further clicks keep counting, and iCount is never reset here.
        if (iCount >= 5 && Boss.activeSelf == false)
            Boss.SetActive(true);
        else
            ++iCount;
    }

    public void OnClickMiniGame()
    {
        MiniGame.SetActive(true);
    }
}
