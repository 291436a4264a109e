/*
 * Lays out the enemy slot widgets shown before a battle. Awake records each widget's editor
 * position once. SetData hides the boss marker, then uses the arena layout in PVP mode and the map
 * layout otherwise. The map layout binds monsters from the scene's map table and moves and scales
 * the widgets by how many monsters exist. The arena layout places five widgets by a formation
 * table row and binds heroes from the account's EnemyParty.
 */
using System;
using UnityEngine;

public class UIEnemySlots_Normal : MonoBehaviour
{
    // 몬스터 최대 수 (기본 포지션 세팅만 알맞게 추가해주면된다)
    private const int NormalEnemySlotCount = 3;

    // 배치되는 위치
    private Vector3[] vBaseEnemyInfoPos;

    // 캐릭터
    [SerializeField]
    private UIHeroInfo[] uiEnemyInfo;

    // 보스출현 표시
    [SerializeField]
    private UISprite SpBossSlot;

    // 아레나 포메이션 좌표
    private readonly Vector3[,] vecArenaFormationPos = new Vector3[,] { 
        { new Vector3(-70, 113, 0), 
          new Vector3(-70, -3, 0),
          new Vector3(60, 170, 0),  
          new Vector3(60, 55, 0),    
          new Vector3(60, -61, 0)   }, 
        { new Vector3(-70, 170, 0), 
          new Vector3(-70, 55, 0),  
          new Vector3(-70, -60, 0), 
          new Vector3(60, 113, 0),   
          new Vector3(60, -3, 0)     }, 
        { new Vector3(-70, 55, 0), 
          new Vector3(60, 231, 0),  
          new Vector3(60, 113, 0),  
          new Vector3(60, -3, 0),   
          new Vector3(60, -118, 0)   }, 
        { new Vector3(-70, 231, 0), 
          new Vector3(-70, 113, 0), 
          new Vector3(-70, -3, 0), 
          new Vector3(-70, -118, 0), 
          new Vector3(60, 55, 0)     } }; 

    /// <summary>
    /// The positions must be captured before any SetData moves the widgets, because every map
    /// layout is rebuilt from them rather than from the current positions.
    /// </summary>
    void Awake()
    {
        vBaseEnemyInfoPos = new Vector3[uiEnemyInfo.Length];
        for (int i = 0; i < uiEnemyInfo.Length; ++i)
        {
            vBaseEnemyInfoPos[i] = uiEnemyInfo[i].transform.localPosition;
        }
    }


    public void SetData()
    {      
        // The marker is reset on every call and is re-shown only by the single-monster map branch.
        SpBossSlot.cachedGameObject.SetActive(false);

        if(Utility.Game.isPVPMode() == true)
            UpdateEnemySlots_Arena();
        else
            UpdateEnemySlots();
    }

