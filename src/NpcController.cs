using UnityEngine;

/// <summary>
/// A shop or menu NPC model: plays the animation named after a behaviour, then idles, and shows one
/// of its lines in a linked label. Lines are the localization keys "NPC_{type}_{behaviour}_{n}" (n
/// from 1); index -1 picks one at random.
/// </summary>
public class NpcController : MonoBehaviour
{
	public enum eNpcType { Summon, TreasureShop, Spell }
	public enum eBehaviourState { Idle, Enter, Success, Fail, Touch }

	public eNpcType NpcType;
	UILabel Script;
	Animation Anim;

	public static NpcController CreateComponent(GameObject go, eNpcType type)
	{
		NpcController npc = go.GetComponent<NpcController>();
		if (npc == null) npc = go.AddComponent<NpcController>();
		npc.NpcType = type;
		return npc;
	}

	public void LinkScript(UILabel label) { Script = label; }

	public void PlayBehaviour(eBehaviourState state, int index = -1)
	{
		if (Anim == null) Anim = GetComponentInChildren<Animation>();
		if (Anim != null && Anim[state.ToString()] != null)
		{
			Anim.Play(state.ToString());
			if (Anim[eBehaviourState.Idle.ToString()] != null) Anim.PlayQueued(eBehaviourState.Idle.ToString());
		}
		if (Script == null) return;
		string prefix = "NPC_" + NpcType + "_" + state + "_";
		int count = 0;
		while (Localization.Exists(prefix + (count + 1))) ++count;
		if (count == 0) return;
		int n = index < 0 || index >= count ? Random.Range(0, count) : index;
		Script.text = Localization.Get(prefix + (n + 1));
	}
}
