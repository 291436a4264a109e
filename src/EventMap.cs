using System;

/// <summary>
/// 이벤트맵 데이타 저장 하기 위한 클래스
/// </summary>
public class EventMap 
{
    public int eventID;
    public DateTime StartTime;
    public DateTime EndTime;

	public EventMap(int InEventID,DateTime InStartTime, DateTime InEndTime)
	{
        eventID		= InEventID;
        StartTime	= InStartTime;
        EndTime		= InEndTime;
	}

	/// <summary>
	/// 남은 시간
	/// </summary>
	public TimeSpan tsRemainTime{get
	{
		// Clamped so the result is never negative after EndTime.
		return EndTime.Subtract(AccountInfo.ServerTime) > TimeSpan.Zero?EndTime.Subtract(AccountInfo.ServerTime):TimeSpan.Zero;
	}}
}
