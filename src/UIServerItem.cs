using UnityEngine;

/// <summary>
/// One world in the server select list; a click reports its world index.
/// </summary>
public class UIServerItem : MonoBehaviour
{
	public UILabel LbName;
	public GameObject GoExist;

	[HideInInspector] public IntDelegate eventCallback;

	NetWork_AuthCheck.SServer server;

	public void SetData(NetWork_AuthCheck.SServer InServer)
	{
		server = InServer;
		LbName.text = server.WorldName;
		GoExist.SetActive(server.IsExist);
	}

	public void OnClick()
	{
		if (eventCallback != null && server != null)
			eventCallback(server.WorldIndex);
	}
}
