/*
 * Turns one SGuildHistory entry into a localized sentence plus its date. The localization key is
 * built from history_type, and the non-empty values among value1 to value3 are passed to the
 * localized text as format arguments.
 */
using UnityEngine;

public class UIGuildHistoryItem : MonoBehaviour
{
	/// <summary>
	/// Two-digit zero padding, so history_type 4 gives "GuildHistory_04".
	/// </summary>
	public static readonly string GuildHistory = "GuildHistory_{0:D2}";

	public static readonly string prefab_History = "UIGuildHistoryItem";

	[HideInInspector]
	public GameObject cachedGameObject;

	public UILabel LbDesc;

	public UILabel LbDate;

	private void Awake()
	{
		cachedGameObject = base.gameObject;
	}

	public void SetData(SGuildHistory history)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(GuildHistory, history.history_type);
		string key = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		// The branches test value1, value2 and value3 from the front. If value1 is empty, the
		// entry falls to the no-argument branch even when value2 or value3 is set.
		if (!string.IsNullOrEmpty(history.value1) && !string.IsNullOrEmpty(history.value2) && !string.IsNullOrEmpty(history.value3))
		{
			Utility.Game.sharedSB.AppendFormat(Localization.Get(key), history.value1, history.value2, history.value3);
		}
		else if (!string.IsNullOrEmpty(history.value1) && !string.IsNullOrEmpty(history.value2))
		{
			// For type 4, value2 holds a numeric member grade, which is shown as its grade name.
			// int.Parse throws if value2 is not a number.
			if (history.history_type == 4)
			{
				Utility.Game.sharedSB.AppendFormat(Localization.Get(key), history.value1, GuildInfo.GetMemberGradeString((GuildInfo.eMemberGrade)int.Parse(history.value2)));
			}
			else
			{
				Utility.Game.sharedSB.AppendFormat(Localization.Get(key), history.value1, history.value2);
			}
		}
		else if (!string.IsNullOrEmpty(history.value1))
		{
			Utility.Game.sharedSB.AppendFormat(Localization.Get(key), history.value1);
		}
		else
		{
			Utility.Game.sharedSB.Append(Localization.Get(key));
		}
		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		LbDate.text = history.make_time;
	}

	public static Object GetPrefab_UIGuildHistoryItem()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_History, ResourceManager.StringKeys.ext, false);
	}
}
