/*
 * Popup for typing a platform sequence value, which is handed to AuthLinkInfo when the user
 * confirms. The static instance is cached from Awake, found in the scene, or instantiated from a
 * prefab and initialised on first access. OnDestroy clears it so the next access finds or builds a
 * new one. Unconfirmed closes are ignored, so OnConfirm is the way out.
 */
using UnityEngine;

	public class Popup_PlatformSeq : SingletonUiInterface
	{
	
		protected static Popup_PlatformSeq s_Instance = null;	//static instance
		
		public UIInput SeqInput;
		
		#region Quraternio
		//Singleton pattern.
		public static Popup_PlatformSeq instance
		{
			get	{	
				// Lookup order is the cached field, then a scene search, then a prefab loaded from
				// Resources under Path_Prefabs plus the class name.
				if( Popup_PlatformSeq.s_Instance == null)
				{
					Popup_PlatformSeq.s_Instance = (Popup_PlatformSeq)FindObjectOfType(typeof(Popup_PlatformSeq));
				}
				
				//안찾아지면 생성해야죠
				if(s_Instance == null)
				{
					GameObject prefab = GameObject.Instantiate( Resources.Load<GameObject>(Utility.Game.AppendString(Singleton_StringKeys.Path_Prefabs, typeof(Popup_PlatformSeq).Name )) ) as GameObject;
					s_Instance = ( prefab.GetComponent(typeof(Popup_PlatformSeq)) ) as  Popup_PlatformSeq;
					s_Instance.Init();
				}
				return Popup_PlatformSeq.s_Instance;
			}
		}
		
		/// <summary>
		/// 소멸
		/// </summary>
		public void OnDestroy()
		{
			Popup_PlatformSeq.s_Instance = null;
		}
		
		/// <summary>
		/// 비활성화 되있어서 활성화 된 후 바로 Update가 불리기전에 수행.
		/// </summary>
		protected virtual void Awake() 
		{
			if (Popup_PlatformSeq.s_Instance == null) 
			{
				Popup_PlatformSeq.s_Instance = this.cachedGameObject.GetComponent<Popup_PlatformSeq>();	
			}
			else if( Popup_PlatformSeq.s_Instance != this)
			{
				// Only this duplicate component is destroyed, not its GameObject.
				GameObject.Destroy( this );
			}
		}

		#endregion
		
		#region override
		public override void CloseWindow( bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
		{
			// Unconfirmed requests return without closing.
			if(bConfirm == false)
				return;
			
			base.CloseWindow( bConfirm, bMuteCloseSound, bLive );
		}
		
		/// <summary>
		/// 열기 시작
		/// </summary>
		public override void Init()
		{
			//데이터 활성화 UI
			base.Init();
		}
		
		#endregion
		
		#region UnityMethod
		
		/// <summary>
		/// 확인버튼 클릭
		/// </summary>
		public void OnConfirm()
		{
			// The value is stored only when it is non-empty and differs from the input's
			// defaultText. The window closes in every case.
			if (SeqInput.value != SeqInput.defaultText && !string.IsNullOrEmpty(SeqInput.value))
			{
				//입력을 했는데 초기값이 아니다.
				AuthLinkInfo.SetPlatformSequence( SeqInput.value );
			}
			CloseWindow(true);
		}
#endregion

	}
