//
// 사용자 정의 스킬: SpiderWebCreation, 12170
//
// * Parameter Information
// ==============================================================
// Param1 : 반경( (10) + [5] * 스킬레벨 ),
// Param2 : 지속( 20 ),
// Param3 : 거미줄 내부 적군 이동 감소( -10 ),
// Param4 : 도트 대미지 틱 발생 시간( 1 ),
// Param5 : 도트 대미지 비율( 10 + 5 * (스킬레벨-1) ),
// Param6 : 공격력 버프 증가( 5 ),
// Param7 : 공격속도 버프 증가( 10 ),
// Param8 : 이동속도 버프 증가( 10 )
// ==============================================================
//
using UnityEngine;

// 사용자 스킬 class. Skill 의 함수들을 override 한다
public class Skill_SpiderWebCreation : Skill
{
		// 스킬 만료 시간
		private float					fEndTime;
		/// <summary>
		/// Tick clock for the damage-over-time loop; zero means no tick is pending, so ticks stop
		/// once the web has expired.
		/// </summary>
		private float					fTickStartTime;

		// Effect Object
		private Effect					effTent1;       // 지면 타격 진동판(Ground Force)
		private Effect					effTent;        // 플레이어 위치에서 미사일 발사 (Fire)

        // Parameter 등록
		private static readonly string name_Radius			= "SpiderWebCreation_R";
		private static readonly string name_ForSeconds		= "SpiderWebCreation_Se";
		private static readonly string name_DecMoveSpeed	= "SpiderWebCreation_D";
		private static readonly string name_TickSeconds		= "SpiderWebCreation_TS";
		private static readonly string name_TickDamage		= "SpiderWebCreation_TD";
        private static readonly string name_IncAtkPower		= "SpiderWebCreation_AP";
        private static readonly string name_IncAtkSpeed		= "SpiderWebCreation_AS";
        private static readonly string name_IncMoveSpeed	= "SpiderWebCreation_MS";

        /// <summary>
        /// Every parameter is held in a CryptoFloat and starts at 0 until SetParameters fills it
        /// from the skill table.
        /// </summary>
        private CryptoFloat encryptedRadius         = new CryptoFloat(name_Radius, 0);
        private CryptoFloat encryptedForSeconds     = new CryptoFloat(name_ForSeconds, 0);
        private CryptoFloat encryptedDecMoveSpeed   = new CryptoFloat(name_DecMoveSpeed, 0);
        private CryptoFloat encryptedTickSeconds    = new CryptoFloat(name_TickSeconds, 0);
        private CryptoFloat encryptedTickDamage     = new CryptoFloat(name_TickDamage, 0);
        private CryptoFloat encryptedAtkPower       = new CryptoFloat(name_IncAtkPower, 0);
        private CryptoFloat encryptedAtkSpeed       = new CryptoFloat(name_IncAtkSpeed, 0);
        private CryptoFloat encryptedMoveSpeed      = new CryptoFloat(name_IncMoveSpeed, 0);

        // 스킬이 수치가 암호화되어 프로퍼티 값으로 점검
        private float     fRadius
        {
            get { return encryptedRadius.value; }
            set { encryptedRadius.value = value; }
        }

        private float     fForSeconds
        {
            get { return encryptedForSeconds.value; }
            set { encryptedForSeconds.value = value; }
        }

        private float     fDecMoveSpeed
        {
            get { return encryptedDecMoveSpeed.value; }
            set { encryptedDecMoveSpeed.value = value; }
        }

        private float     fTickSeconds
        {
            get { return encryptedTickSeconds.value; }
            set { encryptedTickSeconds.value = value; }
        }

        private float     fTickDamageRate
        {
            get { return encryptedTickDamage.value; }
            set { encryptedTickDamage.value = value; }
        }

        private float     fIncAtkPower
        {
            get { return encryptedAtkPower.value; }
            set { encryptedAtkPower.value = value; }
        }

        private float     fIncAtkSpeed
        {
            get { return encryptedAtkSpeed.value; }
            set { encryptedAtkSpeed.value = value; }
        }

        private float     fIncMoveSpeed
        {
            get { return encryptedMoveSpeed.value; }
            set { encryptedMoveSpeed.value = value; }
        }

		// Effect Pool 에 대기시킬 Effect의 Index를 Table_Fxdata.xml 에서 찾아서 입력
		private int		iEffectWebFire      = 4131;     // 지면 타격 진동판(Ground Force)
		private int		iEffectWeb          = 4132;     // 플레이어 위치에서 미사일 발사 (Fire)

		/// <summary>
		/// True once the current time passes fEndTime; TurnOffEffect sets fEndTime to 0 so cleanup
		/// below runs only once per cast.
		/// </summary>
		bool			isEnd
		{
			get { return fEndTime < Time.time; }
		}

