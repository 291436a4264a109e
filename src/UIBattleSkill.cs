/*
 * Drives one hero's skill button, covering the portrait, HP bar, mana fill and the charge,
 * selection and crowd-control effects. SetData binds a unit and an optional skill. Update then
 * polls the unit each frame: it shows the death state once and returns early while the unit is
 * dead, and switches effects on or off only when their state changes. A tap selects the unit, or
 * fires the skill if the unit is already selected and its mana is full. A drag longer than 7 fires
 * the skill whenever mana is full.
 */
using UnityEngine;
using System;

public class UIBattleSkill : MonoBehaviour
{
	protected GameObject mGo;
	
	public UISprite SpConstellationBg;
	public UISprite SpUnitIcon;
	public UISprite SpSkillIcon;
	public SimpleSlider SliderHP;
	public UISlider SliderMana;
	
	public UISprite SpDied;
	
	public GameObject	FxClick;
	public GameObject	FxChargeOn;
	public GameObject	FxCharging;
	public GameObject	FxSelected;
	public Transform	FxChargeTouch;
	public GameObject[]	FxCCState;
	
	private Unit  Owner 	  = null;
	private Skill skill		  = null;
	private float DisplayMaxMana = 0;
	private bool  bOldDied = false;
	
	private Unit.ECrowdControl OldCC = Unit.ECrowdControl.None;
	
	[HideInInspector]public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	
	public void SetData(Unit InOwner, Skill InSkill)
	{
		Owner = InOwner;
		skill = InSkill;
		// Max mana is captured once here; Update compares against this cached value.
		DisplayMaxMana = InOwner.GetMaxMana();
		if( skill == null ){
			// With no skill, the mana cover is set full and the skill icon is hidden.
			SliderMana.value = 1.0f;
			SpSkillIcon.cachedGameObject.SetActive(false);
			
		}
		
		if( skill != null )
			SpSkillIcon.cachedGameObject.SetActive(true);
		SpConstellationBg.spriteName = Utility.Game.GetHeroSlotOfSprite(Owner.res_Creature.Constellation);
		SpUnitIcon.spriteName = Owner.res_Creature.IconName;
		// The skill icon's sprite is set only while the icon is active, which means only when a
		// skill is bound.
		if( SpSkillIcon.cachedGameObject.activeSelf ){
			SpSkillIcon.spriteName  = skill.Res_Skill.IconName;
		}
		if( SpDied != null )
			SpDied.cachedGameObject.SetActive(false);
		if( !cachedGameObject.activeSelf )
			cachedGameObject.SetActive(true);
	}
	
	public void ChangeFxCharge(bool isRightPos)
	{
		// Only story and star-awaken dungeon modes change the charge-touch effect's rotation;
		// other modes leave it as it is.
		if(SceneController.Mode == eBattleMode.STORY) 
			FxChargeTouch.localRotation = Quaternion.identity;
		else if(SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON)
			FxChargeTouch.eulerAngles 	= isRightPos ? new Vector3(0f, 0f, 90f) : new Vector3(0f, 0f, -90f);
	}

	private void UsingSkill()
	{
		Skill.Reason reason;
		if(UseUltimateSkill(out reason)) {
			// Turning FxClick off before turning it on restarts the click effect even if it is
			// already playing.
			if(FxClick.activeSelf) FxClick.SetActive(false);
			FxClick.SetActive(true);
		}
	}

	/// <summary>
	/// On failure, reason carries the skill's Reason_CannotUse; UsingSkill does not use it.
	/// </summary>
	private bool UseUltimateSkill(out Skill.Reason reason)
	{
		reason = Skill.Reason.Normal;
		if(skill.IsUsable())
		{
			skill.Action();
			return true;
		}

		reason = skill.Reason_CannotUse;
		return false;
	}
	
	public void SetAutoSkill(bool bActive)
	{
		if(skill != null) skill.SetAutoAI(bActive);
	}
	
	void OnDrag(Vector2 delta)
	{	
		if(Owner == null || skill == null)
			return;
		
		if(delta.magnitude > 7f)
		{
			if (Owner.stat.DisplayMana >= DisplayMaxMana)
			{
				PlayerController.pc.SetSelectUnit(Owner, true);
				UsingSkill();
			}
		}
	}
	
