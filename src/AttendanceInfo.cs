using Utility;
using System;

public class AttendanceInfo
{
	/// 출석 중 오늘
	public int attendanceToday;
	/// 출석 보상 유무
	public int attendRewardIdx;
	/// 출석완료 유무
	public bool isAttended=false;
	/// 저번 출석 보고 날짜
	public DateTime prevAttendanceDate;

	public int continuousAttendanceCount;

	public ResAttendanceData.eAttendanceType attendanceType;

	/// <summary>
	/// Only the Attendance type reports a streak; every other type gives 0.
	/// </summary>
	public int FilteredContinuousAttendanceCount()
	{
		switch (attendanceType)
		{
			case ResAttendanceData.eAttendanceType.Basic:
				return continuousAttendanceCount;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Resets only the last-report date; the other fields are kept.
	/// </summary>
	public void Clear()
	{
		prevAttendanceDate = DateTime.MinValue;
	}
}
