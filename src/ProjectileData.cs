using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ResProjectile
{
    public enum eProjType
    {
        Missile,
        Gun,
        Grenade,
        MissileThrow,
        Skyfall,
        TargetPiercing,
        Roll,
        BoomerangPiercing,
        Max,
    }

    public int Index;
    public eProjType ProjType;
    public int iEffectBody;
    public int iEffectLaunch;	// 프로젝타일 발사시 이펙트.(ex. 총기의 총구에서 나오는 이펙트 등.)
    public int iEffectExplosion;
    /// <summary>
    /// 0 means the hit happens at once; otherwise it comes after this many seconds.
    /// </summary>
    public float fDelayHit;	// 프로젝타일이 발사되고 충돌이 발생할 때까지의 지연시간. 만약 0이라면 즉발. 그 외에는 해당 시간만큼 지연 후 충돌 발생.
    public float fImpactRadius;	// 데미지가 들어갈 탐지 범위.(적 객체 탐지시 사용).
    public float fSpeed;	// 충돌체를 발사할 때 이동 속도.(Velocity).
    public string Sound_Destroyed;				// 날라가다 파괴되는 오디오 (충돌-)
    public float fExplosionRadius;       // 폭발범위
    public float fThrowAngle;			 // 수류탄 던지는 각도
}

public class ProjectileDataStorage : MonoBehaviour
{
    public ResProjectile[] data;

    /// <summary>
    /// Replaces the whole array; the ResProjectile objects are shared with the list.
    /// </summary>
    public void SetData(List<ResProjectile> inData)
    {
        data = null;

        data = new ResProjectile[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
        {
            data[i] = inData[i];
        }
    }
}
