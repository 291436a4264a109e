/*
 * Shows one list item per server and turns a tap on an item into the chosen server. OpenWindow
 * builds the items and wires each one's callback to SelectServerDelegate. That method looks the
 * server up by world index, writes its list position into the shared auth-check packet, and writes
 * its TCP address and world index into the network object. It then drops the list and closes.
 * CloseWindow also clears the result delegate after the base close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ClientNet;

public class Popup_ServerSelect : Singleton_PrefabUI<Popup_ServerSelect>
{
	/// <summary>
	/// Kept from OpenWindow so the item callback can map a world index back to a list position; set
	/// to null once a server is picked.
	/// </summary>
	private List<NetWork_AuthCheck.SServer> servers = null;

	public Transform ServerGrid;
	public UIInput input;

	public void OpenWindow(List<NetWork_AuthCheck.SServer> InServers, ResultDelegate result = null)
    {
        this.servers = InServers;
		Object oPrefab = GetPrefab_ServerItem();
        for(int i =0; i < servers.Count; ++i)
        {
			NetWork_AuthCheck.SServer element = servers[i];
			// One prefab copy per server, created in list order.
			GameObject Item = Instantiate(oPrefab) as GameObject;

			Transform mTransform = Item.transform;
			// Parenting first and then resetting local position, rotation and scale puts the item
			// at the grid's origin with unit scale, leaving placement to the grid.
			mTransform.parent = ServerGrid;
			mTransform.localPosition = Vector3.zero;
			mTransform.localRotation = Quaternion.identity;
			mTransform.localScale = Vector3.one;

			UIServerItem server = Item.GetComponent<UIServerItem>();
			// The item calls back with a world index, which SelectServerDelegate resolves against
			// the servers list.
			server.eventCallback = SelectServerDelegate;
			server.SetData(element);
        }

		base.OpenWindow (result);
	}

    private void SelectServerDelegate(int iWorldIndex)
    {
        // Linear search by WorldIndex: the first matching entry wins, and an index with no match
        // changes nothing and leaves the window open.
        for (int i = 0; i < this.servers.Count; ++i)
        {
            if( servers[i].WorldIndex == iWorldIndex)
            {
				NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, null);
				// The packet stores the list position, not the world index; e.g. picking the third
				// server in the list stores 2 here.
				packet.iSelectServer = i;

				// 웹게임 TCP 접속 주소 정보를 넣어준다
				NetWorkObject._webgl_uri = servers[i].TcpURL;
				Singleton<NetWorkObject>.instance.world_index = iWorldIndex;

                // Disable this window
                this.servers = null;
                // The list is dropped before closing, so it no longer maps indices after the pick.
                this.CloseWindow(true);
                break;
            }
        }
    }

	private void NetLoadTable(ErrorCode Code)
	{
		if(Code == ErrorCode.ERROR_Success)
		{
			// don't empty delegate
			Singleton<NetWorkObject>.instance.m_Parser.Remove(PacketCode.COMM_PROTOCOL_LOAD_TABLE);
			
			// TCP 재 연결
			Singleton<NetWorkObject>.instance.WebGlCreate();
			Singleton<NetWorkObject>.instance.Connect();

			StartCoroutine(WaitConnectTCP(2.0f));
		}
	}

	// TCP 접속을 대기하는 코루틴
	private IEnumerator WaitConnectTCP(float fWaitTime)
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

		yield return new WaitForSeconds(0.1F);

		float Time = RealTime.time;

		while(true)
		{
			if( Singleton<NetWorkObject>.instance.IsConnected() == true &&
			    Singleton<NetWorkObject>.instance.TcpState == NetWorkObject.eTcpState.Enable )
			{
				SendSelectWorld();
				break;
			}

			if( (Time + fWaitTime) < RealTime.time ||
			    Singleton<NetWorkObject>.instance.TcpState == NetWorkObject.eTcpState.Disable )
			{
				SendSelectWorld();
				break;
			}

			yield return new WaitForSeconds(0.1F);
		}
	}

	private void SendSelectWorld()
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

		NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, null);
		NetWork_AuthCheck.SServer info = packet.GetSelectServerInfo();
		if( info == null ) return;

		NetWork_SelectWorld world = (NetWork_SelectWorld)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, new NetworkDelegate(OnServerSelect));
		string nick = info.IsExist ? string.Empty : input.value;
		world.Send(info, nick, Singleton<NetWorkObject>.instance.m_AuthSeq);
	}

    private void OnServerSelect(ErrorCode Code)
    {
		if(Code == ErrorCode.ERROR_Success)
		{
			// goto town hall
			if (this.servers != null) this.servers.Clear();
			this.CloseWindow(true);
		}
    }

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);

		// delete delegate
		resultDelegate = null;
	}

    private static readonly string UIServerItem = "UIServerItem";

	private Object GetPrefab_ServerItem()
    {
        // Loaded by path from Resources: Prefabs/UI/ followed by the UIServerItem field's value.
        return Resources.Load<Object>("Prefabs/UI/" + UIServerItem);
    }
}
