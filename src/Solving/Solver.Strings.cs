/*
 * Builds the Bulgarian explanatory sentences for a descriptive-geometry solution of two
 * intersecting polyhedra. The texts cover the apex line and its steps, the auxiliary plane through
 * a lateral edge, contact cases and edge visibility. Each method reads names and labels from the
 * shapes, points, lines and PunctureInfo values it is given, and looks up plane data through
 * Plane.All indexed by the hedron's WhichPlane() result. It then fills String.Format templates and
 * concatenates the pieces in a fixed order. Most texts branch on whether both bases lie in the
 * same coordinate plane. PyramidPrism routes its public CaseP1 overloads through a private
 * IntersectionOrder value that records which hedron owns the edge.
 */
using Weltalor.Misc;
using Weltalor.Shapes;
using System;

namespace Weltalor.Solving
{
	public static partial class Solver
	{
		private static partial class Strings
		{
			/// <summary>
			/// Определяне на видимостта на ръбовете на двата многостена след отчитане на взаимното им пресичане.
			///  1. Отсечката от околен ръб между двата му пробода е невидима.
			///  2. Крайната отсечка върху всеки видим околен ръб, определена от негова прободна точка и основен връх върху него е видима, когато прободът лежи във видима стена за другия многостен и невидима до контура на другия многостен, когато прободът лежи в невидима стена на другия многостен.
			/// </summary>
			public static string VisibilitiesComments() => String.Format
				("Определяне на видимостта на ръбовете на двата многостена след отчитане на взаимното им пресичане." + Environment.NewLine +
					"  1. Отсечката от околен ръб между двата му пробода е невидима." + Environment.NewLine +
					"  2. Крайната отсечка върху всеки видим околен ръб, определена от негова прободна точка и основен връх върху него е видима, когато прободът лежи във видима стена за другия многостен и невидима до контура на другия многостен, когато прободът лежи в невидима стена на другия многостен.");

			/// <summary>
			/// Builds the opening sentence that names the apex line and its steps. A null
			/// stepOnPlane2 selects the singular wording, so callers pass step2?.Label when only
			/// one step exists. For example, ("t", "T1", null) yields the "стъпката ѝ T1" form.
			/// </summary>
			private static string MainLineCommon1(string mainLine, string stepOnPlane1, string stepOnPlane2 = null)
			{
				string stepsStr;
				if (stepOnPlane2 is null)
					stepsStr = String.Format("стъпката ѝ {0}", stepOnPlane1);
				else
					stepsStr = String.Format("стъпките ѝ {0} и {1}", stepOnPlane1, stepOnPlane2);
				// The result ends with a space because every caller appends the next sentence
				// directly after it.
				return String.Format("Изобразяване на върховата права {0} и {1}. Върховата права лежи във всички спомагателни равнини, с помощта на които намираме прободите на околните ръбове на единия многостен с другия многостен. ", mainLine, stepsStr);
			}

