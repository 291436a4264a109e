/*
 * Pulls the owner to one enemy with a chain. IsUsable picks the enemy with the highest attack
 * power. Active clears the owner's target and starts a coroutine that stretches a chain texture
 * from a bone to that enemy, strikes after half a second and dashes the owner to stop near it. The
 * dash callback ends the skill, which hands the enemy back to the owner as its target and turns
 * the chain off. The coroutine keeps drawing the chain until TargetEnemy is cleared or the enemy
 * dies.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility;
using System.Globalization;

public class Skill_BlowLaunch : Skill
{
	private Unit TargetEnemy;

	/// <summary>
	/// Chain effect id, set from Param3.
	/// </summary>
	private int iEffIndex_Arrow;

	private int iEffIndex_Dmg;

	/// <summary>
	/// Chain effect instance and its texture and renderer components, collected once so
	/// UpdateChainEffect can reshape them each frame; TurnOffChainEffect clears them.
	/// </summary>
	private Effect effChain;

	private FX_DragableTexture[] dragableTextures;

	private Renderer[] dragableRenderers;

	/// <summary>
	/// Child transform named by Param5 that anchors the chain; when it is not found, the owner's
	/// centre is used.
	/// </summary>
	private Transform bone;

	/// <summary>
	/// Accumulated time that scrolls the chain texture.
	/// </summary>
	private float fOffset;

	private float fDashSpeed = 30f;

	private CryptoFloat encryptedArrowDamageRate = new CryptoFloat(Skill_BlowLaunch.name_ArrowDamageRate, 0f);

	private static readonly string name_ArrowDamageRate = "Skill_Assassination_ArrowDamageRate";

	private float fArrowDamageRate
	{
		get
		{
			return (float)this.encryptedArrowDamageRate.value;
		}
		set
		{
			this.encryptedArrowDamageRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		this.fArrowDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel) * 0.01f;
		float dashSpeed;
		if (float.TryParse(this.Res_Skill.Param2, NumberStyles.Float, CultureInfo.InvariantCulture, out dashSpeed))
		{
			this.fDashSpeed = dashSpeed;
		}
		int effectIndex;
		if (int.TryParse(this.Res_Skill.Param3, out effectIndex))
		{
			this.iEffIndex_Arrow = effectIndex;
		}
		base.PrecacheEffect(this.iEffIndex_Arrow, 1);
		if (int.TryParse(this.Res_Skill.Param4, out effectIndex))
		{
			this.iEffIndex_Dmg = effectIndex;
		}
		base.PrecacheEffect(this.iEffIndex_Dmg, 1);
		// Looked up on the owner's model each time parameters are set.
		this.bone = this.Owner.model.transform.FindChild(this.Res_Skill.Param5);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		base.TickTime = 0f;
		base.TickTime_AutoAI = 0.3f;
	}

	public override void Action()
	{
		if (this.TargetEnemy == null)
		{
			return;
		}
		base.Action();
	}

	public override Unit GetLookatTarget()
	{
		return this.TargetEnemy;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		// The enemy is chosen here, so IsUsableAI and Action rely on IsUsable having run first.
		this.TargetEnemy = this.GC.FindTarget_HighestAttackPower(this.Owner, false, true);
		return this.TargetEnemy != null;
	}

	public override bool IsUsableAI()
	{
		return base.IsUsableAI() && this.TargetEnemy != null && this.IsNoneOrSameProperty(this.TargetEnemy) && Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (this.TargetEnemy == null)
		{
			return false;
		}
		// The owner has no target while the chain runs; SkillActionEnd restores it to TargetEnemy.
		this.Owner.unitTarget = null;
		base.StartCoroutine(this.StartChainEffect());
		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		// SkillActionEnd nulls TargetEnemy, so the coroutine exits on its next frame and finds the
		// chain already off.
		this.Owner.DashEnd();
		this.SkillActionEnd();
		this.TurnOffChainEffect();
	}

	private IEnumerator StartChainEffect()
	{
		this.effChain = Singleton<EffectPool>.instance.GetEffect(this.iEffIndex_Arrow, this.Owner.thisGameObject, false, false, true, 0f, 0f);
		if (this.effChain != null)
		{
			this.effChain.PlayEffect(Vector3.zero);
			this.dragableTextures = this.effChain.GetComponentsInChildren<FX_DragableTexture>();
			this.dragableRenderers = this.effChain.GetComponentsInChildren<Renderer>();
		}
		// One frame passes before the first layout, then 0.5 s before the hit and dash.
		yield return null;
		this.UpdateChainEffect();
		yield return new WaitForSeconds(0.5f);
		if (this.TargetEnemy != null)
		{
			this.GC.Attack(this.Owner, this.TargetEnemy, this, 1f);
			this.DashToTarget();
		}
		while (true)
		{
			yield return null;
			if (this.TargetEnemy == null || this.TargetEnemy.isDied)
			{
				this.TurnOffChainEffect();
				break;
			}
			this.UpdateChainEffect();
		}
	}

	private void DashEnd_Callback(Unit ut)
	{
		// Freezes the dashing unit's movement and search before ending the skill.
		ut.canMove = false;
		ut.canSearch = false;
		this.SkillEnd();
	}

	private void DashToTarget()
	{
		if (this.TargetEnemy == null)
		{
			return;
		}
		Vector3 toTarget = this.TargetEnemy.GetFeetPosition() - this.Owner.GetFeetPosition();
		// The dash length is the gap minus half the attack range and both radii, e.g. 10 − (4 ×
		// 0.5 + 0.5 + 0.5) = 7. The stop point is then snapped to the nearest free point within 5
		// units when one is found.
		float dashDistance = toTarget.magnitude - (this.Owner.GetAttackRange() * 0.5f + this.Owner.GetRadius() + this.TargetEnemy.GetRadius());
		Vector3 stopPoint = this.Owner.GetFeetPosition() + toTarget.normalized * dashDistance;
		Vector3 freePoint = Vector3.zero;
		float snapRadius = 5f;
		if (this.Owner.GetNearestPositionTarget(stopPoint, ref freePoint, snapRadius, true, false))
		{
			stopPoint = freePoint;
		}
		this.Owner.Dash(stopPoint, 0f, DashController.eCurveType.Basic, this.fDashSpeed, new Unit.delegate_Dash(this.DashEnd_Callback), null, null);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The damage effect is attached to the victim but played at the owner's Bip001 position.
		fDamage *= base.GetSkillDamageRate_AddedProperty(Victim, this.fArrowDamageRate, out iStep);
		if (this.iEffIndex_Dmg > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffIndex_Dmg, Victim.thisGameObject, true, false, true, 0f, 0f);
			if (effect != null)
			{
				effect.PlayEffect(this.Owner.GetBip001Position());
			}
		}
		return true;
	}

	private void SkillActionEnd()
	{
		if (this.TargetEnemy != null)
		{
			this.Owner.UnLockTarget();
			this.Owner.unitTarget = this.TargetEnemy;
			this.TargetEnemy = null;
		}
	}

	private void UpdateChainEffect()
	{
		if (this.dragableTextures != null)
		{
			Vector3 chainStart;
			if (this.bone != null)
			{
				chainStart = this.bone.position;
			}
			else
			{
				chainStart = this.Owner.GetCenterPosition();
			}
			Vector3 toTarget = this.TargetEnemy.GetCenterPosition() - chainStart;
			// The rotation turns forward toward the target; each texture is placed at the anchor
			// and given the full length.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, toTarget);
			float magnitude = toTarget.magnitude;
			this.fOffset += Time.deltaTime;
			for (int i = 0; i < this.dragableTextures.Length; i++)
			{
				if (!this.dragableTextures[i].gameObject.activeSelf)
				{
					this.dragableTextures[i].gameObject.SetActive(true);
				}
				this.dragableTextures[i].cachedTransform.rotation = rotation;
				this.dragableTextures[i].cachedTransform.position = chainStart;
				this.dragableTextures[i].Dist = magnitude;
			}
			for (int j = 0; j < this.dragableRenderers.Length; j++)
			{
				// Tiles twice per unit of length and scrolls at three times the elapsed time; e.g.
				// a 6-unit chain gets a scale of 12.
				this.dragableRenderers[j].material.mainTextureScale = new Vector2(2f * magnitude, 1f);
				this.dragableRenderers[j].material.mainTextureOffset = new Vector2(this.fOffset * 3f, 0f);
			}
		}
	}

	private void TurnOffChainEffect()
	{
		if (this.effChain != null)
		{
			this.effChain.TurnOffEffect(0f, false);
			this.effChain = null;
		}
		if (this.dragableTextures != null)
		{
			this.dragableTextures = null;
		}
		if (this.dragableRenderers != null)
		{
			for (int i = 0; i < this.dragableRenderers.Length; i++)
			{
				// A zeroed scale hides any chain texture still drawn after the effect is turned
				// off.
				this.dragableRenderers[i].material.mainTextureScale = Vector2.zero;
			}
		}
		this.dragableRenderers = null;
	}
}
