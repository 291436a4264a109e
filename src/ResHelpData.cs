/*
 * Describes one help entry: its index and parent index, localization keys for category name, image
 * and text, and a runtime list of child item indices. The list is filled through AddHelpItem and
 * read through GetItemList.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ResHelpData
{
    //멤버 변수
    #region member variable
    public int      iIndex;
    public int      iParentIndex;

    public string   NameKey;
    public string   SprNameKey;
    public string   TextKey;

    /// <summary>
    /// Private and without SerializeField, so Unity doesn't serialize it; each loaded entry starts
    /// with null here.
    /// </summary>
    private List<int>    ListItem = null;
    #endregion

    //프로퍼티
    #region propery
    public string strCategoryName
    {
        get
        {
            return Localization.Get(NameKey);
        }
    }

    public string strImageName
    {
        get
        {
            return Localization.Get(SprNameKey);
        }
    }

    public string strText
    {
        get
        {
            return Localization.Get(TextKey);
        }
    }
    #endregion

    //메소드
    #region method
    public void AddHelpItem(int iIndex)
    {
        // Created on the first add, so entries that never get an item keep a null list.
        if (ListItem == null)
            ListItem = new List<int>();

        ListItem.Add(iIndex);
    }

    public List<int> GetItemList()
    {
        // Returns the live list, not a copy, or null when nothing was added.
        return ListItem;
    }
    #endregion
}
