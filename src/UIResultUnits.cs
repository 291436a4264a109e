/*
 * Shows the heroes from a battle result with their experience bars, starting from the levels and
 * experience saved before the battle. SetHeros must run first, filling heroInfos and OldHeroLevel
 * slot by slot. PlayExpAnim then animates each visible bar toward the new experience.
 * NotifyFullSlider is called back by a bar; it raises that slot's shown level and labels it as a
 * level up or as max level.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIResultUnits : MonoBehaviour
{
    public UIHeroInfo[] uiHeros;
    public SimpleSlider[] heroExps;
    public UILabel[] LevelUp;
    public UIGrid heroGrid;
    private int[] OldHeroLevel;
    
    private HeroInfo[] heroInfos;



    public void SetHeros(Dictionary<long, BattleGainInfo.HeroInfoBackup> DicPreHero)
    {
        if (DicPreHero == null)
        {
            return;
        }

        // Slots follow the dictionary's key order. Slots past the key count are cleared, keys past
        // the slot count are not shown, and a hero missing from the account leaves heroInfos null
        // in its slot.
        long[] uids = new List<long>(DicPreHero.Keys).ToArray();
        heroInfos = new HeroInfo[uids.Length];
        OldHeroLevel = new int[uids.Length];

        for (int i = 0; i < uiHeros.Length; i++)
        {
            if (uids.Length <= i)
            {
                uiHeros[i].SetData(null, false, false);
                continue;
            }

            if (Singleton<AccountInfo>.instance.Heroes.ContainsKey(uids[i]))
            {
                heroInfos[i] = Singleton<AccountInfo>.instance.Heroes[uids[i]];

                int oldExp = 0;
                OldHeroLevel[i] = 0;
                if (DicPreHero != null && DicPreHero.ContainsKey(uids[i]))
                {
                    oldExp = DicPreHero[uids[i]].iExp;
                    OldHeroLevel[i] = DicPreHero[uids[i]].iLevel;
                }

                float fExpMeterPos = Singleton<ResourceManager>.instance.GetExpPercent(oldExp, heroInfos[i].grade, OldHeroLevel[i]);
                // Only the fractional part is shown, so a value of 2.35 puts the bar at 0.35.
                heroExps[i].SetSliderValue(fExpMeterPos % 1);
                LevelUp[i].cachedGameObject.SetActive(false);
                uiHeros[i].SetData(heroInfos[i], false, false);
                uiHeros[i].SetLevel(heroInfos[i].grade, OldHeroLevel[i], heroInfos[i].DeathKnightLevel);
            }
        }

        // Setting repositionNow makes the grid lay its children out again on its next update.
        heroGrid.repositionNow = true;
    }





    public void PlayExpAnim()
    {
        if (heroInfos == null)
        {
            return;
        }

        for (int i = 0; i < heroInfos.Length; ++i)
        {
            // The count sound plays once if any hero can still level; null entries are skipped.
            if (heroInfos[i] != null && !heroInfos[i].IsMaxLevel())
            {
                Singleton<SoundManager>.instance.Active(gameObject, SoundKeys.sound_combat_result_count, eSoundType.SoundsUI);
                break;
            }
        }

        for (int i = 0; i < uiHeros.Length; i++)
        {
            if (!uiHeros[i].cachedGameObject.activeSelf)
            {
                continue;
            }
            
            if (heroInfos[i] != null)
            {
                // The last argument registers NotifyFullSlider as a callback that receives the
                // bar's GameObject.
                heroExps[i].PlaySliderValue(Singleton<ResourceManager>.instance.CalcWillExpPercent(heroInfos[i].exp, heroInfos[i].grade, OldHeroLevel[i]), 1f, new GameObjectDelegate(NotifyFullSlider));
            }
        }
    }





    void NotifyFullSlider(GameObject Go)
    {
        for (int i = 0; i < heroExps.Length; ++i)
        {
            // The bar is matched by GameObject to find its slot, and only the first match is
            // handled.
            if (Go != heroExps[i].gameObject)
            {
                continue;
            }
            
            OldHeroLevel[i]++;
            uiHeros[i].SetLevel(heroInfos[i].grade, OldHeroLevel[i], heroInfos[i].DeathKnightLevel);
            LevelUp[i].cachedGameObject.SetActive(true);
            string key = LocKeys.ResultUnitLevelup;
            // HeroMaxLevel is indexed by grade minus one; with grade 1 and a cap of 30, reaching
            // level 30 shows the max-level text instead.
            if (OldHeroLevel[i] >= Utility.Game.HeroMaxLevel[heroInfos[i].grade - 1])
            {
                key = key = LocKeys.ResultUnitMaxLevel;
            }
            LevelUp[i].text = Localization.Get(key);
            break;
        }
    }
}
