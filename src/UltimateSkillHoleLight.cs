/*
 * Cuts up to three light holes into a screen texture, each following a unit for LightHoleDuration
 * after it is set. SetLightHole picks a slot in LightHoles and writes its screen coordinate to the
 * material property named HoleCoordName plus the slot number, 1 to 3. When the texture is hidden,
 * it also starts the UpdateLightHole coroutine. That coroutine tracks owners every 0.03 seconds,
 * clears expired slots, and calls DisableLightHole when none remain; DisableLightHole hides the
 * texture and zeroes all three properties. ResetLightHole stops the coroutine and does the same at
 * once.
 */
using UnityEngine;
using System.Collections;

public class UltimateSkillHoleLight : SingletonUiInterface
{
	protected static UltimateSkillHoleLight s_Instance;

	public static readonly string HoleCoordName = "_Center";
	private static readonly bool bCheckTime = true;
	private static readonly float LightHoleDuration = 1.0f;

	public UITexture LightHoleTex;

	private IEnumerator CorUpdateLightHole;
	private int HoleIndex;

	struct SLightHole
	{
		public Unit Owner;
		public Vector4 Coord;
		public float EndTime;
	};
	/// <summary>
	/// SetLightHole wraps HoleIndex at 3, which matches this length.
	/// </summary>
	private SLightHole[] LightHoles = new SLightHole[3];

