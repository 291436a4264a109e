/*
 * Draws a five-axis stat chart. Both SetData overloads fill Values with attack, HP, attack range,
 * attack speed and defense in that order, then redraw the lines and labels. UpdateLines joins each
 * axis point to the next, scaling each point from Center toward its LinePoints entry by
 * Pentagon.GetRate. When bRenderPlane is set, the same points also feed a filled mesh whose
 * components are created on first use. Values, Lines, LinePoints and Labels are all read with the
 * same index i, one entry per axis.
 */
using System;
using UnityEngine;
using Utility;

public class UIStatusPentagon : MonoBehaviour
{
	public UILabel[] Labels;
	public LineRenderer[] Lines;
	public Transform[] LinePoints;
	public Transform Center;

	public float[] Values;

	protected GameObject mGo;
	private UnitStat stat = new UnitStat();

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

	public void SetData(HeroInfo hInfo, int InSlotNum)
	{
		// Stats are computed from the hero info and slot number by the shared UnitStat instance.
		// That instance is reused on every call.
		stat.SetStats(hInfo, InSlotNum, 0);

		float atk = stat.AttackPower;
		float hp = (float)stat.MaxHP;
		float atkRG = stat.AttackRange;
		float atkSP = stat.AttackSpeed;
		float def = stat.Defense;

		Values[0] = atk;
		Values[1] = hp;
		Values[2] = atkRG;
		Values[3] = atkSP;
		Values[4] = def;

		UpdateLines();
		UpdateLabels();
	}

	/// <summary>
	/// Computes stats from resource data instead of a hero instance. A negative iGrade, the
	/// default, means the creature's base grade.
	/// </summary>
	public void SetData(int iResIndex, int iLevel, int iDeathKnightLevel, int iGrade = -1)
	{
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(iResIndex);
		if (resCreature == null)
			return;

		if (iGrade < 0)
			iGrade = resCreature.Grade;

		// DeathKnight entries are raised to at least death-knight level 1, the last HeroMaxLevel
		// entry and grade 6. So the death-knight bonus below is always added for this type. Other
		// types get the bonus only when the caller passes a positive iDeathKnightLevel.
		if (resCreature.Type == ResCreature.eType.DeathKnight)
		{
			if (iDeathKnightLevel <= 0)
				iDeathKnightLevel = 1;
			if (iLevel < Game.HeroMaxLevel[Game.HeroMaxLevel.Length - 1])
				iLevel = Game.HeroMaxLevel[Game.HeroMaxLevel.Length - 1];
			if (iGrade < 6)
				iGrade = 6;
		}

		float atk = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK, resCreature, iLevel, iGrade);
		float hp = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.HP, resCreature, iLevel, iGrade);
		float atkRG = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK_RANGE, resCreature, iLevel, iGrade);
		float atkSP = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.ATK_SPEED, resCreature, iLevel, iGrade);
		float def = UnitStat.GetUnitStatValue(UnitStat.EUnitStat.DEF, resCreature, iLevel, iGrade);

		// Only attack, defense and HP receive the death-knight bonus; range and speed do not.
		if (iDeathKnightLevel > 0) {
			atk += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.ATK, resCreature, iDeathKnightLevel, iLevel, iGrade);
			def += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.DEF, resCreature, iDeathKnightLevel, iLevel, iGrade);
			hp += UnitStat.GetUnitDeathKnightStatValue(UnitStat.EUnitStat.HP, resCreature, iDeathKnightLevel, iLevel, iGrade);
		}

		Values[0] = atk;
		Values[1] = hp;
		Values[2] = atkRG;
		Values[3] = atkSP;
		Values[4] = def;

		UpdateLines();
		UpdateLabels();
	}

	private void UpdateLabels()
	{
		// If Labels is non-empty, it must be at least as long as Values, since both are indexed by
		// i.
		if (Labels.Length <= 0)
			return;

		for (int i = 0; i < Values.Length; i++)
		{
			Game.sharedSB.Length = 0;
			Labels[i].text = Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_Pentagon[i]), Values[i]).ToString();
			Game.sharedSB.Length = 0;
		}
	}

	private Vector3 GetLinePosition(int i)
	{
		if (i >= Lines.Length)
			i = 0;

		float rate = Pentagon.GetRate((Pentagon.Type)i, Values[i]);
		// This interpolates from Center toward the axis end. A rate of 0 gives the centre, and a
		// rate of 1 gives LinePoints[i].
		Vector3 pos = Center.localPosition + (LinePoints[i].localPosition - Center.localPosition) * rate;

		return pos;
	}

	private void UpdateLines()
	{
		Vector3[] vPlanePoints = null;

		// Plane vertices are allocated only when a filled plane is wanted, so a null array means
		// line-only drawing.
		if (bRenderPlane)
			vPlanePoints = new Vector3[Lines.Length];

		for (int i = 0; i < Lines.Length; i++)
		{
			if (vPlanePoints != null)
				vPlanePoints[i] = GetLinePosition(i);

			Lines[i].SetPosition(0, GetLinePosition(i));
			Lines[i].SetPosition(1, GetLinePosition(i + 1));
		}

		if (vPlanePoints != null)
			UpdatePlane(vPlanePoints);
	}

	public bool bRenderPlane;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	public Color PlaneColor;

	private static readonly string strLineMaterial = "LineMaterial";
	public UISprite FrontTarget;
	RenderQueueModifier Queue;

	private void UpdatePlane(Vector3[] vVertices)
	{
		// The first call adds the mesh components and loads the line material from the UICommon
		// bundle, turning shadows and probes off. It also adds a RenderQueueModifier set to FRONT
		// against FrontTarget, which orders the mesh relative to that sprite.
		if (meshFilter == null)
		{
			meshFilter = this.gameObject.AddComponent<MeshFilter>();
			meshFilter.mesh = new Mesh();
			meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
			meshRenderer.material = ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UICommon, strLineMaterial, ResourceManager.StringKeys.dotmat, false) as Material;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.useLightProbes = false;
			meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

			Queue = this.gameObject.AddComponent<RenderQueueModifier>();
			Queue.m_target = FrontTarget;
			Queue.m_type = RenderQueueModifier.RenderType.FRONT;
		}

		// Vertices are assigned before triangles, so the triangle indices refer to vertices that
		// already exist.
		meshFilter.mesh.vertices = vVertices;

		// A fan of three triangles from vertex 0 covers the pentagon. It needs at least five
		// vertices.
		meshFilter.mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 };

		Color[] vColor = new Color[vVertices.Length];
		Vector2[] vTexcoord = new Vector2[vVertices.Length];

		for (int i = 0; i < vVertices.Length; i++)
		{
			vColor[i] = PlaneColor;
			// UVs are taken straight from each vertex's local x and y position.
			vTexcoord[i] = new Vector2(vVertices[i].x, vVertices[i].y);
		}

		meshFilter.mesh.colors = vColor;
		meshFilter.mesh.uv = vTexcoord;
	}
}
