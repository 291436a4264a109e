/*
 * Drives one bar of a constellation statistics graph. SetData fills the constellation label,
 * colour, sprites and percentage text, and SetFillAmount sets the height tween's target as a
 * fraction of the bar height captured in Awake, so Awake must run first. Clicking the bar stores
 * the hero's group and constellation in WikiInfo and then asks the statistics panel to request a
 * new analysis. The static sprite-name helpers all build their result in the shared
 * Utility.Game.sharedSB, so each returned string must be used before that builder is written
 * again.
 */
using UnityEngine;

/// <summary>
/// 영웅 통계 - 별자리 분석 graph
/// </summary>
public class UIStatisticsConstellGraphItem : MonoBehaviour
{
	/// <summary>
	/// With a string argument the D2 specifier has no effect, so "Ban" gives "ui_graph_Ban"; an int
	/// such as 9 is zero-padded to "ui_graph_09".
	/// </summary>
	public static string ui_graph_string = "ui_graph_{0:D2}";
	public static string ui_graph_type = "Ban";
	public static string star_ = "star_";
	public static string _01 = "_01";

	protected GameObject mGo;
	/// <summary>Game object cached for faster access. It's actually a lot faster to use 'cachedGameObject' instead of 'gameObject'.</summary>
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public UILabel LbConstellation;
	public UILabel LbValue;
	public UISprite SpConstellation;
	public UISprite SpSelected;
	public UISprite SpScrollBar;
	public UIHeroConstellaction_Statistics statistics;

	private int heroIndex;
	/// <summary>
	/// Full bar height read from the sprite in Awake; it counts as 100 percent in SetFillAmount.
	/// </summary>
	private int iMaxHeight;

	public TweenHeight twHeight;

	void Awake()
	{
		iMaxHeight = SpScrollBar.height;
	}

	public void OnClickConstellation()
	{
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		// Clicking a bar whose creature index already equals the wiki's current hero index returns
		// without sending a new request.
		if (resCreature.Index == Singleton<WikiInfo>.instance.HeroIndex)
			return;

		// Both WikiInfo fields are set before RequestAnalysis is called.
		Singleton<WikiInfo>.instance.HeroIndex = resCreature.GroupID;
		Singleton<WikiInfo>.instance.eLastConstellation = resCreature.Constellation;
		statistics.RequestAnalysis();
	}

	public void SetData(int InHeroIndex, double InPercentage, bool isConstellationColor, ResCreature.eConstellation con, UIHeroConstellaction_Statistics.eGraphType type)
	{
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(InHeroIndex);
		heroIndex = InHeroIndex;

		// The selection highlight shows only when this hero's constellation matches the con
		// argument.
		SpSelected.cachedGameObject.SetActive(resCreature.Constellation == con);

		if (isConstellationColor)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(ButtonConstellation.KeyConstTitle, resCreature.Constellation.ToString());
			LbConstellation.text = Localization.Get(Utility.Game.sharedSB.ToString());
			Utility.Game.sharedSB.Length = 0;

            // The colour table is indexed by the constellation's integer enum value.
            LbConstellation.color = ButtonConstellation.FontColorKey[(int)resCreature.Constellation];

			SpConstellation.spriteName = GetSprName_ConstellationCircle(resCreature.Constellation);

			SpScrollBar.spriteName = GetSprName_Constellation(resCreature.Constellation);
		}
		else
		{
			// Without constellation colouring, the label is cleared, the bar falls back to the
			// "Ban" sprite, and SpConstellation keeps whatever sprite it had.
			LbConstellation.text = string.Empty;

			SpScrollBar.spriteName = GetSprName_Constellation(ResCreature.eConstellation.None);
		}

		Utility.Game.sharedSB.Length = 0;
		// Two decimals plus a percent sign, for example 12.3456 becomes "12.35%".
		Utility.Game.sharedSB.AppendFormat("{0:f2}%", InPercentage);
		LbValue.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	public void SetFillAmount(float InAmount)
	{
        // The bar restarts at zero and the tween target is set, but the tween is not started here;
        // with iMaxHeight 200 and amount 0.5 the target is 100.
        SpScrollBar.height = 0;

        twHeight.from = 0;
        twHeight.to = Mathf.RoundToInt(iMaxHeight * InAmount);
	}

	public static string GetSprName_Constellation(ResCreature.eConstellation InType)
	{
		Utility.Game.sharedSB.Length = 0;
		if (InType != ResCreature.eConstellation.None)
		{
			Utility.Game.sharedSB.AppendFormat(ui_graph_string, InType.ToString());
		}
		else
		{
			Utility.Game.sharedSB.AppendFormat(ui_graph_string, ui_graph_type);
		}

		return Utility.Game.sharedSB.ToString();
	}

	public static string GetSprName_ConstellationCircle(ResCreature.eConstellation InType)
	{
		// For None the shared builder is neither cleared nor appended, so the result is whatever
		// text it already holds.
		if (InType != ResCreature.eConstellation.None)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(star_);
			Utility.Game.sharedSB.Append(InType.ToString());
			Utility.Game.sharedSB.Append(_01);
		}

		return Utility.Game.sharedSB.ToString();
	}

	public static string GetSprName_ItemSet(int InSetIndex)
	{
		Utility.Game.sharedSB.Length = 0;
		switch (InSetIndex)
		{
			// Cases 3 and default pass numbers, giving "ui_graph_09" and "ui_graph_10"; 11 and 12
			// use fixed names, and 10 or any unlisted index falls to default.
			case 1://별자리 발걸 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Ironshoes.ToString());
			break;
			case 2://별자리 활 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Arrow.ToString());
			break;
			case 3://쌍둥이자리 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, 9);
			break;
			case 4://반인반수 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ui_graph_type);
			break;
			case 5://별자리 비늘 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Scale.ToString());
			break;
			case 6://별자리 날개 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Wing.ToString());
			break;
			case 7://별자리 뱀 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Snake.ToString());
			break;
			case 8://별자리 왕관 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Crown.ToString());
			break;
			case 9://별자리 뿔 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, ResCreature.eConstellation.Horn.ToString());
			break;
			case 11://챔피언 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, "Gold");
			break;
			case 12://서든데스 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, "Silver");
			break;
			default://아이템 세트
				Utility.Game.sharedSB.AppendFormat(ui_graph_string, 10);
			break;
		}

		return Utility.Game.sharedSB.ToString();
	}
}