			/// <summary>
			/// A single puncture touches both hedrons here: punct.OwnIndex indexes hedron1's
			/// lateral edges and punct.OtherIndex indexes hedron2's.
			/// </summary>
			public static string P5Common(HedronAbstract hedron1, HedronAbstract hedron2, PunctureInfo punct) => String.Format("Тук два околни ръба - {0} и {1}, от {2} и {3} респективно имат обща спомагателна равнина, която е едновременно допирателна за двата многостена, т.е. съвпада с едната двойка допирателни спомагателни равнини за двата многостена. Сега върху двата пресичащи се околни ръба има точно един пробод - {4}, съвпадащ с пресечната им точка, която се нарича точка на допиране за двата многостена.", hedron1.PostEdgeNames[punct.OwnIndex], hedron2.PostEdgeNames[punct.OtherIndex], hedron1.Name, hedron2.Name, punct.Name);
			/// <summary>
			/// Only the first two punctures are read, so the array needs at least two entries.
			/// Three edges are named: one from hedron1 and two from hedron2.
			/// </summary>
			public static string P6Common(HedronAbstract hedron1, HedronAbstract hedron2, PunctureInfo[] punctures)
			{
				var p = punctures[0];
				var q = punctures[1];
				// The shared OwnIndex decides which index belongs to which hedron. If p and q have
				// the same OwnIndex, that index is hedron1's edge and their two OtherIndex values
				// are hedron2's edges. Otherwise the two OwnIndex values are hedron2's edges and
				// p.OtherIndex is hedron1's. Example: p(Own 2, Other 0) and q(Own 2, Other 1) give
				// hedron1 edge 2 and hedron2 edges 0 and 1.
				bool edgesFromDifferentHedrons = p.OwnIndex != q.OwnIndex;
				string edgeName1, edgeName2, edgeName3;
				if (edgesFromDifferentHedrons)
				{
					edgeName1 = hedron1.PostEdgeNames[p.OtherIndex];
					edgeName2 = hedron2.PostEdgeNames[p.OwnIndex];
					edgeName3 = hedron2.PostEdgeNames[q.OwnIndex];
				}
				else
				{
					edgeName1 = hedron1.PostEdgeNames[p.OwnIndex];
					edgeName2 = hedron2.PostEdgeNames[p.OtherIndex];
					edgeName3 = hedron2.PostEdgeNames[q.OtherIndex];
				}
				// Placeholders {1} and {2} appear twice, and {3} and {4} are the hedron names. The
				// sentence puts the two edges {1} and {2} in a face of hedron2 and gives edge {0}
				// to hedron1.
				return String.Format("Сега три околни ръба - {0}, {1} и {2}, имат обща спомагателна равнина, която е допирателна едновременно за двата многостена. Очевидно два от тези околни ръбове - {1} и {2}, са в околна стена на {3}, а третият околен ръб - {0}, принадлежи на {4}. Прободите са два - {5} и {6}, и са пресечните точки на околните ръбове {1} и {2} на {3} {0} от {4}. Отсечката с {5}{6} наричаме отсечка на допиране на двата многостена и е сегмент от начупената линия на пресичането им.", edgeName1, edgeName2, edgeName3, hedron2.Name, hedron1.Name, p.Name, q.Name);
			}

			/// <summary>
			/// Needs at least four punctures, which the text names in the order a, b, c, d as the
			/// quadrilateral's vertices. The hedron1 edges come from a.OwnIndex and d.OwnIndex, and
			/// the hedron2 edges from a.OtherIndex and b.OtherIndex. Puncture c contributes only
			/// its name.
			/// </summary>
			public static string P7Common(HedronAbstract hedron1, HedronAbstract hedron2, PunctureInfo[] punctures)
			{
				var a = punctures[0];
				var b = punctures[1];
				var c = punctures[2];
				var d = punctures[3];
				return String.Format("Спомагателните равнини на четири околни ръба - {0}, {1}, {2} и {3} - по два от всеки многостен, разположени в една околна стена – съвпадат. Прободите са четири - {4}, {5}, {6} и {7}, разположени по два върху всеки от тези околни ръбове и са върхове на четириъгълник, чиято площ е общата част на упоменатите две околни стени. Тя се присъединява към начупената линия на пресичане на двата многостена и я наричаме площ на допиране .",
					hedron1.PostEdgeNames[a.OwnIndex],
					hedron1.PostEdgeNames[d.OwnIndex],
					hedron2.PostEdgeNames[a.OtherIndex],
					hedron2.PostEdgeNames[b.OtherIndex],
					a.Name,
					b.Name,
					c.Name,
					d.Name);
			}
            

			/// <summary>
			/// Caption text for the puncture scheme image. It is a plain static field, not a
			/// constant or readonly value.
			/// </summary>
			public static string PunctureTableImageTag = "Прободна схема";

