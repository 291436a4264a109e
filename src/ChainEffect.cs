/*
 * Draws a beam effect from an owner unit to a target unit. Init takes a pooled effect, plays it
 * and collects its FX_DragableTexture parts and renderers. Each Update then aims those parts from
 * the source point to the target and stretches them to the distance between them. Update calls
 * Destroy on its own when either unit dies.
 */
using UnityEngine;

public class ChainEffect
{
	public Unit OwnerUnit;
	public Unit TargetUnit;	
	public Transform ToBone;
	public Transform FromBone;
	public Effect effChain;
	public FX_DragableTexture[] dragableTextures;
	public Renderer[] dragableRenderers;
	
	
	public void Init( int InEffIndex )
	{
		// If the pool returns null, Update and Destroy find nothing to work on.
		effChain = Singleton<EffectPool>.instance.GetEffect( InEffIndex, OwnerUnit.thisGameObject, false, false, true, 0f, 0f);
		if (effChain != null)
		{
			effChain.PlayEffect( Vector3.zero );

			dragableTextures = effChain.GetComponentsInChildren<FX_DragableTexture>();
			dragableRenderers = effChain.GetComponentsInChildren<Renderer>();
		}
	}
	
	public void Update( Unit ut, float fDeltaTime)
	{
		if( effChain == null ) return;
		
		if ( OwnerUnit.isDied || TargetUnit.isDied )
		{
			Destroy();
			return;
		}
		
		Vector3 vFrom;
		
		// Each end uses its bone if one is set, otherwise the unit's centre position.
		if( FromBone )
			vFrom = FromBone.position;
		else
			vFrom = OwnerUnit.GetCenterPosition();		
		
		Vector3 vTo;
		
		if( ToBone )
			vTo = ToBone.position;
		else
			vTo = TargetUnit.GetCenterPosition();
		
		
		Vector3 vTmpDir = ( vTo - vFrom ); 				
		// Rotates local forward onto the source-to-target direction, so each part points along the
		// beam.
		Quaternion qTmpRotation = Quaternion.FromToRotation( Vector3.forward, vTmpDir );
		float fTmpDist = vTmpDir.magnitude;
		
		for (int i = 0; i < dragableTextures.Length; ++i)
		{
			if (dragableTextures[i].cachedGameObject.activeSelf == false)
			{
				dragableTextures[i].cachedGameObject.SetActive(true);
			}

			dragableTextures[i].cachedTransform.rotation = qTmpRotation;
			dragableTextures[i].cachedTransform.position = vFrom;
			dragableTextures[i].Dist = fTmpDist;
		}

		for (int i = 0; i < dragableRenderers.Length; ++i)
		{
			// The texture tiles twice per unit of distance: a distance of 3 gives an x scale of 6.
			dragableRenderers[i].material.mainTextureScale = new Vector2( 2f * fTmpDist, 1f  );
		}
	}
	
	/// <summary>
	/// A second call finds every field already null and does nothing.
	/// </summary>
	public void Destroy()
	{
		if( effChain != null )
		{
			effChain.TurnOffEffect(0, false);
			effChain = null;
		}

		if (dragableTextures != null)
		{
			dragableTextures = null;
		}

		if (dragableRenderers != null)
		{
			for (int i = 0; i < dragableRenderers.Length; ++i)
			{
				// The texture scale is reset before the renderer references are dropped.
				dragableRenderers[i].material.mainTextureScale = Vector2.zero;
			}
		}

		dragableRenderers = null;
	}
}
