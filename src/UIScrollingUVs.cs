/*
 * Scrolls a texture offset on one material of this renderer by uvAnimationRate units per second
 * once delayTimeSec has passed. When either component of the offset leaves the range -1 to 1, the
 * offset and the timer reset, so the delay repeats before the next cycle.
 */
using UnityEngine;

public class UIScrollingUVs : MonoBehaviour 
{
	public Vector2		uvAnimationRate  = new Vector2( 1.0f, 0.0f );
	public string		textureName      = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	public int materialIndex = 0;
	
	private float		mTime;
	public float		delayTimeSec = 1.0f;
	
	Renderer rend;
	
	void Start()
	{
		rend = GetComponent<Renderer>();
	}
	
	void LateUpdate()
	{
		mTime += Time.deltaTime;
		
		if ( mTime >= delayTimeSec )
		{
			// With a rate of (0.5, 0), the offset passes 1 about 2 seconds after the delay ends,
			// then resets.
			uvOffset += ( uvAnimationRate * Time.deltaTime );
			if(rend.enabled)
			{
				rend.materials[materialIndex].SetTextureOffset( textureName, uvOffset );
			}
			
			if( uvOffset.x > 1.0f || uvOffset.y > 1.0f || uvOffset.x < -1.0f || uvOffset.y < -1.0f )
			{
				mTime = 0.0f;
				uvOffset = Vector2.zero;
			}
		}
	}
}