			/// <summary>
			/// Texts for two pyramids, whose apex line passes through both apexes.
			/// </summary>
			public static class TwoPyramids
			{
				/// <summary>
				/// Apex-line text when both steps are ordinary points. The Substring call drops the
				/// last character of t's label, so a label of n characters keeps its first n−1. An
				/// empty label makes Substring throw ArgumentOutOfRangeException.
				/// </summary>
				public static string MainLine(HLine t, HLine ta, HLine tb, Pyramid pyr1, Pyramid pyr2, HPoint step1, HPoint step2)
				{
					var tLblTrim = t.Label.Substring(0, t.Label.Length - 1);
					// The apex line is named by joining the two apex names, e.g. apexes S and T
					// give "ST". The next line does the same with the primed names for the main
					// axonometric image.
					var tLblStr = pyr1.Apex.Name + pyr2.Apex.Name;
					var ta_tb_LblStr = pyr1.Apex.Name_Prime + pyr2.Apex.Name_Prime;
					// The value returned by WhichPlane() is cast to int and used as the index into
					// Plane.All.
					Plane pl1 = Plane.All[(int)(pyr1.WhichPlane())], pl2 = Plane.All[(int)(pyr2.WhichPlane())];
					string steps;
					// With both bases in one plane only the first step is described, so tb and
					// step2 are not read in this branch. This template hard-codes the first
					// plane's symbol instead of reading it from pl1.
					if (pl1.Pl == pl2.Pl)
						steps = String.Format("Тъй като основите и на двете пирамиди са в първата координатна равнина μ, то необходима е само първата стъпка на {0}. Ето защо задаваме на чертежа първия вторичен аксонометричен образ {1} на {0} и тогава {2}={3}∩{1}.", tLblTrim, ta.Label, step1.Label, t.Label);
					else
					{
						string str = @"Тъй като основите на пирамидите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Ето защо задаваме на чертежа {5} и {6} вторични аксонометрични образи {7} и {8} на {4} и тогава " +Environment.NewLine+
							"{9} = {10} ∩ {7}, " + Environment.NewLine +
							"{11} = {10} ∩ {8}.";
						// The argument order follows the template: the ordinals and symbols of the
						// two planes, the trimmed name, the secondary images ta and tb, and then
						// each step as the intersection of t with its image.
						steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tLblTrim, pl1.TheNthM, pl2.TheNthM, ta.Label, tb.Label, step1.Label, t.Label, step2.Label);
					}
					// The output is the apex-line intro, then the sentence about both apexes, then
					// the step description.
					return 				
						MainLineCommon1(tLblTrim, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамиди, поради което върховата права е инцидентна с двата главни върха или {0}={1} , а главният аксонометричен образ {2}={3}.", tLblTrim, tLblStr, t.Label, ta_tb_LblStr) + steps;
				}

				/// <summary>
				/// Variant where one step is an infinite point, i.e. the apex line runs parallel to
				/// a coordinate plane. A null ta or tb is replaced by the trimmed name followed by
				/// that plane's Number.
				/// </summary>
				public static string MainLineParallel(HLine t, HLine ta, HLine tb, Pyramid pyr1, Pyramid pyr2, HPoint step1, HPoint step2)
				{
					var pl1 = Plane.All[(int)pyr1.WhichPlane()];
					var pl2 = Plane.All[(int)pyr2.WhichPlane()];
					var tNoDegree = t.Label.Substring(0, t.Label.Length - 1);
					var ta_Lbl_Str = ta?.Label ?? tNoDegree + pl1.Number;
					var tb_Lbl_Str = tb?.Label ?? tNoDegree + pl2.Number;
					var tLblStr = pyr1.Apex.Name + pyr2.Apex.Name;
					var ta_tb_LblStr = pyr1.Apex.Name_Prime + pyr2.Apex.Name_Prime;
					Tuple<HInfinitePoint, string, Plane> inf = null;
					Tuple<HFinitePoint, string, Plane> fin = null;
					// The tuples sort the two steps into infinite and finite, each with its
					// secondary-image label and plane, so the template can name them regardless of
					// which argument held which. A non-null step of the wrong kind makes the cast
					// throw InvalidCastException.
					if (step1 is HInfinitePoint)
					{
						inf = new Tuple<HInfinitePoint, string, Plane>((HInfinitePoint)step1, ta_Lbl_Str, pl1);
						fin = new Tuple<HFinitePoint, string, Plane>((HFinitePoint)step2, tb_Lbl_Str, pl2);
					}
					else
					{
						inf = new Tuple<HInfinitePoint, string, Plane>((HInfinitePoint)step2, tb_Lbl_Str, pl2);
						fin = new Tuple<HFinitePoint, string, Plane>((HFinitePoint)step1, ta_Lbl_Str, pl1);
					}
					string steps;
					// With a shared base plane only one step exists, and step1 is written directly
					// as the infinite one. The inf and fin tuples are not used in this branch.
					if (pl1.Pl == pl2.Pl)
						steps = String.Format("Тъй като основите и на двете пирамиди са в първата координатна равнина {0}, то необходима е само {1}та стъпка на {2}. Но {2}∥{0} ({3}∥{4}). Следователно {1}та стъпка {5} е безкрайна точка. Тогава {6}′σ∥{3}.", pl1.Symbol, pl1.NthF, tNoDegree, t.Label, ta_Lbl_Str, step1.Label, pl1.Char);
					else
					{
						string str = @"Тъй като основите на пирамидите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Но {4}∥{5} ({6}∥{7}). Следователно {8}та стъпка {9} е безкрайна точка. Тогава {10}′σ∥{6}. А за {11}та стъпка, на чертежа задаваме {12} вторичен аксонометричен образ {13} на {4} и тогава" + Environment.NewLine +
							"{14} = {6} ∩ {13}.";
						// The infinite step supplies {5} to {10} (plane symbol, image label,
						// ordinal, point label, trace letter), and the finite step supplies {11}
						// to {14}.
						steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tNoDegree, inf.Item3.Symbol, t.Label, inf.Item2, inf.Item3.NthF, inf.Item1.Label, inf.Item3.Char, fin.Item3.NthF, fin.Item3.TheNthM, fin.Item2, fin.Item1.Label);
					}
					return
						MainLineCommon1(tNoDegree, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамиди, поради което върховата права е инцидентна с двата главни върха или {0}={1} , а главният аксонометричен образ {2}={3}.", tNoDegree, tLblStr, t.Label, ta_tb_LblStr) + steps;
				}