	public static UltimateSkillHoleLight instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = FindObjectOfType( typeof( UltimateSkillHoleLight ) ) as UltimateSkillHoleLight;
			}
			
			if( s_Instance == null )
			{
				string assetName = typeof (UltimateSkillHoleLight).Name;
				GameObject obj = Instantiate(ResourceManager.LoadData<GameObject>( AssetBundleNames.UIBattle,  assetName, ResourceManager.StringKeys.ext, false )) as GameObject;
				s_Instance = obj.GetComponent(typeof(UltimateSkillHoleLight)) as UltimateSkillHoleLight;
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}

	void OnDestroy()
	{
		s_Instance = null;
	}
 
	protected virtual void Awake(){
		if( s_Instance == null )
		{
			s_Instance = gameObject.GetComponent<UltimateSkillHoleLight>();
		}else if( s_Instance != this )
		{ 
			// A second component is destroyed, so s_Instance stays the first one registered.
			Destroy( this );
		}
	}

	public override void Init ()
	{
		base.Init ();
		HoleIndex = 0;
		for(int i = 0; i < LightHoles.Length; ++i)
		{
			LightHoles[i] = new SLightHole();
		}
	}

	public override void OnEnable ()
	{

	}
	
	public override void OnDisable ()
	{

	}
	
	public void SetLightHole(Unit InOwner)
	{
		// HoleIndex advances by one per call and wraps here, giving round-robin reuse when every
		// slot is taken.
		if(HoleIndex >= 3)
		{
			HoleIndex = 0;
		}
		
		// A free slot overrides the round-robin choice. With slots 0 and 2 free, the loop ends on
		// 2, the last free one.
		for(int i = 0; i < LightHoles.Length; ++i)
		{
			if(LightHoles[i].Owner == null)
			{
				HoleIndex = i;
			}
		}
		
		LightHoles[HoleIndex].Owner = InOwner;
		Vector4 Coord = GetLightHoleCoord( InOwner.tr.position );
		LightHoles[HoleIndex].Coord = Coord;
		// The slot lasts one second from now, and its coordinate is written to the texture's
		// material right away so the hole appears before the coroutine's next pass.
		LightHoles[HoleIndex].EndTime = Time.time + LightHoleDuration;

		// 바로 갱신 시킨다.
		LightHoleTex.material.SetVector(Utility.Game.AppendString( HoleCoordName, (HoleIndex + 1).ToString() ), Coord);

		++HoleIndex;
		
		if(LightHoleTex.cachedGameObject.activeSelf == false)
		{
			LightHoleTex.cachedGameObject.SetActive(true);
			StartCoroutine(CorUpdateLightHole = UpdateLightHole());
		}
		else
		{
			// When the texture is already shown, detaching the widget and marking it changed makes
			// NGUI rebuild it with the updated material.
			LightHoleTex.RemoveFromPanel();
			LightHoleTex.MarkAsChanged();
		}
	}

	private Vector4 GetLightHoleCoord(Vector3 WorldPosition)
	{
		Vector3 ViewportPoint = Camera.main.WorldToViewportPoint( WorldPosition );

		// Compresses viewport y from the range 0 to 1 into 0.25 to 0.75 around the center: 0.9
		// becomes 0.7 and 0.2 becomes 0.35, while x is kept.
		if( ViewportPoint.y >= 0.5f )
		{
			ViewportPoint.y -= 0.5f;
			ViewportPoint.y = (ViewportPoint.y / 2.0f);
			ViewportPoint.y += 0.5f;
		}
		else
		{
			ViewportPoint.y = ( ViewportPoint.y / 2.0f );
			ViewportPoint.y = ViewportPoint.y + 0.25f;
		}

		return new Vector4( ViewportPoint.x, ViewportPoint.y, 0.0f, 0.0f);
	}
	
	public void ResetLightHole()
	{
		if(CorUpdateLightHole != null)
		{
			StopCoroutine(CorUpdateLightHole);
		}
		
		DisableLightHole();
	}
	
	private void DisableLightHole()
	{
		LightHoleTex.cachedGameObject.SetActive(false);
		HoleIndex = 0;
		
		for(int i = 0; i < LightHoles.Length; ++i)
		{
			LightHoles[i].Owner = null;
			string CoordName = Utility.Game.AppendString( HoleCoordName, (i + 1).ToString() );
			LightHoleTex.material.SetVector(CoordName, Vector4.zero);
		}
	}
	
	private IEnumerator UpdateLightHole()
	{
		while(true)
		{
			// A hidden texture, as after ResetLightHole, ends the loop with yield break and skips
			// the DisableLightHole call at the end.
			if(LightHoleTex.cachedGameObject.activeSelf == false)
			{
				yield break;
			}
			
			int iCount = 0;
			for(int i = 0; i < LightHoles.Length; ++i)
			{
				if(LightHoles[i].Owner != null)
				{
					// bCheckTime is always true, so every slot expires one second after its last
					// SetLightHole.
					if(bCheckTime && LightHoles[i].EndTime < Time.time)
					{
						LightHoles[i].Owner = null;
						// Later updates go to the draw call's dynamic material, and only once that
						// material exists.
						if(LightHoleTex.drawCall != null && LightHoleTex.drawCall.dynamicMaterial != null)
						{
							string CoordName = Utility.Game.AppendString( HoleCoordName, (i + 1).ToString() );
							LightHoleTex.drawCall.dynamicMaterial.SetVector(CoordName, Vector4.zero);
						}
					}
					else
					{
						++iCount;
						
						Vector4 Coord = GetLightHoleCoord( LightHoles[i].Owner.tr.position );
						// The property is rewritten only when x or y has moved, which avoids a
						// material update for units standing still.
						if(LightHoles[i].Coord.x != Coord.x ||
							LightHoles[i].Coord.y != Coord.y)
						{
							LightHoles[i].Coord = Coord;
							if(LightHoleTex.drawCall != null && LightHoleTex.drawCall.dynamicMaterial != null)
							{
								string CoordName = Utility.Game.AppendString( HoleCoordName, (i + 1).ToString() );
								LightHoleTex.drawCall.dynamicMaterial.SetVector(CoordName, Coord);
							}
						}
					}
				}
			}
			
			// With no live slot left, the loop breaks and DisableLightHole hides the texture.
			if(iCount <= 0)
			{
				break;
			}
			
			yield return new WaitForSeconds(0.03f);
		}
		DisableLightHole();
	}
}
