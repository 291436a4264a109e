/*
 * Runs a tutorial step that highlights the skill-up item for the skill type named in sub_info.
 * Active searches this object's children for the matching item, covers it with a highlight panel
 * and arms the step. If nothing matches, the tutorial closes. Update then polls, and once the
 * skill-up popup is open, it releases the highlight and reports completion.
 */
using UnityEngine;

public class TutorialObject_HeroSkill : TutorialObject
{
    private UIHeroSkillUpItem heroSkill;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

	public override GameObject Active(string sub_info)
	{
        // sub_info holds a skill type name, which is converted to a Skill.ESkillType value.
        Skill.ESkillType skType = Utility.Game.ParseToEnum<Skill.ESkillType>(sub_info, true);

        UIHeroSkillUpItem[] components = cachedGameObject.GetComponentsInChildren<UIHeroSkillUpItem>();

        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                // The first child item whose skill has that type is used.
                if (components[i].skill.Type == skType)
                {
                    heroSkill = components[i];
                    break;
                }
            }
        }

        // Index가 없으면 그냥 닫아야한다.
        if( heroSkill == null )
        {
            Singleton<TutorialManager>.instance.CloseTutorial( false );
            return null;
        }
		
        // 5. Panel을 덮어씌워준다.
        CreatePanel( heroSkill.gameObject );

		SavedOnClick = true;
		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
            
		}
        else 
		{
            Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
        }

		return heroSkill.gameObject;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        // Only releases a panel while a target is stored, so calling this before Active does
        // nothing.
        if( heroSkill != null )
		{
            ReleasePanel( heroSkill.gameObject );
		}

        heroSkill = null;
        SavedOnClick = false;
	}

    void Update()
    {
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			return;
		}
		
		// Completion is detected by polling for the popup rather than by a click event.
		if( Popup_HeroSkillUp.IsOpen )
        {
            // 탭할 수 없는 곳은 다시 연결해준다.
            Deactive();
			Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
            enabled = false;
        }
    }
}