	void OnClick()
	{
		if(Owner == null)
			return;

		if ((skill != null) &&
			(PlayerController.SelectedUnit != null) &&
			(PlayerController.SelectedUnit == Owner ) &&
			(Owner.stat.DisplayMana >= DisplayMaxMana) )
		{
			UsingSkill();
		}
		else
		{
			PlayerController.pc.SetSelectUnit(Owner, true);
		}
	}
	
	void Update()
	{		
		if(Owner == null)
			return;
		
		// bOldDied makes the death presentation run once per death rather than every frame.
		if( Owner.isSpawn && Owner.isDied ){
			if( bOldDied == false ){
				SliderHP.SetSliderValue(0);
				SliderMana.value = 1;
				if(FxChargeOn.activeSelf) FxChargeOn.SetActive(false);
				if(FxCharging.activeSelf ) FxCharging.SetActive(false);
				SetCCState();
				bOldDied = true;
				if( SpDied != null )
					SpDied.cachedGameObject.SetActive(true);
			}
			return;
		}else{
			bOldDied = false;
			if( SpDied != null && SpDied.cachedGameObject ){
				SpDied.cachedGameObject.SetActive(false);
			}
		}
		
		if( SliderHP.gameObject.activeSelf )
			SliderHP.SetSliderValue( (float)Owner.stat.DisplayHP / (float)Owner.stat.DisplayMaxHP );
		
		if(skill != null)
		{			
			if (Owner.stat.DisplayMana >= DisplayMaxMana)
			{
				if(FxChargeOn.activeSelf == false)
				{
					FxChargeOn.SetActive(true);
				}
			}
			else
			{
				if(FxChargeOn.activeSelf == true)
				{
					FxChargeOn.SetActive(false);
				}
			}
			
			// The slider works as a cover: value = 1 − mana/max. For example, 30 of 100 mana gives
			// 0.7 and full mana gives 0, so FxCharging shows only while charging.
			SliderMana.value = 1-(Owner.stat.DisplayMana/DisplayMaxMana);
			if( SliderMana.value > 0 ){
				if( FxCharging.activeSelf == false ){
					FxCharging.SetActive(true);
				}
			} else if(SliderMana.value <= 0 )
				if( FxCharging.activeSelf == true ){
					FxCharging.SetActive(false);
				}
		}
		
		if( OldCC != Owner.CC_State ){
			SetCCState( Owner.CC_State );
		}
		
		if(PlayerController.SelectedUnit == Owner) 
		{ 
			if(FxSelected.activeSelf == false) FxSelected.SetActive(true); 
		}else
		{ 
			if(FxSelected.activeSelf == true ) FxSelected.SetActive(false); 
		}
	}
	
	public void ClearData()
	{
		FxClick.SetActive(false);
		FxChargeOn.SetActive(false);
		FxSelected.SetActive(false);
		// Owner becomes null, which stops Update, but the bound skill is kept.
		SetCCState( Unit.ECrowdControl.None );
		
		Owner 	  = null;
		cachedGameObject.SetActive(false);
	}
	
	public int GetSlotNum()
	{
		// Returns -1 when no unit is bound.
		if(Owner != null)
			return Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotNum(Owner.heroInfo.uid, false);
		return -1;
	}
	
	public void SetCCState(Unit.ECrowdControl CCState = Unit.ECrowdControl.None)
	{
		// OldCC is stored even in arena mode, where no crowd-control effect is shown, so Update
		// does not call again until the state changes.
		OldCC = CCState;
		if( SceneController.Mode == eBattleMode.ARENA )
			return ;
		
		// A state whose value is 1 lights FxCCState[0], and so on; a value with no matching slot
		// hides every effect.
		int iIndex = (int)CCState-1;
		for(int i = 0; i < FxCCState.Length; ++i){
			if( i == iIndex ){
				if( FxCCState[i].activeSelf )
					FxCCState[i].SetActive(false);
				// Turning the matching effect off before turning it on replays it when the state
				// is set again.
				FxCCState[i].SetActive(true);
			}else if( FxCCState[i].activeSelf ){
				FxCCState[i].SetActive(false);				
			}	
		}
	}
}
