/*
 * Shows drop info for one constellation: its enabled-state sprite, the sprite and owned count for
 * each awaken stone grade, and a localized description.
 */
using UnityEngine;

public class UIStarDGDropInfoItem : MonoBehaviour
{
	protected GameObject	mGo;
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = base.gameObject; return mGo; } }

	public UISprite		SpConstellation;
	public UISprite[]	SpAwakeStone;
	public UILabel[]	LbHaveCount;
	public UILabel		LbDesc;

	static readonly string strDropDesc = "StarDropInfo_{0}";

	public void SetDropInfo(ResCreature.eConstellation Constellation)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(UIConstellationDungeon.ConstellationImage);
		Utility.Game.sharedSB.Append(Constellation.ToString());
		Utility.Game.sharedSB.Append(UIConstellationDungeon.ConstellationSelect);
		SpConstellation.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		// Stone grades start at 1, so slot 0 shows grade 1; LbHaveCount needs at least as many
		// entries as SpAwakeStone.
		for (int i = 0; i < SpAwakeStone.Length; i++)
		{
			// sprite
			SpAwakeStone[i].spriteName = Utility.Game.GetAwakenStoneOfSprite(Constellation, i + 1);

			// have count
			LbHaveCount[i].text = Utility.Game.GetMoneyFormatString(Singleton<AccountInfo>.instance.GetAwakenStone(Constellation, i + 1));
		}

		// description
		LbDesc.text = Localization.Get(Utility.Game.AppendForamtString(strDropDesc, Constellation.ToString()));
	}
}
