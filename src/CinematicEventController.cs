/*
 * Plays a boss intro cinematic on this object's Animator between two screen fades. Play picks a
 * controller and length and starts a fade that is given ChangeTransform: with true it saves the
 * local transform, hides the unit HUD, enables the Animator and shows the cinematic UI; with false
 * it undoes all of that. After the first fade, a timer coroutine calls End, and the skip button
 * calls End as well; End fades again and then runs the completion delegate. The public
 * PlayAnimation, PlayVoice, ShakeCamera and ActiveObjectEvent methods are called by the clips'
 * animation events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class CinematicData
{
    public RuntimeAnimatorController Animator;
    public float TotalTimeLength;
}

public class CinematicEventController : MonoBehaviour
{
    /// <summary>
    /// These names are used with the string forms of StartCoroutine and StopCoroutine, which match
    /// by method name, and as the event function name searched for in PrecacheAniObject.
    /// </summary>
    static readonly string EndCoroutineName = "EndCoroutine";
    static readonly string ActiveObjectEventName = "ActiveObjectEvent";
	/// <summary>
	/// Starts true so End does nothing before Play has run, and stops End from running twice when
	/// the skip button and the timer both fire.
	/// </summary>
	bool bEnd = true;
	Unit Target;
	Vector3 vSavedPosition;
	Quaternion qSavedRotation;
	Vector3 vSavedScale;

	EmptyDelegate completedDelegate;

    CinematicUIController cinematicUIController;
	Animator animator;
	float TotalTimeLength;
    bool bSavedHidden;

    public List<CinematicData> ListCinematicDatas;
    Dictionary<string, GameObject> DicAniObject = null;

    void Awake()
    {
        animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
        }
    }

    void Start()
    {
        cinematicUIController = GameObject.FindObjectOfType<CinematicUIController>();

        PrecacheAniObject();
    }

    /// <summary>
    /// Collects every object named by an ActiveObjectEvent in the listed controllers' clips and
    /// gives it the opposite of that first event's state. An event with intParameter 1 leaves the
    /// object inactive until the event reveals it, and 0 leaves it active. GameObject.Find can only
    /// find active objects, and a name already stored keeps its first setting.
    /// </summary>
    void PrecacheAniObject()
    {
        for (int i = 0; i < ListCinematicDatas.Count; ++i)
        {
            CinematicData data = ListCinematicDatas[i];
            if (data.Animator == null)
            {
                continue;
            }

            for (int j = 0; j < data.Animator.animationClips.Length; ++j)
            {
                AnimationClip clip = data.Animator.animationClips[j];

                for (int k = 0; k < clip.events.Length; ++k)
                {
                    if (string.IsNullOrEmpty(clip.events[k].stringParameter))
                    {
                        continue;
                    }

                    if (!clip.events[k].functionName.Equals(ActiveObjectEventName))
                    {
                        continue;
                    }

                    GameObject gObj = GameObject.Find(clip.events[k].stringParameter);
                    if (gObj == null)
                    {
                        continue;
                    }

                    if (DicAniObject == null)
                    {
                        DicAniObject = new Dictionary<string, GameObject>();
                    }

                    if (DicAniObject.ContainsKey(gObj.name))
                    {
                        continue;
                    }

                    //ex: 인게임에서 1번만 무조건 호출하는 것이 원함
                    DicAniObject.Add(gObj.name, gObj);
                    gObj.SetActive(clip.events[k].intParameter == 0);
                }
            }
        }
    }

    void SetActiveAnimation(bool bActive)
    {
        animator.enabled = bActive;
    }

    public void Play(EmptyDelegate InCompletedDelegate, Unit utBoss = null, int iCinemaData = 0)
    {
        bEnd = false;

        completedDelegate = InCompletedDelegate;
        
        // An index at or past the end of the list keeps the previous controller and
        // TotalTimeLength. On a first play that length is 0, so the timer ends almost at once.
        if (iCinemaData < ListCinematicDatas.Count)
        {
            CinematicData cdata = ListCinematicDatas[iCinemaData];
            animator.runtimeAnimatorController = cdata.Animator;
            TotalTimeLength = cdata.TotalTimeLength;
        }

        SetTarget(utBoss);

        ScreenChanger.GetScreenChanger().FadeOutIn(ChangeTransform, null, 0.3f, 0.2f, Start_CompletedFadeOutIn);
    }

    void ChangeTransform(bool bSave)
    {
        if (bSave)
        {
            SaveTransform();
            SetActiveAnimation(true);

            if (cinematicUIController)
            {
                // End is registered as the skip action, so skipping takes the same closing path as
                // the timer.
                cinematicUIController.Show(true, End);
            }
        }
        else
        {
            RollbackTransform();
            SetActiveAnimation(false);

            if (cinematicUIController)
            {
                cinematicUIController.Show(false);
            }

            if (Target != null)
            {
                Target.PlayIdle();
            }
        }
    }

    void Start_CompletedFadeOutIn()
    {
        StartCoroutine(EndCoroutineName);
    }

	void SaveTransform()
	{
        vSavedPosition = transform.localPosition;
        qSavedRotation = transform.localRotation;
        vSavedScale = transform.localScale;
		// The HUD's hidden flag is saved so that RollbackTransform restores its earlier value
		// instead of forcing it to false.
		bSavedHidden = Singleton<UnitInfoHUDManager>.instance.isHidden;
		Singleton<UnitInfoHUDManager>.instance.isHidden = true;

		if(Target != null && Target.isSpawn == false) Target.Spawn(true);
	}

	void RollbackTransform()
	{
        transform.localPosition = vSavedPosition;
        transform.localRotation = qSavedRotation;
        transform.localScale = vSavedScale;

		Rigidbody rigidbody = GetComponent<Rigidbody>();
		// Velocity left on a Rigidbody here is cleared so the restored object doesn't keep
		// drifting after the cinematic.
		if(rigidbody != null) rigidbody.velocity = Vector3.zero;

		Singleton<UnitInfoHUDManager>.instance.isHidden = bSavedHidden;
	}

    IEnumerator EndCoroutine()
	{
		yield return new WaitForSeconds(TotalTimeLength);

		End();
	}

    public void End()
	{
		if (bEnd)
			return;

		bEnd = true;

        // This stops the pending timer when End comes from the skip button; the string form works
        // because the timer was started by the same name.
        StopCoroutine(EndCoroutineName);

        ScreenChanger.GetScreenChanger().FadeOutIn(null, ChangeTransform, 0.3f, 0.2f, completedDelegate);
		
    }

    public void SetTarget(Unit ut)
	{
		Target = ut;

		if (cinematicUIController && Target != null)
		{
			cinematicUIController.SetBossName(Target.res_Creature.Name);
		}
	}

	public void PlayAnimation(string szAnim)
	{
		if(Target == null) return;

		Target.ForcePlayAnimation(szAnim);
    }

    public void PlayVoice()
    {
        if (Target != null)
        {
            Singleton<SoundManager>.instance.Active(null, Target.res_Creature.Sound_MainVoice, eSoundType.SoundsVoice);
        }
    }

    public void ShakeCamera(AnimationEvent aEvent)
    {
        // intParameter counts tenths of a second, so 5 gives 0.5 seconds.
        float sec = aEvent.intParameter * 0.1f;
        float parameterOneThree;
        // The string is parsed with the invariant culture, so "0.35" reads the same on a device
        // whose locale uses a decimal comma. An empty or unreadable string falls back to 0.2.
        if (!float.TryParse(aEvent.stringParameter, NumberStyles.Float, CultureInfo.InvariantCulture, out parameterOneThree))
        {
            parameterOneThree = 0.2f;
        }

        Singleton_PrefabUI<CameraShaker>.instance.Play(aEvent.floatParameter, sec, parameterOneThree);
    }

    public void ActiveObjectEvent(AnimationEvent aEvent)
    {
        if (DicAniObject == null || DicAniObject.Count <= 0)
        {
            return;
        }

        if (string.IsNullOrEmpty(aEvent.stringParameter))
        {
            return;
        }

        if (!DicAniObject.ContainsKey(aEvent.stringParameter))
        {
            return;
        }

        // intParameter 1 shows the object and any other value hides it; names that weren't
        // collected at Start are ignored.
        DicAniObject[aEvent.stringParameter].SetActive(aEvent.intParameter == 1);
    }
}
