/*
 * Holds loading-screen ad entries received through AddAdScreen and picks one image URL when a
 * battle is entered or left. GetURLAdScreen filters by battle mode, server-time window and
 * enter/exit flag, gives each remaining ad a random roll against its showRate, and returns one of
 * the winners at random or an empty string. PrecacheImages and TryClearCache manage downloaded
 * images through DownloadLoadingImageManager according to the entries' end times.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LoadingScreenAd
{
    public class AdElement
    {
        public string url;
        public eBattleMode battleMode;
        public eAdShowType showType;
        public float showRate;

        /// <summary>
        /// Stays MinValue until AddAdScreen sets it.
        /// </summary>
        public DateTime dtStart = DateTime.MinValue;
        public DateTime dtEnd = DateTime.MinValue;
    }

    public class LoadingScreenAdManager
    {
        static LoadingScreenAdManager Instance = null;
        List<AdElement> ads = new List<AdElement>();
        /// <summary>
        /// Scratch list reused by GetURLAdScreen and cleared at the start of each call.
        /// </summary>
        List<AdElement> picks = new List<AdElement>();

        public static LoadingScreenAdManager instance
        {
            get
            {
                if (Instance == null)
                {
                    Instance = new LoadingScreenAdManager();
                }

                return Instance;
            }
        }

        public void Clear()
        {
            ads.Clear();
            picks.Clear();
        }

        public void PrecacheImages()
        {
            for (int i = 0; i < ads.Count; i++)
            {
                AdElement aew = ads[i];
                // Skips ads that have already ended and ads without a URL. The start time is not
                // checked, so ads that have not yet started are also downloaded.
                if (aew.dtEnd < AccountInfo.ServerTime)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(aew.url))
                {
                    continue;
                }

                DownloadLoadingImageManager.instance.AddDownloadTexture(aew.url);
            }
        }
        public void TryClearCache()
        {
            // With no entries, the cache is deleted straight away.
            if (ads.Count <= 0)
            {
                DownloadLoadingImageManager.instance.DeleteCachedImages();
                return;
            }

            for (int i = 0; i < ads.Count; i++)
            {
                AdElement aew = ads[i];

                // 만기가 끝났다면 continue
                if (aew.dtEnd > AccountInfo.ServerTime)
                {
                    // Any ad whose end lies in the future keeps the cache, so it is deleted only
                    // when every ad has ended.
                    return;
                }
            }

            DownloadLoadingImageManager.instance.DeleteCachedImages();
        }

        public void AddAdScreen(eBattleMode bMode, string url, eAdShowType showType, int iShowRate, DateTime dtStart, DateTime dtEnd)
        {
            AdElement aew = new AdElement();
            aew.battleMode = bMode;
            aew.url = url;
            aew.showType = showType;
            // Converts a percentage to a fraction, so 30 becomes 0.3.
            aew.showRate = iShowRate / 100f;
            aew.dtStart = dtStart;
            aew.dtEnd = dtEnd;

            ads.Add(aew);
        }

        public string GetURLAdScreen(eBattleMode currentBattleMode, bool bEnter)
        {
            picks.Clear();

            if (ads.Count <= 0)
            {
                return string.Empty;
            }


            for (int i = 0; i < ads.Count; i++)
            {
                AdElement aew = ads[i];

                // 배틀 모드 확인
                if (aew.battleMode != eBattleMode.MAX && currentBattleMode != aew.battleMode)
                {
                    continue;
                }

                // 서버시간과 비교해서 연출 유무를 결정
                if (AccountInfo.ServerTime < aew.dtStart
                    || AccountInfo.ServerTime > aew.dtEnd)
                {
                    continue;
                }

                // 입장 몇 퇴장 여부
                if (bEnter)
                {
                    // showType is a flag set, so an ad with both Enter and Exit bits qualifies in
                    // either case.
                    bool bCheck = (aew.showType & eAdShowType.Enter) == eAdShowType.Enter;
                    if (!bCheck)
                    {
                        continue;
                    }
                }
                else
                {
                    // 퇴장
                    bool bCheck = (aew.showType & eAdShowType.Exit) == eAdShowType.Exit;
                    if (!bCheck)
                    {
                        continue;
                    }
                }

                // Each candidate gets its own roll, so with two ads at 0.5, both, one or neither
                // may pass. If none passes, an empty string is returned even though ads matched.
                if (Utility.Math.IsInRandom(aew.showRate, 1.0f))
                {
                    picks.Add(aew);
                }
            }

            if (picks.Count > 0)
            {
                // Range(int, int) excludes the upper bound, so the result is always a valid index
                // into picks.
                int iRandom = UnityEngine.Random.Range(0, picks.Count);
                return picks[iRandom].url;
            }

            return string.Empty;
        }
    }
}
