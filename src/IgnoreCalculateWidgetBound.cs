using UnityEngine;

// NGUI Panel에서 ScrollView가 생성될 때 Draw Call이 1에서 0으로 변화하는 경우가 발생한다.
// 갯수가 변경되는 오브젝트들에 사용하자.
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/IgnoreCalculateWidgetBound")]
public class IgnoreCalculateWidgetBound : MonoBehaviour
{
	void Awake()
	{
	}
}
