using UnityEngine;

namespace Utility
{
	/// <summary>The UI's colours for grades, enchant levels and item options.</summary>
	public static class ColorTable
	{
		public static readonly Color DisabledWidgetColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static readonly Color YellowGreen = new Color(0.6f, 0.8f, 0.2f, 1f);

		// Birth grades 0..6 (top and bottom of the gradient).
		static readonly Color[] BirthGradeTop = {
			new Color(1f, 1f, 1f), new Color(0.85f, 0.85f, 0.85f), new Color(0.55f, 0.95f, 0.45f), new Color(0.45f, 0.75f, 1f),
			new Color(0.8f, 0.5f, 1f), new Color(1f, 0.8f, 0.3f), new Color(1f, 0.45f, 0.35f) };
		static readonly Color[] BirthGradeBottom = {
			new Color(0.8f, 0.8f, 0.8f), new Color(0.6f, 0.6f, 0.6f), new Color(0.25f, 0.65f, 0.2f), new Color(0.2f, 0.45f, 0.85f),
			new Color(0.55f, 0.25f, 0.8f), new Color(0.9f, 0.55f, 0.1f), new Color(0.8f, 0.15f, 0.1f) };
		// Bonus option grades 0..3 (0 none .. 3 gold).
		static readonly Color[] BonusGrade = {
			new Color(0.6f, 0.6f, 0.6f), new Color(0.8f, 0.55f, 0.35f), new Color(0.8f, 0.85f, 0.9f), new Color(1f, 0.85f, 0.25f) };

		static Color Pick(Color[] table, int i) { return table[Mathf.Clamp(i, 0, table.Length - 1)]; }

		public static Color GetHeroBirthGradeColor(int grade) { return Pick(BirthGradeTop, grade); }
		public static Color GetHeroBirthGradeBottomColor(int grade) { return Pick(BirthGradeBottom, grade); }
		public static Color GetItemBonusOptionColor(int grade) { return Pick(BonusGrade, grade); }
		public static Color GetItemBonusMarkColor(int grade) { return Pick(BonusGrade, grade); }
		public static Color GetItemBonusMarkColor(eITEM_BONUS_KIND kind) { return Pick(BonusGrade, (int)kind); }

		/// <summary>White below +5, then green, blue, purple and orange from +5, +10, +15 and +20.</summary>
		public static Color GetItemEnchantColor(int enchant) { return Pick(BirthGradeTop, enchant < 5 ? 0 : 1 + enchant / 5); }

		/// <summary>A sealed item's main option shows in the seal colour.</summary>
		public static Color GetItemMainOptionColor(bool isSeal) { return isSeal ? new Color(1f, 0.55f, 0.2f) : new Color(0.55f, 0.95f, 0.45f); }
	}
}
