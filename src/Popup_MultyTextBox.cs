/*
 * Shows a titled list of text lines, one row per string, using rows instantiated from the
 * UITextBox prefab under a UITable. The row pool only grows. Rows beyond the current text count
 * are hidden, not destroyed, and are reused by later calls. The static IsOpen flag is set on open
 * and cleared in the CloseWindow override, so it can be read without the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_MultyTextBox : Singleton_AssetUI<Popup_MultyTextBox> {

    public static bool IsOpen = false;

    public static class StringKeys
    {
        public static readonly string Path = "BundleData/UICommon/";
    }

    private static readonly string prefab_UITextBox = "UITextBox";

    public UILabel LbTitle;
    public UITable table;

    private List<UILabel> ListTexts = new List<UILabel>();

    public override void Init()
    {
        base.Init();
    }

    public void OpenPopup(string[] texts, string title = "", ResultDelegate resultDele = null)
    {
        IsOpen = true;
        if(cachedGameObject.activeSelf == false)
            cachedGameObject.SetActive(true);

        // Stores the delegate and activates the object directly rather than through OpenWindow.
        resultDelegate = resultDele;

        if (string.IsNullOrEmpty(title))
        {
            LbTitle.text = Localization.Get(LocKeys.LOC_Notice);
        }
        else
        {
            LbTitle.text = title;
        }

        SetTexts(texts);
    }

    void SetTexts(string[] texts)
    {
        // For example, 5 texts with 3 pooled rows creates 2 new ones. With 2 texts, none are
        // created and the third row is hidden.
        int iNeedAdd = texts.Length - ListTexts.Count;
        if (iNeedAdd > 0)
        {
            Utility.Game.sharedSB.Length = 0;
            Transform parentTr = table.transform;
            Object prefabBox = GetPrefab_UITextBox();

            for (int i = 0; i < iNeedAdd; i++)
            {
                GameObject go = Instantiate(prefabBox) as GameObject;
                Transform tr = go.transform;
                tr.parent = parentTr;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                // Keeps the row's label. Rows are shown and hidden later through that label's
                // parent object.
                ListTexts.Add(go.GetComponentInChildren<UILabel>());
            }
        }


        for (int i = 0; i < ListTexts.Count; i++)
        {
            if (texts.Length > i)
            {
                ListTexts[i].cachedTransform.parent.gameObject.SetActive(true);
                ListTexts[i].text = texts[i];
            }
            else
            {
                ListTexts[i].cachedTransform.parent.gameObject.SetActive(false);
            }
        }

        // The table reposition is requested one frame later, not immediately after the rows
        // change.
        StartCoroutine(WaitFrameReposition());
    }

    IEnumerator WaitFrameReposition()
    {
        yield return null;

        table.repositionNow = true;
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound=false, bool bLive=false)
    {
        IsOpen = false;
        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }

    private Object GetPrefab_UITextBox()
    {
        // Loads the row prefab from the UICommon bundle. SetTexts calls it only when new rows are
        // needed.
        return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_UITextBox, ResourceManager.StringKeys.ext);
    }

    
}
