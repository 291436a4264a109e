/*
 * Shows one selectable chapter entry in a lobby list. SetData stores the chapter number, shows the
 * title localized from the key that GetChapterNameKey builds, resets the entry to its unselected
 * look, and sets the lock and the new-memorandum red dot. ActiveSelect toggles the highlight.
 * OnClick ignores locked chapters, clears a pending red dot and its memorandum entry, and passes
 * the chapter number and this entry to callback.
 */
using UnityEngine;

public class UIChapter : MonoBehaviour
{
    [HideInInspector] public ChapterDelegate callback;
    /// <summary>
    /// D2 pads the number to two digits, so chapter 3 gives "Chapter_03".
    /// </summary>
    public static readonly string ChapterTitle = "Chapter_{0:D2}";
    public static readonly string prefab_UIChapter = "UIChapter";

    [SerializeField] private UILabel LbDesc;
    [SerializeField] private GameObject Lock;
    [SerializeField] private GameObject SpSelect;
    [SerializeField] private UISprite SpBG;
    [SerializeField] private GameObject RedDot;

    private readonly Color SelectLabelColor = new Color(1f, 0.97f, 0.61f);
    private readonly Color NormalLabelColor = new Color(0.49f, 0.39f, 0.32f);

    private int iChapter;

    #region ChapterKey

    /// <summary>
    /// Clears the shared builder, formats into it and returns a new string, so the result stays
    /// valid when other code reuses the builder.
    /// </summary>
    public static string GetChapterNameKey(int inChapter)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(ChapterTitle, inChapter);
        return Utility.Game.sharedSB.ToString();
    }
    #endregion

    public void SetData(int inChapter)
    {
        iChapter = inChapter;
        LbDesc.text = Localization.Get(GetChapterNameKey(iChapter));

        Utility.Game.sharedSB.Length = 0;

        Color color = SpBG.color;
        color.a = 0.4f;
        SpBG.color = color;
        SpSelect.SetActive(false);

        // Chapters above zero stay locked while GetStory_SubStage(chapter, 2) is zero or less.
        // Chapter zero and negative chapters are never locked.
        if (iChapter > 0)
        {
            Lock.SetActive(Singleton<AccountInfo>.instance.stage.GetStory_SubStage(iChapter, 2) <= 0);
        }
        else
        {
            Lock.SetActive(false);
        }
        RedDot.SetActive(UIMemorandum.HasNewMemorandum(iChapter));
    }

    public void ActiveSelect(bool bActive)
    {
        Color color = SpBG.color;
        // A selected entry gets background alpha 0.85. An unselected one gets 0.4, the same value
        // SetData resets to.
        color.a = bActive ? 1 * 0.85f : 1 * 0.4f;
        SpBG.color = color;
        LbDesc.color = bActive ? SelectLabelColor : NormalLabelColor;
        SpSelect.SetActive(bActive);
    }

    /// <summary>
    /// The lock test reads the Lock object's active state set in SetData, so a locked chapter
    /// neither clears its red dot nor reaches the callback.
    /// </summary>
    private void OnClick()
    {
        if (Lock.activeSelf)
            return;
        if (RedDot.activeSelf)
        {
            RedDot.SetActive(false);
            UIMemorandum.RemoveMemorandum(iChapter);
            // When no lobby exists, the refresh is skipped, but the memorandum is still removed.
            if (MainLobbyController.mc.lobby != null)
                MainLobbyController.mc.lobby.UpdateMemorandumStatus();
        }
        if (callback != null)
        {
            callback(iChapter, this);
        }
    }

    public static Object GetPrefab_UIChapter()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UILobby, prefab_UIChapter);
    }

    public delegate void ChapterDelegate(int i, UIChapter chapter);
}
