/*
 * Checks MathEvaluator against closed-form values: a per-level formula, an empty formula expected
 * to give zero, and a five-variable power formula.
 */
using Utility;
using Xunit;

public class MathEvaluatorTests
{
	[Fact]
	public void MathEvaluator_SkillFormulaAtLevel()
	{
		// A skill parameter of the tables: percent growing per level, with powers and brackets.
		Assert.Equal(150.0, MathEvaluator.Evaluate("100+(X-1)*12.5", 5), 6);
		Assert.Equal(10.0 * System.Math.Pow(1.05, 9) - 2, MathEvaluator.Evaluate("10*1.05^(X-1)-2", 10f), 6);
		Assert.Equal(0.0, MathEvaluator.Evaluate("", 3));
	}

	// HeroInfo.hero_expr
	const string HeroPower = "(300*X1*(0.95^(X2-1)))*(1.008^(((5*(X2^2))-(6*X2))+X3)*(1.05^X4)*(1+0.2*(X5/500))";

	[Fact]
	public void MathEvaluator_HeroPowerFormula()
	{
		float[] x = { 2f, 3f, 40f, 1f, 250f };
		// With X2 = 3 the exponent 5*X2^2 - 6*X2 + X3 is 45 - 18 + 40 = 67, and 0.95^(X2-1) is
		// 0.95^2.
		double expected = (300 * 2 * System.Math.Pow(0.95, 2)) * System.Math.Pow(1.008, (5 * 9 - 18) + 40) * System.Math.Pow(1.05, 1) * (1 + 0.2 * (250.0 / 500));
		Assert.Equal(expected, MathEvaluator.EvaluatePower(HeroPower, x), 3);
	}
}
