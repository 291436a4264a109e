/*
 * Plays a short hit reaction on a character: a shader flash and a bone wobble. TakeDamage starts
 * two timers, and LateUpdate drives both effects from them each frame. Each effect is shaped by a
 * half sine that rises from zero to a peak and falls back over its length. The bone list either
 * comes from the inspector or is filled in Start from fixed skeleton paths. SetOwner has to run
 * before TakeDamage, because the owning unit supplies the material, AI state and skill state the
 * code reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageAnimationController : MonoBehaviour
{
    /// <summary>
    /// One bone to shake. It holds per-frame offsets, which are scaled by the sine curve, and flags
    /// for which Euler axes get a random sign on each hit.
    /// </summary>
    [System.Serializable]
    public class BoneInfo
    {
        public bool RandDirectionXAxis;
        public bool RandDirectionYAxis;
        public bool RandDirectionZAxis;
        public Transform tr;

        /// <summary>
        /// Zero by default, so a bone with no position or scale set only rotates.
        /// </summary>
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localEulerAngles = Vector3.zero;
        public Vector3 localScale = Vector3.zero;
        public BoneInfo(Transform InTr, bool bRandX, bool bRandY, bool bRandZ)
        {
            RandDirectionXAxis = bRandX;
            RandDirectionYAxis = bRandY;
            RandDirectionZAxis = bRandZ;
            tr = InTr;
        }
    }

    /// <summary>
    /// Animation name and repeat settings for one crowd-control state, looked up through
    /// GetCrowdControlInfo.
    /// </summary>
    [System.Serializable]
    public class CrowdControlInfo
    {
        public Unit.ECrowdControl CrowdControl;
        public string AnimName;
        public float RepeatScale = 1f;
        public float RepeatStartFrame = 10f;
        public float RepeatEndFrame = 20f;
    }
    public List<BoneInfo> bones = new List<BoneInfo>();
    public float ColorLength = 0.3f;
    public float AnimationLength = 0.3f;
    /// <summary>
    /// Resting value written to the shader's _Amount when the flash ends; the flash peaks three
    /// above it.
    /// </summary>
    private float ColorIntensity = 1f;
    /// <summary>
    /// Time at which the flash ends; zero means no flash is running.
    /// </summary>
    private float fEndTime;
    /// <summary>
    /// End time of the bone wobble; TakeDamage starts a new wobble only while this is zero or
    /// below.
    /// </summary>
    private float fEndTime_Animation;

    private Unit Owner;

    public static readonly string Spine1 = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1";
    public static readonly string Neck = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck";
    public static readonly string Head = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head";
    public static readonly string LClavicle = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle";
    public static readonly string RClavicle = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle";

	public List<CrowdControlInfo> CrowdControls = new List<CrowdControlInfo>();
	
	/// <summary>
	/// Linear search that returns the first entry for the state, or null if none matches.
	/// </summary>
	public CrowdControlInfo GetCrowdControlInfo(Unit.ECrowdControl cc)
	{
		for( int i = 0 ; i < CrowdControls.Count ; ++i )
		{
			if( CrowdControls[i].CrowdControl == cc )
				return CrowdControls[i];
		}
		return null;
	}
	
    /// <summary>
    /// With no owner, UpdateColor stops touching the material.
    /// </summary>
    public void Clear()
    {
        Owner = null;
    }

    public void SetOwner(Unit InOwner, float fLightIntensity)
    {
        Owner = InOwner;
        ColorIntensity = fLightIntensity;
    }

	void Start()
	{
		// Default bones are used only when the inspector list is empty.
		if( 0 == bones.Count )
			SetBasicBoneInfo();
	}
	
    public void TakeDamage()
    {
        // The flash timer restarts on every hit, even when the wobble below is skipped.
        fEndTime = Time.time + ColorLength;
        if (bones.Count <= 0 || (bones.Count >0 && bones[0].tr == null))
            return;
        // No wobble while the unit is under crowd control.
        if (Owner.GetAIState() == AIController.State.CrowdControl)
            return;

        if(!Owner.isUsingSkill && fEndTime_Animation <= 0f)
        {
            fEndTime_Animation = Time.time + AnimationLength;
            // One random sign per axis is shared by every bone for this hit, so all flagged bones
            // tilt the same way.
            Vector3 RandomDirection = Vector3.one;
            RandomDirection.x = Random.Range(0,2) > 0 ? -1f : 1f;
            RandomDirection.y = Random.Range(0,2) > 0 ? -1f : 1f;
            RandomDirection.z = Random.Range(0,2) > 0 ? -1f : 1f;

            for (int nBone = 0; nBone < bones.Count; ++nBone)
            {
                BoneInfo B = bones[nBone];
                Vector3 Rotate = B.localEulerAngles;
                if(B.RandDirectionXAxis)
                {
                    Rotate.x *= RandomDirection.x;
                }
                if(B.RandDirectionYAxis)
                {
                    Rotate.y *= RandomDirection.y;
                }
                if(B.RandDirectionZAxis)
                {
                    Rotate.z *= RandomDirection.z;
                }

                // The flipped angles are stored back, so the sign carries into later hits. Spine1
                // starts at (30, 0, 45); if X draws -1 it becomes (-30, 0, 45) and stays that way
                // until another hit draws -1 again.
                B.localEulerAngles = Rotate;
            }
        }
    }

    /// <summary>
    /// Looks up bones by full path from this transform and skips any that are missing. Spine, neck
    /// and head tilt 30 on X, with a random sign, and 45 on Z. The clavicles drop -60 on Z with no
    /// random sign.
    /// </summary>
    void SetBasicBoneInfo()
    {
        Transform bone = transform.FindChild(Spine1);
        BoneInfo BI;
        if (bone != null)
        {
            BI = new BoneInfo(bone, true, false, false);
            BI.localEulerAngles = new Vector3(30f, 0.0f, 45f);
            bones.Add(BI);
        }

        bone = transform.FindChild(Neck);
        if (bone != null)
        {
            BI = new BoneInfo(bone, true, false, false);
            BI.localEulerAngles = new Vector3(30f, 0.0f, 45f);
            bones.Add(BI);
        }

        bone = transform.FindChild(Head);
        if (bone != null)
        {
            BI = new BoneInfo(bone, true, false, false);
            BI.localEulerAngles = new Vector3(30f, 0.0f, 45f);
            bones.Add(BI);
        }

        bone = transform.FindChild(LClavicle);
        if (bone != null)
        {
            BI = new BoneInfo(bone, false, false, false);
            BI.localEulerAngles = new Vector3(0.0f, 0.0f, -60f);
            bones.Add(BI);
        }

        bone = transform.FindChild(RClavicle);
        if (bone != null)
        {
            BI = new BoneInfo(bone, false, false, false);
            BI.localEulerAngles = new Vector3(0.0f, 0.0f, -60f);
            bones.Add(BI);
        }
    }

    void UpdateColor()
    {
        if (fEndTime <= 0f || Owner == null)
            return;

        // Once past the end time, the material goes back to the resting intensity and the timer is
        // cleared.
        if (fEndTime < Time.time)
        {
            if (Owner.GetMaterial() != null)
                Owner.GetMaterial().SetFloat(Unit.ShaderPropertyString._Amount, ColorIntensity);
            fEndTime = 0f;
            return;
        }
        
        // Factor runs from 1 down to 0 over ColorLength, so the sine climbs to 1 at the midpoint
        // and falls back. With ColorLength 0.3 and intensity 1, _Amount peaks at 4 after 0.15 s.
        float Factor = (fEndTime - Time.time) / ColorLength;
        float value = Mathf.Sin(Mathf.PI * Factor);

        if (Owner.GetMaterial() != null)
           Owner.GetMaterial().SetFloat(Unit.ShaderPropertyString._Amount, ColorIntensity + value * 3f);
    }

    void UpdateAnimation()
    {
        // Only the first bone's transform is checked, and it stands for the whole list.
        if (bones.Count <= 0 || (bones.Count > 0 && bones[0].tr == null))
        {
            return;
        }

        if (fEndTime_Animation <= 0f)
        {
            return;
        }

        if (fEndTime_Animation < Time.time)
        {
            fEndTime_Animation = 0f;
            return;
        }

        // With time stopped, Time.time does not advance, so skipping avoids adding the same offset
        // again on every frame.
        if (Time.timeScale <= 0f)
        {
            return;
        }

        float Factor = (fEndTime_Animation - Time.time) / AnimationLength;

        float value = Mathf.Sin(Mathf.PI * Factor);

        for (int nBone = 0; nBone < bones.Count; ++nBone)
        {
            BoneInfo B = bones[nBone];
            if (B == null)
                continue;

            // Offsets are added to the bone's current transform each frame, so at the peak the
            // bone gets the full localEulerAngles on top of its pose.
            B.tr.localPosition += B.localPosition * value;
            B.tr.localEulerAngles += B.localEulerAngles * value;
            B.tr.localScale += B.localScale * value;
        }
    }

    /// <summary>
    /// Runs after Unity's animation update, so the bone offsets land on the animated pose.
    /// </summary>
    void LateUpdate()
    {
        UpdateColor();
        UpdateAnimation();
    }
}