				/// <summary>
				/// Variant where the apex line is parallel to a coordinate axis, given by the
				/// plane's NormalAxis.
				/// </summary>
				public static string MainLinePerpendicular(HLine t, HLine ta, HLine tb, Pyramid pyr1, Pyramid pyr2, HPoint step1, HPoint step2)
				{
					var pl1 = Plane.All[(int)pyr1.WhichPlane()];
					var pl2 = Plane.All[(int)pyr2.WhichPlane()];
					var tNoDegree = t.Label.Substring(0, t.Label.Length - 1);
					var ta_Lbl_Str = ta?.Label ?? tNoDegree + pl1.Number;
					var tb_Lbl_Str = tb?.Label ?? tNoDegree + pl2.Number;
					var tLblStr = pyr1.Apex.Name + pyr2.Apex.Name;
					var ta_tb_LblStr = pyr1.Apex.Name_Prime + pyr2.Apex.Name_Prime;
					Tuple<HInfinitePoint, string, Plane> inf = null;
					Tuple<HFinitePoint, string, Plane> fin = null;
					if (step1 is HInfinitePoint)
					{
						inf = new Tuple<HInfinitePoint, string, Plane>((HInfinitePoint)step1, ta_Lbl_Str, pl1);
						fin = new Tuple<HFinitePoint, string, Plane>((HFinitePoint)step2, tb_Lbl_Str, pl2);
					}
					else
					{
						inf = new Tuple<HInfinitePoint, string, Plane>((HInfinitePoint)step2, tb_Lbl_Str, pl2);
						fin = new Tuple<HFinitePoint, string, Plane>((HFinitePoint)step1, ta_Lbl_Str, pl1);
					}
					string steps;
					// Unlike MainLineParallel, this branch reads inf.Item1.Label, so the infinite
					// step must be present even when only one plane is involved.
					if (pl1.Pl == pl2.Pl)
						steps = String.Format("Тъй като основите и на двете пирамиди са в първата координатна равнина {0}, то необходима е само {1}та стъпка на {2}. Но {2}∥{3}. Следователно {4}та стъпка на {2} е безкрайна точка - {5}.", pl1.Symbol, pl1.NthF, tNoDegree, pl1.NormalAxis, pl1.NthF, inf.Item1.Label);
					else
					{
						const string str = @"Тъй като основите на пирамидите са в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Но {4}∥{5}. Следователно {6}та стъпка на {4} е безкрайна точка - {7}, а {8} съвпада с {9}.";
						// The finite step is written as coinciding with pyr1's apex projected by
						// GetCorrectSecondaryProjection into the finite step's plane. A line
						// through the apex parallel to that plane's normal meets the plane at the
						// apex's projection.
						steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tNoDegree, fin.Item3.NormalAxis, inf.Item3.NthF, inf.Item1.Label, fin.Item1.Label, fin.Item3.GetCorrectSecondaryProjection(pyr1.Apex).Label);
					}
					return
						MainLineCommon1(tNoDegree, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамиди, поради което върховата права е инцидентна с двата главни върха или {0}={1} , а главният аксонометричен образ {2}={3}.", tNoDegree, tLblStr, t.Label, ta_tb_LblStr) + steps;
				}

