/*
 * Fills the guild-war enemy slot widgets from the account's EnemyParty and shows that party's
 * power. In defense-party mode, SetData first clears EnemyParty and hides the power label. Each
 * slot index below iMaxPartyCount is then shown and bound to the hero whose seq sits at that
 * index, and slots past the cap are hidden.
 */
using UnityEngine;

public class UIEnemySlots_GuildWar : MonoBehaviour
{
    [SerializeField]
    private UIHeroInfo[] uiEnemyInfo;
    [SerializeField]
    private UILabel LbDeckPower;

    public void SetData()
    {
        if (SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY)
        {
            Singleton<AccountInfo>.instance.EnemyParty.Clear();
            LbDeckPower.cachedGameObject.SetActive(false);
        }

        for (int i = 0; i < this.uiEnemyInfo.Length; ++i)
        {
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
                // A seq with no entry in Heroes passes null, so the slot stays visible without a
                // hero.
                HeroInfo hInfo = Singleton<AccountInfo>.instance.EnemyParty.Heroes.ContainsKey (uid) ? Singleton<AccountInfo>.instance.EnemyParty.Heroes [uid] : null;
                this.uiEnemyInfo[i].SetData(hInfo, true);
            }
        }

        // "n0" adds group separators and drops decimals, so 12345 becomes "12,345" under an
        // English culture.
        this.LbDeckPower.text = Singleton<AccountInfo>.instance.EnemyParty.iPower.ToString("n0");
    }
}
