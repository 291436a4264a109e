/*
 * Collects per-hero combat statistics during a battle and flattens them into a result packet.
 * Clear resets everything, and Begin and End bracket the battle with both a wall-clock and a
 * game-time duration. While fighting, the Add* methods route each hit or heal into a per-uid
 * AttackInfo that GetAttackInfo creates on demand. Hits by units whose real team index is above
 * zero are booked as damage taken by the victim, while hits by team 0 go to the attacker's own
 * damage totals. AddSendData then sums enemy HP for the current battle mode and reduces the
 * AttackInfo entries to maxima, totals and an average.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class BattleReporter : Singleton<BattleReporter>
{
    /// <summary>
    /// Keyed by heroInfo.uid, so units without heroInfo never get an entry.
    /// </summary>
    public Dictionary<long, AttackInfo> dicHeroes = new Dictionary<long, AttackInfo>();	// first is effected OID

    DateTime BeginTime;	// end_time -begin_time = battle time span
    /// <summary>
    /// Time.time at Begin. It is scaled game time, so pauses and time-scale changes make
    /// battleTotalTime differ from battleTimeSpan.
    /// </summary>
    float fBeginTime;

    public double battleTimeSpan;
    public float battleTotalTime;

    /// <summary>
    /// These defence figures are reset by Clear along with the other per-battle stats.
    /// </summary>
    int iMaxDefHero = 0;
    /// <summary>
    /// Largest GetAttackPower seen from an attacker whose team index is above zero, updated in
    /// AddAttackInfo. fPureDef holds that same unit's stat.AttackPower.
    /// </summary>
    float fMaxDef = 0;
    float fPureDef = 0;


    public void Clear()
    {
        dicHeroes.Clear();
        BeginTime = DateTime.Now;
        battleTimeSpan = 0;

        fBeginTime = 0.0f;
        battleTotalTime = 0.0f;

        iMaxDefHero = 0;
        fMaxDef = 0;
        fPureDef = 0;
    }

    public void Begin()
    {
        BeginTime = DateTime.Now;
        fBeginTime = Time.time;
    }
    public void End()
    {
        DateTime EndTime = System.DateTime.Now;

        // Real elapsed seconds. If End runs without Begin, this counts from the last Clear.
        battleTimeSpan = (EndTime - BeginTime).TotalSeconds;
        // Game seconds since Begin. This stays 0 when Begin was skipped and Time.time is still 0.
        battleTotalTime = Time.time - fBeginTime;
    }
    public void AddHeal( Unit ut, float fHealAmount ) {

        // The entry is fetched before the team check, so a healer on a team above zero still gets
        // an empty entry and later appears in the BattleReport hero list.
        AttackInfo ai = GetAttackInfo(ut);
        if (ai == null) {
            return;
        }
        
        if (ut.GetRealTeamIndex()>0)
        {
            return;
        }

        ai.AddHeal(fHealAmount);
    }

    /// <summary>
    /// Returns null for a null unit or one without heroInfo. Otherwise it returns the existing
    /// entry for the uid, or creates one stamped with uid and heroIndex, so callers can accumulate
    /// without checking.
    /// </summary>
    AttackInfo GetAttackInfo(Unit ut) {

        if (ut == null || ut.heroInfo == null) {
            return null;
        }
        AttackInfo outAI = null;

        if (!dicHeroes.ContainsKey(ut.heroInfo.uid))
        {
            dicHeroes.Add(ut.heroInfo.uid, new AttackInfo());
            outAI = dicHeroes[ut.heroInfo.uid];
            outAI.uid = ut.heroInfo.uid;
            outAI.heroIndex = ut.heroInfo.heroIndex;
        }
        else
        {
            outAI = dicHeroes[ut.heroInfo.uid];
        }

        return outAI;
    }

    /// <summary>
    /// Books the damage against the victim's own entry. The victim still needs heroInfo, or the hit
    /// is dropped.
    /// </summary>
    void AddTakeDamage(Unit utVictim, float fDamage, bool bEvasion, bool bCritical, Skill sk)
    {
        AttackInfo ai = GetAttackInfo(utVictim); ;
        if (ai == null) {
            return;
        }
        ai.AddTakeDamage(utVictim, fDamage, bEvasion, bCritical);
    }

    /// <summary>
    /// Follows the same routing as AddAttackInfo, but passes true as the last argument to
    /// AddSkillDamage and AddNormalDamage and does not track the top attack power.
    /// </summary>
    public void AddDirectlyAttackInfo(Unit utAttacker, Unit utVictim, float fDamage, bool bEvasion, bool bCritical, Skill sk) {

        AttackInfo ai = GetAttackInfo(utAttacker);
        if (ai == null) {
            return;
        }

        // For an attacker on a team above zero, the hit is recorded as damage taken by the victim,
        // and the attacker's own entry stays empty.
        if (utAttacker.GetRealTeamIndex() > 0)
        {
            AddTakeDamage(utVictim, fDamage, bEvasion, bCritical, sk);
            return;
        }

        // skill
        
        if (sk != null && sk.IsSkillAttack()) {
            // Only skills for which IsSkillAttack is true count as skill damage. A null skill or
            // any other skill goes to the normal-damage branch, which also receives the evasion
            // and critical flags.
            ai.AddSkillDamage(utAttacker, fDamage, sk, true);
        }else { 
            ai.AddNormalDamage(utAttacker, fDamage, bEvasion, bCritical, true);
        }
    }

    public void AddAttackInfo(Unit ut, Unit utVictim, float fDamage, bool bEvasion, bool bCritical, Skill sk)
    {
        AttackInfo ai = GetAttackInfo(ut); ;
        if (ai == null) {
            return;
        }

        if (ut.GetRealTeamIndex() > 0)
        {
            // Strict comparison, so the first attacker to reach the top value keeps the record.
            float fNowDef = ut.GetAttackPower();
            if (fMaxDef < fNowDef) {
                fMaxDef = fNowDef;
                fPureDef = ut.stat.AttackPower;
                if (ut.heroInfo != null) {
                    iMaxDefHero = ut.heroInfo.heroIndex;
                }
            }
            AddTakeDamage(utVictim, fDamage, bEvasion, bCritical, sk);
            return;
        }

        // skill
        if (sk!=null && sk.IsSkillAttack())
        {
            ai.AddSkillDamage(ut, fDamage, sk, false);
        }else
        { // attack
            ai.AddNormalDamage(ut, fDamage, bEvasion, bCritical, false);
        }
    }

    /// <summary>
    /// Adds keys with Dictionary.Add, which throws on a key already present, so each packet may
    /// receive this call only once. Convert.ToInt32 and Convert.ToInt64 round to nearest, with ties
    /// to even, rather than truncating.
    /// </summary>
    public void AddSendData(Dictionary<string, object> Packet) {

        Packet.Add(packet_string.battleTimeSpan, Convert.ToInt32(battleTimeSpan));
        Packet.Add(packet_string.battleTotalTime, Convert.ToInt32(battleTotalTime));


        // enemy total hp
        double enemy_total_hp = 0.0d;
        // Enemy HP skips summons and team-0 units. With no GameController.gc it stays 0.
        if (GameController.gc != null)
        {
            for (int i = 0; i < GameController.gc.GetUnitNum(); i++)
            {
                Unit ut = GameController.gc.GetUnit(i);

                // summon...
                if (ut.isSummon) {
                    continue;
                }

                // enemy?
                if (ut.GetRealTeamIndex() == 0) {
                    continue;
                }
                if ((SceneController.Mode == eBattleMode.GUILDRAID
                    || SceneController.Mode == eBattleMode.GUILDRAID_PRACTICE))
                {
                    if(ut.res_Creature.Type == ResCreature.eType.Boss)
                    {
                        // In guild raids the boss contributes the raid controller's StartHP
                        // instead of its max HP.
                        GameController_Raid gcr = GameController.gc as GameController_Raid;
                        enemy_total_hp += gcr.StartHP;
                        continue;
                    }
               
                }

                if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON
                    && (ut.res_Creature.Type == ResCreature.eType.TowerA || ut.res_Creature.Type == ResCreature.eType.TowerB))
                {
                    // Tower A and tower B creatures in this mode add nothing.
                    continue;
                }

                // In a personal raid each non-boss enemy is scaled by party number plus one: max
                // HP 1000 with iCurPartyNumber 2 adds 3000. Bosses in this mode fall to the plain
                // max-HP branch.
                if (SceneController.Mode == eBattleMode.PERSONALRAID
                    && ut.res_Creature.Type != ResCreature.eType.Boss)
                {
                    enemy_total_hp += (ut.GetMaxHP() * (AccountInfo.instance.PartyManager.iCurPartyNumber + 1));
                }
                else
                {
                    enemy_total_hp += ut.GetMaxHP();
                }
            }
        }
        Packet.Add(packet_string.enemy_total_hp, enemy_total_hp);     // 적 HP


        // empty damage dictionary
        if (dicHeroes.Count <= 0) {
            // With no hero entries, the packet holds only the two durations and enemy_total_hp,
            // and no damage keys.
            return;
        }

        // max damage
        int max_damage_heroIndex = 0;
        float maxDamage = 0;

        int max_damage_battlePick_heroIndex = 0;
        float maxSkillDamage = 0.0f;
        string maxSkillDamageName = string.Empty;
		
        // sum damage
        double sumDamage = 0;
        double sumHeal = 0;

        double sumTakenDamage = 0.0d;

        // avg damage
        int iTotalDamageCount = 0;

        // hero index array
        int[] heroIndexes = new int[dicHeroes.Count];
        int iHeroIndex = 0;


        // top attack power;
        int max_attackPower_heroIndex = 0;
        float fMaxAttackPower = 0;
        float fPureAttack = 0;
        float minNormalDamage = 0;

        // Starts at -1 so that the first positive minNormalD wins.
        float fPreMinNormalDamage = -1;

        foreach (KeyValuePair<long, AttackInfo> kv in dicHeroes)
        {
            AttackInfo ai = kv.Value;

            heroIndexes[iHeroIndex++] = ai.heroIndex;

            sumDamage += ai.sumDamage;
            sumDamage += ai.sumSkillDamage;

            sumHeal += ai.sumHeal;

            iTotalDamageCount += (ai.normalCount + ai.skillCount);

            sumTakenDamage += ai.sumTakeDamage;

            // Strict comparisons mean ties keep the hero met first in dictionary enumeration, and
            // Dictionary does not guarantee that order.
            if (ai.maxDamage > maxDamage)
            {
                max_damage_heroIndex = ai.heroIndex;
                maxDamage = ai.maxDamage;	// max damage hero count
            }
            if (ai.maxSkillDamage > maxSkillDamage)
            {
                max_damage_battlePick_heroIndex = ai.heroIndex;
                maxSkillDamage = ai.maxSkillDamage;
                maxSkillDamageName = ai.maxSkillDamageName;
            }

            // The reported battle hero is the one whose smallest positive normal hit is largest.
            // For that hero the packet reports avgAP / apCount as its attack power, plus its
            // maxPureAP. Heroes with minNormalD at or below zero never qualify.
            if(ai.minNormalD>0 && ai.minNormalD > fPreMinNormalDamage)
            {
                fPreMinNormalDamage = ai.minNormalD;
                minNormalDamage = ai.minNormalD;
                fMaxAttackPower = (float)(ai.avgAP / ai.apCount);
                fPureAttack = ai.maxPureAP;

                max_attackPower_heroIndex = ai.heroIndex;
            }


        }

        // avg damage
        double avgDamage = 0;
        if (iTotalDamageCount > 0)
        {
            // Normal plus skill damage divided by the combined hit count, e.g. 1200 over 4 hits
            // gives 300. Zero hits leave the average at 0.
            avgDamage = sumDamage / iTotalDamageCount;
        }
		
        Packet.Add(packet_string.sumDamaged, Convert.ToInt64(sumTakenDamage));

        Packet.Add(packet_string.battle_hero_index, max_attackPower_heroIndex);
        Packet.Add(packet_string.max_attack_power, Convert.ToInt32(fMaxAttackPower));
        Packet.Add(packet_string.pure_attack, Convert.ToInt32(fPureAttack));
        Packet.Add(packet_string.min_normal_damage, Convert.ToInt32(minNormalDamage));

        Packet.Add(packet_string.top_def_hero_index, iMaxDefHero);
        Packet.Add(packet_string.top_def_value, Convert.ToInt32(fMaxDef));
        Packet.Add(packet_string.pure_def, Convert.ToInt32(fPureDef));           // 방어력

        Packet.Add(packet_string.hero_index, max_damage_heroIndex);             // 정규 공격 max damage 영웅 index
        Packet.Add(packet_string.maxDamage, Convert.ToInt32(maxDamage));         // 정규 공격 max damage 값

        Packet.Add(packet_string.banpick_hero_index, max_damage_battlePick_heroIndex);  // 스킬 max damage 영웅 index
        Packet.Add(packet_string.maxSkillDamage, Convert.ToInt32(maxSkillDamage));            // 스킬 max damage 값
        Packet.Add(packet_string.maxSkillDamageName, maxSkillDamageName);                 // 최고 데이미 BanPick 이름
        Packet.Add(packet_string.sumDamage, Convert.ToInt64(sumDamage));                // 전체 데미지 합
        Packet.Add(packet_string.sumHeal, Convert.ToInt64(sumHeal));                  // 전체 회복량
        Packet.Add(packet_string.avgDamage, Convert.ToInt64(avgDamage));                // 평균 데미지(offset 포함)
        Packet.Add(packet_string.normalCount, iTotalDamageCount);             // 일반 공격 횟수(offset 포함)

        // sharedSB is a shared buffer, so it is emptied before use and again after reading. Each
        // index is followed by stringComma, so the separator also trails the last entry.
        Utility.Game.sharedSB.Length = 0;
        for (int i = 0; i < heroIndexes.Length; i++)
        {
            Utility.Game.sharedSB.Append(heroIndexes[i].ToString());
            Utility.Game.sharedSB.Append(Utility.Game.stringComma);
        }

        Packet.Add(packet_string.BattleReport, Utility.Game.sharedSB.ToString());
        Utility.Game.sharedSB.Length = 0;
    }
}
