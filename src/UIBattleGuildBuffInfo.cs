/*
 * Drives a guild status panel for the battle screen. On start it checks whether a guild buff is
 * still running, or whether the gift-box open time has not yet passed server time, and hides the
 * panel if neither holds. When both hold, the buff wins. It then runs one coroutine that rewrites
 * the remaining-time label until its own check fails, and then hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleGuildBuffInfo : MonoBehaviour
{
	protected GameObject mGo;
	[UnityEngine.SerializeField] GameObject DisplayGroup;
	[UnityEngine.SerializeField] UILabel LbDesc;
	[UnityEngine.SerializeField] UILabel LbLeftTime;
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			// Looks up the GameObject on first access and reuses it afterwards.
			if (mGo == null)
			{
				mGo = this.gameObject;
			}
			return mGo;
		}
	}

	void Start()
	{
		bool giftBoxOpen = isGiftBoxOpen();
		bool recvGuildBuff = isRecvGuildBuff();

		// 선물이 열렸거나, 길드버프가 있을 때만 보여줍니다.
		if (giftBoxOpen || recvGuildBuff)
		{
			if (recvGuildBuff)
			{
				LbDesc.text = AccountInfo.instance.GlobalBuff.GuildType.ResBuff.strName;
				StartCoroutine(CorGuildBuffLeftTime());
			}
			else
			{
				LbDesc.text = Localization.Get(LocKeys.GuildGiftNextTime);
				StartCoroutine(CorGuildGiftNextTime());
			}
			DisplayGroup.SetActive(true);
		}
		else
		{
			DisplayGroup.SetActive(false);
		}
	}

	private bool isGiftBoxOpen()
	{
        // Equality still counts as open, so the gift check stays true through the exact open
        // instant.
        return AccountInfo.instance.guild.DtGiftBoxOpenTime >= AccountInfo.ServerTime;
	}

	private bool isRecvGuildBuff()
	{
        // The null check comes first so DtEndTime is never read from a missing buff.
        return AccountInfo.instance.GlobalBuff.GuildType != null &&
            AccountInfo.ServerTime < AccountInfo.instance.GlobalBuff.GuildType.DtEndTime;
	}

	IEnumerator CorGuildGiftNextTime()
	{
        // Waits one frame before the first label update.
        yield return null;
        for (; ; )
        {
            if (!isGiftBoxOpen())
            {
                DisplayGroup.SetActive(false);
                break;
            }

            System.TimeSpan Remain = AccountInfo.instance.guild.DtGiftBoxOpenTime.Subtract(AccountInfo.ServerTime);
            LbLeftTime.text = UILobbyBtGlobalBuff.GetTimeFormat(Remain);

            // The refresh interval depends on time left: with 2 hours left the next tick is after
            // 60 s, and with 45 minutes left it is after 1 s.
            float fNextTime = 60f;
            if(Remain.TotalHours < 1)
            {
                fNextTime = 1;
            }

            yield return new WaitForSeconds(fNextTime);
        }
    }

	IEnumerator CorGuildBuffLeftTime()
	{
        yield return null;
        for (; ; )
        {
            if (!isRecvGuildBuff())
            {
                DisplayGroup.SetActive(false);
                break;
            }

            System.TimeSpan Remain = AccountInfo.instance.GlobalBuff.GuildType.DtEndTime.Subtract(AccountInfo.ServerTime);
            LbLeftTime.text = UILobbyBtGlobalBuff.GetTimeFormat(Remain);

            // Uses the same refresh intervals as the gift timer, measured against the buff end
            // time.
            float fNextTime = 60f;
            if (Remain.TotalHours < 1)
            {
                fNextTime = 1;
            }

            yield return new WaitForSeconds(fNextTime);
        }
    }
}
