/*
 * Sends a day-check request with no payload and, on success, copies the reply into account-wide
 * singletons: the last day-check time, the connect-package reward, attendance state and friend
 * invite counters. Any date that fails to parse becomes DateTime.MaxValue. Optional sections are
 * applied only when present and not JSON null; fields for an omitted section keep their earlier
 * values. Rewardables are added before the callback runs, and ClearData ends the exchange.
 */
using UnityEngine;
using System;

internal class NetWork_DayCheck : NetWork_Base {
	public NetWork_DayCheck( ) {
		packet_code = PacketCode.COMM_PROTOCOL_DAY_CHECK;
	}

	public void Send( ) {
		NetWorkObject.instance.Send(this);
	}

	public override void Recv( string Packet ) {
        JSONObject recvData = JSONObject.Create( Packet, -2, false, false );

		Int32 result = 0;
		recvData.GetField( ref result, packet_string.result );

		// On any result other than NONE, ErrorResult takes over and the method returns, so neither
		// the callback nor ClearData below runs.
		if ( result != (Int32)ErrorCode.NONE ) {
			ErrorResult( (ErrorCode)result );
			return;
		}

		string strTemp = string.Empty;
		recvData.GetField( ref strTemp, packet_string.time );
		// A failed TryParse writes the default date into the out field, and the next line replaces
		// it with MaxValue, so a missing or malformed time reads as the latest possible date.
		if ( !System.DateTime.TryParse( strTemp, out AccountInfo.instance.account.lastDayCheckDate ) ) {
			AccountInfo.instance.account.lastDayCheckDate = System.DateTime.MaxValue;
		}

		// 연동 체크 보상관련
		JSONObject jsonReward = recvData.GetField( packet_string.connectpackage_reward_index );
		if ( jsonReward != null && !jsonReward.IsNull ) {
			jsonReward.GetField( ref strTemp, packet_string.recv_time );

			if ( !System.DateTime.TryParse( strTemp, out AccountInfo.instance.package.recentRewardTime ) ) {
				AccountInfo.instance.package.recentRewardTime = System.DateTime.MaxValue;
			}

			jsonReward.GetField( ref AccountInfo.instance.package.rewardMsgIndex, packet_string.reward_item );
			// The flag is raised only when the reward section is present, and nothing in this
			// method lowers it.
			AccountInfo.instance.package.isConnectPackageShowPopup = true;
		}

		// 출석체크 보상정보
		JSONObject jsonAttend = recvData.GetField( packet_string.attendance );
		if ( jsonAttend != null && !jsonAttend.IsNull ) {
			Int32 iTemp = 0;
			jsonAttend.GetField( ref iTemp, packet_string.is_success );
			// Any positive is_success counts as attended, while zero or a negative value counts as
			// not attended.
			AccountInfo.instance.attendance.isAttended = (iTemp > 0);

			jsonAttend.GetField( ref iTemp, packet_string.type );
			// The server's number is cast straight to the enum, so it has to match one of that
			// enum's values.
			AccountInfo.instance.attendance.attendanceType = (ResAttendanceData.eAttendanceType)iTemp;
			jsonAttend.GetField( ref AccountInfo.instance.attendance.attendanceToday, packet_string.attendance_count );
			jsonAttend.GetField( ref AccountInfo.instance.attendance.continuousAttendanceCount, packet_string.attendance_continue_count );

			jsonAttend.GetField( ref strTemp, packet_string.last_attendance_time );
			if ( !System.DateTime.TryParse( strTemp, out AccountInfo.instance.attendance.prevAttendanceDate ) ) {
				AccountInfo.instance.attendance.prevAttendanceDate = DateTime.MaxValue;
			}

			jsonAttend.GetField( ref AccountInfo.instance.attendance.attendRewardIdx, packet_string.reward );
		}

		// 7충 연술이벤트 관련 친구 갯수
		JSONObject jsonKakao = recvData.GetField( packet_string.kakao_info );
		if ( jsonKakao != null && !jsonKakao.IsNull ) {
			jsonKakao.GetField( ref KakaoHandler.instance.totalInviteFriendCount, packet_string.friend_invite_count );

			// 얘들은 일일 초기화 횟수 정보
			jsonKakao.GetField( ref KakaoHandler.instance.todayInviteFriendCount, packet_string.friend_daily_invite_count );
			jsonKakao.GetField( ref KakaoHandler.instance.todayInviteGroupCount, packet_string.group_daily_invite_count );
		}

		// This runs after all sections are applied and before the callback, so the callback sees
		// the updated account state.
		AccountInfo.instance.AddRewardables( recvData );

		if ( netCallback != null )
			netCallback( (ErrorCode)result );
		ClearData( );
	}
}
