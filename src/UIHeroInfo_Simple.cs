/*
 * Fills a small hero slot widget from a uid and a creature index, and reports clicks. SetData
 * hides the slot for uid 0. Otherwise it sets the icon, background and line sprites from the
 * creature resource, fills whichever owner name, level, grade and death-knight parts are assigned,
 * and shows the slot. OnClick passes the stored uid to SelectCallback.
 */
using System;
using UnityEngine;

public class UIHeroInfo_Simple : MonoBehaviour
{
	public static readonly string				SelectFunc	= "SelectSimpleHeroInfo";

	protected                   GameObject mGo              ;
	[SerializeField] UISprite               SpUnitIcon      ;
	[SerializeField] UISprite               SpBgSlot        ;
	[SerializeField] UISprite               SpSlotLine      ;
	[SerializeField] UILabel                LbLevel         ;
	[SerializeField] UISprite               SpGrade         ;
	[SerializeField] UILabel                LbOwnerName     ;
	[SerializeField] UISprite               SpDeathKnightIcon;

    [HideInInspector] public GameObject cachedGameObject { get { if (( mGo == null ) == true) { mGo = gameObject; } return mGo; } }

	[HideInInspector] public long uid;
	[HideInInspector] public LongDelegate SelectCallback;
	
	public void SetData(long in_uid, int hero_index, string owner_name = "", int owner_level = 0, int level = 0, int grade = 0, int deathknightLevel = 0)
    {
		uid = in_uid;

		// A uid of 0 marks an empty slot, which is hidden without reading hero_index.
		if(uid == 0) 
		{
			cachedGameObject.SetActive(false);
			return;
		}

		ResCreature res_cre = Singleton<ResourceManager>.instance.GetResCreature(hero_index);

		SpUnitIcon.spriteName = res_cre.IconName;
        SpBgSlot  .spriteName = Utility.Game.GetHeroSlotOfSprite    (res_cre.Constellation);
		SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(res_cre.Race);

		if(LbOwnerName != null)
		{
			// An owner level of 0 or less shows the bare name.
			if(owner_level > 0)	
			{
				LbOwnerName.text = Utility.Game.GetLvNameFormat(owner_level, owner_name);
			}
			else
			{
				LbOwnerName.text = owner_name;
			}
		}

		if(LbLevel != null && SpGrade != null)
		{
			if (deathknightLevel <= 0)
			{
				Utility.Game.sharedSB.Length = 0;
				// grade is a 1-based index into HeroMaxLevel, so grade 3 checks HeroMaxLevel[2].
				// Grades outside 1 to its length show the fixed "Lv-99" text.
				if (grade <= 0 || grade > Utility.Game.HeroMaxLevel.Length)
				{
					Utility.Game.sharedSB.Append("Lv-99");
				}
				else if (level >= Utility.Game.HeroMaxLevel[grade - 1])
				{
					// A level at or above the cap for this grade shows the max text instead of a
					// number.
					Utility.Game.sharedSB.Append(Utility.Game.stringMAX_color);
				}
				else
				{
					Utility.Game.sharedSB.AppendFormat("Lv{0}", level);
				}
				LbLevel.text = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;

				// The activeSelf checks skip SetActive calls when the state already matches.
				if (LbLevel.cachedGameObject.activeSelf == false)
				{
					LbLevel.cachedGameObject.SetActive(true);
				}
			}
			else
			{
				// A death-knight level hides the level label, and the icon is shown below instead.
				if (LbLevel.cachedGameObject.activeSelf == true)
				{
					LbLevel.cachedGameObject.SetActive(false);
				}
			}
			// The grade sprite is set whenever both the level and grade widgets exist, whether or
			// not the hero is a death knight.
			SpGrade.spriteName = Utility.Game.GetGradeStarOfSprite(grade, HeroInfo.GetHeroAwake(hero_index), res_cre.Type);
			SpGrade.AdjustBaseSize();

		}

		if (SpDeathKnightIcon != null)
		{
			if (deathknightLevel > 0)
			{
				if (SpDeathKnightIcon.cachedGameObject.activeSelf == false)
				{
					SpDeathKnightIcon.cachedGameObject.SetActive(true);
				}
			}
			else
			{
				if (SpDeathKnightIcon.cachedGameObject.activeSelf == true)
				{
					SpDeathKnightIcon.cachedGameObject.SetActive(false);
				}
			}
		}

        cachedGameObject.SetActive(true);
    }

	void OnClick()
	{
		if(SelectCallback != null)
		{
			// Reached through NGUI's OnClick message; it does nothing when no callback is set.
			SelectCallback.Invoke(uid);
		}
	}
}
