/*
 * Holds per-map scenario entries, each listing script indices for a start, end or boss event, plus
 * hero story text resolved through Localization.Get.
 */
using UnityEngine;
using System;

[Serializable]
public class ResScenario
{
    public int map_index;

    public string titleKey;
    public string title
	{
		get { return Localization.Get(titleKey); }
	}

	public ScenarioData[] data;
}

[Serializable]
public class ScenarioData
{
    public enum eEventType
    {
        /// <summary>
        /// The event values are explicit, so serialized data stays tied to 0, 1 and 2 even if the
        /// members are reordered.
        /// </summary>
        StartMap = 0,
        EndMap = 1,
        Boss = 2,
    }

    public eEventType event_type;
    public int[] script_index;
}

[Serializable]
public struct ResHeroStory
{
	public long group_id;

	public string speech_key;
	public string speech
	{
		get { return Localization.Get(speech_key); }
	}

	public string story01_key;
	public string story01
	{
		get { return Localization.Get(story01_key); }
	}

	public string story02_key;
	public string story02
	{
		get { return Localization.Get(story02_key); }
	}
};

public class ScenarioDataStorage : MonoBehaviour
{
    public ResScenario[] scenarios;
    public ResHeroStory[] herostory;
}