				/// <summary>
				/// Case P1 for two pyramids. The auxiliary plane β passes through pyr1's lateral
				/// edge i1 and the apex line. Its first trace joins base point i1 to step1. heel1
				/// and heel2 are where the trace meets pyr2's base. β then cuts pyr2 in a triangle
				/// closed by its apex, and the punctures are where edge i1 meets the two triangle
				/// sides.
				/// </summary>
				public static string CaseP1(Pyramid pyr1, Pyramid pyr2, int i1, HLine t, HPoint step1, HPoint step2, HFinitePoint heel1, HFinitePoint heel2, HFinitePoint punct1, HFinitePoint punct2, HLine middleAxis, HFinitePoint jnctPoint)
				{
					var tref = t.Label.RemoveLast();
					var pl1 = Plane.All[(int)pyr1.WhichPlane()];
					var pl2 = Plane.All[(int)pyr2.WhichPlane()];

					string steps = String.Format("Спомагателната равнина β({0} x {1}) има {2} диря {3}′β = {4}{5}. ", pyr1.PostEdgeNames[i1], tref, pl1.NthF, pl1.Char, pyr1.BasePoints[i1].Name_Prime, step1.Label);
					string intersectPyr1 = String.Format("Нека {0}′β пресича страните на основата {1} в точките {2} и {3}. Следователно равнината β сече втората пирамида в △{4}{2}{3}, а точките {5}={6}∩{2}{4} и {7}={6}∩{3}{4} са търсените прободи.", pl2.Char, pyr2.BaseName_Prime, heel1.Label, heel2.Label, pyr2.Apex.Name_Prime, punct1.Label, pyr1.PostEdgeNames_Primes[i1], punct2.Label);
					string optional;
					// When the bases lie in different planes, a second trace is described first.
					// It passes through jnctPoint, where the first trace meets middleAxis, and
					// through step2. Otherwise nothing is added.
					if (pl1.Pl == pl2.Pl)
						optional = string.Empty;
					else
						optional = String.Format("Тъй като основата на втората пирамида лежи в {0}, то трябва да изобразим и {1}та диря {2}′β: {3}’β ∩ {4}={5} , {2}’β = {6}{5} . ", pl2.Symbol, pl2.NthF, pl2.Char, pl1.Char, middleAxis.Label, jnctPoint.Label, step2.Label);
					// The order is first trace, optional second trace, then the section and
					// punctures. The second trace is needed before the section because pyr2's base
					// lies in the second plane.
					return steps + optional + intersectPyr1;
				}
			}

			/// <summary>
			/// Texts for a pyramid and a prism, whose apex line passes through the pyramid's apex
			/// parallel to the prism's lateral edges.
			/// </summary>
			public static class PyramidPrism
			{
				/// <summary>
				/// Has the same structure as TwoPyramids.MainLine, except that the full t.Label is
				/// passed to MainLineCommon1 and the trimmed label goes into the later sentences.
				/// </summary>
				public static string MainLine(HLine t, HLine ta, HLine tb, Pyramid pyr, Prism prism, HPoint step1, HPoint step2)
				{
					var tNoDegree = t.Label.Substring(0, t.Label.Length - 1);
					var pl1 = Plane.All[(int)(pyr.WhichPlane())];
					var pl2 = Plane.All[(int)(prism.WhichPlane())];
					string steps;
					if (pl1.Pl == pl2.Pl)
						steps = String.Format("Тъй като основите и на пирамидата и на призмата са в първата координатна равнина µ, то необходима е само първата стъпка на {0}. Ето защо задаваме на чертежа първия вторичен аксонометричен образ {1} на {0} и тогава {2}={3}∩{1}.", tNoDegree, ta.Label, step1.Label, t.Label);
					else
					{
						string str = "Тъй като основите на пирамидата и призмата са съответно в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Ето защо задаваме на чертежа {5} и {6} вторични аксонометрични образи {7} и {8} на {4} и тогава " + Environment.NewLine +
							"{9}={10}∩{7}, " + Environment.NewLine +
							"{11}={10}∩{8}.";
						steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tNoDegree, pl1.TheNthM, pl2.TheNthM, ta.Label, tb.Label, step1.Label, t.Label, step2.Label);
					}
					return 
						MainLineCommon1(t.Label, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамида и призма, поради което върховата права {0} е инцидентна с върха на пирамидата и е успоредна на околните ръбове на призмата. ", tNoDegree) + steps;
				}
				/// <summary>
				/// The parameter order differs from MainLine (hedrons before ta and tb). There is
				/// no same-plane branch: the template always describes two steps. The tuples hold
				/// the lines themselves and both Item2.Label values are read, so ta and tb must
				/// both be non-null.
				/// </summary>
				public static string MainLineParallel(HLine t, Pyramid pyr, Prism prism, HLine ta, HLine tb, HPoint step1, HPoint step2)
				{
					var tNoDegree = t.Label.Substring(0, t.Label.Length - 1);
					var pl1 = Plane.All[(int)(pyr.WhichPlane())];
					var pl2 = Plane.All[(int)(prism.WhichPlane())];
					Tuple<HInfinitePoint, HLine, Plane> inf = null;
					Tuple<HFinitePoint, HLine, Plane> fin = null;
					if (step1 is HInfinitePoint)
					{
						inf = new Tuple<HInfinitePoint, HLine, Plane>((HInfinitePoint)step1, ta, pl1);
						fin = new Tuple<HFinitePoint, HLine, Plane>((HFinitePoint)step2, tb, pl2);
					}
					else
					{
						inf = new Tuple<HInfinitePoint, HLine, Plane>((HInfinitePoint)step2, tb, pl2);
						fin = new Tuple<HFinitePoint, HLine, Plane>((HFinitePoint)step1, ta, pl1);
					}

					// The placeholders come from the infinite step ({5} to {10}) and the finite
					// step ({11} to {14}), as in the two-pyramid variant.
					string str = "Тъй като основите на пирамидата и призмата са съответно в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Но {4}∥{5} ({6}∥{7}). Следователно {8}та стъпка на {4} е безкрайна точка - {9}. Тогава {10}′σ∥{6}. А за {11}та стъпка, на чертежа задаваме {12} вторичен аксонометричен образ {13} на {4} и тогава" + Environment.NewLine +
							"{14} = {6} ∩ {13}.";
					var steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tNoDegree, inf.Item3.Symbol, t.Label, inf.Item2.Label, inf.Item3.NthF, inf.Item1.Label, inf.Item3.Char, fin.Item3.NthF, fin.Item3.TheNthM, fin.Item2.Label, fin.Item1.Label);
					return 
						MainLineCommon1(t.Label, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамида и призма, поради което върховата права {0} е инцидентна с върха на пирамидата и е успоредна на околните ръбове на призмата. ", tNoDegree) + steps;
				}

