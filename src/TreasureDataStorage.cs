using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 보물 주머니 데이터 
/// </summary>
public class TreasureDataStorage : MonoBehaviour
{
    /// <summary>
    /// 일반보물지도
    /// </summary>
    public ResTreasureMap[] TreasureMapsNormal;

    /// <summary>
    /// 지옥 보물 지도
    /// </summary>
    public ResTreasureMap TreasureMapsHell;
    /// <summary>
    /// 서버에서 받은 Dictionary를 DB 데이터에 세팅(키 값에 따라 구분)
    /// </summary>
    public void SetTreasureMap(Dictionary<ResTreasureMap.eTreasureDungeonType, List<STreasureMapData>> dicDatas)
    {
        // Both arrays are rebuilt on every call, so maps from an earlier call never survive; the
        // normal array holds at most three dungeon types.
        TreasureMapsNormal = null;
        TreasureMapsNormal = new ResTreasureMap[3];
        TreasureMapsHell = null;
        TreasureMapsHell = new ResTreasureMap();
        var enumerator = dicDatas.GetEnumerator();
        int iCnt = 0;
        // iCnt counts the normal types only, so the Hard entry takes no normal slot.
        while( enumerator.MoveNext() )
        {
            if (enumerator.Current.Key == ResTreasureMap.eTreasureDungeonType.Hard)
            {
                TreasureMapsHell.DGType = ResTreasureMap.eTreasureDungeonType.Hard;
                // The lists are copied element by element, so later changes to the caller's lists
                // do not reach the stored arrays.
                TreasureMapsHell.Datas = new STreasureMapData[enumerator.Current.Value.Count];
                for (int i = 0; i < TreasureMapsHell.Datas.Length; ++i)
                {
                    TreasureMapsHell.Datas[i] = enumerator.Current.Value[i];
                }
            }
            else
            {
                TreasureMapsNormal[iCnt] = new ResTreasureMap();
                TreasureMapsNormal[iCnt].DGType = enumerator.Current.Key;
                TreasureMapsNormal[iCnt].Datas = new STreasureMapData[enumerator.Current.Value.Count];
                for (int i = 0; i < TreasureMapsNormal[iCnt].Datas.Length; ++i)
                {
                    TreasureMapsNormal[iCnt].Datas[i] = enumerator.Current.Value[i];
                }
                iCnt++;
            }
        }
    }

}