    // 캐릭터
    private void UpdateEnemySlots()
    {
        int iMonsterCount = 0;
        ResMap MapInfo = SceneController.MapInfo;
        for (int i = 0; i < uiEnemyInfo.Length; ++i)
        {
            // An index of 0 or below marks an empty map position. Widget i reads map position i,
            // so the widget order must follow the map's slot order.
            int monster_index = MapInfo.GetMonsterIndex(i);
            if (0 < monster_index)
            {
                ++iMonsterCount;

                uiEnemyInfo[i].gameObject.SetActive(true);

                // Builds a display-only record whose level, grade and skill level come from the
                // map entry for this position.
                NPCInfo npcInfo = new NPCInfo(2L, monster_index);
                npcInfo.index = monster_index;
                npcInfo.level = MapInfo.GetMonsterLevel(i);
                npcInfo.grade = MapInfo.GetMonsterGrade(i);
                npcInfo.allSkillLevel = MapInfo.GetMonsterSkillLevel(i);

                uiEnemyInfo[i].SetData(npcInfo, true);
            }
            else
            {
                uiEnemyInfo[i].gameObject.SetActive(false);
            }
        }

        // With three or more monsters, every widget goes back to its recorded position at normal
        // scale, which undoes an earlier two- or one-monster layout.
        if (2 < iMonsterCount)      // 정보 3개 이상이면 기본위치로
        {
            for (int i = 0; i < uiEnemyInfo.Length; ++i)
            {
                uiEnemyInfo[i].transform.localPosition = vBaseEnemyInfoPos[i];

                uiEnemyInfo[i].transform.localScale = Vector3.one;
            }

        }
        else if (1 < iMonsterCount) // 정보가 2개면 정보 2개를 중앙으로
        {
            // Widgets 0 and 1 take the x of recorded slots 1 and 2 and the midpoint height of
            // recorded slots 0 and 1, so base heights of 100 and -20 put both at 40. Both are then
            // enlarged 1.2 times.
            Vector3 pos1 = vBaseEnemyInfoPos[1];
            Vector3 pos2 = vBaseEnemyInfoPos[2];
            // 두 몬스터의 중간 높이
            float fCenterY = (vBaseEnemyInfoPos[0].y + vBaseEnemyInfoPos[1].y) * 0.5f;
            pos1.y = pos2.y = fCenterY;

            uiEnemyInfo[0].transform.localPosition = pos1;
            uiEnemyInfo[1].transform.localPosition = pos2;

            uiEnemyInfo[0].transform.localScale = Vector3.one * 1.2f;
            uiEnemyInfo[1].transform.localScale = Vector3.one * 1.2f;
        }
        else if(0 < iMonsterCount)  // 정보가 1개면 정보 1개를 중앙으로
        {
            // x and z become the sum of all recorded positions divided by 3, so base x values of
            // -100, 0 and 100 give 0. y is then replaced by the midpoint of slots 0 and 1, and
            // widget 0 is scaled 1.5 times.
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < this.vBaseEnemyInfoPos.Length; ++i)
            {
                pos += this.vBaseEnemyInfoPos[i];
            }

            pos /= NormalEnemySlotCount;
            // 중간 y 위치
            pos.y = (vBaseEnemyInfoPos[0].y + vBaseEnemyInfoPos[1].y) / 2;

                uiEnemyInfo[0].transform.localPosition = pos;

            uiEnemyInfo[0].transform.localScale = Vector3.one * 1.5f;

                // Reads the hero index from widget 0's hInfo, which the loop above set, and shows
                // the boss marker only when that creature's type is Boss.
                ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(uiEnemyInfo[0].hInfo.heroIndex);
                if (res.Type == ResCreature.eType.Boss)
                {
                    SpBossSlot.cachedGameObject.SetActive(true);
                }

        }
    }

    // 아레나
    private void UpdateEnemySlots_Arena()
    {
        // The formation enum value selects a row of vecArenaFormationPos. The table has four rows,
        // so the value must be 0 to 3, and its five columns need at least five widgets.
        int FormationType = (int)Singleton<AccountInfo>.instance.EnemyParty.eFormation;

        uiEnemyInfo[0].transform.localPosition = vecArenaFormationPos[FormationType, 0];
        uiEnemyInfo[1].transform.localPosition = vecArenaFormationPos[FormationType, 1];
        uiEnemyInfo[2].transform.localPosition = vecArenaFormationPos[FormationType, 2];
        uiEnemyInfo[3].transform.localPosition = vecArenaFormationPos[FormationType, 3];
        uiEnemyInfo[4].transform.localPosition = vecArenaFormationPos[FormationType, 4];

        for(int i=0; i < this.uiEnemyInfo.Length; ++i)
        {
            // Slots past the enemy's party cap are hidden. The activeSelf checks skip SetActive
            // calls when the state already matches.
            if (i >= Singleton<AccountInfo>.instance.EnemyParty.iMaxPartyCount)
            {
                if (this.uiEnemyInfo[i].cachedGameObject.activeSelf == true)
                {
                    this.uiEnemyInfo[i].cachedGameObject.SetActive(false);
                }
            }
            else
            {
                if (this.uiEnemyInfo[i].cachedGameObject.activeSelf == false)
                {
                    this.uiEnemyInfo[i].cachedGameObject.SetActive(true);
                }

                long uid = Singleton<AccountInfo>.instance.EnemyParty.HeroSeq[i];
                // As on the guild war screen, a missing seq leaves hInfo null and shows an
                // empty slot.
                HeroInfo hInfo = null;
                Singleton<AccountInfo>.instance.EnemyParty.Heroes.TryGetValue(uid, out hInfo);

                this.uiEnemyInfo[i].SetData(hInfo, true);
            }
        }
    }

}