				/// <summary>
				/// Variant for a right prism with its base in pl2. The apex line is parallel to
				/// pl2.NormalAxis. The finite step is written as coinciding with the pyramid apex's
				/// secondary projection in pl2. ta and tb go into the tuples, but their Item2
				/// values are not read.
				/// </summary>
				public static string MainLinePerpendicular(HLine t, Pyramid pyr, Prism prism, HLine ta, HLine tb, HPoint step1, HPoint step2)
				{
					var tNoDegree = t.Label.Substring(0, t.Label.Length - 1);
					var pl1 = Plane.All[(int)(pyr.WhichPlane())];
					var pl2 = Plane.All[(int)(prism.WhichPlane())];
					Tuple<HInfinitePoint, HLine, Plane> inf = null;
					Tuple<HFinitePoint, HLine, Plane> fin = null;
					if (step1 is HInfinitePoint)
					{
						inf = new Tuple<HInfinitePoint, HLine, Plane>((HInfinitePoint)step1, ta, pl1);
						fin = new Tuple<HFinitePoint, HLine, Plane>((HFinitePoint)step2, tb, pl2);
					}
					else
					{
						inf = new Tuple<HInfinitePoint, HLine, Plane>((HInfinitePoint)step2, tb, pl2);
						fin = new Tuple<HFinitePoint, HLine, Plane>((HFinitePoint)step1, ta, pl1);
					}

					const string str = "Тъй като основите на пирамидата и призмата са съответно в {0} и {1} координатни равнини {2} и {3}, то необходими са {0}та и {1}та стъпки на {4}. Но призмата е права с основа в {5}, поради което върховата права {4}∥{6}. Следователно {7}та стъпка на {4} е безкрайна точка - {8}, а {9} съвпада с {10}.";
					var steps = String.Format(str, pl1.NthF, pl2.NthF, pl1.Symbol, pl2.Symbol, tNoDegree, pl2.Symbol, pl2.NormalAxis, inf.Item3.NthF, inf.Item1.Label, fin.Item1.Label, pl2.GetCorrectSecondaryProjection(pyr.Apex).Label);
					return 
						MainLineCommon1(t.Label, step1.Label, step2?.Label) +
						String.Format("Пресичащите се тела са пирамида и призма, поради което върховата права {0} е инцидентна с върха на пирамидата и е успоредна на околните ръбове на призмата. ", tNoDegree) + steps;
				}

