/*
 * Drives a hammering animation for an enchant attempt. PlaySimulation loads the number of tries
 * and whether the final try must succeed, then FailEvent starts each try with an "Attack" clip.
 * AttackMiddleEvent shows the spark, the marble effects and the hit or fail sound for a swing, and
 * it consumes the IsNextFailed flag that FailEvent and AttackEvent set. AttackEvent counts swings
 * and either completes in success or queues the next swing. When no tries are left, EndHammering
 * resets the marbles, queues "Idle" and reports the result through deleEndHammering.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BlackSmith : MonoBehaviour
{
    #region Variables
    [HideInInspector]
    public IntDelegate deleTryHammering;
    [HideInInspector]
    public BoolDelegate deleEndHammering;
    [SerializeField]
    Animation SmithAnim;
    [SerializeField]
    SkinnedMeshRenderer meshRenderer;
    /// <summary>
    /// Swings per try; also the number of success marbles a special hammer lights and the range of
    /// the one-in-three fail roll.
    /// </summary>
    private const int MaxHammeringCount = 3;
    [SerializeField]
    GameObject[] FxSuccess;
    [SerializeField]
    GameObject[] FxFailed;
    [SerializeField]
    GameObject CompleteSuccess;
    [SerializeField]
    ParticleSystemActive CompleteFailed;

    [SerializeField]
    ParticleSystemActive FxSpark;

    /// <summary>
    /// Tries left in the run; FailEvent decrements it once per try.
    /// </summary>
    int RemainTryCount = 0;
    /// <summary>
    /// Swings finished in the current try; FailEvent zeroes it and AttackEvent increments it, so it
    /// also picks which marble to light.
    /// </summary>
    int HammeringCount = 0;
    bool IsLastSuccess = false;                 // 마지막 성공
    bool IsNextFailed = false;                  // 실패를 해야한다.
    bool IsSpecialHammer = false;               // 스페셜 망치인가?
    /// <summary>
    /// Added to on every PlaySimulation call and never reset in this class.
    /// </summary>
    int TotalTryCount = 0;
    private const int TryAlotCount = 5;
    private static readonly string SpecialSuccessAnim = "Success";
    private static readonly string SuccessAnim = "Success";
    private static readonly string FailAnim = "Fail";

    private const int VoiceCount = 3;
    public static readonly string voice_enchant_user_enter = "voice_npc_enchant_user_enter_";
    public static readonly string voice_enchant_success = "voice_npc_enchant_success_";
    public static readonly string voice_enchant_tryalot = "voice_npc_enchant_tryalot_";

    private static readonly string SmithMeshName = "NPC/DW_Smith_Mesh";
    private float fAnimSpeed = 1.5f;
    #endregion

    #region Clear & Effect
    /// <summary>
    /// AfterEnchantSuccess and AfterEnchantFail take the values of Success and Failed (1 and 2), so
    /// they are aliases rather than extra states.
    /// </summary>
    public enum eVoiceState : int
    {
        UserEnter,
        Success,
        Failed,
        AfterEnchantSuccess = Success,
        AfterEnchantFail = Failed,
    }

    /// <summary>
    /// Every effect object is switched on before the modifier is added and UpdateRenders runs, then
    /// switched off again, so their renderers are active while the front render-queue setup is
    /// applied to this object.
    /// </summary>
    public void UpdateRenderQueue(UIWidget target)
    {
        for (int i = 0; i < FxSuccess.Length; ++i)
            FxSuccess[i].SetActive(true);

        for (int i = 0; i < FxFailed.Length; ++i)
            FxFailed[i].SetActive(true);

        CompleteSuccess.SetActive(true);
        CompleteFailed.cachedGameObject.SetActive(true);
        FxSpark.cachedGameObject.SetActive(true);

        RenderQueueModifier modifier = RenderQueueModifier.AddComponent(gameObject, RenderQueueModifier.RenderType.FRONT, target);
        modifier.UpdateRenders(true);

        for (int i = 0; i < FxSuccess.Length; ++i)
            FxSuccess[i].SetActive(false);

        for (int i = 0; i < FxFailed.Length; ++i)
            FxFailed[i].SetActive(false);

        CompleteSuccess.SetActive(false);
        CompleteFailed.cachedGameObject.SetActive(false);
        FxSpark.cachedGameObject.SetActive(false);
    }

    public void SetMaterial()
    {
        // A bias of -0.75 on the bump map and main texture makes sampling pick sharper mip levels;
        // the textures themselves are not copied, so the change reaches every material that uses
        // them.
        for (int i = 0; i < meshRenderer.materials.Length; ++i)
        {
            Material mat = meshRenderer.materials[i];
            if (mat != null)
            {
                Texture texture = mat.GetTexture(ResourceManager.StringKeys._BumpMap);
                if (texture != null) texture.mipMapBias = -0.75f;

                texture = mat.mainTexture;
                if (texture != null) texture.mipMapBias = -0.75f;
            }
        }

        // Each shared material's shader is replaced by whatever Shader.Find returns for the same
        // shader name.
        for (int i = 0; i < meshRenderer.sharedMaterials.Length; ++i)
            meshRenderer.sharedMaterials[i].shader = Shader.Find(meshRenderer.sharedMaterials[i].shader.name);
    }

    /// <summary>
    /// The stored speed is applied to later Attack and Fail states as they start, while the Success
    /// state is set right away.
    /// </summary>
    public void SetAnimationSpeed(float fSpeed)
    {
        fAnimSpeed = fSpeed;
        SmithAnim[SuccessAnim].speed = fAnimSpeed;
    }

    public void ClearEffect()
    {
        ResetMarble();

        CompleteSuccess.SetActive(false);
        CompleteFailed.cachedGameObject.SetActive(false);
        FxSpark.cachedGameObject.SetActive(false);
    }

    void ResetMarble()
    {
        for (int i = 0; i < FxSuccess.Length; ++i)
            FxSuccess[i].SetActive(false);

        for (int i = 0; i < FxFailed.Length; ++i)
            FxFailed[i].SetActive(false);
    }

    void ActiveSuccessMarble(int index)
    {
        FxSuccess[index].SetActive(true);
    }

    /// <summary>
    /// Clears every success marble, then lights failed marbles 0 through index, clamped to the
    /// array; with three failed marbles, index 1 lights the first two and index 5 lights all three.
    /// </summary>
    void ActiveFailedMarble(int index)
    {
        for (int i = 0; i < FxSuccess.Length; ++i)
            FxSuccess[i].SetActive(false);

        for (int i = 0; i <= Mathf.Min(index, FxFailed.Length - 1); ++i)
            FxFailed[i].SetActive(true);
    }
    #endregion

    #region Process
    public void PlaySimulation(int InMaxTryCount, bool InIsLastSuccess, bool InIsSpecialHammer)
    {
        Singleton<SoundManager>.instance.ClearType(eSoundType.SoundsVoice);

        RemainTryCount = InMaxTryCount;
        IsLastSuccess = InIsLastSuccess;
        IsSpecialHammer = InIsSpecialHammer;

        TotalTryCount += RemainTryCount;

        FailEvent();
    }

    /// <summary>
    /// Starts one try, or ends the run as a failure when none remain; HeroCount-based marble
    /// indexing restarts from 0 here.
    /// </summary>
    void FailEvent()
    {
        HammeringCount = 0;
        if (RemainTryCount > 0)
        {
            ResetMarble();

            --RemainTryCount;

            if (deleTryHammering != null)
                deleTryHammering(RemainTryCount);

            // 이번 메이크가 성공이면 실패 없이 쭉 유지
            bool bTemp = (RemainTryCount <= 0 && IsLastSuccess);

            // 성공 스킵엔 실패를 내보지 않는다.
            if (bTemp == false)
            {
                // Random.Range with int arguments excludes the upper bound, so it yields 0 to 2
                // and arms a failure one time in three; on the final try of a run that must
                // succeed the roll is skipped.
                if (UnityEngine.Random.Range(0, MaxHammeringCount) == 0)
                    IsNextFailed = true;
            }

            AnimationState anim = SmithAnim.PlayQueued("Attack", QueueMode.PlayNow);
            anim.speed = fAnimSpeed;
        }
        else EndHammering(false);
    }

    /// <summary>
    /// The spark is switched off first when active so that each swing enables it afresh.
    /// </summary>
    void AttackMiddleEvent()
    {
        if (FxSpark.cachedGameObject.activeSelf) FxSpark.cachedGameObject.SetActive(false);
        FxSpark.cachedGameObject.SetActive(true);

        if (IsNextFailed)
        {
            IsNextFailed = false;
            // HammeringCount counts swings already finished in this try, so a failure on the first
            // swing lights one failed marble and on the third lights all three.
            ActiveFailedMarble(HammeringCount);
            if (CompleteFailed.cachedGameObject.activeSelf) CompleteFailed.cachedGameObject.SetActive(false);
            CompleteFailed.cachedGameObject.SetActive(true);
            Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_enchant_fail, eSoundType.SoundsUI);

            AnimationState anim = SmithAnim.PlayQueued(FailAnim, QueueMode.PlayNow);
            anim.speed = fAnimSpeed;
        }
        else
        {
            Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_enchant_hammer, eSoundType.SoundsUI);
            // A special hammer lights all MaxHammeringCount success marbles at once.
            if (!IsSpecialHammer) ActiveSuccessMarble(HammeringCount);
            else
            {
                for (int i = 0; i < MaxHammeringCount; ++i)
                    ActiveSuccessMarble(i);
            }
        }
    }

    /// <summary>
    /// On a try that must succeed, the third call (count 3), or the first with a special hammer,
    /// completes the run. Otherwise the next swing is armed to fail when the count is 2 or more, or
    /// when Random.Range(0, 20) gives 0 to 7, which is 8 of 20 values. A normal try therefore fails
    /// by its third swing at the latest.
    /// </summary>
    void AttackEvent()
    {
        HammeringCount++;

        bool bTemp = (RemainTryCount <= 0 && IsLastSuccess);
        if (bTemp)
        {
            if (HammeringCount >= MaxHammeringCount || IsSpecialHammer)
            {
                DoSuccessCompleted();
                return;
            }
        }
        else IsNextFailed = (HammeringCount >= 2 || UnityEngine.Random.Range(0, 20) <= 7);

        AnimationState anim = SmithAnim.PlayQueued("Attack", QueueMode.PlayNow);
        anim.speed = fAnimSpeed;
    }

    /// <summary>
    /// Toggling CompleteSuccess off first makes its activation fresh even if it was left on.
    /// </summary>
    void DoSuccessCompleted()
    {
        if (CompleteSuccess.activeSelf) CompleteSuccess.SetActive(false);

        CompleteSuccess.SetActive(true);
        SmithAnim.CrossFade(SpecialSuccessAnim, 0.2f);
        EndHammering(true);
    }

    /// <summary>
    /// Waits one frame, lights all success marbles, waits half a second, then completes as a
    /// success.
    /// </summary>
    IEnumerator TickSpecialSuccess()
    {
        yield return null;

        for (int i = 0; i < MaxHammeringCount; ++i)
            ActiveSuccessMarble(i);

        yield return new WaitForSeconds(0.5f);

        DoSuccessCompleted();
    }

    void EndHammering(bool isSuccess)
    {
        ResetMarble();

        // CompleteOthers queues Idle behind the clips now playing instead of cutting them off.
        SmithAnim.CrossFadeQueued("Idle", 0.2f, QueueMode.CompleteOthers);

        if (isSuccess)
            Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_item_enchant_success, eSoundType.SoundsUI);

        if (deleEndHammering != null)
            deleEndHammering(isSuccess);
    }

    public void PlayVoice(eVoiceState state)
    {
    }

    #region static methods
    /// <summary>
    /// Creates the smith mesh from its resource path and returns the BlackSmith component on it.
    /// </summary>
    public static BlackSmith GetComponent()
    {
        return ResourceManager.CreateMesh(SmithMeshName).GetComponent<BlackSmith>();
    }
    #endregion
    #endregion
}
