/*
 * Drives one pooled particle effect through its life. Init caches the particle systems and their
 * start values, then parks the object inactive. SetEffectInfo ties the effect to an owner with
 * follow flags and a lifetime, and a PlayEffect overload places it and activates it. FixedUpdate
 * counts lifetime and stops emission once the disable time passes. It deactivates the object
 * SmothDisable seconds later, or at once if the owning unit dies, restoring the saved parent so
 * the object returns to the pool. Update keeps the effect's scale matched to the owner's.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    /// <summary>
    /// Authored particle values captured in Init and written back whenever the effect's scale is
    /// matched to an owner.
    /// </summary>
    private struct SParticleInfo
    {
        public float startSpeed;
        public float startSize;
        public float gravityModifier;
    }

    private struct SParticleEmitterInfo
    {
        public float minSize;
        public float maxSize;
    }

    /// <summary>
    /// Extra seconds after the disable time, with emission off, so live particles can finish. With
    /// a lifetime of 2, the effect stops emitting after 2 s and deactivates after 3.5 s.
    /// </summary>
    public const float SmothDisable = 1.5f;

    /// <summary>Copies precached for an effect of each kind.</summary>
    public enum ePoolingState { Effect = 1, Bullet = 3, Projectile = 3 }

    /// <summary>Named effect indices.</summary>
    public enum type { Hiding_01 = (int)EffectNumber.eFX.Hide, Barghest_Skill_02_Damage = (int)EffectNumber.eFX.BaseDamage }

    [HideInInspector]
    public GameObject cachedGameObject = null;
    [HideInInspector]
    public Transform cachedTransform = null;

	public int Index = 0;
    /// <summary>
    /// Inspector lifetime; when above zero it takes precedence over the lifetime passed to
    /// SetEffectInfo.
    /// </summary>
    public float DisableTime = 0f;
    public string ActiveSound;

    private float fDisableTime = 0f;
    private ParticleSystem[] Psys = null;
    private bool bUpdateScale = false;
    private bool bUpdateLoc = false;
    private bool bUpdateRot = false;
    /// <summary>
    /// Height kept above the owner's local position while following.
    /// </summary>
    private float fUpPos = 0f;
    private Vector3 vPos;
    private bool bExistOwner = false;
    private bool bPause = false;
    /// <summary>
    /// Seconds counted in FixedUpdate while a lifetime is set; only DeActive resets it.
    /// </summary>
    private float LiftTime = 0f;
    /// <summary>
    /// Set once emission has been switched off, so it is not switched off a second time.
    /// </summary>
    private bool bWaitDisable = false;
    private Transform OwnerTransform = null;
    private Unit UnitOwner = null;
    private SParticleInfo[] PsysInfos;
    private SParticleEmitterInfo[] PsyEmitterInfos;
	/// <summary>
	/// Parent to restore in DeActive, so the object goes back where it was before playing.
	/// </summary>
	private Transform savedParent = null;
	
    /// <summary>
    /// Has to run before anything else, since the other methods rely on the cached transform, game
    /// object and particle arrays. The object stays inactive until a PlayEffect call.
    /// </summary>
    public void Init()
    {
        cachedTransform = transform;
        cachedGameObject = gameObject;
        Psys = cachedGameObject.GetComponentsInChildren<ParticleSystem>();
        PsysInfos = new SParticleInfo[Psys.Length];
        for (int i = 0; i < PsysInfos.Length; ++i)
        {
            PsysInfos[i].startSpeed = Psys[i].startSpeed;
            PsysInfos[i].startSize = Psys[i].startSize;
            PsysInfos[i].gravityModifier = Psys[i].gravityModifier;
        }
		
        cachedGameObject.SetActive(false);
    }

    public bool HasOwner()
    {
        return bExistOwner;
    }

    public void SetEffectInfo(int iEffIndex, GameObject InOwner, bool InUpdateLoc = false, bool InUpdateRot = false, bool InUpdateScale = true, float InUpPos = 0f
        , float InDisableTime = 0f
        )
    {
        // Scale is reset to one first, so the owner's scale is copied whenever its X is not 1. An
        // owner at (2, 2, 2) gives the effect that same scale.
        cachedTransform.localScale = Vector3.one;

        if (InOwner != null)
        {
            OwnerTransform = InOwner.transform;
            if (InUpdateScale)
            {
                if (cachedTransform.localScale.x != OwnerTransform.localScale.x)
                {
                    cachedTransform.localScale = OwnerTransform.localScale;

                    if (Psys != null)
                    {
                        for (int i = 0; i < Psys.Length; ++i)
                        {
                            Psys[i].startSpeed = PsysInfos[i].startSpeed;
                            Psys[i].startSize = PsysInfos[i].startSize;
                            Psys[i].gravityModifier = PsysInfos[i].gravityModifier;
                        }
                    }
                }
            }

            UnitOwner = InOwner.GetComponent<Unit>();
        }

        bUpdateScale = InUpdateScale;
        bUpdateLoc = InUpdateLoc;
        bUpdateRot = InUpdateRot;
        fUpPos = InUpPos;

        // Lifetime priority is the inspector value, then the argument, and otherwise zero, which
        // means no timed disable.
        if (DisableTime > 0f)
            fDisableTime = DisableTime;
        else if (InDisableTime > 0f)
            fDisableTime = InDisableTime;
        else
            fDisableTime = 0f;

        // Marks the effect as in use; the object is not activated until PlayEffect.
        bExistOwner = true;
    }

    /// <summary>
    /// A positive time replaces the lifetime and is measured against the LiftTime already counted.
    /// On an untimed effect, TurnOffEffect(1) stops emission after 1 s and deactivates after 2.5 s.
    /// bImmediateEmission stops emission right away instead. Zero or less deactivates at once.
    /// </summary>
    public void TurnOffEffect(float fSmothDisableTime = 0f, bool bImmediateEmission = false)
    {
        if (fSmothDisableTime > 0f)
        {
            fDisableTime = fSmothDisableTime;
            if (bImmediateEmission && !bWaitDisable && Psys != null)
            {
                for (int i = 0; i < Psys.Length; ++i)
                    Psys[i].enableEmission = false;
                bWaitDisable = true;
            }
        }
        else
            DeActive();	// 강제 종료
    }

    /// <summary>
    /// Returns the effect to its pooled state: clears the owner links and lifetime counting,
    /// restores the saved parent and hides the object.
    /// </summary>
    void DeActive()
    {
        LiftTime = 0f;
        bWaitDisable = false;
        UnitOwner = null;
        OwnerTransform = null;
        if( null != cachedTransform )
            cachedTransform.parent = savedParent;

        if (cachedGameObject != null)
            cachedGameObject.SetActive(false);

        bExistOwner = false;
    }
    
    public bool PlayEffect(Transform trParent) { return PlayEffect(trParent, Vector3.zero, Vector3.zero, Vector3.zero); }

    public bool PlayEffect(Transform trParent, Vector3 mLocation, Vector3 mRot, Vector3 mScale)
	{
        // An inactive parent means nothing would show, so the effect is released but the call
        // still reports true.
        if( null != trParent && false == trParent.gameObject.activeInHierarchy ) {
            DeActive();
            return true;   
        }

        savedParent = cachedTransform.parent;
		cachedTransform.parent = trParent;
		cachedTransform.localPosition = mLocation;
		cachedTransform.localEulerAngles = mRot;
        // A zero scale keeps the current scale.
        if ( Vector3.zero != mScale )
            cachedTransform.localScale = mScale;

        PlayEffect();

        return true;
    }

    /// <summary>
    /// Turns emission back on, since a timed or smooth disable may have switched it off. It then
    /// activates the object and starts its sound.
    /// </summary>
    void PlayEffect()
    {
        if (Psys != null)
        {
            for (int i = 0; i < Psys.Length; ++i)
                Psys[i].enableEmission = true;
        }

        if (!cachedGameObject.activeSelf)
            cachedGameObject.SetActive(true);

        if (!string.IsNullOrEmpty(ActiveSound))
        {
            Singleton<SoundManager>.instance.Active(cachedGameObject, ActiveSound, eSoundType.Sounds);
        }
    }

    /// <summary>
    /// Turns off scale following so Update does not overwrite the given scale.
    /// </summary>
    public bool PlayEffect(Unit InOwner, Skill.EPlayEffectPosition pep, Vector3 mScale)
    {
        if (PlayEffect(InOwner, pep))
        {
            bUpdateScale = false;
            cachedTransform.localScale = mScale;
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// Places the effect at the chosen point on the unit; any other value plays nothing and returns
    /// false.
    /// </summary>
    public bool PlayEffect(Unit InOwner, Skill.EPlayEffectPosition pep) 
    {
        switch (pep)
        {
            case Skill.EPlayEffectPosition.Bip001:
                return PlayEffect(InOwner.GetBip001Position());
            case Skill.EPlayEffectPosition.Center:
                return PlayEffect(InOwner.GetCenterPosition());
            case Skill.EPlayEffectPosition.Feet:
                return PlayEffect(InOwner.GetFeetPosition());
        }

        return false;
    }

    /// <summary>
    /// Sets only the position, leaving the parent and rotation as they are.
    /// </summary>
    public bool PlayEffect(Vector3 mLocation)
    {
		savedParent = cachedTransform.parent;
        cachedTransform.localPosition = mLocation;

        // The height offset is derived only when it is unset: a location at y 1.5 with the owner
        // at y 0 gives 1.5. DeActive does not clear it, so it carries over until SetEffectInfo
        // sets it again.
        if (fUpPos == 0f && OwnerTransform != null)
            fUpPos = mLocation.y - OwnerTransform.localPosition.y;
        PlayEffect();
        return true;
    }

    public bool PlayEffectScale(Vector3 mLocation, Vector3 mScale)
    {
        if (PlayEffect(mLocation))
        {
            bUpdateScale = false;
            cachedTransform.localScale = mScale;
            return true;
        }

        return false;
    }

    public bool PlayEffect(Vector3 mLocation, Vector3 mRot)
    {
		savedParent = cachedTransform.parent;
        cachedTransform.localPosition = mLocation;
        cachedTransform.localEulerAngles = mRot;
        if (fUpPos == 0f && OwnerTransform != null)
            fUpPos = mLocation.y - OwnerTransform.localPosition.y;

        PlayEffect();

        return true;
    }

    public bool PlayEffect(Vector3 mLocation, Quaternion qut)
    {
        savedParent = cachedTransform.parent;
        cachedTransform.localPosition = mLocation;
        cachedTransform.localRotation = qut;

        if (fUpPos == 0f && OwnerTransform != null)
            fUpPos = mLocation.y - OwnerTransform.localPosition.y;

        PlayEffect();

        return true;
    }

    /// <summary>
    /// Lifetime counting and following run here, and bPause freezes both.
    /// </summary>
    void FixedUpdate()
    {
        if (bPause)
            return;

        if (fDisableTime > 0f)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so LiftTime counts fixed
            // ticks in seconds.
            LiftTime += Time.deltaTime;
            if (LiftTime > fDisableTime + SmothDisable)
            {
                DeActive();
                return;
            }
            else if (!bWaitDisable && LiftTime > fDisableTime && Psys != null)
            {
                for (int i = 0; i < Psys.Length; ++i)
                    Psys[i].enableEmission = false;
                bWaitDisable = true;
            }
        }

        // The owner's death ends the effect at once, with no smooth fade.
        if (UnitOwner != null && UnitOwner.isDied)
        {
            DeActive();
            return;
        }
        
        if (bUpdateLoc)
        {
            // Copies the owner's local position with fUpPos added to Y; this relies on the
            // OwnerTransform set by SetEffectInfo.
            vPos = OwnerTransform.localPosition;
            vPos.y += fUpPos;
            cachedTransform.localPosition = vPos;
        }

        if (bUpdateRot)
            cachedTransform.rotation = OwnerTransform.rotation;
    }
    
    void Update()
    {
        if (bPause)
            return;

        // Scale is matched only while the owning unit is alive, and the X comparison skips
        // rewriting when nothing has changed.
        if (bUpdateScale && UnitOwner != null && !UnitOwner.isDied)
        {
            if (cachedTransform.localScale.x != OwnerTransform.localScale.x)
            {
                cachedTransform.localScale = OwnerTransform.localScale;
                if (Psys != null)
                {
                    for (int i = 0; i < Psys.Length; ++i)
                    {
                        Psys[i].startSpeed = PsysInfos[i].startSpeed;
                        Psys[i].startSize = PsysInfos[i].startSize;
                        Psys[i].gravityModifier = PsysInfos[i].gravityModifier;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pause(true) and Stop(true) also apply to child systems; bPause also halts lifetime counting
    /// and following.
    /// </summary>
    public void Pause()
    {
        bPause = true;
        if (Psys != null)
        {
            for (int i = 0; i < Psys.Length; ++i)
            {
                Psys[i].Pause(true);
                Psys[i].Stop(true);
            }
        }
    }
	
    /// <summary>
    /// Clears the pause flag and restarts every system along with its children.
    /// </summary>
    public void Resume()
    {
        bPause = false;
        if (Psys != null)
        {
            for (int i = 0; i < Psys.Length; ++i)
            {
                Psys[i].Pause(false);
                Psys[i].Play(true);
            }
        }
    }

    /// <summary>
    /// Keeps each system's start RGB and swaps in the new alpha, which applies to particles emitted
    /// from now on. Psys has to be filled by Init first.
    /// </summary>
    public void SetAlpha(float fAlpha)
    {
        for (int i = 0; i < Psys.Length; ++i)
            Psys[i].startColor = new Color(Psys[i].startColor.r, Psys[i].startColor.g, Psys[i].startColor.b, fAlpha);
    }
}
