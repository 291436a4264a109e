/*
 * Describes a hero combine entry: index, group, cost, and byte level, grade and awaken values. The
 * nested EDataType has Table and Event values.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroCombineItem
	{
    public enum EDataType
    {
        Table = 0,
        Event = 1,
    }

		public int Index;
		public int GroupIndex;
		public int Cost;
		public byte Level;
        public byte Grade;
        public byte Awaken;
}