				/// <summary>
				/// First sentence of case P1: β through the named edge and the apex line, with its
				/// trace in pl1 running from the base point's primed name to step1. The trimmed
				/// apex-line name comes from RemoveLast.
				/// </summary>
				private static string CaseP1Common1(string edgeName1, HLine t, Plane pl1, FullPoint basePoint1, HPoint step1)
				{
					return String.Format("Спомагателната равнина β({0} x {1}) има {2} диря {3}′β = {4}{5}. ", edgeName1, t.Label.RemoveLast(), pl1.NthF, pl1.Char, basePoint1.Name_Prime, step1.Label);

				}
				private static string CaseP1Common2(IntersectionOrder order, Pyramid pyr, Prism prism, int i1, PunctureInfo punct1, PunctureInfo punct2)
				{
					// The local names plane1 and plane2 hold the pyramid and the prism as
					// HedronAbstract, not planes.
					var plane1 = (HedronAbstract)pyr;
					var plane2 = (HedronAbstract)prism;
					string isectFace, ctPunct1, ctPunct2;
					HedronAbstract objectIntersected, planeObject;
					// In PyrPrism order the edge belongs to the pyramid and β cuts the prism in a
					// parallelogram built from BasePuncture and Base2Puncture of both punctures.
					// Otherwise the edge belongs to the prism and β cuts the pyramid in a triangle
					// closed by the apex. In that case Base2Puncture is not read.
					if (order == IntersectionOrder.PyrPrism)
					{
						isectFace = String.Format("призмата в успоредника {0}{1}{2}{3}", punct1.BasePuncture.Label, punct2.BasePuncture.Label, punct2.Base2Puncture.Label, punct1.Base2Puncture.Label);
						ctPunct1 = punct1.BasePuncture.Label + punct1.Base2Puncture.Label;
						ctPunct2 = punct2.BasePuncture.Label + punct2.Base2Puncture.Label;
						// objectIntersected is the hedron that owns edge i1, whose primed edge
						// name is intersected below. planeObject is the hedron whose base the
						// trace cuts.
						objectIntersected = plane1; planeObject = plane2;
					}
					else
					{
						isectFace = String.Format("пирамидата в △{0}{1}{2}", pyr.Apex.Name_Prime, punct1.BasePuncture.Label, punct2.BasePuncture.Label);
						ctPunct1 = punct1.BasePuncture.Label + pyr.Apex.Name_Prime;
						ctPunct2 = punct2.BasePuncture.Label + pyr.Apex.Name_Prime;
						objectIntersected = plane2; planeObject = plane1;
					}

					// The trace letter and base name in the sentence come from the base plane of
					// the hedron that β cuts.
					Plane pl2 = Plane.All[(int)planeObject.WhichPlane()];

					// Each puncture is the primed edge i1 intersected with the segment in ctPunct1
					// or ctPunct2. In PyrPrism order that segment joins BasePuncture to
					// Base2Puncture; otherwise it joins BasePuncture to the pyramid apex.
					string intersectPrism = String.Format("Нека {0}′β пресича страните на основата {1} в точките {2} и {3}. Следователно равнината β сече {4}, а точките " + Environment.NewLine +
						"{5}={6}∩{7} и " + Environment.NewLine +
						"{8}={6}∩{9}" + Environment.NewLine +
						"са търсените прободи.", pl2.Char, planeObject.BaseName_Prime, punct1.BasePuncture.Label, punct2.BasePuncture.Label, isectFace, punct1.Puncture.Label, objectIntersected.PostEdgeNames_Primes[i1], ctPunct1, punct2.Puncture.Label, ctPunct2);
					return intersectPrism;
				}

