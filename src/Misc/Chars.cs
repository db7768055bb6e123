/*
 * Named symbol characters used in text, plus Primify, which swaps ASCII apostrophes for the prime
 * sign.
 */
using System;
using System.Windows.Forms;

namespace Weltalor.Misc
{
	public class Chars
	{
		public const char Prime = '′';
		public const char Identity = '≡';
		public const char IWithGrave = 'ѝ';

		public const char Alpha = 'α';
		public const char Beta = 'β';
		public const char Gamma = 'γ';
		public const char Delta = 'δ';
		public const char Mu = 'μ';
		public const char Nu = 'ν';
		public const char Pi = 'π';
		public const char Sigma = 'σ';
		public const char Infinity = '∞';

		public const char Angle = '∠';
		public const char Intersection = '∩';
		public const char Degree = '°';
		public const char Parallel = '∥';
		public const char NotPrallel = '∦';
		public const char ElementOf = '∈';

		public const char Triangle = '△';
		

		/// <summary>
		/// Example: "A'B''" becomes "A′B′′"; a null s throws on the Replace call.
		/// </summary>
		public static string Primify(string s)
		{
			return s.Replace('\'', Prime);
		}
	}
}
