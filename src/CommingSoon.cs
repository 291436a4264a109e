/*
 * Coming-soon overlay that runs once in Start. If the content isn't locked, it hides itself.
 * Otherwise it hides the listed sprites, labels and effect, disables the button, and moves onto
 * the first off sprite's position. It also sizes its sprite 20 units wider than its label.
 */
using UnityEngine;

public class CommingSoon : MonoBehaviour {
	public UISprite SpCommingSoon;
	public UILabel LbCommingSoon;
    public GlobalLockInfo.CONTENTS_NAME contentsType;

	public UISprite[] OffSprite;
	public UILabel[] OffLabel;
	public UIButton DeActiveBtn;

	public GameObject GoEffect;

	protected GameObject mGo;

	#region Implementation

	[HideInInspector]
	public GameObject cachedGameObject {
		get {
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	void Start()
	{
        // A false result means the content is open, so the overlay is not needed.
        if (!Singleton<ResourceManager>.instance.isLockContents(contentsType))
        {
            cachedGameObject.SetActive(false);
        }
        else
        {
            //끌 스프라이트가 하나라도 존재할 때, 끌 스프라이트 위치에 코밍순 그려줌.
            if (OffSprite != null && OffSprite.Length > 0)
            {
                for (int i = 0; i < OffSprite.Length; i++)
                {
                    OffSprite[i].cachedGameObject.SetActive(false);
                }
                if (OffSprite[0] != null)
                {
                    cachedGameObject.transform.localPosition = OffSprite[0].transform.localPosition;
                }
            }
            if (OffLabel != null && OffLabel.Length > 0)
            {
                for (int i = 0; i < OffLabel.Length; i++)
                {
                    OffLabel[i].cachedGameObject.SetActive(false);
                }
            }

            if (GoEffect != null)
            {
                GoEffect.SetActive(false);
            }

            if (DeActiveBtn != null)
            {
                DeActiveBtn.isEnabled = false;
            }

            // For example, a 100-wide label gives a 120-wide sprite.
            SpCommingSoon.width = LbCommingSoon.width + 20;

            cachedGameObject.SetActive(true);
        }
	}
	
	#endregion
}