				/// <summary>
				/// Optional second-trace sentence, used only when the base planes differ. formerH
				/// owns the edge and latterH is cut, and formerObject is the Bulgarian word for the
				/// cut hedron. The trace of formerH's plane meets middleAxis at jnctPoint, and the
				/// trace in latterH's plane joins step2 to jnctPoint.
				/// </summary>
				private static string CaseP1Common3Opt(IntersectionOrder order, Pyramid pyr, Prism prism, HLine middleAxis, HFinitePoint jnctPoint, HPoint step2)
				{
					string formerObject;
					HedronAbstract formerH, latterH;
					if (order == IntersectionOrder.PyrPrism)
					{
						formerObject = "призма";
						formerH = pyr;
						latterH = prism;
					}
					else
					{
						formerObject = "пирамида";
						formerH = prism;
						latterH = pyr;
					}
					Plane pl1 = Plane.All[(int)formerH.WhichPlane()], pl2 = Plane.All[(int)latterH.WhichPlane()];
					return String.Format("Тъй като основата на {0}та лежи в {1}, то трябва да изобразим и {2}та диря {3}′β: {4}’β ∩ {5}={6}β , {3}’β = {7}{6}β . ", formerObject, pl2.Symbol, pl2.NthF, pl2.Char, pl1.Char, middleAxis.Label, jnctPoint.Label, step2.Label);
				}
				/// <summary>
				/// toBeIsectXVertLine is the hedron that owns edge i1. Its base point i1 and base
				/// plane give β's first trace.
				/// </summary>
				private static string CaseP1(IntersectionOrder order, Pyramid pyr, Prism prism, int i1, HLine t, HPoint step1, HPoint step2, PunctureInfo punct1, PunctureInfo punct2, HLine middleAxis, HFinitePoint jnctPoint)
				{
					HedronAbstract toBeIsectXVertLine;
					if (order == IntersectionOrder.PyrPrism)
						toBeIsectXVertLine = pyr;
					else
						toBeIsectXVertLine = prism;
					Plane plane1 =  Plane.All[(int) toBeIsectXVertLine.WhichPlane()];
					

					string Common1 = CaseP1Common1(toBeIsectXVertLine.PostEdgeNames[i1], t, plane1, toBeIsectXVertLine.BasePoints[i1], step1),
						Common2 = CaseP1Common2(order, pyr, prism, i1, punct1, punct2),
						Common3O;
					// Compares WhichPlane() results directly, where other methods compare Plane.Pl
					// values. Equal planes drop the second-trace sentence.
					if (pyr.WhichPlane() == prism.WhichPlane())
						Common3O = string.Empty;
					else
						Common3O = CaseP1Common3Opt(order, pyr, prism, middleAxis, jnctPoint, step2);
					// The three parts keep the order first trace, optional second trace, then
					// section and punctures.
					return Common1 + Common3O + Common2;
				}

				/// <summary>
				/// The overloads differ only by argument type order: pyramid first means the edge
				/// i1 is the pyramid's (PyrPrism). Both forward pyr before prism to the private
				/// method.
				/// </summary>
				public static string CaseP1(Pyramid pyr, Prism prism, int i1, HLine t, HPoint step1, HPoint step2, PunctureInfo punct1, PunctureInfo punct2, HLine middleAxis, HFinitePoint jnctPoint) => CaseP1(IntersectionOrder.PyrPrism, pyr, prism, i1, t, step1, step2, punct1, punct2, middleAxis, jnctPoint);
				/// <summary>
				/// Prism first selects PrismPyr, so i1 indexes the prism's lateral edges and the
				/// pyramid is the one cut by β.
				/// </summary>
				public static string CaseP1(Prism prism, Pyramid pyr, int i1, HLine t, HPoint step1, HPoint step2, PunctureInfo punct1, PunctureInfo punct2, HLine middleAxis, HFinitePoint jnctPoint) => CaseP1(IntersectionOrder.PrismPyr, pyr, prism, i1, t, step1, step2, punct1, punct2, middleAxis, jnctPoint);

				/// <summary>
				/// Reuses TwoPrisms.CaseP2, passing null for both of its arguments.
				/// </summary>
				public static string CaseP2() => TwoPrisms.CaseP2(null, null);

				/// <summary>
				/// reverse chooses the roles: false makes the pyramid h1 and the prism h2, true
				/// swaps them. The edge name is read from h1 at index i1, and the trace ordinal
				/// from h2's base plane. The final name placeholder always reads prism.Name.
				/// </summary>
				public static string CaseP4(Pyramid pyr, Prism prism, int i1, bool reverse)
				{
					HedronAbstract h1, h2;
					if (reverse)
					{
						h1 = prism;
						h2 = pyr;
					}
					else
					{
						h2 = prism;
						h1 = pyr;
					}
					// Plane.GetPlane takes the WhichPlane() value directly instead of indexing
					// Plane.All.
					Plane pl1 = Plane.GetPlane(h1.WhichPlane());
					Plane pl2 = Plane.GetPlane(h2.WhichPlane());
					return String.Format("Нека σ е спомагателната равнина на околния ръб {0} на {1}. Тъй като {2}та диря на σ не пресича основата на {3}, то следва че σ не го пресича и следователно околният ръб {0} няма обща точка с {3}.",h1.PostEdgeNames[i1], h2.Name, pl2.NthF, prism.Name);
				}

				/// <summary>
				/// Records which hedron owns the lateral edge in case P1: PyrPrism for the pyramid,
				/// PrismPyr for the prism.
				/// </summary>
				private enum IntersectionOrder
				{
					PyrPrism,
					PrismPyr,
				}
			}
		}
	}
}