		// 스킬의 파라메터를 이곳에서 해석하게 된다.  
		public override void SetParameters(float fSkillLevel)
		{
			base.SetParameters(fSkillLevel);

			fRadius				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
			fForSeconds			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
			// Param3 is a negative percent, and the 0.01 factor keeps its sign, e.g. -10 becomes -0.1
			// here.
			fDecMoveSpeed		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
			fTickSeconds		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
			// Percent to fraction: at level 3, 10 + 5 * 2 = 20 gives 0.2 of the damage per tick.
			fTickDamageRate		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
            fIncAtkPower        = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;
            fIncAtkSpeed        = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel) * 0.01f;
            fIncMoveSpeed       = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param8, fSkillLevel) * 0.01f;

            // 스킬은 핸들러의 책임 하에 EffectPool 에 Effect 를 대기시켜야 한다
            PrecacheEffect(iEffectWebFire, 1);
            PrecacheEffect(iEffectWeb, 1);
		}
    
        /// <summary>
        /// The caster and any unit whose owner is the caster (summons) get the buffs; everyone else
        /// gets none.
        /// </summary>
        bool IsCanBuff(Unit ut)
        {
            if (ut == Owner)
                return true;

            if (ut.GetOwner() != null && ut.GetOwner() == Owner)
                return true;

            return false;
        }

        public override float GetAddAttackPower_Rating(Unit ut)
        {
            if (IsCanBuff(ut))
                return fIncAtkPower;

			return 0f;
		}

        public override float GetAddAttackSpeed_Rating(Unit ut)
        {
            if (IsCanBuff(ut))
                return fIncAtkSpeed;

			return 0f;
		}
		
		/// <summary>
		/// Allies not owned by the caster get 0; only units on another team get the Param3-derived
		/// value.
		/// </summary>
		public override float GetAddRunSpeed_Rating(Unit ut)
		{
            // 버프 적용
		    if (IsCanBuff(ut))            
                return fIncMoveSpeed;

            // 디버프, 이동 속도 감소
            if (Owner.GetTeamIndex() != ut.GetTeamIndex())
				return fDecMoveSpeed;

			return 0f;
		}

		public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
		{
			base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

			// Targets Tick Timer
			TickTime	= 0.2f;
		}

		public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
		{
            // 도트 대미지 지정
			fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fTickDamageRate, out iStep);

			return true;
		}

		public override bool Active()
		{
			if ( !base.Active() )
				return false;

			fEndTime			= Time.time + fForSeconds;
			fTickStartTime		= Time.time;

			// Index 4131 goes into effTent and 4132 into effTent1; TurnOffEffect releases both, so
			// the pairing does not matter for cleanup.
			effTent				= Singleton<EffectPool>.instance.GetEffect(iEffectWebFire, Owner.thisGameObject, true, false, true);
			if(effTent)
				effTent.PlayEffect(Owner.GetFeetPosition());

			effTent1 = Singleton<EffectPool>.instance.GetEffect(iEffectWeb, Owner.thisGameObject, true, false, true);
			if (effTent1)
				effTent1.PlayEffect(Owner.GetFeetPosition());

			// 이곳에서 스킬의 초기화를 수행해야 한다
			return true;
		}

        public override void SkillEnd()
        {
            base.SkillEnd();
        }

		private void TurnOffEffect()
		{
			fEndTime = 0.0f;

			if(effTent != null)
			{
				effTent.TurnOffEffect();
				effTent = null;
			}

			if(effTent1 != null)
			{
				effTent1.TurnOffEffect();
				effTent1 = null;
			}			
		}

		// 스킬이 Active 상태이면 계속 호출된다
		protected override void Tick()
		{
			// If the caster dies or despawns mid-web, targets and effects are dropped at once
			// instead of waiting for expiry.
			if(owner.isDied || !owner.isSpawn)
			{
				RemoveAllTargets();
				TurnOffEffect();
				return;
			}

			// Tick 시간
			if(fTickStartTime > 0.0f)
			{
				// Advancing by fTickSeconds instead of resetting to Time.time keeps ticks on a
				// fixed grid; a late frame still fires only one tick.
				if(fTickStartTime + fTickSeconds <= Time.time)
				{
					GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fRadius);
					fTickStartTime += fTickSeconds;
				}
			}

			if(isEnd)
			{
				// fEndTime > 0 guards against repeating cleanup on every frame after expiry.
				if(fEndTime > 0)
				{
					RemoveAllTargets();
					TurnOffEffect();

					fTickStartTime = 0.0f;
				}

				return;
			}

			// 스킬 반경 안에 존재하는 유닛을 찾아서 타겟에 집어 넣는다
			for(int _i = 0; _i < GC.GetCurrentAreaUnitNum(); _i++)
			{
				Unit ut = GC.GetCurrentAreaUnit(_i);

				TargetElement te = FindTarget(ut);

				// Radius 안에 들어 왔으면
				if(ut.IsInRadius(Owner.GetFeetPosition(), fRadius))
				{
					// 타겟에 추가
					if(te == null)
					{
                        Effect effect = null;
						EPlayEffectPosition Pos		= EPlayEffectPosition.Feet;

						AddTarget(ut, effect, Pos, false, false);
					}
				}
				else
				{
					// 타겟 제거
					if(te != null)
						RemoveTarget(ut);
				}
			}

		}
}
