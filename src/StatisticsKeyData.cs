/*
 * Holds localization keys for content names, grade indices and two category levels, each tied to a
 * content state. SetKeyData replaces all four arrays from lists in one call.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ResContentsNameKey
{
    public enum eContentsState
    {
        NONE,
	    WINNERS_LEAGUE,
        STORY_MODE,
        WINNERS_CUP,
        GUILD_RAID,
        PERSONAL_RAID,
        TREASURE_DUNGEON,
        GUILD_WAR,
        MAX,
    }

    public eContentsState		contents;
    public string				LocalizeKey;
}

[System.Serializable]
public class ResContentsGradeKey
{
    public int					index;
    public string				LocalizeKey;
}

[System.Serializable]
public class ResStatisticsCategoryKey
{
	public enum CategoryType
	{
		Primary,
		Secondary
	}

	/// <summary>
	/// Ties a category key to one content state; Category_1 and Category_2 hold two separate lists
	/// of these.
	/// </summary>
	public ResContentsNameKey.eContentsState	contents;
	public string								categoryKey;
}

public class StatisticsKeyDataStorage : MonoBehaviour
{
    public ResContentsGradeKey[]				GradeLocalizeKey;
    public ResContentsNameKey[]					ContentsLocalizeKey;
	public ResStatisticsCategoryKey[]			Category_1;
	public ResStatisticsCategoryKey[]			Category_2;

    public void SetKeyData(List<ResContentsNameKey> contents, List<ResContentsGradeKey> grade, List<ResStatisticsCategoryKey> category1, List<ResStatisticsCategoryKey> category2)
    {
        // All four fields are cleared before any list is read. A null list therefore throws with
        // the earlier fields left null or as unfilled arrays.
        ContentsLocalizeKey = null;
        GradeLocalizeKey    = null;
		Category_1			= null;
		Category_2			= null;

		ContentsLocalizeKey = new ResContentsNameKey[contents.Count];
        GradeLocalizeKey	= new ResContentsGradeKey[grade.Count];
		Category_1			= new ResStatisticsCategoryKey[category1.Count];
		Category_2			= new ResStatisticsCategoryKey[category2.Count];

		// Each array keeps its list's order and length; an empty list gives an empty array.
		for (int i = 0; i < contents.Count; ++i)
        {
            ContentsLocalizeKey[i]	= contents[i];
        }
        for (int i = 0; i < grade.Count; ++i)
        {
            GradeLocalizeKey[i]		= grade[i];
        }
		for (int i = 0; i < category1.Count; ++i)
		{
			Category_1[i] = category1[i];
		}
		for (int i = 0; i < category2.Count; ++i)
		{
			Category_2[i] = category2[i];
		}
	}
}
