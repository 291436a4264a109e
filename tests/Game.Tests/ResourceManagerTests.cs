/*
 * Checks ResourceManager's look-ups against its loaded tables, which Tables() fetches from the
 * shared singleton. The unlock test writes story progress into the shared AccountInfo stage and
 * reads the unlock state after each write, so these calls must stay in this order.
 */
using Xunit;

/// <summary>ResourceManager's rule-carrying look-ups over the game's own tables (src/Resources).</summary>
public class ResourceManagerTests
{
	static ResourceManager Tables()
	{
		return Singleton<ResourceManager>.instance;
	}

	[Fact]
	public void ContentUnlock_FollowsTheClearedStoryStage()
	{
		ResourceManager rm = Tables();
		StageInfo stage = Singleton<AccountInfo>.instance.stage;
		stage.SetStoryContinentNum(14);

		stage.SetEasyStage(1001);   // stage 1001 cleared: skills (stage 1002) still locked
		Assert.False(rm.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Skill));
		Assert.True(rm.CheckContentsUnlock(ResLockContents.eContents.UI_SHOP));   // needs no stage

		stage.SetEasyStage(1002);
		Assert.True(rm.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Skill));
		Assert.False(rm.CheckContentsUnlock(ResLockContents.eContents.UI_HERO_Equip));
		// CheckUnlockContents takes a stage and returns the content that clearing it opens. Here
		// 1003 opens equipment, while 1001 opens nothing.
		Assert.Equal(ResLockContents.eContents.UI_HERO_Equip, rm.CheckUnlockContents(1003).content);
		Assert.Equal(ResLockContents.eContents.None, rm.CheckUnlockContents(1001).content);
	}

	[Fact]
	public void Prices_ByGradeBonusAndEnchant()
	{
		ResourceManager rm = Tables();
		Assert.Equal(220, rm.GetItemSellingPrice(2, 1).iSellingPrice);
		// The seal price is half the selling price: 110 of 220.
		Assert.Equal(110, rm.GetItemSellingPrice(2, 1).iSealPrice);
		Assert.Equal(2, rm.GetBonusGrade(eITEMOPTION.ATK, 15f));
		Assert.Equal(4000, rm.GetItemEnchantPrice(2, 1).iPrice);
		Assert.Equal(110f, rm.GetItemMainStatValue(2, 1, eITEMOPTION.ATK));
		// With the flag set, the main stat falls from 110 to 88, which is four fifths of the plain
		// value.
		Assert.Equal(88f, rm.GetItemMainStatValue(2, 1, eITEMOPTION.ATK, true));
		Assert.Equal(600, rm.GetHeroSealNeedPrice(3, true));
		Assert.Equal(15000, rm.GetRandomEvoPrice(3).evolutionPrice);
	}

	[Fact]
	public void ExperiencePercent_AndLevelsGained()
	{
		ResourceManager rm = Tables();
		Assert.Equal(0.25f, rm.GetExpPercent(150, 1, 2), 4);
		// The whole part counts the levels gained and the fraction is the progress into the new
		// level, so two levels plus an eighth gives 2.125.
		Assert.Equal(2.125f, rm.CalcWillExpPercent(650, 1, 2), 4);   // level 2 -> 4, an eighth into level 4
		Assert.Equal(8f, rm.CalcWillExpPercent(999999, 1, 2));        // stops at grade 1's cap, level 10
		Assert.Equal(1f, rm.GetExpPercent(5500, 1, 10));
		Assert.Equal(4500 - 650, rm.CalcHeroExpDrug(650, 1, 4));   // level 10 is reached at 4500
	}
}
