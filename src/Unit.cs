/*
 * Drives one battle unit on top of the AIPath pathfinding agent. Create builds the model,
 * collider, action controller, AI controller and skill objects from a HeroInfo; Spawn and
 * PostSpawn bring the unit into play, and Died or Revive end or restart it. Each frame, Update
 * checks the position, expires crowd-control timers, drives animation, compensates game pauses and
 * finishes dashes, while FixedUpdate moves the unit for knock-back, dashes and path following. The
 * Tick coroutine applies regeneration, buffer updates and effect cleanup every 0.2 seconds.
 * Movement goals pass through a node search that keeps clear of other units in the
 * GameController's current area. The Buffer list of active skills hooks into attacks, damage,
 * heals, deaths and stat getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seeker is required because MoveTo hands every path request to the inherited seeker and receives
/// the result in OnPathState.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class Unit : AIPath
{
	/// <summary>
	/// Clip names that are looked up on the model's Animation component. PlayAnimation,
	/// SetAnimationInfo and UpdateAnimation use the same literal strings rather than these
	/// constants, so renaming a constant does not change those calls.
	/// </summary>
	public static class AnimationString
	{
		public const string Idle = "Idle";

		public const string Attack = "Attack";

		public const string Attack_A = "Attack_A";

		public const string Attack_B = "Attack_B";

		public const string Attack_C = "Attack_C";

		public const string Run = "Run";

		public const string Sprint = "Sprint";

		public const string LobbyIdle = "LobbyIdle";

		public const string Heal = "Heal";

		public const string Die = "Die";

		public const string SkillA = "SkillA";

		public const string SkillB = "SkillB";

		public const string SkillC = "SkillC";

		public const string Ultimate = "Ultimate";

		public const string Leader = "Leader";

		public const string Spawn = "Spawn";
	}

	/// <summary>
	/// Transform paths below the model root that are passed to FindChild. In this class only Spine1
	/// and Bip001 are read, and they fill tr_Spine1 and tr_Bip001 in AttachModel and ChangeModel.
	/// </summary>
	public static class StringKeys
	{
		public static readonly string BonePath_Spine1 = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1";

		public static readonly string BonePath_Bip001 = "Bip001";

		public static readonly string BonePath_LHand = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand";

		public static readonly string BonePath_RHand = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand";

		public static readonly string BonePath_Pelvis = "Bip001/Bip001 Pelvis";

		public static readonly string BonePath_Dummy = "Bip001/Bip001 Prop1/Dummy001";

		public static readonly string BonePath_Prop1 = "Bip001/Bip001 Prop1";

		public static readonly string BonePath_Prop2 = "Bip001/Bip001 Prop2";
	}

	/// <summary>
	/// Bit flags that are ORed into shaderType. InitShaderType starts at Normal and fills
	/// dictShaders under keys 1, 3, 5 and 7: Normal alone, Normal|Outline, Normal|Hidden and all
	/// three.
	/// </summary>
	public enum ShaderType
	{
		Normal = 1,

		Outline = 2,

		Hidden = 4
	}

	/// <summary>
	/// Material property names that AttachModel and ChangeModel write when they set up a freshly
	/// created model.
	/// </summary>
	public static class ShaderPropertyString
	{
		public static readonly string _Color = "_Color";

		public static readonly string _Amount = "_Amount";

		public static readonly string _ConstellationColor = "_ConstellationColor";
	}

	/// <summary>
	/// Pause() sets Pause and Resume() sets None. While Pause is set, PlayAnimation refuses to
	/// start clips, UpdateAnimation and UpdateMove stop early, and Died defers itself into
	/// bSavedDie.
	/// </summary>
	public enum EPauseState
	{
		None,

		SkillPlaying,

		Pause
	}

	/// <summary>
	/// Kinds of crowd control held in CC_State. NONE is an alias of None, and Max follows the real
	/// kinds. GetResistCrowdControl maps each kind from Freeze to Oppression to its own resist
	/// getter and returns 0 for anything else.
	/// </summary>
	public enum ECrowdControl
	{
		None,

		Freeze,

		Paralysis,

		Petrification,

		Stun,

		Distract,

		Airborne,

		Oppression,

		Max,
		NONE = None
	}

	/// <summary>
	/// Bit values for attack outcomes. AttackAction in this class only returns Normal, or Proxy
	/// when a buffer takes over the attack.
	/// </summary>
	public enum AttackActionResult
	{
		Normal = 1,

		Evasion = 2,

		Critical = 4,

		Proxy = 8
	}

	/// <summary>
	/// Completion callback that Update stores in completedDash and calls once when a dash stops.
	/// </summary>
	public delegate void delegate_Dash(Unit ut);

	/// <summary>
	/// Per-step callback that UpdateMove calls with the physics step length while a dash moves the
	/// unit.
	/// </summary>
	public delegate void delegate_UpdateDash(Unit ut, float fDeltaTime);

	/// <summary>
	/// Pooled helper that gathers the neighbours of a graph node for FindBestMovableNode. The
	/// static checks list is shared by every collector, so within one search that began with Clear
	/// each neighbour is handed out once across all recursion levels, and this is what ends the
	/// recursion.
	/// </summary>
	private class NodeCollector : Utility.PoolElement
	{
		/// <summary>
		/// Per-instance result list. Reset empties it before the instance is reused.
		/// </summary>
		public List<Pathfinding.Node> nodes = new List<Pathfinding.Node>();

		/// <summary>
		/// Nodes already handed out since the last Clear. AddChecks scans it linearly, so its cost
		/// grows with the size of the search.
		/// </summary>
		public static List<Pathfinding.Node> checks = new List<Pathfinding.Node>();

		public NodeCollector()
		{
		}

		/// <summary>
		/// Must run before each new search, and the three position queries do call it. Without it,
		/// nodes seen in an earlier search would be skipped as already checked.
		/// </summary>
		public static void Clear()
		{
			checks.Clear();
		}

		/// <summary>
		/// Returns false for a node already recorded. Otherwise it records the node and returns
		/// true.
		/// </summary>
		public bool AddChecks(Pathfinding.Node node)
		{
			for (int i = 0; i < Unit.NodeCollector.checks.Count; i++)
			{
				if (Unit.NodeCollector.checks[i] == node)
				{
					return false;
				}
			}
			Unit.NodeCollector.checks.Add(node);
			return true;
		}

		public override void Reset()
		{
			nodes.Clear();
		}

		public override void OnEnterPool()
		{
		}

		/// <summary>
		/// When bIncSelf is set, the start node is added without consulting checks. Each connected
		/// node then arrives through GetConnections calling NodeDele.
		/// </summary>
		public void CollectNodes(Pathfinding.Node node, bool bIncSelf = true)
		{
			if (bIncSelf)
			{
				nodes.Add(node);
			}
			node.GetConnections(NodeDele);
		}

		/// <summary>
		/// Called once per connected node; only nodes not yet seen in this search are added.
		/// </summary>
		public void NodeDele(Pathfinding.Node node)
		{
			if (AddChecks(node))
			{
				nodes.Add(node);
			}
		}
	}

	/// <summary>
	/// Key that is passed to the CryptoFloat holding the eternal-buff block value.
	/// </summary>
	private static string name_BlockBuff = "BlockBuff";

	/// <summary>
	/// Backing store for iBlockEternallyBuff. The value is held as a float and truncated to int on
	/// read.
	/// </summary>
	private CryptoFloat encryptedBlockBuff = new CryptoFloat(name_BlockBuff, 0f);

	/// <summary>
	/// Additive rating and value modifiers. Getters such as GetHitRating and GetRunSpeed read them,
	/// and ChangeLimitMaxHP adds to fAdd_MaxHPRating.
	/// </summary>
	public BufferStats BuffStatRate = new BufferStats();

	/// <summary>
	/// May be null; GetHitRating, GetPiercing and GetHitRating_Debuff check for that before reading
	/// it.
	/// </summary>
	public GlobalBuffStats GlobalBuffStatRate;

	public KabbalahStats.Stats KabbalahStatsRate;

	/// <summary>
	/// May be null; every getter in this class that reads it checks for null first and otherwise
	/// adds no constellation bonus.
	/// </summary>
	public ConstellationBuff ConstellationBuffInfo;

	/// <summary>
	/// Skills currently applied to this unit as buffs or debuffs. AddBuffer keeps the list sorted
	/// by Skill.CompareFunc, and the Pre/Post hook methods walk it in that order.
	/// </summary>
	public List<Skill> Buffer = new List<Skill>();

	/// <summary>
	/// Skills owned by this unit, filled by InitSkills. Pause, Resume, SetActive_Skills and
	/// IncreaseCoolTime walk this list.
	/// </summary>
	public List<Skill> Skills = new List<Skill>();

	/// <summary>
	/// Time at which UpdateRegen next applies a tick. PostSpawn sets it to the spawn time, each
	/// applied tick advances it by fRegenTickTime, and UpdatePause pushes it forward during a game
	/// pause.
	/// </summary>
	protected float fRegenTime = -1f;

	/// <summary>
	/// CheckPenetrateAndMove does nothing before this time. It is set 2 seconds ahead each time
	/// that method moves the unit.
	/// </summary>
	public float EndTime_CheckPenetrate;

	public const float Reached_Epsilon = 1f;

	/// <summary>
	/// Length of a knock-back in seconds. UpdateMove also divides the remaining time by it, so the
	/// knock-back scale falls from 1 to 0.
	/// </summary>
	private const float KnockBackLength = 0.2f;

	/// <summary>
	/// Reference speed for Run playback: a local forward speed of 2.5 plays the clip at normal
	/// rate.
	/// </summary>
	private const float MaxSpeed = 2.5f;

	/// <summary>
	/// Forward speed at or above which Sprint is used instead of Run, when the model has a Sprint
	/// clip.
	/// </summary>
	private const float MinSprintSpeed = 3f;

	/// <summary>
	/// Reference speed for Sprint playback, used like MaxSpeed is for Run.
	/// </summary>
	private const float MaxSprintSpeed = 4f;

	/// <summary>
	/// CC_Count is capped at this value, and reaching it plays the Over2Step camera shake in
	/// SetCrowdControl.
	/// </summary>
	private const int CrowdControlMax = 2;

	/// <summary>
	/// Until this time the current attack clip is frozen (speed 0). Attack sets it after a melee
	/// hit that requests a pause.
	/// </summary>
	private float EndTime_PauseAttack;

	/// <summary>
	/// Unique number taken from GC.CurrentUnitIndex in Create, which then advances the counter.
	/// </summary>
	protected int Index;

	/// <summary>
	/// Resource row for the hero, loaded in the heroInfo setter. The model, skills, sounds and boss
	/// type all come from it.
	/// </summary>
	protected ResCreature Res_Creature;

	private HeroInfo Hero_Info;

	/// <summary>
	/// Slot index of the spawn point, copied by ChangeSpawnPoint.
	/// </summary>
	private int PlayerStartSlot;

	private SpawnData spawnData;

	protected int TeamIndex;

	/// <summary>
	/// Area this unit belongs to. IsCanTarget only accepts targets whose area equals it.
	/// </summary>
	private int Area;

	private int SpawnPointIndex;

	private int Wave;

	/// <summary>
	/// Spawn time taken from SpawnData in ChangeSpawnPoint.
	/// </summary>
	private float ShouldSpawnTime;

	private float UnitCoolTime;

	/// <summary>
	/// Live stats. The same object is also stored in OriStat by InitStats. ChangeStats can replace
	/// this reference, and IncreaseLevel keeps updating the original through OriStat.
	/// </summary>
	private UnitStat Stat = new UnitStat();

	/// <summary>
	/// End of the current skill action. The skill-action methods set it, SkillEnd zeroes it, and
	/// UpdatePause extends it while a skill is in use.
	/// </summary>
	protected float EndTime_UnitCoolDown;

	/// <summary>
	/// IsAttacking reports true until this time. AttackAction sets it to now plus the attack
	/// interval from CalculateGame.
	/// </summary>
	protected float EndTime_Attack;

	protected Skill HeroSkill;

	public Skill UltimateSkill;

	protected Skill RaceSkill;

	public Skill LeaderSkill;

	/// <summary>
	/// Skill whose animation is playing. ExtendSkillAction only acts for this skill, and SkillEnd
	/// ends and clears it.
	/// </summary>
	public Skill CurrentSkill;

	/// <summary>
	/// Time of the last PostSpawn, or 0 while unspawned. CheckBossStupid compares against it.
	/// </summary>
	protected float fSpawnedTime;

	/// <summary>
	/// Last movement goal. MoveTo sets it after adjusting it to a free node, and other units read
	/// it in IsMovableNode to keep clear of where this unit is heading.
	/// </summary>
	private Vector3 Destination = Vector3.zero;

	/// <summary>
	/// Backing store for iKillCount. strKillCount is static, so it is already set when this
	/// instance initializer runs even though it is declared further down.
	/// </summary>
	private CryptoFloat encryptedfKillCount = new CryptoFloat(strKillCount, 0f);

	/// <summary>
	/// Cached in Create. Spawn, PostSpawn, Revive and the scale methods use it, so Create must run
	/// before any of them.
	/// </summary>
	public GameObject thisGameObject;

	/// <summary>
	/// Model instance parented under this object. ClearResource and ChangeModel return it to the
	/// ResourceManager pool of the creature it was made from.
	/// </summary>
	private GameObject Model;

	/// <summary>
	/// The model's material. The shader variant is switched on it by UpdateShaderType, and it is
	/// returned together with the mesh.
	/// </summary>
	private Material Mtrl;

	/// <summary>
	/// CharacterController on this object, sized from the model's controller in SetCollider.
	/// GetRadius and GetHeight read it, so those fail before SetCollider has run.
	/// </summary>
	private CharacterController CharacterCtrl;

	/// <summary>
	/// Knock-back velocity, applied by UpdateMove while EndTime_KnockBack lies in the future.
	/// </summary>
	protected Vector3 Momentum = Vector3.zero;

	/// <summary>
	/// The clip state most recently started. RepeatAnimation sets it to null, which makes
	/// UpdateAnimation skip the speed logic.
	/// </summary>
	protected AnimationState CurrentAnimState;

	public Animation UnitAnim;

	private UnitStat OriStat;

	/// <summary>
	/// Backing field of unitTarget. Its setter ignores changes while bIsLockTarget is set, except
	/// for null.
	/// </summary>
	private Unit UnitTarget;

	private bool bIsLockTarget;

	public GameController GC;

	public AIController aiController;

	public ActionController acController;

	public DamageAnimationController daController;

	public float HitEffTime;

	/// <summary>
	/// Set by MoveTo and cleared when the path result arrives in OnPathState.
	/// </summary>
	private bool bIsFindingPath;

	private bool bIsSpawned;

	/// <summary>
	/// When positive and in the past, Update hides the object. Died sets it, UpdatePause keeps
	/// shifting it during a pause, and PostSpawn or Revive clear it.
	/// </summary>
	protected float DiedTime;

	protected bool bIsDied;

	/// <summary>
	/// Set when Died is called while paused, so that Resume can replay the death.
	/// </summary>
	public bool bSavedDie;

	/// <summary>
	/// Incremented on every Died call. Resume takes back the increment of the deferred call before
	/// replaying it, so a deferred death counts once, and DeadItemDrop acts only when the count is
	/// exactly 1.
	/// </summary>
	public int iDiedCount;

	private bool bIsUsingSkill;

	/// <summary>
	/// Set by OnTargetReached and MoveStop and cleared by MoveTo. isTargetReached also requires the
	/// unit to be near Destination.
	/// </summary>
	private bool bIsTargetReached;

	/// <summary>
	/// Knock-back runs while this is in the future. The momentum setter sets it 0.2 seconds ahead.
	/// </summary>
	protected float EndTime_KnockBack;

	/// <summary>
	/// Curve passed to DashController.GetSample to shape the dash speed over time.
	/// </summary>
	private DashController.eCurveType dashCurveType;

	/// <summary>
	/// Fetched lazily in Dash. The dashSpeed getter reads it, so that getter needs a Dash call
	/// first.
	/// </summary>
	private DashController dashController;

	protected bool bDashing;

	/// <summary>
	/// Time at which the dash expires. DashEnd sets it to 0, which makes Update end the dash on the
	/// next frame.
	/// </summary>
	private float EndTime_Dash;

	private Vector3 DashDestination = Vector3.zero;

	/// <summary>
	/// Direction at the start of the dash. Update ends the dash once the direction to the
	/// destination no longer points the same way, meaning the unit has passed it.
	/// </summary>
	private Vector3 DashDirection = Vector3.zero;

	/// <summary>
	/// Base dash speed before the curve factor; Dash overwrites it on every call.
	/// </summary>
	private float DashSpeed = 30f;

	private float DashTimeLength = 1f;

	/// <summary>
	/// Called once when a dash ends. Dash and DashEncounter set it, using DefaultDash_Callback when
	/// no callback is given.
	/// </summary>
	private delegate_Dash completedDash;

	private delegate_UpdateDash processDash;

	/// <summary>
	/// Inverse of the unit's scale, so a larger unit plays Run and Sprint more slowly.
	/// </summary>
	private float animationSpeed = 1f;

	/// <summary>
	/// Length of the last attack clip found by SetAnimationInfo plus 0.2 seconds. UpdateAnimation
	/// compares the attack interval against it.
	/// </summary>
	private float fAttackAnimTimeLength = 1f;

	private float fHealAnimTimeLength = 1f;

	private bool bHasSprintAnimation;

	/// <summary>
	/// Attack clips the current model has, filled in the order Attack, Attack_A, Attack_B,
	/// Attack_C. GetRandAttackAnim picks from it.
	/// </summary>
	private List<string> AttackAnimationNames = new List<string>();

	/// <summary>
	/// Shader variants keyed by a combination of ShaderType bits, so a lookup with shaderType finds
	/// the matching variant.
	/// </summary>
	private Dictionary<int, Shader> dictShaders = new Dictionary<int, Shader>();

	public EPauseState PauseState;

	/// <summary>
	/// Last value applied to the material. UpdateShaderType only touches the shader when shaderType
	/// differs from it.
	/// </summary>
	private int prevShaderType = 1;

	private int shaderType = 1;

	/// <summary>
	/// Extra gap added in IsMovableNode between this unit's radius and another unit's radius.
	/// </summary>
	public static readonly float Radius_Epsilon = 0.5f;

	/// <summary>
	/// Upper bound on the clearance required around another moving unit's destination in
	/// IsMovableNode.
	/// </summary>
	public static readonly float Radius_Min = 1.2f;

	/// <summary>
	/// Seconds from death until Update hides the object; bosses use four times this value, 12
	/// seconds.
	/// </summary>
	public static readonly float Time_Disappear = 3f;

	public float DisableNormalAction_EndTime;

	/// <summary>
	/// Kind of crowd control in effect. It stays set after CC_EndTime expires until
	/// CC_EndTimeAfterEffect passes, so a repeated hit of the same kind reaches a higher step.
	/// </summary>
	public ECrowdControl CC_State;

	/// <summary>
	/// Step of the current crowd control, from 0 to CrowdControlMax. SetCrowdControl asks the skill
	/// for the duration of the next step.
	/// </summary>
	public int CC_Count;

	public float CC_EndTime;

	public float CC_EndTimeAfterEffect;

	/// <summary>
	/// Fetched on first use in SetCrowdControl, which also hands it this unit as owner.
	/// </summary>
	private CrowdControlEffectController cceController;

	[HideInInspector]
	public SetCrowdControl_Delegate delegate_CrowdControl;

	/// <summary>
	/// Tags of colliders whose head-on contact ends a dash in OnControllerColliderHit.
	/// </summary>
	private static readonly string[] ColliderTags = new string[2] { "Barrier", "MainCamera" };

	/// <summary>
	/// Resource index of the model attached by ChangeModel. It is 0 until the first change, which
	/// isChangedModel treats as unchanged.
	/// </summary>
	private int SavedResIndex;

	/// <summary>
	/// Step offset copied from the model's controller in SetCollider. UpdateStepOffset scales it
	/// with the model scale.
	/// </summary>
	private float SavedStepOffset = 1f;

	/// <summary>
	/// Target uniform scale of this transform. It starts at stat.Scale and TransformScale
	/// multiplies it.
	/// </summary>
	private float fModelScale = 1f;

	/// <summary>
	/// Regen tick length in seconds. Each UpdateRegen application adds one tick's worth of regen
	/// and advances fRegenTime by it.
	/// </summary>
	private static readonly float fRegenTickTime = 1f;

	public static readonly float fRegenDivision = 120f;

	[HideInInspector]
	public TransformResource_Delegate delegate_ChangeModel;

	[HideInInspector]
	public UnitDelegate delegate_Spawn;

	/// <summary>
	/// Start and end scales for BlendScale. TransformScale and ResetScale set them.
	/// </summary>
	private Vector3 vOldScale;

	private Vector3 vNewScale;

	public static readonly float BlendScaleLength = 0.5f;

	/// <summary>
	/// Start and end scales of the model child for TMS_BlendScale, kept apart from the root scale.
	/// </summary>
	private Vector3 TMS_vOldScale;

	private Vector3 TMS_vNewScale;

	/// <summary>
	/// Multiplier on the model child's scale. It is reset to 1 by TMS_ResetScale on every
	/// PostSpawn.
	/// </summary>
	private float TMS_fModelScale = 1f;

	public static readonly float TMS_BlendScaleLength = 0.5f;

	private bool bRepeatAnim;

	private float fRepeatStartTime;

	private float fRepeatEndTime;

	/// <summary>
	/// Playback rate of the ping-pong segment in RepeatAnimation.
	/// </summary>
	private float fRepeatScale = 1f;

	/// <summary>
	/// Direction of the ping-pong, +1 or -1. It flips at each end and is not reset by
	/// RepeatAnimation, so a new repeat can start playing backwards.
	/// </summary>
	private float fRepeatTimeFactor = 1f;

	/// <summary>
	/// Clip being stepped manually. UpdateRepeatAnimation writes its time each frame while its
	/// speed stays 0.
	/// </summary>
	private AnimationState RepeatAnim;

	/// <summary>
	/// Visual effects kept while their state holds. UpdateEffect turns each off and clears the
	/// reference once the state ends.
	/// </summary>
	private Effect Effect_ImmunityDebuff;

	private float EndTime_ImpossibleTargeting;

	private float EndTime_Hidden;

	private float EndTime_Detecting;

	private Effect Effect_Invincible;

	private Effect Effect_Silence;

	private Effect Effect_Seal;

	private Effect Effect_IceMan;

	private static string strKillCount = "killcount";

	[HideInInspector]
	public TakeDamage_Delegate delegate_TakeDamage;

	/// <summary>
	/// Static, so it is shared by every unit. After the first diagnostic exception from Dash or
	/// ShowErrorMessage has been raised, later ones are suppressed.
	/// </summary>
	public static bool bShowErrorMessage = false;

	/// <summary>
	/// Index into AttackAnimationNames of the last attack, or -1 before the first. Attack also uses
	/// it to pick the attack sound.
	/// </summary>
	private int iPrevAttackAnimIndex = -1;

	/// <summary>
	/// Scratch list reused by the buff removal methods, so the removals work on a snapshot instead
	/// of on Buffer while it is being walked.
	/// </summary>
	private List<Skill> randList = new List<Skill>();

	public virtual bool canTouchType => true;

	/// <summary>
	/// When false, UpdateMove does not turn the unit toward its skill or attack target.
	/// </summary>
	public virtual bool bLookAtTarget => true;

	public int iBlockEternallyBuff
	{
		get
		{
			// The stored float is truncated toward zero, so 2.9 reads back as 2.
			return (int)encryptedBlockBuff.value;
		}
		set
		{
			encryptedBlockBuff.value = value;
		}
	}

	public virtual bool bApplyGlobalBuff => true;

	/// <summary>
	/// A node is free when no other living unit with an enabled controller stands too close, and
	/// when no moving or path-seeking unit is heading too close. Distances are measured on the
	/// ground plane. Example: two units of radius 0.5 need 0.5 + 0.5 + 0.5 = 1.5 between feet and
	/// node, but only min(1.2, 1.5) = 1.2 between the other unit's destination and the node.
	/// </summary>
	protected bool IsMovableNode(Pathfinding.Node node)
	{
		Vector3 nodePos = (Vector3)node.position;
		nodePos.y = 0f;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (currentAreaUnit == this || currentAreaUnit.isDied || !currentAreaUnit.characterCtrl.enabled)
			{
				continue;
			}
			Vector3 vec = currentAreaUnit.GetFeetPosition();
			vec.y = 0f;
			float distance = Vector3.Distance(vec, nodePos);
			float clearance = GetRadius() + currentAreaUnit.GetRadius() + Radius_Epsilon;
			if (distance < clearance)
			{
				return false;
			}
			if (currentAreaUnit.canMove || currentAreaUnit.isFindingPath)
			{
				vec = currentAreaUnit.destination;
				vec.y = 0f;
				distance = Vector3.Distance(vec, nodePos);
				clearance = Mathf.Min(Radius_Min, clearance);
				if (distance < clearance)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Looks for a free node near TargetPosition within fCheckRadius and writes it to vDest. If
	/// there is no graph node or no free node, vDest becomes the own feet position. The method
	/// returns true on every path, so callers that test the result always take the success branch.
	/// </summary>
	public bool GetNearestPositionTarget(Vector3 TargetPosition, ref Vector3 vDest, float fCheckRadius, bool bNearTarget = false, bool bIgnoreAngle = true)
	{
		NodeCollector.Clear();
		Pathfinding.NNInfo nearest = AstarPath.active.GetNearest(TargetPosition);
		if (nearest.node == null)
		{
			vDest = GetFeetPosition();
		}
		else
		{
			// Starting with a large minimum lets the first acceptable candidate win.
			float fMinDist = 99999f;
			Pathfinding.Node BestNode = null;
			FindBestMovableNode(nearest.node, ref BestNode, ref fMinDist, fCheckRadius, TargetPosition, bNearTarget, bIgnoreAngle);
			if (BestNode != null)
			{
				vDest = (Vector3)BestNode.position;
				// The small lift keeps the goal slightly above the node surface.
				vDest.y += 0.1f;
				return true;
			}
			vDest = GetFeetPosition();
		}
		return true;
	}

	/// <summary>
	/// Scores the neighbours of a node and keeps the best free one in BestNode and fMinDist. A
	/// blocked neighbour within range is expanded recursively, so the search spreads outward
	/// through occupied nodes until it finds free space. Candidates farther than fCheckRadius from
	/// the target are dropped, and so are those more than 1 unit beyond the best score so far.
	/// Because fMinDist is passed by ref, later branches are pruned harder as better nodes are
	/// found.
	/// </summary>
	protected void FindBestMovableNode(Pathfinding.Node node, ref Pathfinding.Node BestNode, ref float fMinDist, float fCheckRadius, Vector3 vTarget, bool bNearTarget = false, bool bIgnoreAngle = true)
	{
		NodeCollector nodeCollector = Utility.ObjectPool<NodeCollector>.Pop();
		nodeCollector.CollectNodes(node, false);
		// Unit vector from the target toward this unit, used for the angle penalty.
		Vector3 toSelfDir = (GetFeetPosition() - vTarget).normalized;
		Vector3 scoreOrigin;
		// With bNearTarget the score is the distance to the target; otherwise it is the distance
		// from this unit, which favours short moves.
		if (bNearTarget)
		{
			scoreOrigin = vTarget;
		}
		else
		{
			scoreOrigin = GetFeetPosition();
		}
		scoreOrigin.y = 0f;
		vTarget.y = 0f;
		for (int i = 0; i < nodeCollector.nodes.Count; i++)
		{
			Pathfinding.Node candidate = nodeCollector.nodes[i];
			Vector3 candidatePos = (Vector3)candidate.position;
			candidatePos.y = 0f;
			float distance = Vector3.Distance(vTarget, candidatePos);
			// Example with fCheckRadius 3: a candidate 2.5 from the target passes, while one 3.5
			// away is dropped.
			if (!(fCheckRadius < distance) && !(fMinDist + 1f < distance))
			{
				float anglePenalty = 0f;
				if (!bIgnoreAngle)
				{
					// A dot product below 0 means the candidate lies on the far side of the target
					// from this unit, so it is skipped. Otherwise the penalty 1 - dot is 0 for a
					// node straight toward this unit and 1 at a right angle.
					anglePenalty = Vector3.Dot((candidatePos - vTarget).normalized, toSelfDir);
					if (anglePenalty < 0f)
					{
						continue;
					}
					anglePenalty = 1f - anglePenalty;
				}
				if (!IsMovableNode(candidate))
				{
					// Blocked nodes are expanded instead of scored. The shared checks list stops
					// any node from being collected twice.
					FindBestMovableNode(candidate, ref BestNode, ref fMinDist, fCheckRadius, vTarget, bNearTarget, bIgnoreAngle);
					continue;
				}
				distance = Vector3.Distance(candidatePos, scoreOrigin);
				distance += anglePenalty;
				if (fMinDist > distance)
				{
					BestNode = candidate;
					fMinDist = distance;
				}
			}
		}
		// The collector goes back to the pool once all of its nodes, and every recursive call,
		// have been handled.
		Utility.ObjectPool<NodeCollector>.Push(nodeCollector);
	}

	/// <summary>
	/// Returns the requested point unchanged when its nearest node is free. Otherwise it searches
	/// within three radii for the closest free node, and if none is found it still returns the
	/// requested point. With no graph node at all it returns the own feet position. Example: radius
	/// 0.6 gives a search radius of 1.8.
	/// </summary>
	public Vector3 GetMovablePosition(Vector3 vDest)
	{
		NodeCollector.Clear();
		Pathfinding.NNInfo nearest = AstarPath.active.GetNearest(vDest);
		Pathfinding.Node node = nearest.node;
		if (node == null)
		{
			return GetFeetPosition();
		}
		if (IsMovableNode(node))
		{
			return vDest;
		}
		float fMinDist = 999999f;
		Pathfinding.Node BestNode = null;
		float fCheckRadius = GetRadius() * 3f;
		FindBestMovableNode(node, ref BestNode, ref fMinDist, fCheckRadius, vDest);
		if (BestNode != null)
		{
			vDest = (Vector3)BestNode.position;
			vDest.y += 0.1f;
			return vDest;
		}
		return vDest;
	}

	/// <summary>
	/// Like GetMovablePosition, but when the nearest node is free it returns the point clamped onto
	/// the graph unless the request lies within 1 unit of that clamped point.
	/// </summary>
	public Vector3 GetMoveablePosition2(Vector3 vDest)
	{
		NodeCollector.Clear();
		Pathfinding.NNInfo nearest = AstarPath.active.GetNearest(vDest);
		Pathfinding.Node node = nearest.node;
		if (node == null)
		{
			return GetFeetPosition();
		}
		if (IsMovableNode(node))
		{
			if (Vector3.Distance(vDest, nearest.clampedPosition) <= 1f)
			{
				return vDest;
			}
			return nearest.clampedPosition;
		}
		float fMinDist = 999999f;
		Pathfinding.Node BestNode = null;
		float fCheckRadius = GetRadius() * 3f;
		FindBestMovableNode(node, ref BestNode, ref fMinDist, fCheckRadius, vDest);
		if (BestNode != null)
		{
			vDest = (Vector3)BestNode.position;
			vDest.y += 0.1f;
			return vDest;
		}
		return vDest;
	}

	/// <summary>
	/// Builds a log prefix with Unity rich-text colour: blue for team 0, red otherwise, followed by
	/// the current game time.
	/// </summary>
	public string GetLogHead()
	{
		string text = string.Empty;
		if (GetRealTeamIndex() == 0)
		{
			text = "<color=blue>" + name + "</color> ";
		}
		else
		{
			text = "<color=red>" + name + "</color> ";
		}
		return text + Time.time;
	}

	/// <summary>
	/// Seeker callback for paths requested by MoveTo. The result is ignored while the unit is dead,
	/// has arrived or is using a skill. A failed path stops the unit, and when the AI is still in a
	/// move state it requests the same destination again.
	/// </summary>
	public void OnPathState(Pathfinding.Path p)
	{
		bIsFindingPath = false;
		if (!isDied && !bIsTargetReached && !isUsingSkill && !aiController.IsUsingSkillState())
		{
			if (p.error)
			{
				canMove = false;
				PlayIdle();
				if (GetAIState() == AIController.State.MoveTo || GetAIState() == AIController.State.MoveNextArea)
				{
					MoveTo(destination);
				}
			}
			else
			{
				canMove = true;
				PlayRunAnimation();
			}
		}
	}

	public void Repath()
	{
	}

	/// <summary>
	/// Restores the scale and returns the model and material to their pools before dropping the
	/// controller reference.
	/// </summary>
	private void OnDestroy()
	{
		base.OnDestroy();
		ResetScale();
		ClearResource();
		if (characterCtrl != null)
		{
			CharacterCtrl = null;
		}
	}

	/// <summary>
	/// Returns the model and material to the pool of the creature they were created from. After
	/// ChangeModel that is the resource at SavedResIndex; otherwise it is res_Creature. Then every
	/// model-dependent reference is cleared, so the bone and controller lookups need a new model.
	/// </summary>
	public void ClearResource()
	{
		if (daController != null)
		{
			daController.Clear();
		}
		MeshPool.ClearAttachedEffects(base.gameObject);
		if (isChangedModel)
		{
			ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(SavedResIndex);
			if (resCreature != null)
			{
				if (Model != null)
				{
					Singleton<ResourceManager>.instance.ReturnMesh(resCreature, Model);
				}
				if (Mtrl != null)
				{
					Singleton<ResourceManager>.instance.ReturnMtrl(resCreature, Mtrl);
				}
			}
		}
		else
		{
			if (Model != null)
			{
				Singleton<ResourceManager>.instance.ReturnMesh(res_Creature, Model);
			}
			if (Mtrl != null)
			{
				Singleton<ResourceManager>.instance.ReturnMtrl(res_Creature, Mtrl);
			}
		}
		acController = null;
		daController = null;
		UnitAnim = null;
		Model = null;
		Mtrl = null;
		tr_Root = null;
		tr_Spine1 = null;
		tr_Bip001 = null;
	}

	/// <summary>
	/// The HUD is activated one frame later through DelayStart instead of at once.
	/// </summary>
	protected override void Start()
	{
		StartCoroutine(DelayStart());
	}

	protected virtual IEnumerator DelayStart()
	{
		yield return null;
		Singleton<UnitInfoHUDManager>.instance.Active(this);
	}

	/// <summary>
	/// AIPath arrival callback. During UsingMoveSkill the unit keeps its movement flags so the
	/// skill can keep moving it.
	/// </summary>
	public override void OnTargetReached()
	{
		bIsTargetReached = true;
		if (aiController.currentState != AIController.State.UsingMoveSkill)
		{
			MoveStop();
		}
	}

	/// <summary>
	/// Tick restarts each time the object is enabled, because deactivating the GameObject stops its
	/// coroutines.
	/// </summary>
	protected override void OnEnable()
	{
		StartCoroutine("Tick");
	}

	public void OnDisable()
	{
		if ((bool)daController)
		{
			daController.enabled = false;
		}
	}

	/// <summary>
	/// The transform origin counts as the feet, and every distance test in this class measures from
	/// it.
	/// </summary>
	public override Vector3 GetFeetPosition()
	{
		return tr.position;
	}

	/// <summary>
	/// Controller height multiplied by the stat scale. Example: height 2 at scale 1.5 gives 3.
	/// </summary>
	public float GetHeight()
	{
		return CharacterCtrl.height * stat.Scale;
	}

	public Transform tr_Root { get; private set; }

	public Transform tr_Spine1 { get; private set; }

	public Transform tr_Bip001 { get; private set; }

	public Vector3 GetBip001Position()
	{
		if (tr_Bip001 == null)
		{
			return GetCenterPosition();
		}
		return tr_Bip001.position;
	}

	/// <summary>
	/// Without a Spine1 bone it falls back to 0.9 of the height above the feet. Example: height 2
	/// gives feet plus 1.8.
	/// </summary>
	public Vector3 GetCenterPosition()
	{
		if (tr_Spine1 == null)
		{
			Vector3 feetPosition = GetFeetPosition();
			feetPosition.y += GetHeight() * 0.9f;
			return feetPosition;
		}
		return tr_Spine1.position;
	}

	/// <summary>
	/// Resolves overlap with one non-moving, targetable unit that is at least as heavy as this one.
	/// If their feet are within the sum of the radii, the unit moves: a melee unit hunting a target
	/// moves to a free spot near that target, and any other unit steps straight away from the
	/// overlapping unit. After moving, the check is skipped for 2 seconds.
	/// </summary>
	public void CheckPenetrateAndMove()
	{
		if (EndTime_CheckPenetrate > Time.time)
		{
			return;
		}
		float radius = GetRadius();
		Vector3 vec = GetFeetPosition();
		Vector3 vec2 = Vector3.zero;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (!(currentAreaUnit == this) && !currentAreaUnit.isDied && !currentAreaUnit.isImpossibleTargeting && currentAreaUnit.GetAIState() != AIController.State.MoveTo && currentAreaUnit.aiController.nextState != AIController.State.MoveTo && !(currentAreaUnit.weight < weight))
			{
				float combinedRadius = currentAreaUnit.GetRadius() + radius;
				vec2 = currentAreaUnit.GetFeetPosition();
				// Copying the other unit's height makes the overlap test horizontal.
				vec.y = vec2.y;
				if (!(Vector3.Distance(vec2, vec) > combinedRadius))
				{
					if (GetAIState() == AIController.State.HuntTarget && unitTarget != null && isMeleeType)
					{
						vec2 = unitTarget.GetFeetPosition();
						if (GetNearestPositionTarget(vec2, ref vec, combinedRadius + 20f, bNearTarget: true))
						{
							vec2 = vec;
						}
					}
					else
					{
						vec = GetFeetPosition();
						// Example: self at (0,0,0), other at (0.5,0,0) and combined radius 1 give
						// a step target of (-1,0,0).
						vec2 = vec + (vec - currentAreaUnit.GetFeetPosition()).normalized * combinedRadius;
						if (GetNearestPositionTarget(vec2, ref vec, combinedRadius + 20f, bNearTarget: true))
						{
							vec2 = vec;
						}
					}
					MoveTo(vec2);
					EndTime_CheckPenetrate = Time.time + 2f;
					break;
				}
			}
		}
	}

	/// <summary>
	/// If a path is still running, the method marks AIPath's targetReached and goes through
	/// OnTargetReached, which calls MoveStop again with the default bPlayIdle true; the second call
	/// then runs the stop below. Otherwise movement and searching stop and the destination
	/// collapses onto the current position.
	/// </summary>
	public void MoveStop(bool bPlayIdle = true)
	{
		if (canMove && !targetReached)
		{
			targetReached = true;
			OnTargetReached();
			return;
		}
		bIsTargetReached = true;
		canMove = false;
		canSearch = false;
		destination = GetFeetPosition();
		if (bPlayIdle)
		{
			PlayIdle();
		}
	}

	public void MoveToTarget(bool bChangeAI = true)
	{
		if (!isDied && !(unitTarget == null))
		{
			MoveTo(unitTarget.GetFeetPosition(), bChangeAI);
		}
	}

	public void MoveToSpawnPoint(SpawnPoint sp)
	{
		SpawnPointIndex = sp.Index;
		MoveTo(sp.transform.position, bChangeAI: false);
	}

	/// <summary>
	/// A null ut means the current target. With bLock the lock is released first, because the
	/// unitTarget setter ignores changes while a lock is held. The AI switches to HuntTarget unless
	/// a moving skill is running.
	/// </summary>
	public void HuntTarget(Unit ut, bool bLock = false)
	{
		if (ut == null)
		{
			ut = unitTarget;
		}
		if (!(ut == null) && !ut.isDied)
		{
			if (bLock)
			{
				UnLockTarget();
				LockTarget(ut);
			}
			else
			{
				unitTarget = ut;
			}
			if (aiController.currentState != AIController.State.UsingMoveSkill)
			{
				ChangeAIState(AIController.State.HuntTarget, bForceChange: true);
			}
		}
	}

	/// <summary>
	/// Ignored while dead or while GC.PauseTimer is positive. The goal is moved to a free node
	/// first, then the path is requested asynchronously and its result arrives in OnPathState.
	/// </summary>
	public void MoveTo(Vector3 vDest, bool bChangeAI = true)
	{
		if (!isDied && !(GC.PauseTimer > 0f))
		{
			canSearch = true;
			vDest = GetMovablePosition(vDest);
			Pathfinding.Path p = Pathfinding.NewABPath.Construct(GetFeetPosition(), vDest, this, null, GC, null);
			seeker.StartPath(p, OnPathState);
			Destination = vDest;
			if (bChangeAI && aiController != null && aiController.currentState != AIController.State.UsingMoveSkill)
			{
				ChangeAIState(AIController.State.MoveTo);
			}
			bIsFindingPath = true;
			bIsTargetReached = false;
		}
	}

	public void SetPosition(Vector3 vPos)
	{
		tr.position = vPos;
	}

	/// <summary>
	/// The look point is levelled to the unit's height so the unit only turns around the vertical
	/// axis.
	/// </summary>
	public void SetLookat(Vector3 vPos)
	{
		vPos.y = tr.position.y;
		tr.LookAt(vPos);
	}

	/// <summary>
	/// isUsingSkill also covers dashing, so none of these three checks passes during a dash.
	/// </summary>
	public bool IsCanUseUltimateSkill()
	{
		if (isDashing)
		{
			return false;
		}
		return aiController.IsCanUseUltimateSkill();
	}

	public bool IsCanControl()
	{
		if (isUsingSkill)
		{
			return false;
		}
		return aiController.IsCanControl();
	}

	public bool IsCanSkillControl()
	{
		if (isUsingSkill)
		{
			return false;
		}
		return aiController.IsCanSkillControl();
	}

	/// <summary>
	/// Freezes the current clip and every owned skill. Resume sets the clip speed back to 1 rather
	/// than to the speed it had before.
	/// </summary>
	public void Pause()
	{
		PauseState = EPauseState.Pause;
		if (CurrentAnimState != null)
		{
			CurrentAnimState.speed = 0f;
		}
		for (int i = 0; i < Skills.Count; i++)
		{
			Skills[i].Pause();
		}
	}

	/// <summary>
	/// If Died was deferred during the pause, it is replayed now. The counter is decremented first
	/// because Died increments it again.
	/// </summary>
	public void Resume()
	{
		PauseState = EPauseState.None;
		if (CurrentAnimState != null)
		{
			CurrentAnimState.speed = 1f;
		}
		for (int i = 0; i < Skills.Count; i++)
		{
			Skills[i].Resume();
		}
		if (bSavedDie)
		{
			bSavedDie = false;
			iDiedCount--;
			Died();
		}
	}

	private bool bPauseAttackAnim
	{
		get
		{
			// Derived only from EndTime_PauseAttack.
			return EndTime_PauseAttack > Time.time;
		}
		set
		{
		}
	}

	public bool hasAnimation(string strAnim)
	{
		if (UnitAnim == null)
		{
			return false;
		}
		return UnitAnim[strAnim] != null;
	}

	/// <summary>
	/// Matches by substring, so Attack_A, Attack_B and Attack_C count as attacks too.
	/// </summary>
	private bool IsAttackAnimation(string strAnim)
	{
		return strAnim.Contains("Attack");
	}

	/// <summary>
	/// Example: at move speed 3.5 a model with a Sprint clip sprints, while at 2.9 it runs.
	/// </summary>
	private void PlayRunAnimation()
	{
		float moveSpeed = GetMoveSpeed();
		if (moveSpeed >= MinSprintSpeed && bHasSprintAnimation)
		{
			PlayAnimation("Sprint", 1f, 0.2f, bIsLoop: true);
		}
		else
		{
			PlayAnimation("Run", 1f, 0.2f, bIsLoop: true);
		}
	}

	/// <summary>
	/// An angle above 140 degrees between the facing and the surface normal means the unit is
	/// dashing nearly head-on into a Barrier- or MainCamera-tagged collider. Zeroing the dash end
	/// time lets Update finish the dash on the next frame.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		Collider collider = hit.collider;
		for (int i = 0; i < ColliderTags.Length; i++)
		{
			if (!collider.CompareTag(ColliderTags[i]))
			{
				continue;
			}
			float hitAngle = Vector3.Angle(tr.forward, hit.normal);
			if (isDashing && hitAngle > 140f)
			{
				if (isDashing)
				{
					DashEnd();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Physics step. Knock-back is applied first, even while dead or paused. Then a dash or crowd
	/// control takes over and skips path movement. Otherwise the unit follows its AIPath velocity,
	/// or when idle it turns toward its skill target, its attack target or its spawn point's
	/// forward. The motion is written only when no navController is set, and CheckPosition tags
	/// each branch with its own number.
	/// </summary>
	protected virtual void UpdateMove(float fDeltaTime)
	{
		if (controller != null && !controller.enabled)
		{
			return;
		}
		if (EndTime_KnockBack > Time.time)
		{
			float knockBackScale = (EndTime_KnockBack - Time.time) / KnockBackLength;
			// The scale eases out: with 0.1 seconds left of 0.2 the ratio is 0.5, and sin(pi/4) is
			// about 0.71 of the momentum.
			knockBackScale = Mathf.Sin((float)Math.PI * knockBackScale * 0.5f);
			Vector3 knockBackMove = Momentum * fDeltaTime * knockBackScale;
			if (navController == null)
			{
				if (controller != null)
				{
					controller.SimpleMove(knockBackMove);
				}
				else
				{
					base.transform.Translate(knockBackMove * fDeltaTime, Space.World);
				}
			}
			CheckPosition(2);
		}
		if (isDied || PauseState == EPauseState.Pause)
		{
			return;
		}
		bool isCrowdControlled = GetAIState() == AIController.State.CrowdControl;
		if (!isCrowdControlled && bDashing)
		{
			Vector3 dashVelocity = DashDestination - GetFeetPosition();
			dashVelocity.y = 0f;
			// Heads straight at DashDestination at the curve-shaped speed from the dashSpeed
			// getter.
			dashVelocity = dashVelocity.normalized * dashSpeed;
			if (navController == null)
			{
				if (controller != null)
				{
					controller.SimpleMove(dashVelocity);
				}
				else
				{
					base.transform.Translate(dashVelocity * fDeltaTime, Space.World);
				}
			}
			if (processDash != null)
			{
				processDash(this, fDeltaTime);
			}
			CheckPosition(3);
		}
		if (isCrowdControlled || bDashing)
		{
			return;
		}
		// The AIPath speed is refreshed every step, so buffs and a change of AI state take effect
		// at once.
		speed = GetMoveSpeed();
		if (canMove)
		{
			Vector3 v = CalculateVelocity(GetFeetPosition());
			if (targetDirection != Vector3.zero)
			{
				RotateTowards(targetDirection);
			}
			if (navController == null)
			{
				if (controller != null)
				{
					controller.SimpleMove(v);
				}
				else if (rigid != null)
				{
					rigid.AddForce(v);
				}
				else
				{
					base.transform.Translate(v * fDeltaTime, Space.World);
				}
			}
			CheckPosition(4);
			return;
		}
		if (CurrentSkill != null && CurrentSkill.GetLookatTarget() != null && bLookAtTarget)
		{
			Vector3 forward = CurrentSkill.GetLookatTarget().GetFeetPosition() - GetFeetPosition();
			forward.y = 0f;
			if (forward != Vector3.zero)
			{
				RotateTowards(forward);
			}
		}
		else if (unitTarget != null && bLookAtTarget)
		{
			Vector3 toTarget = unitTarget.GetFeetPosition() - GetFeetPosition();
			toTarget.y = 0f;
			if (toTarget != Vector3.zero)
			{
				RotateTowards(toTarget);
			}
		}
		else if (GetTeamIndex() == 0 && spawnPointIndex > 0)
		{
			// Only team 0 units at a numbered spawn point face its forward, and only while waiting
			// or once they have arrived in the next area.
			if (GetAIState() == AIController.State.Wait || (GetAIState() == AIController.State.MoveNextArea && bIsTargetReached))
			{
				SpawnPoint spawnPoint = GC.GetSpawnPoint(spawnPointIndex);
				RotateTowards(spawnPoint.transform.forward);
			}
		}
		CheckPosition(5);
	}

	public int index => Index;

	public ResCreature res_Creature => Res_Creature;

	/// <summary>
	/// Setting this also loads the creature resource and calls InitStats, which resets the stats
	/// and the root scale.
	/// </summary>
	public HeroInfo heroInfo
	{
		get
		{
			return Hero_Info;
		}
		set
		{
			Hero_Info = value;
			Res_Creature = Singleton<ResourceManager>.instance.GetResCreature(Hero_Info.heroIndex);
			InitStats();
		}
	}

	public int playerStartSlot => PlayerStartSlot;

	public virtual int area
	{
		get
		{
			return Area;
		}
		set
		{
			Area = value;
		}
	}

	public int spawnPointIndex => SpawnPointIndex;

	public int wave => Wave;

	public float shouldSpawnTime => ShouldSpawnTime;

	/// <summary>
	/// Length of the current clip with a 1 second floor; 1 when no clip is current.
	/// </summary>
	public float unitCoolTime
	{
		get
		{
			if (CurrentAnimState != null)
			{
				return Mathf.Max(CurrentAnimState.length, 1f);
			}
			return 1f;
		}
	}

	public float endTime_UnitCoolDown => EndTime_UnitCoolDown;

	public float endTime_Attack => EndTime_Attack;

	public GameObject model => Model;

	public CharacterController characterCtrl => CharacterCtrl;

	public AnimationState currentAnimState => CurrentAnimState;

	public UnitStat stat => Stat;

	/// <summary>
	/// While locked, assignments are ignored, except null, which also clears the lock. LockTarget
	/// therefore assigns before it sets the lock.
	/// </summary>
	public Unit unitTarget
	{
		get
		{
			return UnitTarget;
		}
		set
		{
			if (value == null)
			{
				bIsLockTarget = false;
			}
			if (!bIsLockTarget)
			{
				UnitTarget = value;
			}
		}
	}

	public bool isLockTarget => bIsLockTarget;

	public Vector3 destination
	{
		get
		{
			return Destination;
		}
		set
		{
			Destination = value;
		}
	}

	public bool isFindingPath => bIsFindingPath;

	public virtual bool isSummon => false;

	public virtual bool isFirend => false;

	public bool isSpawn => bIsSpawned;

	public bool isDied => bIsDied;

	public int iKillCount
	{
		get
		{
			return (int)encryptedfKillCount.value;
		}
		set
		{
			encryptedfKillCount.value = value;
		}
	}

	public bool isUsingSkill
	{
		get
		{
			if (!bIsUsingSkill)
			{
				return bDashing;
			}
			return true;
		}
	}

	public bool isUsingSkill_ExceptDash => bIsUsingSkill;

	/// <summary>
	/// Requires both the arrival flag and a 3D distance to Destination below 1 unit.
	/// </summary>
	public bool isTargetReached
	{
		get
		{
			if (bIsTargetReached)
			{
				return Vector3.Distance(GetFeetPosition(), Destination) < 1f;
			}
			return false;
		}
	}

	/// <summary>
	/// Setting a momentum starts a 0.2 second knock-back.
	/// </summary>
	public virtual Vector3 momentum
	{
		set
		{
			Momentum = value;
			EndTime_KnockBack = Time.time + KnockBackLength;
		}
	}

	public bool isKnockBacking => EndTime_KnockBack > Time.time;

	public float dashSpeed
	{
		get
		{
			// The base speed is scaled by the curve sampled at the progress from 0 to 1. Example:
			// 0.1 seconds into a 0.5 second dash the progress is 0.2.
			return DashSpeed * dashController.GetSample(dashCurveType, 1f - (EndTime_Dash - Time.time) / DashTimeLength);
		}
		set
		{
			DashSpeed = value;
		}
	}

	public bool isDashing => bDashing;

	/// <summary>
	/// Default completion: the unit stays put until a later MoveTo.
	/// </summary>
	public void DefaultDash_Callback(Unit ut)
	{
		canMove = false;
		canSearch = false;
	}

	public void DashEnd()
	{
		EndTime_Dash = 0f;
	}

	/// <summary>
	/// Units of weight 1000 or more are not moved; only the completion callback is replaced, and
	/// false is returned. Lighter units dash as in Dash.
	/// </summary>
	public bool DashEncounter(Unit utPuller, Vector3 vDest, float fTimeLength = 0f, DashController.eCurveType inDashCurveType = DashController.eCurveType.Basic, float InDashSpeed = 30f, delegate_Dash callback = null, delegate_UpdateDash process = null, string strAnim = null)
	{
		if (weight >= 1000f)
		{
			if (callback == null)
			{
				completedDash = DefaultDash_Callback;
			}
			else
			{
				completedDash = callback;
			}
			return false;
		}
		Dash(vDest, fTimeLength, inDashCurveType, InDashSpeed, callback, process, strAnim);
		return true;
	}

	/// <summary>
	/// Dashes toward vDest for fTimeLength seconds, or for distance divided by speed when no time
	/// is given. Example: 6 units at speed 30 take 0.2 seconds. A zero duration or speed completes
	/// at once through the callback or DashEnd without entering the dashing state. An infinite
	/// duration raises a diagnostic exception the first time; later such calls return silently.
	/// </summary>
	public void Dash(Vector3 vDest, float fTimeLength = 0f, DashController.eCurveType inDashCurveType = DashController.eCurveType.Basic, float InDashSpeed = 30f, delegate_Dash callback = null, delegate_UpdateDash process = null, string strAnim = null)
	{
		if (dashController == null)
		{
			dashController = GetComponent<DashController>();
		}
		dashCurveType = inDashCurveType;
		DashDestination = vDest;
		dashSpeed = InDashSpeed;
		float magnitude = (DashDestination - GetFeetPosition()).magnitude;
		if (fTimeLength > 0f)
		{
			DashTimeLength = fTimeLength;
		}
		else
		{
			DashTimeLength = magnitude / DashSpeed;
		}
		if (DashTimeLength == 0f || DashSpeed == 0f)
		{
			if (callback != null)
			{
				callback(this);
			}
			else
			{
				DashEnd();
			}
		}
		else
		{
			EndTime_Dash = Time.time + DashTimeLength;
			if (float.IsInfinity(EndTime_Dash) || float.IsInfinity(DashTimeLength) || DashSpeed == 0f)
			{
				if (bShowErrorMessage)
				{
					return;
				}
				bShowErrorMessage = true;
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.Append(" nannannan ");
				Utility.Game.sharedSB.Append(base.name);
				Utility.Game.sharedSB.Append(" Stack : ");
				Utility.Game.sharedSB.Append(StackTraceUtility.ExtractStackTrace());
				Utility.Game.sharedSB.Append(" | ");
				Utility.Game.sharedSB.Append(" DashDestination : ");
				Utility.Game.sharedSB.Append(DashDestination);
				Utility.Game.sharedSB.Append(" GetFeetPosition() : ");
				Utility.Game.sharedSB.Append(GetFeetPosition());
				Utility.Game.sharedSB.Append(" EndTime_Dash : ");
				Utility.Game.sharedSB.Append(EndTime_Dash);
				Utility.Game.sharedSB.Append(" DashTimeLength : ");
				Utility.Game.sharedSB.Append(DashTimeLength);
				Utility.Game.sharedSB.Append(" DashSpeed : ");
				Utility.Game.sharedSB.Append(DashSpeed);
				Utility.Game.sharedSB.Append(" Skill : ");
				if (CurrentSkill != null)
				{
					Utility.Game.sharedSB.Append(CurrentSkill.gameObject.name);
				}
				string text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
				throw new Exception(text);
			}
			bDashing = true;
			DashDirection = (DashDestination - GetFeetPosition()).normalized;
			if (callback == null)
			{
				completedDash = DefaultDash_Callback;
			}
			else
			{
				completedDash = callback;
			}
			processDash = process;
			if (!string.IsNullOrEmpty(strAnim))
			{
				PlayAnimation(strAnim, 1f, 0.1f, bIsLoop: true);
			}
			// canMove stays on so AIPath keeps running; UpdateMove applies the dash velocity
			// instead while bDashing is set.
			canMove = true;
		}
	}

	/// <summary>
	/// Ranged only when an action controller exists, its melee switch is off and it has range
	/// attack data; every other case counts as melee.
	/// </summary>
	public bool isMeleeType
	{
		get
		{
			if (acController != null && !acController.bMeleeSwitch && acController.RangeAttackData.Length > 0)
			{
				return false;
			}
			return true;
		}
	}

	public virtual bool isFakeMine => false;

	/// <summary>
	/// Unspawned, frozen-in-ice and ghost units cannot be controlled. The chance is the skill's
	/// rate minus this unit's resist to that kind, for example 0.6 - 0.2 = 0.4. Every registered
	/// handler is called even after one has claimed the effect; only if none claims it is the
	/// default SetCrowdControl applied.
	/// </summary>
	public virtual bool TryCrowdControl(Skill sk)
	{
		if (!isSpawn || isIceMan || isGhost)
		{
			return false;
		}
		float value = sk.GetSkillPropertyRate() - GetResistCrowdControl(sk.GetSkillProperty());
		if (Utility.Math.IsInRandom(value))
		{
			bool claimed = false;
			if (delegate_CrowdControl != null)
			{
				Delegate[] invocationList = delegate_CrowdControl.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					SetCrowdControl_Delegate setCrowdControl_Delegate = (SetCrowdControl_Delegate)invocationList[i];
					if (setCrowdControl_Delegate(this, sk, Time.time))
					{
						claimed = true;
					}
				}
			}
			if (claimed)
			{
				return true;
			}
			return SetCrowdControl(sk, Time.time);
		}
		return false;
	}

	/// <summary>
	/// The duration comes from the skill for the next step and is cut by the combined reduction
	/// rate of the buffers. Example: 2 seconds with a rate of 0.25 gives 1.5 seconds. The
	/// after-effect window is measured from the start without any reduction.
	/// </summary>
	public bool SetCrowdControl(Skill sk, float InStartTime)
	{
		CC_State = sk.GetSkillProperty();
		float skillPropertyTime = sk.GetSkillPropertyTime(CC_Count + 1);
		CC_EndTime = InStartTime + skillPropertyTime - skillPropertyTime * CrowdControlDecTimeRate();
		CC_EndTimeAfterEffect = InStartTime + sk.GetSkillPropertyAtterEffectTime();
		ChangeAIState(AIController.State.CrowdControl, bForceChange: true);
		CC_Count = Mathf.Min(CrowdControlMax, CC_Count + 1);
		if (CC_Count >= CrowdControlMax)
		{
			sk.PlayShakeCamera(ResSkill.eShakeType.Over2Step);
		}
		if (cceController == null)
		{
			cceController = GetComponent<CrowdControlEffectController>();
			cceController.SetOwner(this);
		}
		cceController.Play(CC_State, CC_EndTime, CC_EndTimeAfterEffect);
		return true;
	}

	/// <summary>
	/// Clamped to between 0 and 1, so stacked reductions can at most remove the whole duration.
	/// </summary>
	public float CrowdControlDecTimeRate()
	{
		float decRate = 0f;
		for (int i = 0; i < Buffer.Count; i++)
		{
			decRate += Buffer[i].GetSkillPropertyDecTimeRate(CC_State);
		}
		return Mathf.Clamp(decRate, 0f, 1f);
	}

	/// <summary>
	/// Applies a kind for a fixed 10 seconds without consulting a skill or playing the camera
	/// shake.
	/// </summary>
	public bool SetCrowdControl_Test(ECrowdControl InState, float InStartTime)
	{
		CC_State = InState;
		CC_EndTime = InStartTime + 10f;
		CC_EndTimeAfterEffect = InStartTime + 10f;
		ChangeAIState(AIController.State.CrowdControl, bForceChange: true);
		CC_Count = Mathf.Min(CrowdControlMax, CC_Count + 1);
		if (cceController == null)
		{
			cceController = GetComponent<CrowdControlEffectController>();
			cceController.SetOwner(this);
		}
		cceController.Play(CC_State, CC_EndTime, CC_EndTimeAfterEffect);
		return true;
	}

	/// <summary>
	/// Returns the current step only when the given kind is active; any other kind gives 0.
	/// </summary>
	public int GetCrowdControlStep(ECrowdControl InState)
	{
		if (CC_State != InState)
		{
			return 0;
		}
		return CC_Count;
	}

	public void ResetCrowdControl()
	{
		if (cceController != null)
		{
			cceController.Clear();
		}
		CC_State = ECrowdControl.None;
		CC_EndTime = 0f;
		CC_EndTimeAfterEffect = 0f;
		CC_Count = 0;
	}

	/// <summary>
	/// The main timer only resets to 0. The state and step are cleared when the after-effect window
	/// ends, so a new hit inside that window escalates to the next step.
	/// </summary>
	private void UpdateCrowdControl()
	{
		if (CC_EndTime > 0f && CC_EndTime < Time.time)
		{
			CC_EndTime = 0f;
		}
		if (CC_EndTimeAfterEffect > 0f && CC_EndTimeAfterEffect < Time.time)
		{
			CC_EndTimeAfterEffect = 0f;
			CC_Count = 0;
			CC_State = ECrowdControl.None;
		}
	}

	/// <summary>
	/// Caches the attack clip names, the Sprint flag and the clip lengths of the current model.
	/// Since each attack clip overwrites fAttackAnimTimeLength, the last one found in the order
	/// Attack, A, B, C sets it.
	/// </summary>
	private void SetAnimationInfo()
	{
		AttackAnimationNames.Clear();
		bHasSprintAnimation = false;
		UnitAnim = Model.GetComponent<Animation>();
		if (!(UnitAnim != null))
		{
			return;
		}
		if (UnitAnim["Attack"] != null)
		{
			fAttackAnimTimeLength = UnitAnim["Attack"].length + 0.2f;
			AttackAnimationNames.Add("Attack");
		}
		if (UnitAnim["Attack_A"] != null)
		{
			fAttackAnimTimeLength = UnitAnim["Attack_A"].length + 0.2f;
			AttackAnimationNames.Add("Attack_A");
		}
		if (UnitAnim["Attack_B"] != null)
		{
			fAttackAnimTimeLength = UnitAnim["Attack_B"].length + 0.2f;
			AttackAnimationNames.Add("Attack_B");
		}
		if (UnitAnim["Attack_C"] != null)
		{
			fAttackAnimTimeLength = UnitAnim["Attack_C"].length + 0.2f;
			AttackAnimationNames.Add("Attack_C");
		}
		if (UnitAnim["Heal"] != null)
		{
			fHealAnimTimeLength = UnitAnim["Heal"].length + 0.2f;
		}
		if (UnitAnim["Sprint"] != null)
		{
			bHasSprintAnimation = true;
		}
	}

	/// <summary>
	/// True only after ChangeModel has attached a model from a resource other than the hero's own.
	/// </summary>
	public bool isChangedModel
	{
		get
		{
			if (SavedResIndex == 0)
			{
				return false;
			}
			return res_Creature.Index != SavedResIndex;
		}
	}

	/// <summary>
	/// Swaps the visible model for creature iResIndex, or back to the hero's own model when
	/// iResIndex is 0 or the own index. The old mesh and material go back to the pool they came
	/// from, and iReturnResIndex receives the replaced resource's index. Requesting the model
	/// already attached changes nothing.
	/// </summary>
	public void ChangeModel(Unit Operator, int iResIndex, out int iReturnResIndex, Skill sk = null)
	{
		if (SavedResIndex == iResIndex)
		{
			iReturnResIndex = iResIndex;
			return;
		}
		if (acController != null)
		{
			acController.SetActiveShadow(false);
			acController.ReturnEffectToPool();
			acController.enabled = false;
		}
		DetachEffect();
		if (daController != null)
		{
			daController.Clear();
		}
		ResCreature replacedResCreature = null;
		ResCreature newResCreature = null;
		if (res_Creature.Index == iResIndex || iResIndex == 0)
		{
			replacedResCreature = Singleton<ResourceManager>.instance.GetResCreature(SavedResIndex);
			newResCreature = res_Creature;
		}
		else
		{
			replacedResCreature = res_Creature;
			newResCreature = Singleton<ResourceManager>.instance.GetResCreature(iResIndex);
		}
		if (Model != null)
		{
			Singleton<ResourceManager>.instance.ReturnMesh(replacedResCreature, Model);
		}
		if (Mtrl != null)
		{
			Singleton<ResourceManager>.instance.ReturnMtrl(replacedResCreature, Mtrl);
		}
		Singleton<ResourceManager>.instance.Create3DModel(newResCreature, out Model, out Mtrl, bBundle: true);
		SavedResIndex = newResCreature.Index;
		// Setting the parent keeps the world transform, so the local values of the new instance
		// are captured first and written back afterwards.
		Vector3 localScale = Model.transform.localScale;
		Vector3 localPosition = Model.transform.localPosition;
		Quaternion localRotation = Model.transform.localRotation;
		Model.transform.parent = base.transform;
		Model.transform.localScale = localScale;
		Model.transform.localPosition = localPosition;
		Model.transform.localRotation = localRotation;
		if (Mtrl != null)
		{
			Mtrl.SetColor(ShaderPropertyString._ConstellationColor, res_Creature.color);
			Mtrl.SetColor(ShaderPropertyString._Color, GC.characterLightColor);
			Mtrl.SetFloat(ShaderPropertyString._Amount, GC.characterLightIntensity);
			ResourceManager.SetMaterial(Model, Mtrl);
		}
		SetAnimationInfo();
		daController = Model.GetComponent<DamageAnimationController>();
		if (daController != null)
		{
			daController.SetOwner(this, GC.characterLightIntensity);
		}
		tr_Root = Model.transform;
		tr_Spine1 = Model.transform.FindChild(StringKeys.BonePath_Spine1);
		tr_Bip001 = Model.transform.FindChild(StringKeys.BonePath_Bip001);
		// Rebuilds the shader variants for the new material, but unlike InitShaderType it keeps
		// the current shaderType so an active Hidden or Outline state carries over.
		if (Mtrl != null)
		{
			dictShaders.Clear();
			string name = Mtrl.shader.name;
			dictShaders.Add(1, Shader.Find(name));
			Shader shader = Shader.Find(Utility.Game.AppendString(name, "_Outline"));
			if (shader != null)
			{
				dictShaders.Add(3, shader);
			}
			name = Utility.Game.AppendString(name, "_Hidden");
			shader = Shader.Find(name);
			if (shader != null)
			{
				dictShaders.Add(5, shader);
			}
			shader = Shader.Find(Utility.Game.AppendString(name, "_Outline"));
			if (shader != null)
			{
				dictShaders.Add(7, shader);
			}
		}
		if (dictShaders.ContainsKey(shaderType) && Mtrl != null)
		{
			Mtrl.shader = dictShaders[shaderType];
		}
		SetCollider();
		AttachActionController();
		if ((bool)acController)
		{
			acController.enabled = true;
			acController.CachedEffect();
			acController.SetActiveShadow(true);
		}
		iReturnResIndex = replacedResCreature.Index;
		if (delegate_ChangeModel != null)
		{
			delegate_ChangeModel(this, Operator, sk);
		}
	}

	/// <summary>
	/// First-time model setup from res_Creature. Only the local scale is restored after parenting,
	/// and the shader state starts over at Normal.
	/// </summary>
	public void AttachModel()
	{
		Singleton<ResourceManager>.instance.Create3DModel(res_Creature, out Model, out Mtrl, bBundle: true);
		Vector3 localScale = Model.transform.localScale;
		Model.transform.parent = base.transform;
		Model.transform.localScale = localScale;
		if (Mtrl != null)
		{
			Mtrl.SetColor(ShaderPropertyString._ConstellationColor, res_Creature.color);
			Mtrl.SetColor(ShaderPropertyString._Color, GC.characterLightColor);
			Mtrl.SetFloat(ShaderPropertyString._Amount, GC.characterLightIntensity);
			ResourceManager.SetMaterial(Model, Mtrl);
		}
		SetAnimationInfo();
		daController = Model.GetComponent<DamageAnimationController>();
		if (daController != null)
		{
			daController.SetOwner(this, GC.characterLightIntensity);
		}
		tr_Root = Model.transform;
		tr_Spine1 = Model.transform.FindChild(StringKeys.BonePath_Spine1);
		tr_Bip001 = Model.transform.FindChild(StringKeys.BonePath_Bip001);
		InitShaderType();
	}

	/// <summary>
	/// Fills the variant table from the material's shader name. Outline, Hidden and
	/// Hidden-with-Outline are added only when a shader with the suffixed name exists; the last one
	/// looks up the name with both suffixes appended.
	/// </summary>
	protected virtual void InitShaderType()
	{
		shaderType = 1;
		prevShaderType = 1;
		if (Mtrl != null)
		{
			dictShaders.Clear();
			string name = Mtrl.shader.name;
			dictShaders.Add(1, Shader.Find(name));
			Shader shader = Shader.Find(Utility.Game.AppendString(name, "_Outline"));
			if (shader != null)
			{
				dictShaders.Add(3, shader);
			}
			name = Utility.Game.AppendString(name, "_Hidden");
			shader = Shader.Find(name);
			if (shader != null)
			{
				dictShaders.Add(5, shader);
			}
			shader = Shader.Find(Utility.Game.AppendString(name, "_Outline"));
			if (shader != null)
			{
				dictShaders.Add(7, shader);
			}
		}
	}

	/// <summary>
	/// Example: Normal (1) with Hidden added gives 5, which selects the Hidden variant.
	/// </summary>
	public void AddShaderType(ShaderType st)
	{
		shaderType |= (int)st;
		UpdateShaderType();
	}

	/// <summary>
	/// Hidden is not removed while the hidden time still runs; UpdateEffect removes it after the
	/// time ends.
	/// </summary>
	public void RemoveShaderType(ShaderType st)
	{
		if (st != ShaderType.Hidden || !isHidden)
		{
			shaderType &= ~(int)st;
			UpdateShaderType();
		}
	}

	/// <summary>
	/// If no variant exists for the new combination, the material keeps its shader but
	/// prevShaderType still records the new value.
	/// </summary>
	private void UpdateShaderType()
	{
		if (shaderType != prevShaderType && !(Mtrl == null))
		{
			if (dictShaders.ContainsKey(shaderType) && Mtrl != null)
			{
				Mtrl.shader = dictShaders[shaderType];
			}
			prevShaderType = shaderType;
		}
	}

	/// <summary>
	/// Adds the AI component to this object and binds it to this unit. Many methods call
	/// aiController, so this must run during Create.
	/// </summary>
	public virtual void AttachAIController(Type aiType = null)
	{
		if (aiType == null)
		{
			aiType = typeof(AIController);
		}
		aiController = (thisGameObject.AddComponent(aiType) as AIController);
		aiController.SetOwner(this);
	}

	protected void AttachActionController()
	{
		acController = Model.GetComponent<ActionController>();
		if (acController == null)
		{
			acController = Model.AddComponent<ActionController>();
		}
		else
		{
			acController.Init(this);
		}
	}

	/// <summary>
	/// Bone position for a range skill event by index, or the body centre when that entry does not
	/// exist.
	/// </summary>
	public Vector3 GetSkillEventBoneLocation(int index = 0)
	{
		if (acController != null && acController.RangeSkillData != null && acController.RangeSkillData.Length > index && acController.RangeSkillData[index] != null)
		{
			return acController.RangeSkillData[index].position;
		}
		return GetCenterPosition();
	}

	public virtual Unit GetOwner()
	{
		return null;
	}

	public Material GetMaterial()
	{
		return Mtrl;
	}

	/// <summary>
	/// Spawn(false) takes the unit out of play: it hides the HUD, leaves the current area, strips
	/// every buffer, ends the skill and the repeat animation, stops all movement, clears crowd
	/// control and returns effects. It also sets bIsDied, so dead checks treat an unspawned unit as
	/// dead.
	/// </summary>
	public virtual void Spawn(bool b = true)
	{
		bIsSpawned = b;
		if (thisGameObject.activeSelf != b)
		{
			thisGameObject.SetActive(b);
		}
		if (bIsSpawned)
		{
			PostSpawn();
		}
		SetActive_Skills(bIsSpawned);
		PlayIdle();
		if (!bIsSpawned)
		{
			Singleton<UnitInfoHUDManager>.instance.DeActive(this);
			if (acController != null)
			{
				acController.SetActiveShadow(false);
			}
			GC.RemoveCurrentAreaUnit(this);
			RemoveAllBuffer();
			fSpawnedTime = 0f;
			unitTarget = null;
			bIsDied = true;
			SkillEnd();
			EndRepeatAnimation();
			canMove = false;
			canSearch = false;
			bDashing = false;
			ResetCrowdControl();
			if (acController != null)
			{
				acController.ReturnEffectToPool();
				acController.enabled = false;
			}
			DetachEffect();
		}
	}

	/// <summary>
	/// Turns off every effect under the model immediately.
	/// </summary>
	protected void DetachEffect()
	{
		if (!(Model != null))
		{
			return;
		}
		Effect[] componentsInChildren = Model.GetComponentsInChildren<Effect>();
		if (componentsInChildren != null)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].TurnOffEffect(0f, false);
			}
		}
	}

	/// <summary>
	/// On enable, each skill object is switched off first if it is active, so that its activation
	/// runs again every time. On disable, only skills flagged for immediate disable are disabled.
	/// </summary>
	protected virtual void SetActive_Skills(bool b)
	{
		if (!b)
		{
			for (int i = 0; i < Skills.Count; i++)
			{
				if (Skills[i].isImmediateDisable)
				{
					Skills[i].DisableSkill();
				}
			}
			return;
		}
		for (int j = 0; j < Skills.Count; j++)
		{
			if (Skills[j].gameObject.activeSelf)
			{
				Skills[j].gameObject.SetActive(value: false);
			}
			Skills[j].gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Resets the spawn and regen clocks, re-enables the controllers, clears the death state, shows
	/// the HUD, runs spawn listeners and resets both scale layers.
	/// </summary>
	public virtual void PostSpawn()
	{
		fSpawnedTime = Time.time;
		fRegenTime = Time.time;
		if ((bool)acController)
		{
			acController.enabled = true;
			acController.CachedEffect();
			acController.SetActiveShadow(true);
		}
		if ((bool)daController)
		{
			daController.enabled = true;
		}
		bIsDied = false;
		DiedTime = 0f;
		thisGameObject.SetActive(value: true);
		Singleton<UnitInfoHUDManager>.instance.Active(this);
		if (delegate_Spawn != null)
		{
			delegate_Spawn(this);
		}
		ResetScale();
		TMS_ResetScale();
	}

	/// <summary>
	/// Works only during BattleBegin and while the unit is not sealed. HP is set to the given
	/// fraction of max HP, and the unit is placed beside Caller, or beside itself when there is no
	/// caller.
	/// </summary>
	public virtual void Revive(float HPRate = 1f, Unit Caller = null)
	{
		if (GC.battleState != GameController.BattleState.BattleBegin || isSeal)
		{
			return;
		}
		bIsSpawned = true;
		bIsDied = false;
		DiedTime = 0f;
		CurrentSkill = null;
		SetHP((double)GetMaxHP() * (double)HPRate);
		thisGameObject.SetActive(value: true);
		PlayIdle();
		MoveStop();
		ChangeAIState(AIController.State.FindTarget);
		PostSpawn();
		SetPosition(GetSpawnPosition((!(Caller != null)) ? this : Caller));
		SetActive_Skills(b: true);
	}

	/// <summary>
	/// The spot 0.5 units to the caller's right, snapped to a free node within 10 units.
	/// </summary>
	protected Vector3 GetSpawnPosition(Unit Caller)
	{
		Vector3 spawnPosition = Caller.GetFeetPosition() + Caller.tr.right * 0.5f;
		Vector3 vDest = Vector3.zero;
		float fCheckRadius = 10f;
		if (Caller.GetNearestPositionTarget(spawnPosition, ref vDest, fCheckRadius, bNearTarget: true, bIgnoreAngle: true))
		{
			spawnPosition = vDest;
		}
		else
		{
			spawnPosition = Caller.GetFeetPosition() + Caller.tr.right * 0.5f;
		}
		return spawnPosition;
	}

	public void LockTarget(Unit ut)
	{
		unitTarget = ut;
		bIsLockTarget = true;
	}

	public void UnLockTarget()
	{
		bIsLockTarget = false;
	}

	/// <summary>
	/// Copies the shape and step settings from the model's controller onto this object's controller
	/// and makes it the AIPath controller. Both objects need a CharacterController.
	/// </summary>
	protected void SetCollider()
	{
		CharacterCtrl = GetComponent<CharacterController>();
		CharacterController modelController = Model.GetComponent<CharacterController>();
		CharacterCtrl.center = modelController.center;
		CharacterCtrl.height = modelController.height;
		CharacterCtrl.radius = modelController.radius;
		CharacterCtrl.slopeLimit = modelController.slopeLimit;
		CharacterCtrl.stepOffset = modelController.stepOffset;
		SavedStepOffset = CharacterCtrl.stepOffset;
		controller = CharacterCtrl;
	}

	/// <summary>
	/// Order matters: heroInfo loads the resource and stats before the model is attached,
	/// SetCollider needs the model, and the AI controller is added before the object is
	/// deactivated. The unit stays inactive until Spawn.
	/// </summary>
	public virtual bool Create(GameController InGC, HeroInfo hInfo, int iTeam, SpawnData sd)
	{
		thisGameObject = base.gameObject;
		GC = InGC;
		Index = GC.CurrentUnitIndex++;
		heroInfo = hInfo;
		AttachModel();
		SetCollider();
		AttachActionController();
		AttachAIController();
		if (thisGameObject.activeSelf)
		{
			thisGameObject.SetActive(value: false);
			DetachEffect();
		}
		TeamIndex = iTeam;
		ChangeSpawnPoint(sd);
		InitSkills();
		iBlockEternallyBuff = 0;
		return true;
	}

	/// <summary>
	/// Places the unit on the spawn point from the data and copies its slot, index, area, spawn
	/// time and wave.
	/// </summary>
	public void ChangeSpawnPoint(SpawnData sd)
	{
		spawnData = sd;
		SpawnPoint spawnPoint = GC.GetSpawnPoint(spawnData.SpawnPointIndex);
		base.transform.position = spawnPoint.transform.position;
		base.transform.rotation = spawnPoint.transform.rotation;
		PlayerStartSlot = spawnPoint.SlotIndex;
		SpawnPointIndex = spawnPoint.Index;
		Area = spawnData.AreaIndex;
		ShouldSpawnTime = spawnData.SpawnTime;
		Wave = spawnData.Wave;
	}

	private void InitStats()
	{
		// Stores the same UnitStat reference, not a copy.
		OriStat = Stat;
		Stat.SetStats(heroInfo, heroInfo.SlotNum);
		base.transform.localScale = Vector3.one * stat.Scale;
		// Example: scale 1.25 gives an animation speed of 0.8.
		animationSpeed = 1f / stat.Scale;
		fModelScale = stat.Scale;
	}

	/// <summary>
	/// Blends the root scale from the old to the new value over 0.5 seconds. The lerp runs from new
	/// to old by the remaining fraction, so 0.1 seconds in it is 80% old and 20% new.
	/// </summary>
	private IEnumerator BlendScale()
	{
		float fTimeLength = BlendScaleLength;
		float fEndTimeScale = Time.time + fTimeLength;
		while (true)
		{
			yield return null;
			if (fEndTimeScale < Time.time)
			{
				break;
			}
			base.transform.localScale = Vector3.Lerp(vNewScale, vOldScale, (fEndTimeScale - Time.time) / fTimeLength);
		}
		base.transform.localScale = vNewScale;
		UpdateStepOffset();
	}

	/// <summary>
	/// Snaps straight back to the stat scale and ends any blend target.
	/// </summary>
	public void ResetScale()
	{
		fModelScale = stat.Scale;
		vOldScale = vNewScale = base.transform.localScale = Vector3.one * stat.Scale;
		UpdateStepOffset();
	}

	/// <summary>
	/// Scales the saved step offset by the extra model scale and caps it at the controller height.
	/// Example: 0.3 with fModelScale 2 at stat scale 1 gives 0.6.
	/// </summary>
	private void UpdateStepOffset()
	{
		CharacterController characterController = GetComponent<CharacterController>();
		CharacterController modelController = null;
		float stepOffset = 0.4f;
		if (characterController != null)
		{
			stepOffset = Mathf.Min(characterController.height, SavedStepOffset * (fModelScale / stat.Scale));
			characterController.stepOffset = stepOffset;
		}
		if (Model != null)
		{
			modelController = Model.GetComponent<CharacterController>();
			if (modelController != null)
			{
				stepOffset = Mathf.Min(modelController.height, SavedStepOffset * (fModelScale / stat.Scale));
				modelController.stepOffset = stepOffset;
			}
		}
	}

	/// <summary>
	/// Multiplies the current target scale, for example 1 to 2 with f = 2. The change blends in
	/// when the object is active and is set at once when it is not.
	/// </summary>
	public void TransformScale(float f)
	{
		fModelScale *= f;
		vOldScale = base.transform.localScale;
		vNewScale = Vector3.one * fModelScale;
		if (thisGameObject.activeSelf)
		{
			IEnumerator enumerator = BlendScale();
			StopCoroutine(enumerator);
			StartCoroutine(enumerator);
		}
		else
		{
			base.transform.localScale = vNewScale;
		}
		UpdateStepOffset();
	}

	/// <summary>
	/// Same blend as BlendScale, applied to the model child instead of the root.
	/// </summary>
	private IEnumerator TMS_BlendScale()
	{
		float fTimeLength = TMS_BlendScaleLength;
		float fEndTimeScale = Time.time + fTimeLength;
		while (true)
		{
			yield return null;
			if (fEndTimeScale < Time.time)
			{
				break;
			}
			Model.transform.localScale = Vector3.Lerp(TMS_vNewScale, TMS_vOldScale, (fEndTimeScale - Time.time) / fTimeLength);
		}
		Model.transform.localScale = TMS_vNewScale;
	}

	public void TMS_ResetScale()
	{
		TMS_fModelScale = 1f;
		TMS_vOldScale = (TMS_vNewScale = Vector3.one);
		if (Model != null)
		{
			Model.transform.localScale = TMS_vNewScale;
		}
	}

	/// <summary>
	/// Multiplicative scale of the model child only. It leaves the controller and step offset
	/// alone, and does nothing without a model.
	/// </summary>
	public void TransformModelScale(float f)
	{
		if (!(Model == null))
		{
			TMS_fModelScale *= f;
			TMS_vOldScale = Model.transform.localScale;
			TMS_vNewScale = Vector3.one * TMS_fModelScale;
			if (thisGameObject.activeSelf)
			{
				IEnumerator enumerator = TMS_BlendScale();
				StopCoroutine(enumerator);
				StartCoroutine(enumerator);
			}
			else
			{
				Model.transform.localScale = TMS_vNewScale;
			}
		}
	}

	/// <summary>
	/// Replaces the live stats. OriStat keeps the previous object, which is what IncreaseLevel
	/// updates.
	/// </summary>
	public void ChangeStats(UnitStat InStat)
	{
		Stat = InStat;
		animationSpeed = 1f / stat.Scale;
	}

	/// <summary>
	/// Updates the level stats on OriStat. A dead unit stays at 0 HP and an unspawned one only
	/// receives the stat change; a living one is healed to full and plays the level-up effect and
	/// sound.
	/// </summary>
	public void IncreaseLevel(int iNewLevel)
	{
		heroInfo.level = iNewLevel;
		OriStat.UpdateStat(heroInfo);
		if (bIsDied)
		{
			SetHP(0.0);
			return;
		}
		if (!bIsSpawned)
		{
			return;
		}
		Singleton<UnitInfoHUDManager>.instance.Active(this);
		SetHP(GetMaxHP());
		Effect effect = Singleton<EffectPool>.instance.GetEffect(9, base.gameObject, true, true, true);
		effect.PlayEffect(GetFeetPosition());
		Singleton<SoundManager>.instance.Active(thisGameObject, SoundKeys.sound_combat_levelup);
	}

	/// <summary>
	/// Plays the drop effects only on the first death and then clears the list, so they never play
	/// twice.
	/// </summary>
	protected void DeadItemDrop()
	{
		if (iDiedCount != 1 || heroInfo.ListDeadDropEff == null)
		{
			return;
		}
		for (int i = 0; i < heroInfo.ListDeadDropEff.Count; i++)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(heroInfo.ListDeadDropEff[i]);
			effect.PlayEffect(GetFeetPosition());
		}
		heroInfo.ListDeadDropEff.Clear();
	}

	/// <summary>
	/// Creates one GameObject per skill and adds the component whose class name is stored in the
	/// resource, in the order Ultimate, Race, Leader, Hero skills, then normal skills. The leader
	/// skill is created only for the party leader, and only when its level and index are positive.
	/// Ultimate and leader skills run on auto AI for the enemy team and in auto-play mode.
	/// </summary>
	protected virtual void InitSkills()
	{
		int skillIndex = res_Creature.UltimateSkill;
		int skillLevel;
		if (skillIndex > 0)
		{
			UpdateDeathKnightSkillIndex(ref skillIndex);
			ResSkill resUltimateSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
			GameObject ultimateSkillObject = new GameObject(Utility.Game.AppendString(Skill.name, resUltimateSkill.Index.ToString()));
			UltimateSkill = (ultimateSkillObject.AddComponent(Type.GetType(resUltimateSkill.ClassName)) as Skill);
			skillLevel = heroInfo.GetSkillLevel(skillIndex);
			UltimateSkill.Init(resUltimateSkill, Skill.ESkillType.Ultimate, res_Creature.UltimateSkill_Anim, this, GC, skillLevel);
			Skills.Add(UltimateSkill);
			if (GetTeamIndex() != 0 || Utility.Game.IsAutoPlayMode(SceneController.Mode) || isFirend)
			{
				UltimateSkill.SetAutoAI(b: true);
			}
		}
		skillIndex = res_Creature.RaceSkill;
		if (skillIndex > 0)
		{
			UpdateDeathKnightSkillIndex(ref skillIndex);
			ResSkill resRaceSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
			GameObject raceSkillObject = new GameObject(Utility.Game.AppendString(Skill.name, resRaceSkill.Index.ToString()));
			RaceSkill = (raceSkillObject.AddComponent(Type.GetType(resRaceSkill.ClassName)) as Skill);
			skillLevel = heroInfo.GetSkillLevel(skillIndex);
			RaceSkill.Init(resRaceSkill, Skill.ESkillType.Race, res_Creature.RaceSkill_Anim, this, GC, skillLevel);
			Skills.Add(RaceSkill);
			RaceSkill.SetAutoAI(b: true);
		}
		skillIndex = res_Creature.LeaderSkill;
		skillLevel = heroInfo.GetSkillLevel(skillIndex);
		bool isPartyLeader = false;
		if (GetTeamIndex() == 0)
		{
			isPartyLeader = Singleton<AccountInfo>.instance.PartyManager.IsLeaderHeroInParty(heroInfo.uid);
		}
		else
		{
			HeroInfoMe enemyParty = Singleton<AccountInfo>.instance.EnemyParty;
			isPartyLeader = (enemyParty.lLeaderHeroSeq == heroInfo.uid);
		}
		if (isPartyLeader && skillLevel > 0 && skillIndex > 0)
		{
			UpdateDeathKnightSkillIndex(ref skillIndex);
			ResSkill resLeaderSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
			GameObject leaderSkillObject = new GameObject(Utility.Game.AppendString(Skill.name, resLeaderSkill.Index.ToString()));
			LeaderSkill = (leaderSkillObject.AddComponent(Type.GetType(resLeaderSkill.ClassName)) as Skill);
			LeaderSkill.Init(resLeaderSkill, Skill.ESkillType.Leader, res_Creature.LeaderSkill_Anim, this, GC, skillLevel);
			Skills.Add(LeaderSkill);
			if (GetTeamIndex() != 0 || Utility.Game.IsAutoPlayMode(SceneController.Mode))
			{
				LeaderSkill.SetAutoAI(b: true);
			}
		}
		for (int i = 0; i < ResCreature.HeroSkillNum; i++)
		{
			skillIndex = res_Creature.GetHeroSkill(i);
			skillLevel = heroInfo.GetSkillLevel(skillIndex);
			if (skillLevel > 0 && skillIndex > 0)
			{
				UpdateDeathKnightSkillIndex(ref skillIndex);
				ResSkill resHeroSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
				GameObject heroSkillObject = new GameObject(Utility.Game.AppendString(Skill.name, resHeroSkill.Index.ToString()));
				HeroSkill = (heroSkillObject.AddComponent(Type.GetType(resHeroSkill.ClassName)) as Skill);
				HeroSkill.Init(resHeroSkill, Skill.ESkillType.Hero, res_Creature.HeroSkill_Anim, this, GC, skillLevel);
				Skills.Add(HeroSkill);
				HeroSkill.SetAutoAI(b: true);
			}
		}
		for (int j = 0; j < ResCreature.SkillNum; j++)
		{
			skillIndex = res_Creature.GetSkill(j);
			skillLevel = heroInfo.GetSkillLevel(skillIndex);
			if (skillLevel > 0 && skillIndex > 0)
			{
				UpdateDeathKnightSkillIndex(ref skillIndex);
				ResSkill resNormalSkill = Singleton<ResourceManager>.instance.GetResSkill(skillIndex);
				GameObject normalSkillObject = new GameObject(Utility.Game.AppendString(Skill.name, resNormalSkill.Index.ToString()));
				Skill skill = normalSkillObject.AddComponent(Type.GetType(resNormalSkill.ClassName)) as Skill;
				skill.Init(resNormalSkill, Skill.ESkillType.Normal, res_Creature.SkillAnims[j], this, GC, skillLevel);
				Skills.Add(skill);
				skill.SetAutoAI(b: true);
			}
		}
	}

	/// <summary>
	/// With a positive DeathKnightLevel the index may be replaced by the variant that UnitStat
	/// returns for that level.
	/// </summary>
	private void UpdateDeathKnightSkillIndex(ref int iOriSkillIndex)
	{
		if (heroInfo.DeathKnightLevel > 0)
		{
			int unitDeathKnightSkillIndex = UnitStat.GetUnitDeathKnightSkillIndex(Res_Creature, iOriSkillIndex, heroInfo.DeathKnightLevel);
			if (unitDeathKnightSkillIndex != iOriSkillIndex)
			{
				iOriSkillIndex = unitDeathKnightSkillIndex;
			}
		}
	}

	public bool isRepeatAnim => bRepeatAnim;

	/// <summary>
	/// Puts the repeated clip back to its start at normal speed.
	/// </summary>
	public virtual void EndRepeatAnimation()
	{
		bRepeatAnim = false;
		if (RepeatAnim != null)
		{
			RepeatAnim.time = 0f;
			RepeatAnim.speed = 1f;
			RepeatAnim = null;
		}
	}

	/// <summary>
	/// Freezes the clip and lets UpdateRepeatAnimation step its time by hand between the start and
	/// end times. CurrentAnimState is cleared so the normal speed logic leaves it alone.
	/// </summary>
	public void RepeatAnimation(string szAnim, float fAnimStartTime, float fAnimEndTime, float fAnimScale = 1f)
	{
		if (!(UnitAnim == null) && !isDied)
		{
			RepeatAnim = UnitAnim[szAnim];
			RepeatAnim.time = fAnimStartTime;
			RepeatAnim.speed = 0f;
			UnitAnim.CrossFade(szAnim, 0.2f);
			CurrentAnimState = null;
			fRepeatStartTime = fAnimStartTime;
			fRepeatEndTime = fAnimEndTime;
			fRepeatScale = fAnimScale;
			bRepeatAnim = true;
		}
	}

	/// <summary>
	/// Ping-pong between the two times. Example: start 0.5, end 1.0, scale 1; time rises at real
	/// speed, is clamped at 1.0, then falls back to 0.5 and turns again.
	/// </summary>
	private void UpdateRepeatAnimation()
	{
		if (!(RepeatAnim == null))
		{
			float animTime = RepeatAnim.time;
			animTime += Time.deltaTime * fRepeatTimeFactor * fRepeatScale;
			if (animTime > fRepeatEndTime)
			{
				animTime = fRepeatEndTime;
				fRepeatTimeFactor *= -1f;
			}
			else if (animTime < fRepeatStartTime)
			{
				animTime = fRepeatStartTime;
				fRepeatTimeFactor *= -1f;
			}
			RepeatAnim.time = animTime;
		}
	}

	/// <summary>
	/// Idle, Run and LobbyIdle stop animating off-screen; every other clip keeps animating so its
	/// events still fire.
	/// </summary>
	private void SetAnimationCullType(string szAnim)
	{
		if (szAnim == "Idle" || szAnim == "Run" || szAnim == "LobbyIdle")
		{
			UnitAnim.cullingType = AnimationCullingType.BasedOnRenderers;
		}
		else
		{
			UnitAnim.cullingType = AnimationCullingType.AlwaysAnimate;
		}
	}

	protected virtual void AnimEnd()
	{
		if (!isDied)
		{
			PlayIdle();
		}
	}

	/// <summary>
	/// Unlike PlayAnimation it ignores pause and death.
	/// </summary>
	public void ForcePlayAnimation(string szAnim, bool bIsLoop = false)
	{
		if (!(UnitAnim == null) && !(UnitAnim[szAnim] == null))
		{
			SetAnimationCullType(szAnim);
			UnitAnim.CrossFade(szAnim, 0.2f);
			CurrentAnimState = UnitAnim[szAnim];
			if (CurrentAnimState != null)
			{
				CurrentAnimState.wrapMode = ((!bIsLoop) ? WrapMode.Once : WrapMode.Loop);
			}
		}
	}

	/// <summary>
	/// Refuses while paused or dead. A looping clip that is already current is not restarted when
	/// the component's own wrapMode is Loop. Attack and Heal clips, or a non-positive fade, start
	/// at once without a cross-fade.
	/// </summary>
	public bool PlayAnimation(string szAnim, float fTargetWeight = 1f, float fFadeLength = 0.2f, bool bIsLoop = false)
	{
		if (UnitAnim == null || PauseState == EPauseState.Pause || isDied)
		{
			return false;
		}
		if (bIsLoop && UnitAnim.wrapMode == WrapMode.Loop && CurrentAnimState != null && string.Equals(CurrentAnimState.name, szAnim))
		{
			return false;
		}
		SetAnimationCullType(szAnim);
		if (IsAttackAnimation(szAnim) || string.Equals(szAnim, "Heal") || fFadeLength <= 0f)
		{
			UnitAnim.Play(szAnim);
		}
		else
		{
			UnitAnim.CrossFade(szAnim, fFadeLength);
		}
		CurrentAnimState = UnitAnim[szAnim];
		if (CurrentAnimState != null)
		{
			CurrentAnimState.wrapMode = ((!bIsLoop) ? WrapMode.Once : WrapMode.Loop);
		}
		return true;
	}

	public void PlayIdle()
	{
		if (!bDashing)
		{
			PlayAnimation("Idle", 1f, 0.2f, bIsLoop: true);
		}
	}

	/// <summary>
	/// Outside a repeat animation, it rescales Run and Sprint to the actual forward speed, switches
	/// between them at the sprint threshold, ends one-shot clips by returning to idle, and speeds
	/// up attack and heal clips to fit the attack interval.
	/// </summary>
	protected void UpdateAnimation()
	{
		if (bRepeatAnim)
		{
			UpdateRepeatAnimation();
			return;
		}
		if (CurrentAnimState == null || PauseState == EPauseState.Pause || UnitAnim == null)
		{
			return;
		}
		Vector3 velocity;
		if (canMove)
		{
			velocity = controller.velocity;
			Vector3 localVelocity = tr.InverseTransformDirection(velocity);
			if (string.Equals(CurrentAnimState.name, "Run"))
			{
				if (localVelocity.z >= MinSprintSpeed && bHasSprintAnimation)
				{
					PlayRunAnimation();
				}
				else
				{
					// Example: a local forward speed of 2 gives 2 / 2.5 = 0.8; the floor of 0.1
					// keeps a slowed unit visibly moving.
					float runSpeedScale = Mathf.Max(0.1f, localVelocity.z / MaxSpeed);
					CurrentAnimState.speed = runSpeedScale * animationSpeed;
				}
			}
			else if (string.Equals(CurrentAnimState.name, "Sprint"))
			{
				if (localVelocity.z < MinSprintSpeed)
				{
					PlayRunAnimation();
				}
				else
				{
					float sprintSpeedScale = Mathf.Max(0.3f, localVelocity.z / MaxSprintSpeed);
					CurrentAnimState.speed = sprintSpeedScale * animationSpeed;
				}
			}
		}
		else
		{
			velocity = Vector3.zero;
		}
		if (CurrentAnimState.wrapMode == WrapMode.Loop)
		{
			return;
		}
		if (CurrentAnimState.wrapMode == WrapMode.Once && !UnitAnim.isPlaying)
		{
			AnimEnd();
		}
		else if (IsAttackAnimation(CurrentAnimState.name))
		{
			if (bPauseAttackAnim)
			{
				CurrentAnimState.speed = 0f;
			}
			else
			{
				AnimationState currentAnimState = CurrentAnimState;
				float attackSpeed = CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed(this);
				if (currentAnimState != null)
				{
					// The value from GetAttackSpeed is an interval. When it is shorter than the
					// clip, the clip is sped up to fit: a 1.2 second clip with a 0.8 second
					// interval plays at 1.5.
					if (attackSpeed < fAttackAnimTimeLength)
					{
						attackSpeed = fAttackAnimTimeLength / attackSpeed;
					}
					else
					{
						attackSpeed = 1f;
					}
					CurrentAnimState.speed = attackSpeed;
				}
			}
		}
		else if (string.Equals(CurrentAnimState.name, "Heal"))
		{
			AnimationState animationState = UnitAnim["Heal"];
			float healAttackSpeed = CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed(this);
			if (animationState != null)
			{
				if (healAttackSpeed < fHealAnimTimeLength)
				{
					healAttackSpeed = fHealAnimTimeLength / healAttackSpeed;
				}
				else
				{
					healAttackSpeed = 1f;
				}
				CurrentAnimState.speed = healAttackSpeed;
			}
		}
		else if (CurrentAnimState.speed <= 0f)
		{
			CurrentAnimState.speed = 1f;
		}
	}

	/// <summary>
	/// Called from attack animation events. Melee hits resolve directly through GC; ranged units
	/// fire a projectile from the bone for this event, with radius damage when splash applies. The
	/// sound follows the clip chosen by the last GetRandAttackAnim.
	/// </summary>
	public virtual void Attack(int EventCount, float fPauseTime = 0f)
	{
		if (!(unitTarget == null) && IsInAttackRange(unitTarget))
		{
			if (isMeleeType)
			{
				bool hit = GC.Attack(this, unitTarget, null, stat.AttackFrequency);
				if (hit && fPauseTime > 0f)
				{
					EndTime_PauseAttack = Time.time + fPauseTime;
				}
			}
			else if (acController != null)
			{
				Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(acController.GetProjectileIndex(EventCount));
				float splashDamageRadius = GetSplashDamageRadius();
				Projectile.EDamageType eDamageType = Projectile.EDamageType.NormalDamage;
				if (splashDamageRadius > 0f)
				{
					eDamageType = Projectile.EDamageType.RadiusDamage;
				}
				projectile.Play(this, unitTarget, acController.GetAttackBoneLocation(EventCount), null, eDamageType, splashDamageRadius, 0f, GetAttackFrequency());
			}
			if (iPrevAttackAnimIndex < 0)
			{
				return;
			}
			if (iPrevAttackAnimIndex < Res_Creature.Sound_Attack.Length && !string.IsNullOrEmpty(Res_Creature.Sound_Attack[iPrevAttackAnimIndex]))
			{
				Singleton<SoundManager>.instance.Active(thisGameObject, Res_Creature.Sound_Attack[iPrevAttackAnimIndex]);
			}
		}
	}

	private IEnumerator PauseAttackAnimation(float fPauseTime)
	{
		bPauseAttackAnim = true;
		yield return new WaitForSeconds(fPauseTime);
		bPauseAttackAnim = false;
	}

	/// <summary>
	/// Controller radius multiplied by the stat scale. Every clearance and range test here builds
	/// on it.
	/// </summary>
	public float GetRadius()
	{
		return CharacterCtrl.radius * stat.Scale;
	}

	/// <summary>
	/// Always false while GC is paused; otherwise true until the attack interval ends or while a
	/// skill or dash runs.
	/// </summary>
	public bool IsAttacking()
	{
		if (GC.PauseTimer <= 0f)
		{
			if (!(endTime_Attack > Time.time))
			{
				return isUsingSkill;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rejects ghosts, the dead when bCheckDie is set, other areas and untargetable units. A
	/// friendly query accepts self and teammates; a hostile one rejects teammates, frozen units
	/// and, when requested, hidden units this unit cannot detect. Finally the target's feet must
	/// lie within sight plus this unit's radius.
	/// </summary>
	public bool IsCanTarget(Unit ut, bool bFriendly = false, bool bCheckDie = true, bool bCheckHidden = false, bool bCheckImpossibleTargeting = true, bool bExcludeMinion = false)
	{
		if (bExcludeMinion && ut.isSummon && !ut.isFirend)
		{
			return false;
		}
		if (ut.isGhost)
		{
			return false;
		}
		if (bCheckDie && ut.isDied)
		{
			return false;
		}
		if (area != ut.area)
		{
			return false;
		}
		if (bCheckImpossibleTargeting && ut.isImpossibleTargeting)
		{
			return false;
		}
		if (bFriendly)
		{
			if (this == ut)
			{
				return true;
			}
			if (ut.GetTeamIndex() != GetTeamIndex())
			{
				return false;
			}
		}
		else
		{
			if (ut.GetTeamIndex() == GetTeamIndex())
			{
				return false;
			}
			if (bCheckHidden && ut.isHidden && !isDetecting)
			{
				return false;
			}
			if (ut.isIceMan)
			{
				return false;
			}
		}
		float sightReach = GetSight() + GetRadius();
		if (Vector3.Distance(ut.GetFeetPosition(), GetFeetPosition()) > sightReach)
		{
			return false;
		}
		return true;
	}

	public virtual bool IsCanAttack()
	{
		if (IsAttacking())
		{
			return false;
		}
		if (unitTarget != null)
		{
			return IsInAttackRange(unitTarget) && IsInSightAngle(unitTarget);
		}
		return false;
	}

	/// <summary>
	/// Sight angle is a full cone, so 120 degrees accepts targets up to 60 degrees either side of
	/// the facing.
	/// </summary>
	public bool IsInSightAngle(Unit ut)
	{
		float angle = 0f;
		Vector3 forward = ut.GetFeetPosition() - GetFeetPosition();
		forward.y = 0f;
		angle = Vector3.Angle(tr.forward, forward.normalized);
		if (angle <= GetSightAngle() * 0.5f)
		{
			return true;
		}
		return false;
	}

	public bool IsInRadius(Vector3 vPos, float fR)
	{
		return Vector3.Distance(vPos, GetFeetPosition()) <= fR + GetRadius();
	}

	/// <summary>
	/// Teammates are never in attack range. The reach is both radii plus the attack range, measured
	/// on the ground plane. Example: radii 0.5 and 0.5 with range 2 reach 3; with fRatio 0.5 they
	/// reach 1.5.
	/// </summary>
	public bool IsInAttackRange(Unit ut, float fRatio = 1f)
	{
		if (GetTeamIndex() == ut.GetTeamIndex())
		{
			return false;
		}
		float reach = GetRadius() + ut.GetRadius() + GetAttackRange();
		Vector3 feetPosition = GetFeetPosition();
		Vector3 targetFeetPosition = ut.GetFeetPosition();
		feetPosition.y = 0f;
		targetFeetPosition.y = 0f;
		float distance = Vector3.Distance(feetPosition, targetFeetPosition);
		if (reach * fRatio >= distance)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sight plus the target's radius, measured in 3D.
	/// </summary>
	public bool IsInSiteRange(Unit ut)
	{
		float reach = stat.Sight + ut.GetRadius();
		float distance = Vector3.Distance(GetFeetPosition(), ut.GetFeetPosition());
		if (reach >= distance)
		{
			return true;
		}
		return false;
	}

	public bool IsInSiteRange(Unit ut, out float dist)
	{
		float reach = stat.Sight + ut.GetRadius();
		dist = Vector3.Distance(GetFeetPosition(), ut.GetFeetPosition());
		if (reach >= dist)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With more than one attack clip it redraws until the pick differs from the previous one, so
	/// the same attack never plays twice in a row.
	/// </summary>
	private string GetRandAttackAnim()
	{
		if (AttackAnimationNames.Count == 1)
		{
			iPrevAttackAnimIndex = 0;
			return AttackAnimationNames[iPrevAttackAnimIndex];
		}
		while (true)
		{
			int animIndex = UnityEngine.Random.Range(0, AttackAnimationNames.Count);
			if (animIndex != iPrevAttackAnimIndex)
			{
				iPrevAttackAnimIndex = animIndex;
				break;
			}
		}
		return AttackAnimationNames[iPrevAttackAnimIndex];
	}

	/// <summary>
	/// The first buffer that takes over the attack stops the loop.
	/// </summary>
	private bool ProxyAttackAction()
	{
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].ProxyAttackAction(this))
			{
				return true;
			}
		}
		return false;
	}

	private void GetAttackSound()
	{
	}

	/// <summary>
	/// Stops moving, lets a buffer replace the attack, otherwise plays a random attack clip, starts
	/// the attack interval and plays the matching character effect.
	/// </summary>
	public virtual AttackActionResult AttackAction(Unit InTarget = null)
	{
		AttackActionResult result = AttackActionResult.Normal;
		MoveStop();
		if (ProxyAttackAction())
		{
			return AttackActionResult.Proxy;
		}
		string randAttackAnim = GetRandAttackAnim();
		PlayAnimation(randAttackAnim, 1f, 0.2f, bIsLoop: false);
		EndTime_Attack = Time.time + CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed(this);
		ECharacterAction eCharacterAction = ECharacterAction.Attack;
		switch (randAttackAnim)
		{
		case "Attack_A":
			eCharacterAction = ECharacterAction.Attack_A;
			break;
		case "Attack_B":
			eCharacterAction = ECharacterAction.Attack_B;
			break;
		case "Attack_C":
			eCharacterAction = ECharacterAction.Attack_C;
			break;
		}
		if ((bool)acController)
		{
			acController.PlayCharacterEffect(eCharacterAction);
		}
		return result;
	}

	public void PostSkillAction(Skill sk)
	{
		for (int i = 0; i < Buffer.Count; i++)
		{
			Buffer[i].PostSkillAction(sk);
		}
	}

	/// <summary>
	/// Continues the running action of InSkill with a new clip without a fade and without changing
	/// the AI state; calls for any other skill are ignored. The new end time is the clip length
	/// plus the extra duration.
	/// </summary>
	public void ExtendSkillAction(string strAnim, Skill InSkill, ECharacterAction eCAction = ECharacterAction.MAX, float fAddSkillDuration = 0f)
	{
		if (CurrentSkill != InSkill)
		{
			return;
		}
		if (isUsingSkill)
		{
			float extraFadeLength = 0f;
			canMove = false;
			canSearch = false;
			destination = GetFeetPosition();
			PlayAnimation(strAnim, 1f, extraFadeLength, bIsLoop: false);
			bIsUsingSkill = true;
			CurrentSkill = InSkill;
			if ((bool)acController && eCAction != ECharacterAction.MAX)
			{
				acController.PlayCharacterEffect(eCAction);
			}
			EndTime_UnitCoolDown = Time.time + ((currentAnimState != null) ? currentAnimState.length : unitCoolTime) + fAddSkillDuration;
		}
	}

	/// <summary>
	/// Ultimates light the hole effect and start without a fade. A frozen-in-ice unit is released
	/// first. The unit stops, the end time is set to the clip length plus fAddSkillDuration, and
	/// the AI is forced into UsingSkill.
	/// </summary>
	public void SkillAction(string strAnim, Skill InSkill, float fAddSkillDuration = 0f)
	{
		float extraFadeLength = 0.2f;
		if (InSkill.Type == Skill.ESkillType.Ultimate)
		{
			UltimateSkillHoleLight.instance.SetLightHole(this);
			extraFadeLength = 0f;
		}
		if (isIceMan)
		{
			SetIceMan(-1f);
		}
		canMove = false;
		canSearch = false;
		destination = GetFeetPosition();
		PlayAnimation(strAnim, 1f, extraFadeLength, bIsLoop: false);
		bIsUsingSkill = true;
		CurrentSkill = InSkill;
		if ((bool)acController)
		{
			acController.PlayCharacterEffect(InSkill.CharacterAction);
		}
		EndTime_UnitCoolDown = Time.time + ((currentAnimState != null) ? currentAnimState.length : unitCoolTime) + fAddSkillDuration;
		ChangeAIState(AIController.State.UsingSkill, bForceChange: true);
	}

	/// <summary>
	/// Like SkillAction, but the clip loops, movement stays enabled and the action ends after
	/// LoopTime, with the AI in UsingMoveSkill so that OnTargetReached and MoveTo do not stop it.
	/// </summary>
	public void SkillMovingLoopAction(string strAnim, Skill InSkill, float LoopTime)
	{
		float extraFadeLength = 0.2f;
		if (InSkill.Type == Skill.ESkillType.Ultimate)
		{
			UltimateSkillHoleLight.instance.SetLightHole(this);
			extraFadeLength = 0f;
		}
		canMove = true;
		canSearch = false;
		destination = GetFeetPosition();
		PlayAnimation(strAnim, 1f, extraFadeLength, bIsLoop: true);
		bIsUsingSkill = true;
		CurrentSkill = InSkill;
		if ((bool)acController)
		{
			acController.PlayCharacterEffect(InSkill.CharacterAction);
		}
		EndTime_UnitCoolDown = Time.time + LoopTime;
		ChangeAIState(AIController.State.UsingMoveSkill, bForceChange: true);
	}

	public void SkillLoopAction(string strAnim, Skill InSkill, float LoopTime)
	{
		float extraFadeLength = 0.2f;
		if (InSkill.Type == Skill.ESkillType.Ultimate)
		{
			UltimateSkillHoleLight.instance.SetLightHole(this);
			extraFadeLength = 0f;
		}
		canMove = false;
		canSearch = false;
		destination = GetFeetPosition();
		PlayAnimation(strAnim, 1f, extraFadeLength, bIsLoop: true);
		bIsUsingSkill = true;
		CurrentSkill = InSkill;
		if ((bool)acController)
		{
			acController.PlayCharacterEffect(InSkill.CharacterAction);
		}
		EndTime_UnitCoolDown = Time.time + LoopTime;
		ChangeAIState(AIController.State.UsingSkill, bForceChange: true);
	}

	/// <summary>
	/// Clears the skill end time and flag and lets the current skill run its own end.
	/// </summary>
	public void SkillEnd()
	{
		EndTime_UnitCoolDown = 0f;
		bIsUsingSkill = false;
		if (CurrentSkill != null)
		{
			CurrentSkill.SkillEnd();
		}
		CurrentSkill = null;
	}

	public void SkillActive()
	{
		if (CurrentSkill != null)
		{
			CurrentSkill.Active();
		}
	}

	public virtual AIController.State GetAIState()
	{
		return aiController.currentState;
	}

	public void ChangeAIState(AIController.State WantedState, bool bForceChange = false)
	{
		aiController.ChangeState(WantedState, bForceChange);
	}

	public int GetTeamIndex()
	{
		return TeamIndex;
	}

	public int GetRealTeamIndex()
	{
		return TeamIndex;
	}

	/// <summary>
	/// While GC.PauseTimer is positive, the running timers are pushed forward by each frame so they
	/// do not expire during the pause. A dead unit only delays its disappearance.
	/// </summary>
	private void UpdatePause()
	{
		if (!(GC.PauseTimer <= 0f))
		{
			if (isDied)
			{
				if (DiedTime > 0f)
				{
					DiedTime += Time.deltaTime;
				}
				return;
			}
			EndTime_Attack += Time.deltaTime;
			if (bIsUsingSkill)
			{
				EndTime_UnitCoolDown += Time.deltaTime;
			}
			fRegenTime += Time.deltaTime;
			CC_EndTime += Time.deltaTime;
			EndTime_KnockBack += Time.deltaTime;
		}
	}

	/// <summary>
	/// Raises an exception carrying a position dump and the dash, skill and knock-back state. The
	/// static flag limits this to the first case in the session.
	/// </summary>
	private void ShowErrorMessage(int iCheck, Vector3 vPos)
	{
		if (!bShowErrorMessage)
		{
			bShowErrorMessage = true;
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(iCheck);
			Utility.Game.sharedSB.Append(" lol ");
			Utility.Game.sharedSB.Append(base.name);
			Utility.Game.sharedSB.Append(" | ");
			Utility.Game.sharedSB.Append(Model.name);
			Utility.Game.sharedSB.Append(" | ");
			Utility.Game.sharedSB.Append(vPos);
			Utility.Game.sharedSB.Append(" dash : ");
			Utility.Game.sharedSB.Append(isDashing);
			Utility.Game.sharedSB.Append(", ");
			Utility.Game.sharedSB.Append(DashSpeed);
			Utility.Game.sharedSB.Append(", ");
			Utility.Game.sharedSB.Append(dashCurveType);
			Utility.Game.sharedSB.Append(", ");
			Utility.Game.sharedSB.Append(EndTime_Dash);
			Utility.Game.sharedSB.Append(", ");
			Utility.Game.sharedSB.Append(DashTimeLength);
			Utility.Game.sharedSB.Append(" skill : ");
			Utility.Game.sharedSB.Append(bIsUsingSkill);
			Utility.Game.sharedSB.Append(" ");
			if (CurrentSkill != null)
			{
				Utility.Game.sharedSB.Append(CurrentSkill.gameObject.name);
			}
			Utility.Game.sharedSB.Append(" isDied : ");
			Utility.Game.sharedSB.Append(isDied);
			Utility.Game.sharedSB.Append(" isKnock : ");
			Utility.Game.sharedSB.Append(isKnockBacking);
			Utility.Game.sharedSB.Append(" momentum : ");
			Utility.Game.sharedSB.Append(Momentum);
			Utility.Game.sharedSB.Append(" endtime kb : ");
			Utility.Game.sharedSB.Append(EndTime_KnockBack);
			Utility.Game.sharedSB.Append(" time : ");
			Utility.Game.sharedSB.Append(Time.time);
			string text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
			throw new Exception(text);
		}
	}

	/// <summary>
	/// Casts a ray down from 10000 units above the feet against the Navi layer. If the unit has
	/// sunk more than its height below that ground, it is lifted to the ground plus height plus
	/// 0.5. When the ray misses, the unit is moved next to each living unit in turn, so the last
	/// one wins. Both a miss and a NaN position end in ShowErrorMessage; iCheck tells which caller
	/// ran the check.
	/// </summary>
	protected virtual void CheckPosition(int iCheck = 0)
	{
		int customLayerMask = Utility.Game.GetCustomLayerMask(Utility.Game.ECustomLayer.Navi);
		Vector3 feetPosition = GetFeetPosition();
		if (!(float.IsNaN(feetPosition.x) || float.IsNaN(feetPosition.y) || float.IsNaN(feetPosition.z)))
		{
			Vector3 newPosition = Vector3.zero;
			Vector3 rayOrigin = GetFeetPosition();
			rayOrigin.y += 10000f;
			Ray ray = new Ray(rayOrigin, Vector3.up * -1f);
			if (Physics.Raycast(ray, out RaycastHit hitInfo, float.PositiveInfinity, customLayerMask))
			{
				if (GetFeetPosition().y < hitInfo.point.y - GetHeight() - 0.1f)
				{
					newPosition = hitInfo.point;
					newPosition.y += GetHeight() + 0.5f;
					base.transform.position = newPosition;
				}
				return;
			}
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
				if (!(currentAreaUnit == this) && !currentAreaUnit.isDied)
				{
					newPosition = currentAreaUnit.GetFeetPosition();
					if (!(float.IsNaN(newPosition.x) || float.IsNaN(newPosition.y) || float.IsNaN(newPosition.z)))
					{
						currentAreaUnit.GetNearestPositionTarget(newPosition, ref newPosition, 10f);
						newPosition.y += 0.5f;
						base.transform.position = newPosition;
					}
				}
			}
		}
		ShowErrorMessage(iCheck, feetPosition);
	}

	/// <summary>
	/// Order per frame: position check, crowd-control expiry, animation, pause compensation, hiding
	/// after death, then dash completion.
	/// </summary>
	public override void Update()
	{
		CheckPosition();
		UpdateCrowdControl();
		UpdateAnimation();
		UpdatePause();
		if (DiedTime > 0f && DiedTime < Time.time)
		{
			if ((bool)acController)
			{
				acController.SetActiveShadow(false);
			}
			thisGameObject.SetActive(value: false);
			DiedTime = 0f;
			DetachEffect();
		}
		if (bDashing)
		{
			Vector3 toDestination = (DashDestination - GetFeetPosition()).normalized;
			if (EndTime_Dash < Time.time)
			{
				bDashing = false;
			}
			else if (!(Vector3.Dot(toDestination, DashDirection) > 0f))
			{
				tr.position = DashDestination;
				bDashing = false;
			}
			if (!bDashing)
			{
				processDash = null;
				// processDash is cleared before the completion callback, so a new Dash started
				// from the callback keeps its own process delegate.
				completedDash(this);
			}
			CheckPosition(1);
		}
	}

	/// <summary>
	/// Movement runs in the physics step with the fixed step length.
	/// </summary>
	protected void FixedUpdate()
	{
		UpdateMove(Time.fixedDeltaTime);
	}

	/// <summary>
	/// Raises a diagnostic exception when a spawned, living boss in an active battle has gone 180
	/// seconds since spawning and 180 seconds since its last attack ended.
	/// </summary>
	private void CheckBossStupid()
	{
		if (res_Creature.Type != ResCreature.eType.Boss || !isSpawn || isDied || GC.battleState != GameController.BattleState.BattleBegin || fSpawnedTime + 180f >= Time.time || EndTime_Attack + 180f >= Time.time)
		{
			return;
		}
		string text = "CheckBossStupid : " + res_Creature.Index + " , " + res_Creature.Name + " , " + Model.name + " , " + SceneController.Mode;
		if (SceneController.MapInfo != null)
		{
			text += " , ";
			text += SceneController.MapInfo.Name;
			text += " , ";
			text += SceneController.MapInfo.SceneName;
		}
		throw new Exception(text);
	}

	/// <summary>
	/// The random initial delay of up to 0.2 seconds spreads the units' ticks across frames; after
	/// it the loop runs every 0.2 seconds. Effects are refreshed even while the unit is dead or
	/// unspawned.
	/// </summary>
	private IEnumerator Tick()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
		while (true)
		{
			yield return new WaitForSeconds(0.2f);
			if (isSpawn && !isDied)
			{
				UpdateRegen();
				UpdateBuffer();
				CheckBossStupid();
			}
			UpdateEffect();
		}
	}

	/// <summary>
	/// Applies at most one 1-second regen tick per call, each time fRegenTime has passed. Tick
	/// calls every 0.2 seconds, so a lagging clock catches up at up to five ticks per second.
	/// Example: HP regen 10 adds 10 HP per tick.
	/// </summary>
	public void UpdateRegen()
	{
		if (stat != null && fRegenTime < Time.time)
		{
			if (!isDisableHPRegen)
			{
				double hp = GetHP();
				hp += (double)GetHPRegen() * (double)fRegenTickTime;
				SetHP(hp);
			}
			if (!isDisableMPRegen)
			{
				float mana = GetMana();
				mana += GetManaRegen() * fRegenTickTime;
				SetMana(mana);
			}
			fRegenTime += fRegenTickTime;
		}
	}

	/// <summary>
	/// Sum of every buffer's contribution for this skill and enemy.
	/// </summary>
	public float GetAddEnemyDefense(Skill sk, Unit utEnemy)
	{
		float total = 0f;
		for (int i = 0; i < Buffer.Count; i++)
		{
			total += Buffer[i].GetAddEnemyDefense(sk, utEnemy);
		}
		return total;
	}

	/// <summary>
	/// Switches the target to the taunter, clearing any lock, and hunts it when control allows. The
	/// taunt effect plays even when the target was already the taunter.
	/// </summary>
	public void TakeTaunt(Unit ut)
	{
		if (unitTarget != ut)
		{
			UnLockTarget();
			unitTarget = ut;
			if (IsCanControl())
			{
				ChangeAIState(AIController.State.HuntTarget);
			}
		}
		Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
		Effect effect = null;
		if ((effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Taunts, this, out ePos)) != null)
		{
			effect.PlayEffect(this, ePos);
			effect.TurnOffEffect(0.5f);
		}
	}

	/// <summary>
	/// Taunts every enemy in the area that this unit can currently see and target.
	/// </summary>
	public bool TryTaunt()
	{
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (IsCanTarget(currentAreaUnit, bFriendly: false, bCheckDie: true, bCheckHidden: false, bCheckImpossibleTargeting: true, bExcludeMinion: false))
			{
				TryTauntUnit(currentAreaUnit);
			}
		}
		return true;
	}

	public bool TryTauntUnit(Unit utTarget)
	{
		utTarget.TakeTaunt(this);
		return true;
	}

	/// <summary>
	/// Counts debuffs applied by units of other teams; GetNum_Buff counts buffs from this unit's
	/// own team.
	/// </summary>
	public int GetNum_Debuff()
	{
		int count = 0;
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].buffType != ResSkill.eBuffType.Debuff || Buffer[i].owner.GetTeamIndex() == GetTeamIndex())
			{
				continue;
			}
			count++;
		}
		return count;
	}

	public int GetNum_Buff()
	{
		int count = 0;
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].buffType != ResSkill.eBuffType.Buff || Buffer[i].owner.GetTeamIndex() != GetTeamIndex())
			{
				continue;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// Collects the debuffs from other teams first, then removes them, so no removal happens while
	/// Buffer itself is being walked.
	/// </summary>
	public bool RemoveDebuff_All()
	{
		randList.Clear();
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].Res_Skill.BuffType != ResSkill.eBuffType.Debuff || Buffer[i].owner.GetTeamIndex() == GetTeamIndex())
			{
				continue;
			}
			randList.Add(Buffer[i]);
		}
		for (int j = 0; j < randList.Count; j++)
		{
			randList[j].RemoveTarget(this);
		}
		return true;
	}

	public bool RemoveBuff_All()
	{
		randList.Clear();
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].Res_Skill.BuffType != ResSkill.eBuffType.Buff || Buffer[i].owner.GetTeamIndex() != GetTeamIndex())
			{
				continue;
			}
			randList.Add(Buffer[i]);
		}
		for (int j = 0; j < randList.Count; j++)
		{
			randList[j].RemoveTarget(this);
		}
		return true;
	}

	/// <summary>
	/// Example: three matching debuffs with InRemoveCount 2 remove two of them, picked in random
	/// order; returns false when none match.
	/// </summary>
	public bool RemoveDebuff_Random(int InRemoveCount = 1)
	{
		randList.Clear();
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].Res_Skill.BuffType != ResSkill.eBuffType.Debuff || Buffer[i].owner.GetTeamIndex() == GetTeamIndex())
			{
				continue;
			}
			randList.Add(Buffer[i]);
		}
		if (randList.Count > 0)
		{
			randList.Sort(CompareRandom);
			int removeCount = Mathf.Min(InRemoveCount, randList.Count);
			for (int j = 0; j < removeCount; j++)
			{
				randList[j].RemoveTarget(this);
			}
			randList.Clear();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns -1, 0 or 1 at random so that Sort scrambles the candidates.
	/// </summary>
	private static int CompareRandom(Skill sk1, Skill sk2)
	{
		return UnityEngine.Random.Range(-1, 2);
	}

	public bool RemoveBuff_Random(int InRemoveCount = 1)
	{
		randList.Clear();
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].Res_Skill.BuffType != ResSkill.eBuffType.Buff || Buffer[i].owner.GetTeamIndex() != GetTeamIndex())
			{
				continue;
			}
			randList.Add(Buffer[i]);
		}
		if (randList.Count > 0)
		{
			randList.Sort(CompareRandom);
			int removeCount = Mathf.Min(InRemoveCount, randList.Count);
			for (int j = 0; j < removeCount; j++)
			{
				randList[j].RemoveTarget(this);
			}
			randList.Clear();
			return true;
		}
		return false;
	}

	public Effect Effect_ImmunitySkillDamage { get; private set; }

	/// <summary>
	/// True as soon as any buffer grants immunity; the same pattern holds for the other is-state
	/// properties below.
	/// </summary>
	public bool isImmunitySkillDamage
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsImmunitySkillDamage(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The effect is created once. When CreateEffect reports AttachBone, PlayEffect is not called
	/// here.
	/// </summary>
	public void SetImmunitySkillDamage(bool bShowEffect = true)
	{
		if (bShowEffect && Effect_ImmunitySkillDamage == null)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect_ImmunitySkillDamage = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.StateResist, this, out ePos);
			if (Effect_ImmunitySkillDamage != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				Effect_ImmunitySkillDamage.PlayEffect(this, ePos);
			}
		}
	}

	public bool isImmunityDebuff
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsImmunityDebuff(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	public void SetImmunityDebuff()
	{
		if (Effect_ImmunityDebuff == null)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect_ImmunityDebuff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffResist, this, out ePos);
			if (Effect_ImmunityDebuff != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				Effect_ImmunityDebuff.PlayEffect(this, ePos);
			}
		}
	}

	/// <summary>
	/// Positive durations can only extend the end time, via Max; a negative duration ends the state
	/// at once.
	/// </summary>
	public virtual bool isImpossibleTargeting => EndTime_ImpossibleTargeting > Time.time;

	public void SetImpossibleTargeting(float forSeconds)
	{
		if (forSeconds < 0f)
		{
			EndTime_ImpossibleTargeting = Time.time;
			return;
		}
		float val = Time.time + forSeconds;
		EndTime_ImpossibleTargeting = Mathf.Max(EndTime_ImpossibleTargeting, val);
	}

	public bool isHidden => EndTime_Hidden > Time.time;

	/// <summary>
	/// Also switches the material to the Hidden variant. UpdateEffect switches it back after the
	/// time ends.
	/// </summary>
	public void SetHide(float forSeconds)
	{
		if (forSeconds < 0f)
		{
			EndTime_Hidden = Time.time;
			return;
		}
		float val = Time.time + forSeconds;
		EndTime_Hidden = Mathf.Max(EndTime_Hidden, val);
		AddShaderType(ShaderType.Hidden);
		Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
		Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Hide, this, out ePos);
		if (effect != null && ePos != Skill.EPlayEffectPosition.AttachBone)
		{
			effect.PlayEffect(this, ePos);
		}
	}

	public bool isDetecting => EndTime_Detecting > Time.time;

	public void SetDetect(float forSeconds)
	{
		if (forSeconds < 0f)
		{
			EndTime_Detecting = Time.time;
			return;
		}
		float val = Time.time + forSeconds;
		EndTime_Detecting = Mathf.Max(EndTime_Detecting, val);
	}

	public void SetInvincible()
	{
		if (Effect_Invincible == null)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect_Invincible = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Invinciblity, this, out ePos);
			if (Effect_Invincible != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				Effect_Invincible.PlayEffect(this, ePos);
			}
		}
	}

	public bool isSilence
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsSilence(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	public void SetSilence()
	{
		if (Effect_Silence == null)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect_Silence = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Silence, this, out ePos);
			if (Effect_Silence != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				Effect_Silence.PlayEffect(this, ePos);
			}
		}
	}

	public bool isSeal
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsSeal(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A non-positive effect index applies no visual.
	/// </summary>
	public void SetSeal(int InEffectIndex = 0)
	{
		if (Effect_Seal == null && InEffectIndex > 0)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect_Seal = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)InEffectIndex, this, out ePos);
			if (Effect_Seal != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				Effect_Seal.PlayEffect(this, ePos);
			}
		}
	}

	public bool isDisableHPRegen
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsDisableHPRegen(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	public void SetDisableHPRegen(float forSeconds)
	{
	}

	public bool isDisableMPRegen
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsDisableMPRegen(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	public void SetDisableMPRegen(float forSeconds)
	{
	}

	public bool isIceMan
	{
		get
		{
			for (int i = 0; i < Buffer.Count; i++)
			{
				if (Buffer[i].IsIceMan(this))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A negative duration removes every ice buffer, working on a copy of Buffer. Any other value
	/// shows the ice effect and forces the AI into DisableNormalAction.
	/// </summary>
	public void SetIceMan(float forSeconds)
	{
		if (forSeconds < 0f)
		{
			if (Buffer.Count <= 0)
			{
				return;
			}
			List<Skill> list = new List<Skill>(Buffer.ToArray());
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsIceMan(this))
				{
					list[i].RemoveTarget(this);
				}
			}
		}
		else
		{
			if (Effect_IceMan == null)
			{
				Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
				Effect_IceMan = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.IceMan, this, out ePos);
				if (Effect_IceMan != null && ePos != Skill.EPlayEffectPosition.AttachBone)
				{
					Effect_IceMan.PlayEffect(this, ePos);
				}
			}
			ChangeAIState(AIController.State.DisableNormalAction, bForceChange: true);
		}
	}

	public bool isGhost
	{
		get
		{
			return CalculateGameManager.instance.GetCalculateGame().GetGhost(this);
		}
		set
		{
			CalculateGameManager.instance.GetCalculateGame().SetGhost(this, value);
		}
	}

	public virtual bool isNoOtherBuff => false;

	/// <summary>
	/// Changes the cooldowns of all owned skills of the given type and plays one effect when at
	/// least one skill was changed.
	/// </summary>
	public void IncreaseCoolTime(float fValue, bool bIsPercent = true, Skill.ESkillType InType = Skill.ESkillType.Normal)
	{
		bool increased = false;
		for (int i = 0; i < Skills.Count; i++)
		{
			Skill skill = Skills[i];
			if (skill.Type == InType)
			{
				skill.IncreaseCoolTime(fValue, bIsPercent);
				increased = true;
			}
		}
		if (increased)
		{
			Skill.EPlayEffectPosition ePos = Skill.EPlayEffectPosition.AttachBone;
			Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.CooltimeUP, this, out ePos);
			if (effect != null && ePos != Skill.EPlayEffectPosition.AttachBone)
			{
				effect.PlayEffect(this, ePos);
			}
		}
	}

	/// <summary>
	/// Turns off each state effect, or the Hidden shader, once its state has ended; run from Tick
	/// and from RemoveAllBuffer.
	/// </summary>
	private void UpdateEffect()
	{
		if (Effect_Invincible != null && !CalculateGameManager.instance.GetCalculateGame().IsInvincible(this))
		{
			Effect_Invincible.TurnOffEffect(0.1f);
			Effect_Invincible = null;
		}
		if (Effect_Silence != null && !isSilence)
		{
			Effect_Silence.TurnOffEffect(0.1f);
			Effect_Silence = null;
		}
		if (Effect_Seal != null && !isSeal)
		{
			Effect_Seal.TurnOffEffect(0.1f);
			Effect_Seal = null;
		}
		if (EndTime_Hidden > 0f && !isHidden)
		{
			EndTime_Hidden = 0f;
			RemoveShaderType(ShaderType.Hidden);
		}
		if (EndTime_Detecting > 0f && !isDetecting)
		{
			EndTime_Detecting = 0f;
		}
		if (Effect_IceMan != null && !isIceMan)
		{
			Effect_IceMan.TurnOffEffect(0.1f);
			Effect_IceMan = null;
		}
		if (!isImmunityDebuff && Effect_ImmunityDebuff != null)
		{
			Effect_ImmunityDebuff.TurnOffEffect(0.1f);
			Effect_ImmunityDebuff = null;
		}
		if (!isImmunitySkillDamage && Effect_ImmunitySkillDamage != null)
		{
			Effect_ImmunitySkillDamage.TurnOffEffect(0.1f);
			Effect_ImmunitySkillDamage = null;
		}
	}

	public void UpdateBuffer()
	{
		CalculateGameManager.instance.GetCalculateGame().UpdateBuffer(this);
	}

	public bool IsExistTypeInBuffers(Type InType)
	{
		for (int i = 0; i < Buffer.Count; i++)
		{
			if (Buffer[i].GetType() == InType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// After inserting and re-sorting, every buffer, the new one included, gets the PostAddBuffer
	/// notification.
	/// </summary>
	public void AddBuffer(Skill sk)
	{
		Buffer.Add(sk);
		Buffer.Sort(Skill.CompareFunc);
		for (int i = 0; i < Buffer.Count; i++)
		{
			Buffer[i].PostAddBuffer(this, sk);
		}
	}

	public void RemoveBuffer(Skill sk)
	{
		Buffer.Remove(sk);
		for (int i = 0; i < Buffer.Count; i++)
		{
			Buffer[i].PostRemoveBuffer(this, sk);
		}
	}

	/// <summary>
	/// The index advances only when nothing was removed, since a removal shifts the next buffer
	/// into slot i. Buffers cast by this unit itself are kept.
	/// </summary>
	public void RemoveEternallyBuffer()
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].owner != this && Buffer[i].isEternallyBuff && Buffer[i].RemoveTarget(this))
			{
				continue;
			}
			i++;
		}
	}

	/// <summary>
	/// Clears crowd control, removes every buffer through a copy of the list, ends untargetability
	/// and ice, then refreshes effects.
	/// </summary>
	protected void RemoveAllBuffer()
	{
		ResetCrowdControl();
		if (Buffer.Count > 0)
		{
			List<Skill> list = new List<Skill>(Buffer.ToArray());
			for (int i = 0; i < list.Count; i++)
			{
				list[i].RemoveTarget(this);
			}
		}
		SetImpossibleTargeting(-1f);
		SetIceMan(-1f);
		UpdateEffect();
	}

	/// <summary>
	/// The index only advances when the hook returns true; on false the same slot is read again.
	/// The other hook loops below use the same pattern.
	/// </summary>
	public void PostChangeAIState(AIController.State InState)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PostChangeAIState(this, InState))
			{
				i++;
			}
		}
	}

	public void PreAttack(Unit Victim, ref float fDamage, ref bool bCrit, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PreAttack(this, Victim, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, ref sk, ref fOrigDamage, ref iStep))
			{
				i++;
			}
		}
	}

	public void PostAttack(Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PostAttack(this, Victim, fDamage, bCrit, bEvasion, bPiercing, sk, fOrigDamage))
			{
				i++;
			}
		}
		// Life steal applies only to normal attacks that were not evaded. Example: 100 damage with
		// blood suck 0.1 heals this unit by 10.
		if (sk == null || !sk.IsSkillAttack())
		{
			float bloodSuck = GetBloodSuck();
			if (!bEvasion && bloodSuck > 0f && fDamage > 0f)
			{
				double dAmount = fDamage * bloodSuck;
				GC.Heal(this, this, dAmount, null, Victim);
			}
		}
	}

	public void PreTakeDamage(Unit Attacker, ref float fDamage, ref bool bCrit, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PreTakeDamage(Attacker, this, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, ref sk, ref fOrigDamage, ref iStep))
			{
				i++;
			}
		}
	}

	public void PostTakeDamage(Unit Attacker, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		CalculateGameManager.instance.GetCalculateGame().PostTakeDamage(this, Attacker, fDamage, bCrit, bEvasion, bPiercing, sk, fOrigDamage);
	}

	public void TakeDamage_Buffer(Unit Attacker, ref float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, ref float fOrigDamage, bool isDirectly)
	{
		CalculateGameManager.instance.GetCalculateGame().TakeDamage_Buffer(this, Attacker, ref fDamage, bCrit, bEvasion, bPiercing, sk, ref fOrigDamage, isDirectly);
	}

	/// <summary>
	/// Advances unless the hook reduced the buffer count, in which case the same slot now holds the
	/// next buffer.
	/// </summary>
	public void PostDied_Buffer(Unit Attacker)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			int count = Buffer.Count;
			Buffer[i].PostDied(Attacker, this);
			if (count <= Buffer.Count)
			{
				i++;
			}
		}
	}

	public void PostHeal(Unit Healer, ref double fAmount, bool bIsCritical, Skill sk, Unit BloodSuckTarget)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PostHeal(Healer, this, ref fAmount, bIsCritical, sk, BloodSuckTarget))
			{
				i++;
			}
		}
	}

	public void PreHeal(Unit Healer, ref double fAmount, bool bIsCritical, Skill sk, Unit BloodSuckTarget)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].PreHeal(Healer, this, ref fAmount, bIsCritical, sk, BloodSuckTarget))
			{
				i++;
			}
		}
	}

	public void NotifyResistDebuff(Unit Attacker, Skill sk)
	{
		int i = 0;
		while (i < Buffer.Count)
		{
			if (Buffer[i].NotifyResistDebuff(Attacker, this, sk))
			{
				i++;
			}
		}
	}

	/// <summary>
	/// A resist takes precedence, then crowd-control damage with a step. Otherwise team 0 units
	/// show Evasion or Damage and other teams show Miss or Attack.
	/// </summary>
	public void ShowDamageHUD(float fDamage, bool bEvasion, bool bCrit, bool bSkillDamage, bool bResist, int iStep = 0, ECrowdControl cc = ECrowdControl.None)
	{
		if (bResist)
		{
			Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.Resist, bCrit, bSkillDamage, cc);
		}
		else if (iStep > 0 && cc != ECrowdControl.None)
		{
			Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.CCDamage, bCrit, bSkillDamage, cc);
		}
		else if (GetTeamIndex() == 0)
		{
			if (bEvasion)
			{
				Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.Evasion, bCrit, bSkillDamage, cc);
			}
			else
			{
				Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.Damage, bCrit, bSkillDamage, cc);
			}
		}
		else if (bEvasion)
		{
			Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.Miss, bCrit, bSkillDamage, cc);
		}
		else
		{
			Singleton<UnitDamageHUDManager>.instance.Active(this, fDamage, UnitDamageHUDManager.UDH_Type.Attack, bCrit, bSkillDamage, cc);
		}
	}

	public void ShowHealHUD(float fHeal, bool bCrit)
	{
		Singleton<UnitDamageHUDManager>.instance.Active(this, fHeal, UnitDamageHUDManager.UDH_Type.Heal, bCrit, false, ECrowdControl.None);
	}

	public void Heal(Unit Healer, ref double dAmount, Skill sk, Unit BloodSuckTarget)
	{
		CalculateGameManager.instance.GetCalculateGame().HealMe(Healer, this, ref dAmount, sk, BloodSuckTarget);
	}

	public virtual void TakeDamage(Unit Attacker, ref float fDamage, ref bool bCrit, ref bool bEvasion, ref bool bPiercing, Skill sk, ref float fOrigDamage, int iStep = 0, bool isDirectly = true)
	{
		CalculateGameManager.instance.GetCalculateGame().TakeDamage(this, Attacker, ref fDamage, ref bCrit, ref bEvasion, ref bPiercing, sk, ref fOrigDamage, iStep, isDirectly);
	}

	public void PlayHitEffect(Unit Attacker)
	{
		if (!(Attacker.acController == null))
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(Attacker.acController.GetHitEffect());
			if (effect != null)
			{
				effect.PlayEffect(GetCenterPosition());
			}
		}
	}

	/// <summary>
	/// Sets the absolute time at which Update hides the dead unit.
	/// </summary>
	public void ExtendDisappearTime(float fTime)
	{
		DiedTime = fTime;
	}

	/// <summary>
	/// While paused the death is only recorded and replayed by Resume. Otherwise it ends the skill,
	/// plays Die, zeroes HP and mana, stops all motion, clears crowd control, forces the Died AI
	/// state and schedules hiding after 3 seconds, or 12 for bosses.
	/// </summary>
	public virtual void Died()
	{
		iDiedCount++;
		if (PauseState == EPauseState.Pause)
		{
			bSavedDie = true;
			return;
		}
		if (!string.IsNullOrEmpty(Res_Creature.Sound_Die))
		{
			Singleton<SoundManager>.instance.Active(base.gameObject, Res_Creature.Sound_Die);
		}
		SkillEnd();
		EndRepeatAnimation();
		PlayAnimation("Die", 0f, 0f, bIsLoop: false);
		bIsDied = true;
		SetHP(0.0);
		SetMana(0f);
		canMove = false;
		canSearch = false;
		bDashing = false;
		unitTarget = null;
		ResetCrowdControl();
		ChangeAIState(AIController.State.Died, bForceChange: true);
		if (res_Creature.Type == ResCreature.eType.Boss)
		{
			DiedTime = Time.time + Time_Disappear * 4f;
		}
		else
		{
			DiedTime = Time.time + Time_Disappear;
		}
		if ((bool)acController)
		{
			acController.ReturnEffectToPool();
			acController.enabled = false;
		}
		DetachEffect();
		if (GC.UnitDiedCallbacks != null)
		{
			GC.UnitDiedCallbacks(this);
		}
		DeadItemDrop();
	}

	/// <summary>
	/// Units without splash keep 0 whatever the buffers give. Example: radius 2 with a rate of 0.5
	/// gives 3.
	/// </summary>
	public float GetSplashDamageRadius()
	{
		float attackSplashRadius = stat.AttackSplashRadius;
		if (attackSplashRadius <= 0f)
		{
			return 0f;
		}
		float addRate = 0f;
		for (int i = 0; i < Buffer.Count; i++)
		{
			addRate += Buffer[i].GetAddSplashDamage_Rate();
		}
		attackSplashRadius += attackSplashRadius * addRate;
		return attackSplashRadius;
	}

	public float GetGrade()
	{
		return stat.Grade;
	}

	public float weight => stat.Weight;

	/// <summary>
	/// Victims of weight 1000 or more cannot be pushed. The weight ratio is clamped to 2, so weight
	/// 50 against 25 gives twice the base momentum.
	/// </summary>
	public float GetMomentum(float fVictimWeight)
	{
		if (fVictimWeight >= 1000f)
		{
			return 0f;
		}
		float weightRatio = Mathf.Clamp(weight / fVictimWeight, 0f, 2f);
		return Stat.Momentum * weightRatio;
	}

	public float GetLevel()
	{
		return Stat.Level;
	}

	/// <summary>
	/// Base plus buff rating and flat value plus constellation rating, floored at 0.
	/// </summary>
	public float GetBloodSuck()
	{
		float bloodSuck = Stat.BloodSuck;
		float buffBonus = bloodSuck * BuffStatRate.fAdd_BloodSuckRating + BuffStatRate.fAdd_BloodSuckValue;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = bloodSuck * ConstellationBuffInfo.Stat.fAdd_BloodSuckRating;
		}
		float total = bloodSuck + buffBonus + constellationBonus;
		if (total < 0f)
		{
			total = 0f;
		}
		return total;
	}

	public float GetHPRegen()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetHPRegen(this);
	}

	public float GetSight()
	{
		return Stat.Sight;
	}

	/// <summary>
	/// Never below 1, even when buffs lower the range further.
	/// </summary>
	public float GetAttackRange()
	{
		return Mathf.Max(1f, Stat.AttackRange + BuffStatRate.fAdd_AttackRangeValue);
	}

	public float GetSightAngle()
	{
		return Stat.SightAngle;
	}

	public float GetAttackFrequency()
	{
		return Stat.AttackFrequency;
	}

	/// <summary>
	/// MoveNextArea uses the plain move speed; every other state uses the buffed run speed.
	/// </summary>
	public float GetMoveSpeed()
	{
		if (aiController.currentState == AIController.State.MoveNextArea)
		{
			return Stat.MoveSpeed;
		}
		return GetRunSpeed();
	}

	/// <summary>
	/// Example: run speed 3 with a +0.2 buff gives 3.6, floored at 0.
	/// </summary>
	public float GetRunSpeed()
	{
		float runSpeed = Stat.RunSpeed;
		runSpeed += runSpeed * BuffStatRate.fAdd_MoveSpeed;
		return Mathf.Max(0f, runSpeed);
	}

	public virtual float GetAttackPower()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetAttackPower(this);
	}

	public float GetManaRegen()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetManaRegen(this);
	}

	/// <summary>
	/// Positive mana from a skill is cut by the buff rating; the sum is then clamped by SetMana.
	/// </summary>
	public void AddMana(float fAddMana, Skill sk)
	{
		if (fAddMana > 0f && sk != null)
		{
			float reduction = fAddMana * BuffStatRate.fAdd_SkillAddManaDecRating;
			fAddMana = Mathf.Max(0f, fAddMana - reduction);
		}
		SetMana(GetMana() + fAddMana);
	}

	public void SetMana(float f)
	{
		Stat.Mana = Mathf.Clamp(f, 0f, GetMaxMana());
	}

	public float GetMana()
	{
		return Stat.Mana;
	}

	public float GetMaxMana()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetMaxMana(this);
	}

	public float GetCriticalStrike()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetCriticalStrike(this);
	}

	public float GetHitRating()
	{
		float hitRating = Stat.HitRating;
		float buffBonus = hitRating * BuffStatRate.fAdd_HitRate_Rating + BuffStatRate.fAdd_HitRate_Value;
		float globalBonus = 0f;
		if (GlobalBuffStatRate != null)
		{
			globalBonus = GlobalBuffStatRate.fAdd_HitRateValue;
		}
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = hitRating * ConstellationBuffInfo.Stat.fAdd_HitRateRating;
		}
		return hitRating + buffBonus + globalBonus + constellationBonus;
	}

	public float GetResistPiercing()
	{
		float resistPiercing = Stat.ResistPiercing;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = resistPiercing * ConstellationBuffInfo.Stat.fAdd_ResistPiercingRating;
		}
		return resistPiercing + resistPiercing * BuffStatRate.fAdd_ResistPiercingRating + BuffStatRate.fAdd_ResistPiercingValue + constellationBonus;
	}

	public float GetPiercing()
	{
		float piercing = Stat.Piercing;
		float buffBonus = piercing * BuffStatRate.fAdd_PiercingRating + BuffStatRate.fAdd_PiercingValue;
		float globalBonus = 0f;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = piercing * ConstellationBuffInfo.Stat.fAdd_PiercingRating;
		}
		if (GlobalBuffStatRate != null)
		{
			globalBonus = GlobalBuffStatRate.fAdd_PiercingValue;
		}
		return piercing + buffBonus + globalBonus + constellationBonus;
	}

	public float GetHitRating_Debuff()
	{
		float hitRating_Debuff = Stat.HitRating_Debuff;
		float buffBonus = hitRating_Debuff * BuffStatRate.fAdd_HitRating_DebuffRating + BuffStatRate.fAdd_HitRating_Debuff_Value;
		float globalBonus = 0f;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = hitRating_Debuff * ConstellationBuffInfo.Stat.fAdd_HitRatingDebuff;
		}
		if (GlobalBuffStatRate != null)
		{
			globalBonus = GlobalBuffStatRate.fAdd_HitRating_DebuffValue;
		}
		return hitRating_Debuff + buffBonus + globalBonus + constellationBonus;
	}

	public float GetResistRating_Debuff()
	{
		float resist_Debuff = Stat.Resist_Debuff;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = resist_Debuff * ConstellationBuffInfo.Stat.fAdd_ResistHitRatingDebuff;
		}
		return resist_Debuff + resist_Debuff * BuffStatRate.fAdd_Resist_DebuffRate + BuffStatRate.fAdd_Resist_Debuff_Value + constellationBonus;
	}

	/// <summary>
	/// Adds the largest positive and the most negative rate among the buffers, so effects of the
	/// same sign do not stack. Example: 0.2, 0.5, -0.1 and -0.3 give 0.5 - 0.3 = 0.2.
	/// </summary>
	public float GetAddSummonTimeRate()
	{
		float largestRate = 0f;
		float mostNegativeRate = 0f;
		for (int i = 0; i < Buffer.Count; i++)
		{
			float rate = Buffer[i].GetAddSummonTime_Rating();
			if (rate > 0f)
			{
				if (largestRate < rate)
				{
					largestRate = rate;
				}
			}
			else if (rate < 0f && mostNegativeRate > rate)
			{
				mostNegativeRate = rate;
			}
		}
		return largestRate + mostNegativeRate;
	}

	public virtual float GetDefense()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetDefense(this);
	}

	/// <summary>
	/// Clamped to between 0 and the current max HP.
	/// </summary>
	public void SetHP(double d)
	{
		double maxHP = GetMaxHP();
		if (d > maxHP)
		{
			d = maxHP;
		}
		else if (d < 0.0)
		{
			d = 0.0;
		}
		Stat.HP = d;
	}

	public double GetHP()
	{
		return Stat.HP;
	}

	public virtual double GetMaxHP()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetMaxHP(this);
	}

	public float GetSkillDamageEnhanceRating()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetSkillDamageEnhanceRating(this);
	}

	public float GetSkillHealEnhanceRating()
	{
		return CalculateGameManager.instance.GetCalculateGame().GetSkillHealEnhanceRating(this);
	}

	public float GetResistCriticalStrike()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistCriticalStrikeValue;
		}
		return Stat.ResistCriticalStrike + BuffStatRate.fAdd_Resist_CriticalStrike_Value + constellationBonus;
	}

	public float GetResistCriticalStrikeRating()
	{
		float resistCriticalStrikeRating = Stat.ResistCriticalStrikeRating;
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = resistCriticalStrikeRating * ConstellationBuffInfo.Stat.fAdd_ResistCriticalStrikeRateRating;
		}
		return resistCriticalStrikeRating + resistCriticalStrikeRating * BuffStatRate.fAdd_Resist_CriticalStrikeRate_Rating + BuffStatRate.fAdd_Resist_CriticalStrikeRate_Value + constellationBonus;
	}

	public float GetResistFreezing()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistFreezing + BuffStatRate.fAdd_ResistFreezing_Value + constellationBonus;
	}

	public float GetResistParalysis()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistParalysis + BuffStatRate.fAdd_ResistParalysis_Value + constellationBonus;
	}

	public float GetResistPetrifaction()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistPetrifaction + BuffStatRate.fAdd_ResistPetrifaction_Value + constellationBonus;
	}

	public float GetResistStun()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistStun + BuffStatRate.fAdd_ResistStun_Value + constellationBonus;
	}

	public float GetResistDistract()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistDistract + BuffStatRate.fAdd_ResistDistract_Value + constellationBonus;
	}

	public float GetResistAirborne()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistAirborne + BuffStatRate.fAdd_ResistAirborne_Value + constellationBonus;
	}

	public float GetResistOppression()
	{
		float constellationBonus = 0f;
		if (ConstellationBuffInfo != null)
		{
			constellationBonus = ConstellationBuffInfo.Stat.fAdd_ResistStateRating;
		}
		return Stat.ResistOppression + BuffStatRate.fAdd_ResistOppression_Value + constellationBonus;
	}

	public float GetResistCrowdControl(ECrowdControl cc)
	{
		float result = 0f;
		switch (cc)
		{
		case ECrowdControl.Freeze:
			return GetResistFreezing();
		case ECrowdControl.Paralysis:
			return GetResistParalysis();
		case ECrowdControl.Petrification:
			return GetResistPetrifaction();
		case ECrowdControl.Stun:
			return GetResistStun();
		case ECrowdControl.Distract:
			return GetResistDistract();
		case ECrowdControl.Airborne:
			return GetResistAirborne();
		case ECrowdControl.Oppression:
			return GetResistOppression();
		default:
			return result;
		}
	}

	/// <summary>
	/// Changes the max-HP rating and keeps the HP fraction. With a positive limit the change is
	/// capped at the fraction that removes that much HP: 1000 HP with a limit of 300 gives 700 /
	/// 1000 - 1 = -0.3, which replaces any larger rate. The applied rate is returned.
	/// </summary>
	public void ChangeLimitMaxHP(out float InCurMaxHPRate, float InMaxHPRate, float InLimitSubHPVal)
	{
		double hpRatio = GetHP() / GetMaxHP();
		if (InLimitSubHPVal > 0f)
		{
			float limitRate = 0f;
			double hpAfterCut = GetHP() - (double)InLimitSubHPVal;
			limitRate = ((!(hpAfterCut >= 0.0)) ? (1f - (float)(hpAfterCut / GetHP())) : ((float)(hpAfterCut / GetHP()) - 1f));
			if (Mathf.Abs(InMaxHPRate) > Mathf.Abs(limitRate))
			{
				InCurMaxHPRate = limitRate;
			}
			else
			{
				InCurMaxHPRate = InMaxHPRate;
			}
		}
		else
		{
			InCurMaxHPRate = InMaxHPRate;
		}
		UpdateBuffer();
		BuffStatRate.fAdd_MaxHPRating += InCurMaxHPRate;
		SetHP(GetMaxHP() * hpRatio);
	}

	/// <summary>
	/// Keeps the HP fraction across a buffer refresh. Example: 500 of 1000 HP becomes 600 of 1200.
	/// </summary>
	public void ChangeMaxHP()
	{
		double hpRatio = GetHP() / GetMaxHP();
		UpdateBuffer();
		SetHP(GetMaxHP() * hpRatio);
	}
}
