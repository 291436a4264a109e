/*
 * Turns formula text from the tables into a double by recursive descent. Evaluate and
 * EvaluatePower each build a Parser around a lambda that resolves variable names. Run then drives
 * Sum, Product, Unary, Power and Atom, where each level calls the next for operators that bind
 * tighter. The lambda is the only difference between the two entry points: an unresolved name, an
 * unknown function or leftover text ends in a FormatException.
 */
using System;
using System.Globalization;

namespace Utility
{
	/// <summary>
	/// Evaluates the tables' formulas: numbers, + - * / ^ (power, right-associative), unary minus,
	/// parentheses (still open at the end: closed there), the functions min max floor ceil round abs sqrt, and variables: in Evaluate the
	/// level (X, Lv or Level), in EvaluatePower X1..Xn.
	/// </summary>
	public static class MathEvaluator
	{
		public const string str_plus = "+";
		public const string str_minus = "-";
		public const string str_bracket_start = "(";
		public const string str_bracket_end = ")";

		/// <summary>The formula at a level; an empty formula is 0.</summary>
		public static double Evaluate(string expr, double level)
		{
			return new Parser(expr, name =>
			{
				string n = name.ToLowerInvariant();
				// Names are compared in lower case, so "LV", "Level" and "x" all give the level.
				if (n == "x" || n == "lv" || n == "level") return level;
				throw new FormatException("Unknown variable '" + name + "' in formula: " + expr);
			}).Run();
		}

		/// <summary>The formula with X1..Xn taken from values[0..n-1].</summary>
		public static double EvaluatePower(string expr, float[] values)
		{
			return new Parser(expr, name =>
			{
				int i;
				// Only X followed by plain digits counts: "X2" reads values[1], while "X", "X0",
				// or "X4" with three values falls through to the exception.
				if ((name[0] == 'X' || name[0] == 'x') && int.TryParse(name.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out i) && i >= 1 && i <= values.Length)
					return values[i - 1];
				throw new FormatException("Unknown variable '" + name + "' in formula: " + expr);
			}).Run();
		}

		class Parser
		{
			readonly string s;
			readonly Func<string, double> variable;
			int pos;

			public Parser(string expr, Func<string, double> variable)
			{
				// A null formula becomes empty text, which Run turns into 0.
				s = expr ?? string.Empty;
				this.variable = variable;
			}

			public double Run()
			{
				if (s.Trim().Length == 0) return 0;
				double v = Sum();
				Skip();
				// Text left after the full expression is an error. For example, "2x" fails here:
				// Atom reads 2, no operator follows, and pos stops at 'x' instead of multiplying.
				if (pos < s.Length) throw Error();
				return v;
			}

			Exception Error() { return new FormatException("Bad formula at " + pos + ": " + s); }

			void Skip() { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }

			bool Take(char c)
			{
				Skip();
				if (pos < s.Length && s[pos] == c) { pos++; return true; }
				return false;
			}

			double Sum()
			{
				double v = Product();
				while (true)
				{
					if (Take('+')) v += Product();
					else if (Take('-')) v -= Product();
					else return v;
				}
			}

			double Product()
			{
				double v = Unary();
				while (true)
				{
					if (Take('*')) v *= Unary();
					else if (Take('/')) v /= Unary();
					else return v;
				}
			}

			double Unary()
			{
				if (Take('-')) return -Unary();
				if (Take('+')) return Unary();
				return Power();
			}

			/// <summary>
			/// The exponent is read through Unary, which comes back to Power, so 2^3^2 is 2^9 = 512
			/// and 2^-1 is 0.5. Unary's minus sits above Power, so -2^2 is -4.
			/// </summary>
			double Power()
			{
				double b = Atom();
				return Take('^') ? System.Math.Pow(b, Unary()) : b;
			}

			double Atom()
			{
				Skip();
				if (pos >= s.Length) throw Error();
				char c = s[pos];
				if (Take('('))
				{
					double v = Sum();
					// Brackets still open at the end close there (HeroInfo.hero_expr leaves one open).
					if (!Take(')') && pos < s.Length) throw Error();
					return v;
				}
				int start = pos;
				if (char.IsDigit(c) || c == '.')
				{
					while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.')) pos++;
					// Exponent notation is read as part of the number: "1.5e3" is 1500, and ".5"
					// is 0.5.
					if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
					{
						pos++;
						if (pos < s.Length && (s[pos] == '+' || s[pos] == '-')) pos++;
						while (pos < s.Length && char.IsDigit(s[pos])) pos++;
					}
					return double.Parse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				if (!char.IsLetter(c)) throw Error();
				while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_')) pos++;
				string name = s.Substring(start, pos - start);
				if (!Take('(')) return variable(name);
				double a = Sum();
				// A second argument is read only after a comma; floor, ceil, abs and sqrt ignore
				// it.
				double b = Take(',') ? Sum() : double.NaN;
				// A function's bracket must close, unlike a plain one: "max(1,2" throws here.
				// Whitespace between a name and its bracket is allowed because Take skips it.
				if (!Take(')')) throw Error();
				switch (name.ToLowerInvariant())
				{
					case "min": return System.Math.Min(a, b);
					case "max": return System.Math.Max(a, b);
					case "floor": return System.Math.Floor(a);
					case "ceil": return System.Math.Ceiling(a);
					// The optional second argument is the digit count, and halves round away from
					// zero: round(2.5) is 3, and round(1.25, 1) is 1.3.
					case "round": return System.Math.Round(a, double.IsNaN(b) ? 0 : (int)b, MidpointRounding.AwayFromZero);
					case "abs": return System.Math.Abs(a);
					case "sqrt": return System.Math.Sqrt(a);
				}
				throw new FormatException("Unknown function '" + name + "' in formula: " + s);
			}
		}
	}
}
