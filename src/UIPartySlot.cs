/*
 * Party slot widget that holds one hero and shows it through uiHeroInfo with its ban state and a
 * constellation-colored aura. Taps are reported through OnSelectedSlot. The two SetData overloads
 * leave the fields in different states: the raw form fills every hero field, while the HeroInfo
 * form zeroes all of them except OwnerUID. For that reason GetHeroIndex checks the HeroIndex field
 * first and then the displayed HeroInfo. The aura color only takes effect once AttachAuraFX has
 * supplied a particle system.
 */
using UnityEngine;

public class UIPartySlot : MonoBehaviour {

    /// <summary>
    /// OnClick ignores the int this callback returns.
    /// </summary>
    public delegate int SelectCallback(HeroInfo hInfo, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel);
    
    protected GameObject mGo;
    protected Transform mTrans;
    [HideInInspector]
    public UIPartySlot.SelectCallback OnSelectedSlot;

    [HideInInspector]
    public long OwnerUID = 0L;
    [HideInInspector]
    public int HeroIndex = 0;
    [HideInInspector]
    public int HeroGrade = 0;
    [HideInInspector]
    public int HeroLevel = 0;
    [HideInInspector]
    public int HeroDeathKnightLevel = 0;
    
    [HideInInspector]
    ParticleSystem FXAura = null;
    [HideInInspector]
    GameObject GmAura = null;

    public UIHeroInfo uiHeroInfo;
    public UILabel LbSlotNum;

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = gameObject;
            }

            return mGo;
        }
    }

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }

            return mTrans;
        }
    }

    /// <summary>
	/// 파티슬롯 데이터 설정
	/// InHeroIndex, InGrade, InLevel 0이면 Remove와 동일
	/// </summary>
	/// <param name="InOwnerUID"></param>
	/// <param name="InHeroIndex"></param>
	/// <param name="InGrade"></param>
	/// <param name="InLevel"></param>
	public void SetData(long InOwnerUID, int InHeroIndex, int InGrade, int InLevel, int InDeathKnightLevel)
    {
        // Only an owner of 0 or a hero index of 0 clears the slot; grade and level are stored as
        // given, even when they are 0.
        if (InOwnerUID == 0 || InHeroIndex == 0)
        {
            RemoveSlotData();
            return;
        }

        OwnerUID = InOwnerUID;
        HeroIndex = InHeroIndex;
        HeroGrade = InGrade;
        HeroLevel = InLevel;
        HeroDeathKnightLevel = InDeathKnightLevel;

        uiHeroInfo.SetData(
            HeroIndex,
            HeroLevel,
            HeroDeathKnightLevel,
            HeroGrade,
            true, false);

        // The ban mark depends on the enemy party's ban check for this hero index and grade.
        uiHeroInfo.SetBanHero(Singleton<AccountInfo>.instance.EnemyParty.IsBannedMyHero(HeroIndex, HeroGrade));

        // The aura color comes from BuffColorKey, indexed by the creature's constellation. Without
        // a creature resource, the color stays as it was.
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(HeroIndex);
        if (resCreature != null)
            SetAuraColor(ButtonConstellationBuff.BuffColorKey[(int)resCreature.Constellation]);
    }

    /// <summary>
    /// 파티슬롯 데이터 설정
    /// </summary>
    /// <param name="InOwnerUID"></param>
    /// <param name="hInfo"></param>
    public void SetData(long InOwnerUID, HeroInfo hInfo)
    {
        // A null HeroInfo clears the display, but OwnerUID is still set below, so the slot still
        // counts as occupied in OnClick.
        uiHeroInfo.SetData(hInfo, true, false);
        if (hInfo != null)
        {
            uiHeroInfo.SetBanHero(Singleton<AccountInfo>.instance.EnemyParty.IsBannedMyHero(hInfo.heroIndex, hInfo.grade));

            ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
            if (resCreature != null)
                SetAuraColor(ButtonConstellationBuff.BuffColorKey[(int)resCreature.Constellation]);
        }

        // After this overload the index, grade and level fields are 0, so OnClick passes those
        // zeros together with uiHeroInfo.hInfo.
        OwnerUID = InOwnerUID;
        HeroIndex = 0;
        HeroGrade = 0;
        HeroLevel = 0;
        HeroDeathKnightLevel = 0;
    }

    /// <summary>
	/// 파티슬롯 데이터 클리어
	/// </summary>
	public void RemoveSlotData()
    {
        OwnerUID = 0L;
        HeroIndex = 0;
        HeroGrade = 0;
        HeroLevel = 0;
        HeroDeathKnightLevel = 0;

        uiHeroInfo.SetData(null, false, false);
    }

    /// <summary>
    /// Prefers the stored index from the raw SetData form and falls back to the displayed HeroInfo.
    /// An empty slot returns 0.
    /// </summary>
    public int GetHeroIndex()
    {
        if (HeroIndex > 0)
            return HeroIndex;

        if (uiHeroInfo.hInfo != null)
            return uiHeroInfo.hInfo.heroIndex;

        return 0;
    }

    /// <summary>
    /// Only the first effect is kept, and later calls are ignored. The render queue modifier
    /// targets the grade sprite so the effect draws in front of it. Every child transform,
    /// including the root, takes the slot's x and y scale, with x also used for z.
    /// </summary>
    public void AttachAuraFX(GameObject eff)
    {
        if (GmAura == null)
        {
            GmAura = eff;

            FXAura = eff.GetComponentInChildren<ParticleSystem>();

            RenderQueueModifier mod = eff.GetComponentInChildren<RenderQueueModifier>();
            mod.m_target = uiHeroInfo.SpGrade;
            mod.m_type = RenderQueueModifier.RenderType.FRONT;
            Transform[] ts = eff.GetComponentsInChildren<Transform>();
            for (int i = 0; i < ts.Length; i++)
            {
                ts[i].localScale = new Vector3(cachedTransform.localScale.x, cachedTransform.localScale.y, cachedTransform.localScale.x);
            }
        }
    }

	public void SetEnableAura(bool bEnabled)
	{
		if(bEnabled)
		{
			if(GmAura != null && GmAura.activeSelf == false)
				GmAura.SetActive(true);
		}
		else
		{
			if(GmAura != null && GmAura.activeSelf == true)
				GmAura.SetActive(false);
		}
	}

	private void SetAuraColor(Color color)
	{
		if (FXAura != null)
			FXAura.startColor = color;
	}

    /// <summary>
    /// An empty slot, with OwnerUID 0, ignores the tap without playing the touch sound.
    /// </summary>
    private void OnClick()
	{
		/// 빈슬롯이면 Return
		if (OwnerUID == 0L)
			return;
		
		Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);
		
		/// 콜백함수 호출
		if (OnSelectedSlot != null)
			OnSelectedSlot.Invoke(uiHeroInfo.hInfo, OwnerUID,HeroIndex,HeroGrade,HeroLevel,HeroDeathKnightLevel);
	}
}
