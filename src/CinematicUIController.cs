/*
 * Switches the screen between a normal and a cinematic layout: a cinematic shows ActiveList and
 * hides DeactiveList, and the normal layout does the reverse. The skip button is forwarded to the
 * delegate given when the cinematic starts. Awake calls Show with false, so every object starts in
 * the normal layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicUIController : MonoBehaviour
{
    public UILabel              LbBossName;
    public UIButton             BtSkip;

	public List<GameObject>		ActiveList = new List<GameObject>();
	public List<GameObject>		DeactiveList = new List<GameObject>();

	bool bIsCinematic = false;

    EmptyDelegate               SkipDelegate = null;

	void Awake()
	{
		Show(bIsCinematic);
	}

    public void SetBossName(string BossName)
    {
        LbBossName.text = BossName;
    }

    public void Show(bool bCinematic, EmptyDelegate SkipDele = null)
    {		
		for (int i = 0; i < DeactiveList.Count; ++i)
		{
			// activeSelf is compared first so SetActive runs only on objects whose state actually
			// changes.
			if (DeactiveList[i].activeSelf != !bCinematic)
			{
				DeactiveList[i].SetActive(!bCinematic);
			}
		}

		for (int i = 0; i < ActiveList.Count; ++i)
        {
            if (ActiveList[i].activeSelf != bCinematic)
            {
                ActiveList[i].SetActive(bCinematic);
            }
        }

        if (bCinematic)
        {
            // The delegate is replaced only on entering a cinematic; Show(false) leaves the
            // previous one in place for OnClick_Skip.
            SkipDelegate = SkipDele;
			bool bSkip = SceneController.Mode != eBattleMode.TUTORIAL;					//	튜토리얼이면 스킵 제외
			if ((SceneController.Mode == eBattleMode.STORY) &&							//	스테이지 클리어 일회이상 있을때만 스킵 가능
				!Singleton<AccountInfo>.instance.stage.IsClearedMap(SceneController.MapInfo))
			{
				bSkip = false;
			}
			if (BtSkip.cachedGameObject.activeSelf != bSkip)
			{
				BtSkip.cachedGameObject.SetActive( bSkip );
			}
        }
    }

    public void OnClick_Skip()
    {
        if (SkipDelegate == null)
        {
            return;
        }

        SkipDelegate();
    }
}
