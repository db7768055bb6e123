/*
 * Builds the Bulgarian explanation text for intersecting a pair of prisms, and records where the
 * edges and walls of two solids pierce each other. TwoPrisms composes sentences from the labels of
 * lines, points and prism edges. It uses the Plane records to name the coordinate plane that each
 * prism's base lies in. The Comments subclasses keep the two solids and their auxiliary lines, and
 * their Reverse flag swaps which solid is passed first. PunctureTable fills a grid of PunctureInfo
 * entries and a parallel row of display strings until Seal is called, after which every add
 * throws; CreateLines turns neighbouring graph points into styled segments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Weltalor.Shapes;
using Weltalor.Misc;

namespace Weltalor.Solving
{
	public static partial class Solver
	{
		private static partial class Strings
		{
			public static class TwoPrisms
			{
				/// <summary>
				/// Builds the opening paragraph for two prisms: a general part about parallel
				/// auxiliary planes, then a tail that depends on whether the two bases share a
				/// coordinate plane.
				/// </summary>
				public static string MainLine(HLine g, HLine ga, HLine gb, string mainPlane, Prism prism1, Prism prism2, HPoint step1, HPoint step2, HLine vestigeA, HLine vestigeB, HLine middleAxis, HFinitePoint hookPoint)
				{
					// pr is g's label minus its last character, so a three-character label yields
					// its first two; an empty label makes Substring throw.
					string pr = g.Label.Substring(0, g.Label.Length - 1);
					var plane1 = Plane.All[(int)prism1.WhichPlane()];
					var plane2 = Plane.All[(int)prism2.WhichPlane()];

					string lastB;
					// When both bases lie in the same coordinate plane, a single step and vestige
					// are described; otherwise two steps are described and joined through
					// middleAxis and hookPoint.
					if (plane1.Pl == plane2.Pl)
					{
						lastB = String.Format("Тъй като основите и на двете призми са в първата координатна равнина µ, " +
							"то необходима е само първата стъпка на {0}. Ето защо задаваме на чертежа първия " +
							"вторичен аксонометричен образ {1} на {2} и тогава главният образ на " +
							"първата стъпка на {2} е {3} = {4} ∩ {1}, а {5} = {6}{3}, защото точка {7} " +
							"съвпада с първата стъпка на ръба {8}.",
			mainPlane, ga.Label, pr, step1.Label, g.Label, vestigeA.Label, prism1.BasePoints[0].Name_Prime, prism1.BasePoints[0].Name, prism1.PostEdgeNames[0]);
					}
					else
					{
						lastB = String.Format("Тъй като основите на призмите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1} дири на {4}. Ето защо задаваме на чертежа {5} и {6} вторични аксонометрични образи {7} и {8} на {9} и тогава {10} = {11}∩{7}, {12}={11}∩{8}. Построяваме {13} = {14}{10} и {13} ∩ {15} = {16}, а  {17} = {16}{12}.", plane1.NthF, plane2.NthF, plane1.Symbol, plane2.Symbol, mainPlane, plane1.TheNthM, plane2.TheNthM, ga.Label, gb.Label, pr, step1.Label, g.Label, step2.Label, vestigeA.Label, prism1.BasePoints[0].Name_Prime, middleAxis.Label, hookPoint.Label, vestigeB.Label);
					}

					// The general paragraph comes first and the plane-specific tail is appended
					// after it.
					return String.Format("Пресичащите се тела са две призми, поради което върховата права е успоредна на околните ръбове както на едната призма, така и на околните ръбове на другата призма, т.е. тя е безкрайна права и следователно всички спомагателни равнини са успоредни по между си. Достатъчно е да намерим дирите на една от спомагателните равнини. През основния връх {0} (нележащ в координатна равнина) на околния ръб {1} построяваме права {2}, която е успоредна на околния ръб {3} на другата призма. Дирите на равнината {4} ({1} x {2}) минават през съответните стъпки на правите {1} и {2}  и определят направленията на дирите на останалите спомагателни равнини.",
              prism1.BasePoints2[0].Name, prism1.PostEdgeNames[0],
              pr, prism2.PostEdgeNames[0], mainPlane) + lastB;
				}

				/// <summary>
				/// Variant used when one prism's lateral edges are parallel to the other base's
				/// plane, so that one vestige is drawn parallel to those edges rather than through
				/// a step.
				/// </summary>
				public static string SigmaPlaneFoundOneParallel(HLine g, HLine ga, string mainPlane, Prism prismPara, Prism prism2, HFinitePoint step, HLine vestigeA, HLine vestigeB, HLine middleAxis, HFinitePoint hookPoint)
				{
					if (g != null)
						g.Label.Substring(0, g.Label.Length - 1);

					var plane1 = Plane.All[(int)prismPara.WhichPlane()];
					var plane2 = Plane.All[(int)prism2.WhichPlane()];

					FullPoint base2Point2 = prism2.BasePoints2[0];

					string result;
					// A non-null ga selects the wording that builds the vestige through a step on
					// g. A null ga selects the wording where the vestige is perpendicular to
					// plane1, and g, ga and step are then not read.
					if (ga != null)
					{
						result = String.Format("За да намерим {0}та диря, през основния връх {1} (нележащ в координатна равнина) на околния ръб {2} на {3}, построяваме права {4}, която е успоредна на околния ръб {5} на {6}. {7}та диря на {8} ({2} x {4}) минава през {9}та стъпка на {4} - {10}. " + Environment.NewLine + "{10} = {4} ∩ {11} и {12} = {10}{13}.",
											plane1.NthF, base2Point2.Name_Prime, prism2.PostEdgeNames_Primes[0], prism2.Name_Prime, g.Label, prismPara.PostEdgeNames_Primes[0], prismPara.Name_Prime,
											plane1.NthF.ToFirstCapital(), mainPlane, plane1.NthF, step.Label, ga.Label, vestigeA.Label, hookPoint.Label);
					}
					else
					{
						result = String.Format("Тъй като околните ръбове на {0} са не само успоредни на {1}, но и перпендикулярни на {2}, то {3} ({4} x {5}) също ще е перпендикулярна на {2}. Тогава " + Environment.NewLine + "{3} Z {6}, а {7} = {6}{8}.",
											prismPara.Name, plane2.Symbol, plane1.Symbol, mainPlane, vestigeB.Label, prism2.PostEdgeNames[0], plane1.GetCorrectSecondaryProjection(prism2.BasePoints2[0]).Label, vestigeA.Label, hookPoint.Label);
					}

					// The shared paragraph is formatted first and the chosen result sentence is
					// appended.
					return String.Format("Пресичащите се тела са две призми, поради което върховата права е успоредна на околните ръбове както на едната призма, така и на околните ръбове на другата призма, т.е. тя е безкрайна права и следователно всички спомагателни равнини са успоредни по между си. Достатъчно е да намерим дирите на една от спомагателните равнини. Тъй като основите на призмите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та дири на {4}. Но околните ръбове на призмата {5} са успоредни на равнината {3}. Това означава, че {1}та диря на {4} е успоредна на околните ръбове на призмата. Затова построяваме " + Environment.NewLine + "{6} Z {7}, {6} ∥ {8} и {6} ∩ {9} = {10}. " + Environment.NewLine, plane1.NthF, plane2.NthF, plane1.Symbol, plane2.Symbol, mainPlane, prismPara.Name_Prime, vestigeB.Label, prism2.BasePoints[0].Name_Prime, prismPara.PostEdgeNames_Primes[0], middleAxis.Label, hookPoint.Label) + result;
				}

				/// <summary>
				/// Variant used when each prism's lateral edges are parallel to the other prism's
				/// base plane, so both vestiges follow edge directions and no step points are
				/// needed.
				/// </summary>
				public static string SigmaPlaneFoundBothParallel(string mainPlane, Prism prismPara, Prism prism2, HLine vestigeA, HLine vestigeB, HLine middleAxis, HFinitePoint hookPoint)
				{
					var plane1 = Plane.All[(int)prismPara.WhichPlane()];
					var plane2 = Plane.All[(int)prism2.WhichPlane()];
					var ab = "Пресичащите се тела са две призми, поради което върховата права е успоредна на околните ръбове както на едната призма, така и на околните ръбове на другата призма, т.е. тя е безкрайна права и следователно всички спомагателни равнини са успоредни по между си. Достатъчно е да намерим дирите на една от спомагателните равнини. Тъй като основите на призмите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та дири на {4}. Но околните ръбове на призмата {5} са успоредни на равнината {3}, а околните ръбове на {6} са успоредни на {2}. Това означава, че {1}та диря на {4} е успоредна на околните ръбове на {5}, а {0}та диря е успоредна на тези на {6}. Затова построяваме " + Environment.NewLine + "{7} Z {8}, {7} ∥ {9}, " + Environment.NewLine + "{7} ∩ {10} = {11} и " + Environment.NewLine + "{12} Z {11}, {12} ∥ {13}.";
					return String.Format(ab, plane1.NthF, plane2.NthF, plane1.Symbol, plane2.Symbol, mainPlane, prismPara.Name_Prime, prism2.Name_Prime, vestigeB.Label, prism2.BasePoints[0].Name_Prime, prismPara.PostEdgeNames_Primes[0], middleAxis.Label, hookPoint.Label, vestigeA.Label, prism2.PostEdgeNames_Primes[0]);
				}

				/// <summary>
				/// Describes how the auxiliary plane through edge i1 of prism1 cuts prism2's base
				/// and yields two punctures. planeName is the auxiliary plane's letter and is
				/// reused in every sentence.
				/// </summary>
				public static string CaseP1(Prism prism1, Prism prism2, int i1, HLine sigma1, HLine sigma2, HLine middleAxis, HFinitePoint jnctPoint, PunctureInfo punct1, PunctureInfo punct2, char planeName)
				{
					var plane = Plane.GetPlane(prism1.WhichPlane());

					var plane2 = Plane.GetPlane(prism2.WhichPlane());

					string lastA;
					// A base in μ needs no explanation of which vestige comes first; any other
					// plane adds a sentence naming that plane.
					if (plane.Pl == Solving_Plane.Mu)
					{
						lastA = String.Format("За първата диря на спомагателната равнина {1}({1}∥α и {0}∈{1}) имаме:", prism1.PostEdgeNames[i1], planeName);
					}
					else
					{
						lastA = String.Format("Основата на призмата {0} лежи {1} координатна равнина, поради което трябва да стартираме с {2}та диря на спомагателната равнина {4}({4}∥α и {3}∈{4}):", prism1.Name, plane.InTheNthF, plane.NthF, prism1.PostEdgeNames[i1], planeName);
					}

					string lastB;
					// If both bases share a plane, the second-vestige sentence is replaced by a
					// single space, so the assembled text still has a separator.
					if (plane.Pl == plane2.Pl)
					{
						lastB = " ";
					}
					else
					{
						lastB = String.Format("Тъй като основата на {0} лежи в {1}, то трябва да изобразим и {2}та диря {3}′{7}: {4}′{7}∩{5}={6}{7}, {6}{7}∈{3}′{7}, {3}′{7}∥{3}′α. ", prism2.Name, plane2.Symbol, plane2.NthF, plane2.Char, plane.Char, middleAxis.Label, jnctPoint.Label, planeName);
					}
					// Assembly order is the lead-in, then the vestige through the edge's base
					// point, then the optional second vestige, then the parallelogram cut and its
					// two punctures.
					return lastA + String.Format(" {0}∈{1}′{2}, {1}′{2}∥{1}′α. ", prism1.BasePoints[i1].Name_Prime, plane.Char, planeName) + lastB + String.Format("Нека {0}′{10} пресича страните на основата {1} в точките {2} и {3}. Следователно равнината {10} сече призмата {4} в успоредника {2}{3}{5}{6}, а точките {7}={8}∩{2}{5} и {9}= {8}∩{3}{6} са търсените прободи.",
            plane2.Char, prism2.BaseName_Prime, punct1.BasePuncture.Label, punct2.BasePuncture.Label, prism2.Name_Prime, punct2.Base2Puncture.Label, punct1.Base2Puncture.Label, punct1.Puncture.Label, prism1.PostEdgeNames_Primes[i1], punct2.Puncture.Label, planeName);
				}

				public static string CaseP2(Prism prism1, Prism prism2)
				{
					// Fixed text: the parameters are not used in the message.
					return String.Format("Сега спомагателните равнини на два околни ръба от различни многостени съвпадат.\nОбщата им спомагателна равнина е допирателна точно за единия от многостените и сече другия многостен в успоредник с връх, съвпадащ с негов основен връх.\nДвата пресичащи се околни ръба имат два пробода,  от които единият – пресечната им точка - е общ. Вторият пробод на единия от разглежданите околни ръбове е разположен във вътрешността на околна стена на другия многостен. ");
				}

				public static string CaseP4(Prism prism1, Prism prism2, int i1)
				{
					Plane plane = Plane.GetPlane(prism1.WhichPlane());
					Plane plane2 = Plane.GetPlane(prism2.WhichPlane());

					// Only the second prism's plane ordinal appears in the text.
					return String.Format("Нека σ е спомагателната равнина на околния ръб {0} на {1}. Тъй като {2}та диря на σ не пресича основата на {3}, то следва че σ не го пресича и следователно околният ръб {0} няма обща точка с {3}.",
						prism1.PostEdgeNames[i1], prism1.Name, plane2.NthF, prism2.Name);
				}

				public static string CaseP5(Prism prism1, Prism prism2, int i1, int i2, PunctureInfo punct)
				{
					// i1 and i2 index the edges of prism1 and prism2 respectively, so the caller
					// must pass them in that order.
					return String.Format("Тук два околни ръба - {0} и {1}, от различни многостени - {2} и {3}, имат обща спомагателна равнина, която е едновременно допирателна за двата многостена, т.е. съвпада с едната двойка допирателни спомагателни равнини за двата многостена. Сега върху двата пресичащи се околни ръба има точно един пробод - {4}, съвпадащ с пресечната им точка, която се нарича точка на допиране за двата многостена.",
						prism1.PostEdgeNames[i1], prism2.PostEdgeNames[i2], prism1.Name, prism2.Name, punct.Puncture.Label);
				}
			}

			/// <summary>
			/// Static description of one of the three coordinate planes μ, ν, π: its Greek symbol,
			/// Bulgarian ordinal phrasings, letter, normal axis and number. The constructor is
			/// private, so only the three instances below exist.
			/// </summary>
			private class Plane
			{
				readonly public Solving_Plane Pl;
				public readonly char Symbol;
				public readonly char Char;

				private Plane(Solving_Plane plane, char sym, string inTheNth, string theNthM, string nthF, char _char, char normalAxis, int number)
				{
					Symbol = sym;
					InTheNthF = inTheNth;
					TheNthM = theNthM;
					Pl = plane;
					this.NthF = nthF;
					this.Char = _char;
					this.NormalAxis = normalAxis;
					Number = number;
				}

				public static Plane Mu = new Plane(Solving_Plane.Mu, 'μ', "в първата", "първия", "първа", 'm', 'z', 1);
				public static Plane Nu = new Plane(Solving_Plane.Nu, 'ν', "във втората", "втория", "втора", 'n', 'y', 2);
				public static Plane Pi = new Plane(Solving_Plane.Pi, 'π', "в третата", "третия", "трета", 'p', 'x', 3);

				public readonly string InTheNthF;
				public readonly string TheNthM;

				public readonly string NthF;
				public readonly char NormalAxis;
				public readonly int Number;

				/// <summary>
				/// Static initializers run in textual order, so Mu, Nu and Pi are already assigned
				/// here; moving this line above them would fill All with nulls.
				/// </summary>
				public static Plane[] All = new[] { Mu, Nu, Pi };

				/// <summary>
				/// Indexes All by the enum's integer value, so it relies on Solving_Plane mapping
				/// Mu, Nu and Pi to 0, 1 and 2 in that order; any other value throws
				/// IndexOutOfRangeException.
				/// </summary>
				public static Plane GetPlane(Solving_Plane plane)
				{
					return All[(int)plane];
				}

				#region Конкретен измерител

				/// <summary>
				/// Compares by reference, which is sufficient because only the three static
				/// instances can exist. It returns P1, P2 or P3 of the point for μ, ν or π.
				/// </summary>
				public HFinitePoint GetCorrectSecondaryProjection(FullPoint fullP)
				{
					if (this == Mu)
						return fullP.P1;
					if (this == Nu)
						return fullP.P2;
					if (this == Pi)
						return fullP.P3;
					throw new Exception();
				}

				/// <summary>
				/// Same mapping as GetCorrectSecondaryProjection, but selected by the Pl enum
				/// rather than by instance identity.
				/// </summary>
				public HFinitePoint GetCorrespondingSecondaryImage(FullPoint fullP)
				{
					switch (this.Pl)
					{
						case Solving_Plane.Mu: return fullP.P1;
						case Solving_Plane.Nu: return fullP.P2;
						case Solving_Plane.Pi: return fullP.P3;
						default: throw new Exception();
					}
				}

				#endregion
			}

			/// <summary>
			/// Per-case text generators for punctures: P1 for a regular two-puncture case, P2 for
			/// coinciding auxiliary planes, P4 for no common point, P5 for a tangency point.
			/// </summary>
			public abstract class Comments
			{
				/// <summary>
				/// When true, implementations swap the roles of their two stored solids before
				/// formatting.
				/// </summary>
				public bool Reverse = false;

				public abstract string P1(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt);
				public abstract string P2(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt);
				public abstract string P4(int i1);
				public abstract string P5(PunctureInfo punct);
			}

			/// <summary>
			/// No text is produced for two pyramids; every case throws NotSupportedException.
			/// </summary>
			public class TwoPyramidsComments : Comments
			{
				public override string P1(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					throw new NotSupportedException();
				}

				public override string P2(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					throw new NotSupportedException();
				}

				public override string P4(int i1)
				{
					throw new NotSupportedException();
				}

				public override string P5(PunctureInfo punct)
				{
					throw new NotSupportedException();
				}
			}

			public class PyramidPrismComments : Comments
			{
				Pyramid Pyr;
				Prism Prism;

				HPoint Step1;
				HPoint Step2;
				HLine t;

				public PyramidPrismComments(Pyramid pyr, Prism prism, HLine t, HPoint step1, HPoint step2)
				{
					this.Pyr = pyr;
					this.Prism = prism;
					this.Step1 = step1;
					this.Step2 = step2;
					this.t = t;
				}

				public override string P1(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					// Reversed, the prism is passed in the pyramid's place and the two steps are
					// swapped; if Step2 is null, Step1 is used for both.
					if (Reverse)
						return Strings.PyramidPrism.CaseP1(Prism, Pyr, index1, this.t, Step2 ?? Step1, Step1, prob1, prob2, mSOLVING_DATA.SolvingConfig.MiddleAxisLine, jnctPt);
					else
						return Strings.PyramidPrism.CaseP1(Pyr, Prism, index1, this.t, Step1, Step2, prob1, prob2, mSOLVING_DATA.SolvingConfig.MiddleAxisLine, jnctPt);
				}

				public override string P2(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					return Strings.PyramidPrism.CaseP2();
				}

				public override string P4(int i1)
				{
					return Strings.PyramidPrism.CaseP4(Pyr, Prism, i1, Reverse);
				}

				public override string P5(PunctureInfo punct)
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Keeps both prisms and their auxiliary plane lines so each case can be formatted with
			/// either prism in the leading role.
			/// </summary>
			public class TwoPrismsComments : Comments
			{
				Prism Prism1;
				Prism Prism2;
				HLine Planer1;
				HLine Planer2;

				public TwoPrismsComments(Prism prism1, Prism prism2, HLine sigma1, HLine sigma2)
				{
					this.Prism1 = prism1;
					this.Prism2 = prism2;
					this.Planer1 = sigma1;
					this.Planer2 = sigma2;
				}

				public override string P1(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					// Reversing also swaps the plane lines and changes the auxiliary plane's
					// letter from β to γ.
					if (Reverse)
						return Strings.TwoPrisms.CaseP1(Prism2, Prism1, index1, this.Planer2, this.Planer1, mSOLVING_DATA.SolvingConfig.MiddleAxisLine, jnctPt, prob1, prob2, 'γ');
					else
						return Strings.TwoPrisms.CaseP1(Prism1, Prism2, index1, this.Planer1, this.Planer2, mSOLVING_DATA.SolvingConfig.MiddleAxisLine, jnctPt, prob1, prob2, 'β');
				}

				public override string P2(PunctureInfo prob1, PunctureInfo prob2, int index1, HFinitePoint jnctPt)
				{
					return Strings.TwoPrisms.CaseP2(Prism1, Prism2);
				}

				public override string P4(int i1)
				{
					if (Reverse)
						return Strings.TwoPrisms.CaseP4(Prism2, Prism1, i1);
					else
						return Strings.TwoPrisms.CaseP4(Prism1, Prism2, i1);
				}

				/// <summary>
				/// Prism1 and Prism2 are always passed unswapped to CaseP5, so the indices are
				/// swapped instead: a must always be Prism1's edge index and b Prism2's.
				/// </summary>
				public override string P5(PunctureInfo punct)
				{
					int a, b;
					if (Reverse)
					{
						a = punct.OtherIndex;
						b = punct.OwnIndex;
					}
					else
					{
						b = punct.OtherIndex;
						a = punct.OwnIndex;
					}

					return Strings.TwoPrisms.CaseP5(Prism1, Prism2, a, b, punct);
				}
			}
		}

		private partial class PunctureTable
		{
			/// <summary>
			/// Rows come in threes per side of Hedra2 and columns are per side of Hedra1. Row 3k
			/// holds cross points with edge k, row 3k+1 holds punctures by Hedra2's edge k, and row
			/// 3k+2 holds punctures into Hedra2's wall k.
			/// </summary>
			private PunctureInfo[,] mTable;
			/// <summary>
			/// Every add appends here, even when it overwrites an occupied table slot, so
			/// NumberOfPunctures counts calls rather than distinct cells.
			/// </summary>
			public List<PunctureInfo> PunctureInfos = new List<PunctureInfo>(10);

			private List<PunctureTable.SegmentTriplet> mSegments = new List<SegmentTriplet>();

			List<SchemeLogicalPoint> mGraph;

			int mRowMax;
			int mColMax;
			bool mSealed;
			PunctureSchemeImage mSchemeImage;

			/// <summary>
			/// For example, a Hedra2 with 4 sides and a Hedra1 with 5 gives a 12×5 table and 12
			/// display strings, each seeded from '-' and the column count.
			/// </summary>
			public PunctureTable(HedronAbstract hedra1, HedronAbstract hedra2)
			{
				mRowMax = 3 * hedra2.SidesCount;
				mColMax = hedra1.SidesCount;

				mTable = new PunctureInfo[mRowMax, mColMax];
				mHedra1 = hedra1;
				mHedra2 = hedra2;
				mPunctureStrings = new string[mRowMax];
				for (int index = 0; index < mRowMax; index++)
				{
					mPunctureStrings[index] = '-'.FillUp(mColMax);
				}
			}

			public HedronAbstract Hedra1
			{
				get
				{
					return mHedra1;
				}
			}

			public HedronAbstract Hedra2
			{
				get
				{
					return mHedra2;
				}
			}

			public void Hedra1IntersHedra2(int edge1, int wall2, PunctureInfo puncture)
			{
				if (mSealed)
				{
					throw new Exception("Tried to add a probod while the table was sealed");
				}
				// Hedra1's edge piercing Hedra2's wall goes in the third row of the wall's
				// triplet: wall2 = 1 and edge1 = 3 land in mTable[5, 3].
				mTable[wall2 * 3 + 2, edge1] = puncture;
				PunctureInfos.Add(puncture);

				// This row's string is updated with the first character of the puncture's label
				// rather than 'X', so an empty label throws.
				mPunctureStrings[(wall2 * 3) + 2] = mPunctureStrings[(wall2 * 3) + 2].Replace(edge1, puncture.Puncture.Label[0]);
			}

			/// <summary>
			/// Добавя пробод, намерен от втората призма и пронизващ първата призма.
			/// </summary>
			public void Hedra2IntersHedra1(int edge2, int wall1, PunctureInfo puncture)
			{
				if (mSealed)
				{
					throw new Exception("Tried to add a probod while the table was sealed");
				}

				// Hedra2's edge piercing Hedra1's wall goes in the middle row of the edge's
				// triplet, with the wall as the column.
				mTable[edge2 * 3 + 1, wall1] = puncture;
				PunctureInfos.Add(puncture);

				mPunctureStrings[(edge2 * 3) + 1] = mPunctureStrings[(edge2 * 3) + 1].Replace(wall1, 'X');
			}

			public void CrossPoint(int pyr1Edge, int pyr2Edge, PunctureInfo puncture)
			{
				if (mSealed)
				{
					throw new Exception("Tried to add a probod while the table was sealed");
				}
				// Cross points between two edges use the first row of the Hedra2 edge's triplet.
				mTable[pyr2Edge * 3, pyr1Edge] = puncture;
				PunctureInfos.Add(puncture);

				mPunctureStrings[(pyr2Edge * 3)] = mPunctureStrings[(pyr2Edge * 3)].Replace(pyr1Edge, 'X');
			}

			/// <summary>
			/// The same slots as the two methods above, chosen by which solid owns the piercing
			/// edge; the comparison is by reference to mHedra1.
			/// </summary>
			public void HedraRegularIntersection(HedronAbstract intersecter_1, int edge_1, int wall_2, PunctureInfo puncture)
			{
				if (mSealed)
				{
					throw new Exception("Tried to add a probod while the table was sealed");
				}

				int n1, n2;

				if (intersecter_1 == mHedra1)
				{
					n2 = wall_2 * 3 + 2;
					n1 = edge_1;
				}
				else
				{
					n2 = edge_1 * 3 + 1;
					n1 = wall_2;
				}

				mTable[n2, n1] = puncture;
				PunctureInfos.Add(puncture);

				mPunctureStrings[n2] = mPunctureStrings[n2].Replace(n1, 'X');
			}

			public void CrossPoint(HedronAbstract hedra1, int pyr1Edge, int pyr2Edge, PunctureInfo puncture)
			{
				// As in CrossPoint above, the row is Hedra2's edge times three and the column is
				// Hedra1's edge. n1 starts as the other solid's edge and n2 as the given solid's;
				// when the given solid is not Hedra1, the arithmetic swap exchanges them without
				// a temporary.
				int n1 = pyr2Edge, n2 = pyr1Edge;

				if (hedra1 != Hedra1)
				{
					n1 += n2;
					n2 = n1 - n2;
					n1 -= n2;
				}
				// Example: with the given solid not Hedra1, pyr1Edge = 2 and pyr2Edge = 5 become
				// n1 = 2 and n2 = 5 after the swap, so the entry goes to row 6, column 5.
				n1 *= 3;

				// The check comes after the index arithmetic, so a sealed table still throws
				// before anything is written.
				if (mSealed)
				{
					throw new Exception("Tried to add a probod while the table was sealed");
				}
				mTable[n1, n2] = puncture;
				PunctureInfos.Add(puncture);

				mPunctureStrings[n1] = mPunctureStrings[n1].Replace(n2, 'X');
			}

			/// <summary>
			/// One string per table row, indexed like mTable's rows, with the same column positions
			/// marked as entries are added.
			/// </summary>
			public string[] mPunctureStrings;
			HedronAbstract mHedra1;
			HedronAbstract mHedra2;

			public int NumberOfPunctures { get { return this.PunctureInfos.Count; } }

			/// <summary>
			/// Sets the seal first, so any add made after this point throws; the pens are then
			/// passed to UnwindTable.
			/// </summary>
			public void Seal(Pen penNormal, Pen penInvisibles)
			{
				mSealed = true;
				UnwindTable(penNormal, penInvisibles);
			}

			/// <summary>
			/// Visits each unordered pair of graph points once (ii starts at i) and handles only
			/// pairs that list each other as neighbours. The pen is normal or invisible depending
			/// on IsConnectionVisible.
			/// </summary>
			void CreateLines(List<SchemePurePoint> graph, Pen penNormal, Pen penInvisibles)
			{
				// True when two indices are adjacent or wrap around. With bound = SidesCount − 1
				// and 4 sides, indices 0 and 3 count as adjacent, and so do 2 and 3.
				Func<int, int, int, bool> isTopOrBottom = (i1, i2, bound) =>
				{
					int diff_1x = Math.Abs(i1 - i2);

					return diff_1x == 1 || diff_1x == bound;
				};

				int count = graph.Count;

				for (int i = 0; i < count - 1; i++)
				{
					for (int ii = i; ii < count; ii++)
					{
						if (graph[i].Neighbours.Contains(graph[ii]))
						{
							Point point_i = graph[i].Indices;
							Point point_ii = graph[ii].Indices;

							Point other;
							// Both out arguments write to the same variable, and the value is not
							// read afterwards.
							Pen linePen = IsConnectionVisible(graph[i], graph[ii], out other, out other, this.mHedra1, this.mHedra2)
								? penNormal
								: penInvisibles;

							// Two cross-point entries (rows divisible by 3) in the same column or
							// row, whose edge indices are cyclically adjacent, lie on a solid's
							// lateral edge. Those pairs restyle part of that edge instead of
							// adding a new segment; every other pair becomes a new segment.
							if (!(point_i.Y % 3 == 0 && point_ii.Y % 3 == 0 && (point_i.X == point_ii.X || point_i.Y == point_ii.Y)
								&& (isTopOrBottom(point_i.X, point_ii.X, this.mHedra1.SidesCount - 1)
								|| isTopOrBottom(point_i.Y / 3, point_ii.Y / 3, this.mHedra2.SidesCount - 1))))
							{
								mSegments.Add(SegmentTriplet.FromPoints(graph[i].Point, graph[ii].Point, linePen));
							}
							else if (point_i.X == point_ii.X)
							{
								// Same column means both points lie on Hedra1's lateral edge X, so
								// the part between them is restyled with the chosen pen.
								this.mHedra1.PostLines[point_i.X].SetSegmentStyleBetween(
									graph[i].Point,
									graph[ii].Point,
									linePen);
							}
							else if (point_i.Y == point_ii.Y)
							{
								// Same row means both points lie on Hedra2's lateral edge Y / 3;
								// for example, row 9 is edge 3.
								this.mHedra2.PostLines[point_i.Y / 3].SetSegmentStyleBetween(
									graph[i].Point,
									graph[ii].Point,
									linePen);
							}
							else
							{
								throw new Exception();
							}
						}
					}
				}
			}
		}
	}
}
