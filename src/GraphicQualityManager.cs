/*
 * Camera component that turns a graphic quality level into water quality, bloom, a LOD level,
 * camera layer culling and a shader LOD ceiling. Awake loads the level from ConfigManager once per
 * process, guarded by the static bLoaded flag. Because target is only fetched in Start, that first
 * SetLOD changes the shader LOD but not the camera mask; Start runs SetLOD again a frame later
 * with the camera set. Most state is static and shared by every instance.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class GraphicQualityManager : MonoBehaviour
{
	public static GraphicQualityManager Instance;
	public int iPrevLodLevel = 0;

	public class StringKeys
	{
		public static readonly string ResolutionQuality = "ResolutionQuality";
		public static readonly string GraphicQuality = "GraphicQuality";
		public static readonly string ShaderQuality = "ShaderQuality";
		public static readonly string WaterQuality = "WaterQuality";
		public static readonly string Glow = "Glow";
	}

	private static bool bLoaded = false;

	/// <summary>
	/// SetQuality maps 2 and above to high water with bloom and LOD 0, 1 to medium water without
	/// bloom and LOD 0, and lower values to medium water without bloom and LOD 1. It never selects
	/// LOD 2.
	/// </summary>
	public static int graphicQuality = 2; // 0 : low, 1:, 2:high
    public static int wantedGraphicQuality = -1; // 0 : low, 1:, 2:high
	
    public static int iLodLevel = 0;

	Camera target;

	void Awake()
	{
		Load();
	}

    public void SetQuality(int iLevel)
    {
        graphicQuality = iLevel;

        // 그래픽 옵션 적용
        if (graphicQuality >= 2)
        {
            UnityStandardAssets.Water.WaterBase.waterQuality = UnityStandardAssets.Water.WaterQuality.High;
            IW2_BloomOptimized.bUse = true;
            iLodLevel = 0;
        }
        else if (graphicQuality >= 1)
        {
            UnityStandardAssets.Water.WaterBase.waterQuality = UnityStandardAssets.Water.WaterQuality.Medium;
            IW2_BloomOptimized.bUse = false;
            iLodLevel = 0;
        }
        else
        {
            UnityStandardAssets.Water.WaterBase.waterQuality = UnityStandardAssets.Water.WaterQuality.Medium;
            IW2_BloomOptimized.bUse = false;
            iLodLevel = 1;
        }

        SetLOD(iLodLevel);
    }

	public void Load()
	{
        if (bLoaded)
            return;

        // int.Parse throws if the stored value is not an integer.
        graphicQuality = int.Parse(ConfigManager.instance.GetValue(ConfigType.CT_GraphicQuality));
        SetQuality(graphicQuality);

		bLoaded = true;
	}
	
	public void Save(int iGraphicQuality  )
    {
		// Writes under the "GraphicQuality" key, which differs from the enum-name key that
		// ConfigManager reads.
		PlayerPrefs.SetInt(StringKeys.GraphicQuality, iGraphicQuality);
    }

	void Start()
	{
		target = GetComponent<Camera>();
		Instance = this;

		StartCoroutine( SetLOD_NextFrame(iLodLevel) );
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void SetGlow( bool b )
	{
		IW2_BloomOptimized.bUse = b;
	}

	IEnumerator SetLOD_NextFrame(int iLod)
	{
		yield return null;

		SetLOD(iLod);
	}

	public void SetLOD( int iLevel )
	{
		iLodLevel = iLevel;
				
		if( target != null )
		{
			// Level 2 and above hides the LOD1 layer, and level 1 and above hides the LOD2 layer.
			// For example, level 1 culls LOD2 but keeps LOD1, and level 0 shows both.
			if( iLevel >= 2 )
			{
				target.cullingMask &= ~Utility.Game.GetCustomLayerMask( Utility.Game.ECustomLayer.LOD1 );
			}
			else
			{
				target.cullingMask |=  Utility.Game.GetCustomLayerMask( Utility.Game.ECustomLayer.LOD1 );
			}
			
			if( iLevel >= 1 )
			{
				target.cullingMask &= ~Utility.Game.GetCustomLayerMask( Utility.Game.ECustomLayer.LOD2 );
			}
			else
			{
				target.cullingMask |=  Utility.Game.GetCustomLayerMask( Utility.Game.ECustomLayer.LOD2 );
			}
		}

		// A higher level gives a lower shader LOD ceiling: 2 and above gives 201, 1 gives 301, and
		// anything else gives 501.
		int iLod = 501;
        if (iLevel >= 2)
        {
            iLod = 201;
        }
        else if (iLevel >= 1)
        {
            iLod = 301;
        }
        else
        {
            iLod = 501;
        }

        Shader.globalMaximumLOD = iLod;

		// modify material(shader) lodj 
		{
			// Covers the shared materials of every active Renderer, so the cap also reaches other
			// objects using those materials. MeshPool is told the same value.
			Renderer[] all = FindObjectsOfType<Renderer>();
			for (int i = 0; i < all.Length; ++i)
			{
				for (int j = 0; j < all[i].sharedMaterials.Length; ++j)
				{
					Material m = all[i].sharedMaterials[j];
					if (m != null)
					{
						m.shader.maximumLOD = iLod;
					}
				}
			}
			
			MeshPool.instance.SetShaderLOD(iLod);
		}
	}
}
