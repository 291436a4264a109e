using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent spinner that blocks input while server requests are unanswered. It stays open until
/// every sent PacketCode has been received or the list is cleared, or while ForceBlock is held.
/// </summary>
public class WaitingIndicator : Singleton_AssetUI<WaitingIndicator>
{
    /// <summary>
    /// 잠깐 대기 화면 로테이션 값
    /// </summary>
    const float RotSpeed = 540F;

    /// <summary>
    /// 잠깐 대기 화면 인디케이터
    /// </summary>
    public UISprite SpIndicator;
    public UISprite SpLoading;

    /// <summary>
    /// 로테이션 벡터
    /// </summary>
    Vector3 vRot;

    /// <summary>
    /// 프로토콜을 비교용 딕셔너리
    /// </summary>
    Dictionary<PacketCode, bool> SendedPacket = new Dictionary<PacketCode, bool>();

    /// <summary>
    /// 프로토콜 송신 지연시간
    /// </summary>
    float fDelayTime;
    float fDelta;

    public static bool PlayIndicator = false;

    public override void Init()
    {
        base.Init();
        cachedGameObject.SetActive(false);
    }

    public override void OnEnable()
    {

    }

    public override void OnDisable()
    {

    }

    bool bForceBlock;

    protected override void Awake()
    {
        if (Singleton_AssetUI<WaitingIndicator>.s_Instance == null)
        {
            s_Instance = cachedGameObject.GetComponent<WaitingIndicator>();
            DontDestroyOnLoad(cachedGameObject);
        }
        else if (s_Instance != this)
            GameObject.Destroy(this);
    }


    /// <summary>
    /// 서버에게 요청을 보낼때마다 인디케이터 Open
    /// </summary>
    /// <param name="Protocol"></param>
    public void SendProtocol(PacketCode Protocol, float indicatorShowTime, bool bTcpSend = false)
    {
        // Only a longer show time restarts the delay. The loading sprite stays hidden until fDelta
        // reaches fDelayTime, so a shorter later request never cuts the wait.
        if(fDelayTime < indicatorShowTime)
        {
            if (SpLoading.cachedGameObject.activeSelf)
                SpLoading.cachedGameObject.SetActive(false);

            fDelta = 0f;
            fDelayTime = indicatorShowTime;
        }
        // 잠깐 지연됐다가 그 다음부터 바로 지연되는 케이스
        else if (fDelayTime <= 0f && indicatorShowTime <= 0f && !SpLoading.cachedGameObject.activeSelf)
            SpLoading.cachedGameObject.SetActive(true);

        // A code sent again before its reply (a retry) stays one pending entry, which its first
        // reply clears.
        SendedPacket[Protocol] = true;
        OpenWindow();

        SpIndicator.color = bTcpSend ? Color.yellow : Color.red;
    }

    /// <summary>
    /// Keeps the window open with no pending packets until ForceRelease; Update then closes it once
    /// nothing is pending.
    /// </summary>
    public void ForceBlock()
    {
        bForceBlock = true;
        OpenWindow();

        SpIndicator.color = Color.green;
    }

    public void ForceRelease()
    {
        bForceBlock = false;
    }

    public override void OpenWindow(ResultDelegate resultDele = null)
    {
        // Keep the sprite's current tilt only on a fresh open; Update then overwrites z from real
        // time.
        if (cachedGameObject.activeSelf == false)
            vRot = SpIndicator.cachedTransform.localEulerAngles;

        PlayIndicator = true;

        base.OpenWindow(resultDele);
    }

    /// <summary>
    /// 프로토콜을 받으면 호출한다.
    /// </summary>
    /// <param name="Protocol"></param>
    public void RecvProtocol(PacketCode Protocol)
    {
        SendedPacket.Remove(Protocol);
    }

    // 요청 없는 업데이트 대응
    // 배틀 엔딩은 로비로 무조건 이동하기 때문에 해당 처리
    public void ClearProtocol()
    {
        SendedPacket.Clear();
    }

    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Closing also forgets every pending request, so a late RecvProtocol just removes a
        // missing key.
        cachedGameObject.SetActive(false);

        PlayIndicator = false;
        SendedPacket.Clear();

        // In the scene with build index 0 the object is destroyed, not only hidden, so the next
        // use there creates a new one.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
            DestroyImmediate(gameObject);
    }

    /// <summary>
    /// 지연시간 계산
    /// </summary>
    void CalcDelayTime()
    {
        // fDelta counts unscaled time, so the delay still runs when Time.timeScale is 0.
        if (fDelayTime > fDelta)
            fDelta += RealTime.deltaTime;
        else
        {
            if (SpLoading.cachedGameObject.activeSelf == false)
                SpLoading.cachedGameObject.SetActive(true);

            fDelayTime = 0F;
        }
    }

    void Update()
    {
        // 서버로부터 받아온 상태가 없으면 닫는다.
        if (!bForceBlock && SendedPacket.Count == 0)
        {
            CloseWindow();
            return;
        }

        CalcDelayTime();

        // 로테이션 수행
        vRot.z = Time.realtimeSinceStartup * RotSpeed;
        SpIndicator.cachedTransform.localEulerAngles = vRot;
    }
}
