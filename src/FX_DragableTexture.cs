using UnityEngine;

/// <summary>
/// A stretched texture effect (chains, beams): Dist is its length along local Z, vScale its
/// base scale.
/// </summary>
public class FX_DragableTexture : MonoBehaviour
{
	public Vector3 vScale = Vector3.one;
	float fDist = 0f;

	GameObject mGo;
	Transform mTrans;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } set { mTrans = value; } }

	public float Dist
	{
		get { return fDist; }
		set
		{
			fDist = value;
			cachedTransform.localScale = new Vector3(vScale.x, vScale.y, vScale.z * fDist);
		}
	}
}
