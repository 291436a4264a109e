/*
 * Drives one bar of an item-set statistics graph. SetData looks up the set, sets its icon, name,
 * bar sprite and percentage text, and SetFillAmount sizes the bar against the height captured in
 * Awake.
 */
using UnityEngine;

public class UIStatisticsGraphItem_ItemSet : MonoBehaviour
{
	protected GameObject mGo;
	/// <summary>Game object cached for faster access. It's actually a lot faster to use 'cachedGameObject' instead of 'gameObject'.</summary>
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public int iNumber { get; private set; }
	public UISprite SpSetIcon;
	public UISprite SpScrollBar;
	public UILabel LbValue;
	public UILabel LbSetName;

    public TweenScale twItemSetIcon;
    public TweenHeight twGraph;

	private int iMaxHeight;

	void Awake()
	{
		iMaxHeight = SpScrollBar.height;

        // The graph tween waits for the icon tween's duration, so the bar grows after the icon
        // animation.
        twGraph.delay = twItemSetIcon.duration;
        iMaxHeight = SpScrollBar.height;
	}

	public void SetData(int InNumber, int InIndex, double InPercentage)
	{
		iNumber = InNumber;
		ResSetOption resSetOption = Singleton<ResourceManager>.instance.GetItemSet(InIndex);
		// For an unknown set only the percentage is updated; icon, name and bar sprite keep their
		// earlier values.
		if (resSetOption != null)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(UIEquipSet.SetIcon, resSetOption.Index);
			SpSetIcon.spriteName = Utility.Game.sharedSB.ToString();

			LbSetName.text = resSetOption.SetName;

			SpScrollBar.spriteName = UIStatisticsGraphItem.GetSprName_ItemSet(resSetOption.Index);
		}

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat("{0:f2}%", InPercentage);
		LbValue.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	public void SetFillAmount(float InAmount)
	{
        // The height is set to its final value at once, while the tween is still given a
        // 0-to-target range.
        SpScrollBar.height = Mathf.RoundToInt(iMaxHeight * InAmount);

        twGraph.from = 0;
        twGraph.to = Mathf.RoundToInt(iMaxHeight * InAmount);
	}
}
