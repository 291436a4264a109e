/*
 * Holds hero progression tables as public fields: experience, enchant prices, random evolution
 * prices, awakening, pictorial values, combine items with their cooldowns and plus rewards, and
 * seal requirements. The class has no methods.
 */
using UnityEngine;

public class HeroPriceDataStorage : MonoBehaviour 
{
    public ResHeroExp[]                 HeroExpData;
    public ResHeroEnchantPrice[]        HeroEnchantData;
    public ResRandomEvolutionPrice[]    RandomEvoPriceData;
    public ResHeroAwake[]               HeroAwakeData;
    public int[]                        HeroPictorialData;
    public ResHeroCombineItem[]			HeroCombineData;
    public ResHeroCombineCoolTime[] HeroCombineCoolTimeData;
    public ResHeroCombinePlusReward[] HeroCombinePlusRewardData;
    public ResHeroSeal[]                HeroSealData;
}
