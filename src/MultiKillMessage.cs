/*
 * Queues and plays kill-streak banners for kills made by team 0. UnitTakeDamage filters each hit
 * down to a first death, builds a localization key from the attacker's kill count, and keeps one
 * pending message per attacker in DicKillMessage. A single coroutine, tracked in CorShowAni, shows
 * the pending entries one at a time. It clears that field when the queue is empty, so the next
 * kill starts a new run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiKillMessage : SingletonUiInterface
{
	protected static MultiKillMessage s_Instance;
	
	public static readonly string MessageKey = "MultiKillMessage";

	public UISprite			SpAniObject;
	public UISprite			SpUnitIcon;
	public UILabel			LbKillMessage;
	public float			fRunTime;

	private IEnumerator		CorShowAni;
	private Dictionary<Unit, string>	DicKillMessage = new Dictionary<Unit, string>();
	
	public static MultiKillMessage instance
	{
		get
		{
			if(s_Instance == null)
			{
				// Reuses a scene instance if one exists; otherwise it instantiates the prefab
				// named after the class from the battle UI bundle and runs Init on it.
				s_Instance = FindObjectOfType(typeof(MultiKillMessage)) as MultiKillMessage;
			}
			
			if(s_Instance == null)
			{
				string assetName = typeof(MultiKillMessage).Name;
				GameObject obj = Instantiate(ResourceManager.LoadData<GameObject>( AssetBundleNames.UIBattle,  assetName, ResourceManager.StringKeys.ext, false )) as GameObject;
				s_Instance = obj.GetComponent(typeof(MultiKillMessage)) as MultiKillMessage;
				s_Instance.Init();
			}

			return s_Instance;
		}
	}

	void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if(s_Instance == null)
		{
			s_Instance = gameObject.GetComponent<MultiKillMessage>();
		}
		else if(s_Instance != this)
		{ 
			// Only the duplicate component is removed; its GameObject stays.
			Destroy(this);
		}
	}

	public override void Init ()
	{
		AttachCamera ();

		SpAniObject.cachedGameObject.SetActive (false);
	}

	public override void OnEnable ()
	{
	}
	
	public override void OnDisable ()
	{
	}
	
    /// <summary>
    /// Only a victim's first death counts, and only when the attacker is on team 0.
    /// </summary>
    public void UnitTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
		// 피격자 체크
		if (Victim.isDied != true || Victim.iDiedCount != 1)
		{
			return;
		}

		// 공격자 체크
		if (Attacker.GetTeamIndex() != 0)
		{
			return;
		}
		
		// 메시지 키 추출
		string strKillMessage;
		// The key is MessageKey with the kill count appended; counts that have no localization
		// entry show nothing.
		strKillMessage = Utility.Game.AppendString( MessageKey, Attacker.iKillCount.ToString() );
        
		if (Localization.Exists(strKillMessage) != true)
		{
			return;
		}
		
		// 동일 킬 메시지 예외 처리
		if (DicKillMessage.ContainsKey(Attacker) == true)
		{
			// A later kill by the same attacker replaces that attacker's pending text, so only the
			// latest streak is shown.
			DicKillMessage[Attacker] = LM.Text(strKillMessage);
		}
		else
		{
			DicKillMessage.Add(Attacker, LM.Text(strKillMessage));
		}
		
		// 이미 보여지고 있다면 등록된 메시지를 추후 표기 되게 하고, 처리를 종료 한다.
		if (CorShowAni != null)
		{
			return;
		}
		
		// 보여지지 않았다면 어니메이션을 시작 한다.
    	StartCoroutine(CorShowAni = CorShowAniFunc());
	}

	IEnumerator CorShowAniFunc()
	{
		// The short wait lets kills from the same moment gather before the first banner.
		yield return new WaitForSeconds( 0.1f );
		
		Dictionary<Unit, string>.Enumerator DicEnum = DicKillMessage.GetEnumerator();
		while (DicEnum.MoveNext())
		{
			yield return new WaitForEndOfFrame();

			SpUnitIcon.spriteName = DicEnum.Current.Key.res_Creature.IconName;
			LbKillMessage.text = DicEnum.Current.Value;
			SpAniObject.cachedGameObject.SetActive(true);
			// The shown entry is removed, and after the pause the enumerator is fetched again so
			// entries added meanwhile are shown too. The loop ends when the dictionary is empty.
			DicKillMessage.Remove (DicEnum.Current.Key);

			yield return new WaitForSeconds( fRunTime );
			
			SpAniObject.cachedGameObject.SetActive( false );
			SpAniObject.alpha = 1.0f;
			DicEnum.Dispose();
			

			yield return new WaitForSeconds( 0.1f );
			DicEnum = DicKillMessage.GetEnumerator();
		}
		
		CorShowAni = null;
	}
}
