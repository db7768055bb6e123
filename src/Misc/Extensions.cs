/*
 * Static extension helpers used across the program. They cover 2D point geometry (rotation,
 * scaling, distances and tolerant comparisons), tests against an HLine through its coefficients or
 * direction, angle-interval checks, colour and pen helpers, list and string utilities, in-place 3D
 * rotation of NamedPoint3D, and XML persistence to arbitrary files or to a folder under the
 * roaming application-data directory. The only shared state is sColorEmptyValue, which the static
 * constructor fills and Coalesce reads. Several helpers build on each other: the line tests rest
 * on GetCoefficients, IsPointAngleClose on VectorAngle and IsAngleBetween, NextTokenOnLine on
 * IsIn, and the app-data methods on SaveToXml and LoadFromXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using Weltalor.Shapes;

namespace Weltalor.Misc
{
    public static class Extensions
    {
        /// <summary>
        /// The angle is in radians and turns from +X toward +Y, so rotating (1,0) about the origin
        /// by π/2 gives (0,1); with GDI+'s downward Y axis this appears clockwise.
        /// </summary>
        public static PointF RotatePoint(this PointF p, float angle, PointF center)
        {
            var sin = Math.Sin(angle);
            var cos = Math.Cos(angle);
            var dx = p.X - center.X;
            var dy = p.Y - center.Y;
            return new PointF((float)(dx * cos - dy * sin + center.X), (float)(dy * cos + dx * sin + center.Y));
        }
        /// <summary>
        /// Same rotation, but the caller supplies sin and cos, as HInfinitePoint's Rotate and
        /// HardRotate do.
        /// </summary>
        public static PointF RotatePoint(this PointF p, float sin, float cos, PointF center)
        {
            var dx = p.X - center.X;
            var dy = p.Y - center.Y;
            return new PointF((float)(dx * cos - dy * sin + center.X), (float)(dy * cos + dx * sin + center.Y));
        }
        public static PointF ScalePoint(this PointF p, float kx, float ky, PointF center)
        {
            return new PointF((p.X - center.X) * kx + center.X, (p.Y - center.Y) * ky + center.Y);
        }

        public static bool PointEquals(this Point p1, Point p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }
        
        public static bool PointFEquals(this PointF p1, PointF p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }
        /// <summary>
        /// The tolerance is an inclusive box of ±0.005 on each axis, not a Euclidean radius.
        /// </summary>
        public static bool PointFEquals_Approx(this PointF p1, PointF p2)
        {
            var eps = 0.005f;
            return p1.X - eps <= p2.X && p2.X <= p1.X + eps &&
                   p1.Y - eps <= p2.Y && p2.Y <= p1.Y + eps;
        }
        public static bool PointFEquals_Approx(this PointF p1, PointF p2, float approximation)
        {
            return p1.X - approximation <= p2.X && p2.X <= p1.X + approximation &&
                   p1.Y - approximation <= p2.Y && p2.Y <= p1.Y + approximation;
        }
        public static double Distance(this PointF p1, PointF p2)
        {
            float dx, dy;
            dx = p1.X - p2.X;
            dy = p1.Y - p2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double VectorLength(this PointF vector)
        {
            return Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
        }
        public static double VectorAngle(this PointF vector)
        {
            return Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// The comparison runs on Y when the segment is steeper than 45° (wideTarget) and on X
        /// otherwise. The equality test (p1 &lt; p) == (p &lt; p2) holds exactly when p lies
        /// strictly between the two endpoints in either order; the endpoints themselves are
        /// accepted by the explicit equality checks.
        /// </summary>
        public static bool IsPointBetweenOrEqual(this PointF p, PointF p1, PointF p2)
        {
            var dx = Math.Abs(p1.X - p2.X);
            var dy = Math.Abs(p1.Y - p2.Y);
            var wideTarget = dx < dy;
            if (wideTarget) 
            {
                return p.Y == p1.Y || p.Y == p2.Y || (p1.Y < p.Y) == (p.Y < p2.Y);
            }
            return p.X == p1.X || p.X == p2.X || (p1.X < p.X) == (p.X < p2.X);
        }
        public static bool IsPointBetweenAndNotEqual(this PointF p, PointF p1, PointF p2)
        {
            var dx = Math.Abs(p1.X - p2.X);
            var dy = Math.Abs(p1.Y - p2.Y);
            var wideTarget = dx < dy;
            if (wideTarget) 
            {
                return p1.Y < p.Y == p.Y < p2.Y && p.Y != p1.Y && p.Y != p2.Y;
            }
            return p.X != p1.X && p.X != p2.X && p1.X < p.X == p.X < p2.X;
        }
        
        /// <summary>
        /// Squared perpendicular distance to the line ax+by+c=0, computed as (ax+by+c)²/(a²+b²)
        /// without taking a square root.
        /// </summary>
        public static float DistanceSquared(this PointF p, HLine line)
        {
            float a, b, c;
            line.GetCoefficients(out a, out b, out c);

            float u = a * p.X + b * p.Y + c;
            return (u * u) / (a * a + b * b);
        }
        public static float UnnormedOrientedDistance(this PointF p, HLine line)
        {
            float a, b, c;
            line.GetCoefficients(out a, out b, out c);
            return a * p.X + b * p.Y + c;
        }
        /// <summary>
        /// The threshold of 1.2 in squared units accepts points within about 1.095 units of the
        /// line.
        /// </summary>
        public static bool IsPointOnLine_Approx(this PointF p, HLine line)
        {
            return 1.2 > p.DistanceSquared(line);
        }
        /// <summary>
        /// The tolerance is 0.00522 radians on either side of the line's own direction (DX, DY).
        /// Only that direction is tested, so a point lying on the opposite ray from the vertex, at
        /// the angle plus π, is not matched unless it coincides with the vertex.
        /// </summary>
        public static bool IsPointAngleClose(this PointF p, HLine line, PointF angleVertex)
        {
            if (p.PointFEquals_Approx(angleVertex)) return true;
            var approximation = 0.00522;

            var ang1 = new PointF(p.X - angleVertex.X, p.Y - angleVertex.Y).VectorAngle();
            var ang2 = new PointF(line.DX, line.DY).VectorAngle();
            if (ang1.IsAngleBetween(ang2, ang2 + approximation)) return true;
            if (ang1.IsAngleBetween(ang2, ang2 - approximation)) return true;
            return false;
        }
        /// <summary>
        /// Perpendicular projection onto the line through P0 with direction (DX, DY): P0 +
        /// d·((p−P0)·d)/|d|², expanded into components. Example: for a line through (0,0) with
        /// direction (1,1) and p=(2,0), tt=0.5, giving (1,1).
        /// </summary>
        public static PointF ClosestPointOnLine(this PointF p, HLine line)
        {
            double i = line.DX;
            double j = line.DY;
            var i2 = i * i;
            var j2 = j * j;
            var ij = i * j;
            var tt = 1 / (i2 + j2);
            var ptX = (float)((ij * (p.Y - line.P0.Y) + line.P0.X * j2 + p.X * i2) * tt);
            var ptY = (float)((ij * (p.X - line.P0.X) + line.P0.Y * i2 + p.Y * j2) * tt);
            return new PointF(ptX, ptY);
        }
        /// <summary>
        /// This is not a perpendicular foot. For a mostly horizontal line it keeps p's X and takes
        /// the line's Y at that X; otherwise it keeps p's Y and takes the line's X. Example: for a
        /// line through (0,0) with direction (2,1) and p=(4,0), the result is (4,2), whereas
        /// ClosestPointOnLine gives (3.2,1.6).
        /// </summary>
        public static PointF ClosestPointOnLine_Fast(this PointF p, HLine line)
        {
            var t = PointF.Empty;

            var i = line.DX;
            var j = line.DY;

            float tang;
            float ctang;

            if (Math.Abs(i) > Math.Abs(j))
            {
                tang = j / i;
                t.X = p.X;
                t.Y = tang * (t.X - line.P0.X) + line.P0.Y;
            }
            else
            {
                ctang = i / j;
                t.Y = p.Y;
                t.X = ctang * (t.Y - line.P0.Y) + line.P0.X;
            }
                
            return t;
        }
        
        public static PointF GetVector(this PointF start, PointF end)
        {
            return new PointF(end.X - start.X, end.Y - start.Y);
        }
        public static PointF Add(this PointF point, PointF vector)
        {
            return new PointF(point.X + vector.X, point.Y + vector.Y);
        }
        
        /// <summary>
        /// Both bounds are shifted so that `angle` sits at 0, then wrapped into about (−π, π]. The
        /// result is true when 0 falls in [smaller, larger) and the two bounds span less than π.
        /// Example: angle 0.5 with bounds 0.4 and 0.6 gives −0.1 and 0.1, which are swapped to 0.1
        /// and −0.1, and 0.1 ≥ 0 &gt; −0.1 yields true.
        /// </summary>
        public static bool IsAngleBetween(this double angle, double angleA, double angleB)
        {
            angleA -= angle;
            angleB -= angle;
            angleA = Math.PI - (((2 * (float)Math.PI - (angleA + Math.PI) % (2 * (float)Math.PI)) % (2 * (float)Math.PI)));
            angleB = Math.PI - (((2 * (float)Math.PI - (angleB + Math.PI) % (2 * (float)Math.PI)) % (2 * (float)Math.PI)));

            if (Math.Abs(angleA - angleB) < Math.PI)
            {
                if (angleA < angleB)
                {
                    var t = angleA;
                    angleA = angleB;
                    angleB = t;
                }

                if (angleA >= 0 && 0 > angleB) return true;

                return false;
            }
            return false;
        }

        /// <summary>
        /// The bounds may be given in either order, and each is widened by eps.
        /// </summary>
        public static bool IsBetweenEpsilon(this float f, float l1, float l2, float eps)
        {
            return l1 - eps <= f && f <= l2 + eps ||
                   l2 - eps <= f && f <= l1 + eps;
        }

        public static bool IsEqual_Approx(this double d1, double d2, double eps)
        {
            var v = d1 - d2;
            return (-eps <= v && v <= eps);
        }

        /// <summary>
        /// Holds the ARGB value of Color.Empty for Coalesce. It is set once in the static
        /// constructor.
        /// </summary>
        static int sColorEmptyValue;
        static Extensions()
        {
            var cEmpty = Color.Empty;
            sColorEmptyValue = cEmpty.ToArgb();
        }
        /// <summary>
        /// Compares ARGB values only, so a named colour and an unnamed colour with the same
        /// components are equal here, although Color's own equality would tell them apart.
        /// </summary>
        public static bool ColorEquals(this Color col1, Color col2)
        {
            return col1.ToArgb() == col2.ToArgb();
        }
        public static string ToHtmlColor(this Color col)
        {
            return System.Drawing.ColorTranslator.ToHtml(col);
        }
        /// <summary>
        /// Alpha is not carried over, so the result is always opaque. For example, (10,200,255)
        /// becomes (245,55,0).
        /// </summary>
        public static Color Invert(this Color col)
        {
            return Color.FromArgb(~col.R & 0xFF, ~col.G & 0xFF, ~col.B & 0xFF);
        }
        /// <summary>
        /// Any colour whose ARGB matches Color.Empty's value is replaced, not only Color.Empty
        /// itself.
        /// </summary>
        public static Color Coalesce(this Color col, Color dflt)
        {
            if (sColorEmptyValue == col.ToArgb()) return dflt;
            return col;
        }
        public static bool IsTransparent(this Color col)
        {
            return col.A == 0;
        }

        public static void Imitate(this Pen p, Pen pen)
        {
            p.Color = pen.Color;
            p.Width = pen.Width;
            p.DashStyle = pen.DashStyle;
        }
        public static void SetPenSpecs(this Pen p, Color color, float width, DashStyle dashStyle)
        {
            p.Color = color;
            p.Width = width;
            p.DashStyle = dashStyle;
        }
        public static Pen SetPenSpecs(this Pen p, PenSpecs specs)
        {
            p.Color = specs.Color;
            p.Width = specs.Width;
            p.DashStyle = specs.DashStyle;
            return p;
        }

        /// <summary>
        /// Only the top-level nodes are searched, and each one is cast to ShapeNode, so a top-level
        /// node of another type throws an InvalidCastException.
        /// </summary>
        public static Weltalor.ShapesTreeView.ShapeNode TreeView_GetNode(this System.Windows.Forms.TreeView treeView1, Weltalor.Shapes.HShapeAbstract shape)
        {
            foreach (Weltalor.ShapesTreeView.ShapeNode node in treeView1.Nodes)
                if (node.Shape == shape) return node;
            return null;
        }
        public static int IndexOf<T>(this IList<T> list, Predicate<T> match)
        {
            for (var i = 0; i < list.Count; i++)
                if (match(list[i])) return i;
            return -1;
        }

        /// <summary>
        /// Inside the loop, list.Add resolves to the IList&lt;T&gt; instance method rather than to
        /// this extension. A null item throws, but items that came before it stay added.
        /// </summary>
        public static void Add<T>(this IList<T> list, params T[] args)
        {
            foreach (var item in args)
            {
                if (item == null) throw new ArgumentException();
                list.Add(item);
            }
        }
        /// <summary>
        /// Positions are taken from each item's first occurrence. Example: in a list of 5 items,
        /// indices 0 and 4 give diff 4 = Count−1, so the items count as neighbours.
        /// </summary>
        public static bool AreCyclicNeighbours<T>(this IList<T> list, T item1, T item2)
        {
            var index1 = list.IndexOf(item1);
            var index2 = list.IndexOf(item2);

            var diff = Math.Abs(index1 - index2);

            return diff == 1 || diff == list.Count - 1;
        }

        /// <summary>
        /// Keeps the first item of each group the predicate matches and preserves order. The
        /// predicate always receives the earlier item first. Since k is not advanced after a
        /// removal, the element that shifts into position k is checked as well.
        /// </summary>
        public static void RemoveDuplicates<T>(this IList<T> list,Func<T, T, bool> predicate)
        {
            for (var i = 0; i < list.Count - 1; i++)
            {
                var k = i + 1;
                while (k < list.Count)
                    if (predicate(list[i], list[k]))
                    {
                        list.RemoveAt(k);
                        continue;
                    }
                    else k++;
            }
        }

        /// <summary>
        /// Items are copied before RemoveRange runs, so an out-of-range index throws from the
        /// indexer before the source list is changed.
        /// </summary>
        public static List<T> ExtractRange<T>(this List<T> list, int startIndex, int count)
        {
            var res = new List<T>(count);
            for (var i = 0; i < count; i++) res.Add(list[startIndex + i]);
            list.RemoveRange(startIndex, count);
            return res;
        }

        public static bool AddUnique<T>(this List<T> list, T item)
        {
            if (list.Contains(item)) return false;
            list.Add(item);
            return true;
        }

        /// <summary>
        /// Moves the last element to the front: [a,b,c] becomes [c,a,b]. An empty list throws.
        /// </summary>
        public static void RotateLeft<T>(this List<T> list)
        {
            var n = list.Count - 1;
            var last = list[n];
            list.RemoveAt(n);
            list.Insert(0, last);
        }
        /// <summary>
        /// Moves the first element to the end: [a,b,c] becomes [b,c,a]. An empty list throws.
        /// </summary>
        public static void RotateRight<T>(this List<T> list)
        {
            var first = list[0];
            list.RemoveAt(0);
            list.Add(first);
        }

        public static List<T> SubList<T>(this IList<T> list, int startIndex, int count)
        {
            var res = new List<T>(capacity: count);
            for (var i = startIndex; i < startIndex + count; i++)
                res.Add(list[i]);
            return res;
        }

        /// <summary>
        /// True only when the line is steeper than 45°; an exact diagonal counts as not vertical.
        /// </summary>
        public static bool IsVertical(this HLine line)
        {
            return Math.Abs(line.DX) < Math.Abs(line.DY);
        }
        /// <summary>
        /// A point lying on the line (distance 0) counts as the positive side, so it is opposite to
        /// any point on the negative side.
        /// </summary>
        public static bool PointsOppositeSide(this HLine line, PointF p1, PointF p2)
        {
            var d1 = p1.UnnormedOrientedDistance(line);
            var d2 = p2.UnnormedOrientedDistance(line);
            return ((d1 >= 0) != (d2 >= 0));
        }

        public static string FillUp(this char ch, int count)
        {
            var s = "";
            for (var i = 0; i < count; i++) s += ch;
            return s;
        }
        /// <summary>
        /// Rebuilds the string with the character at index replaced. An index outside [0, Length)
        /// throws.
        /// </summary>
        public static string Replace(this string str, int index, char newChar)
        {
            if (index < 0 || str.Length <= index) throw new IndexOutOfRangeException();
            return str.Substring(0, index) + newChar + str.Substring(index + 1);
        }
        /// <summary>
        /// Skips whitespace and returns the next maximal run of non-whitespace characters;
        /// nextIndex is the position just after that run. Example: for "  ab cd" starting at 0, the
        /// result is "ab" with nextIndex 4. When only whitespace remains, it returns empty and
        /// nextIndex stays at startPosition.
        /// </summary>
        public static string NextToken(this string s, int startPosition, out int nextIndex)
        {
            var i = startPosition;
            for (; i < s.Length; i++) if (!Char.IsWhiteSpace(s[i])) break;
            if (i == s.Length) { nextIndex = startPosition; return string.Empty; }
            var res = i;
            for (; i < s.Length && !Char.IsWhiteSpace(s[i]); i++) ;
            nextIndex = i;
            return s.Substring(res, i - res);
        }
        /// <summary>
        /// Like NextToken, but it stops at a line break. If \r or \n comes before any token, the
        /// whole run of break characters is skipped and empty is returned, with nextIndex just past
        /// that run. Example: for "a \r\nb" starting at 1, it returns "" with nextIndex 4.
        /// </summary>
        public static string NextTokenOnLine(this string s, int startPosition, out int nextIndex)
        {
            var i = startPosition;
            for (; i < s.Length; i++)
            {
                if (s[i].IsIn('\n', '\r'))
                {
                    while (i < s.Length && s[i].IsIn('\n', '\r')) i++;
                    nextIndex = i;
                    return string.Empty;
                }
                if (!Char.IsWhiteSpace(s[i])) break;
            }
            if (i == s.Length) { nextIndex = startPosition; return string.Empty; }
            var res = i;
            for (; i < s.Length && !Char.IsWhiteSpace(s[i]); i++) ;
            nextIndex = i;
            return s.Substring(res, i - res);
        }
        public static string RemoveLast(this string s)
        {
            return s.Substring(0, s.Length - 1);
        }
        public static string ToFirstCapital(this string s)
        {
            return s.Replace(0, Char.ToUpper(s[0]));
        }

        /// <summary>
        /// Replacements run one after another in dictionary order, so a value that contains a later
        /// key is replaced again.
        /// </summary>
        public static string FormatString(this string msg, Dictionary<string, string> nameValueMap)
        {
            foreach (KeyValuePair<string, string> item in nameValueMap)
                msg = msg.Replace(item.Key, item.Value);

            return msg;
        }
        public static bool IsIn(this char c, params char[] args)
        {
            foreach (char ch in args)
                if (ch == c) return true;
            return false;
        }

        /// <summary>
        /// Unlike RotateXY and RotateYZ, this method takes the angle in degrees and converts it to
        /// radians. The point is changed in place.
        /// </summary>
        public static void RotateXZ(this NamedPoint3D pt, float angle, float centerX, float centerZ)
        {
            float sin = (float)Math.Sin(angle * Math.PI / 180.0f),
                  cos = (float)Math.Cos(angle * Math.PI / 180.0f),
                  x = pt.X - centerX,
                  z = pt.Z - centerZ;
            pt.X = x * cos + z * sin + centerX;
            pt.Z = z * cos - x * sin + centerZ;
        }
        public static void RotateXY(this NamedPoint3D pt, float angle, float centerX, float centerY)
        {
            float sin = (float)Math.Sin(angle),
                  cos = (float)Math.Cos(angle),
                  x = pt.X - centerX,
                  y = pt.Y - centerY;
            pt.X = x * cos + y * sin + centerX;
            pt.Y = y * cos - x * sin + centerY;
        }
        public static void RotateYZ(this NamedPoint3D pt, float angle, float centerY, float centerZ)
        {
            float sin = (float)Math.Sin(angle),
                  cos = (float)Math.Cos(angle),
                  y = pt.Y - centerY,
                  z = pt.Z - centerZ;
            pt.Y = y * cos + z * sin + centerY;
            pt.Z = z * cos - y * sin + centerZ;
        }

        /// <summary>
        /// Example: with cycleModulus 6, indices 0 and 5 differ by 5 = 6−1, so they are adjacent.
        /// </summary>
        public static bool IsCyclicAdjacent(this int i1, int i2, int cycleModulus)
        {
            var diff = Math.Abs(i1 - i2);
            return diff == 1 || diff == cycleModulus - 1;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. Serialization and IO exceptions are passed
        /// on to the caller.
        /// </summary>
        public static void SaveToXml(object obj, string fullfilename)
        {
            var serializer = new XmlSerializer(obj.GetType());
            using (Stream stream = new FileStream(fullfilename, FileMode.Create))
            {
                serializer.Serialize(stream, obj);
            }
        }
        /// <summary>
        /// Returns null when the file is missing. A document with a DTD is rejected and no external
        /// resources are resolved; that failure, like any other, is logged through ErrorHandler and
        /// yields null.
        /// </summary>
        public static object LoadFromXml(this string filename, Type objectType)
        {
            if (!File.Exists(filename)) return null;
            var serializer = new XmlSerializer(objectType);
            try
            {
                using (Stream stream = new FileStream(filename, FileMode.Open))
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the fixed subfolder under ApplicationData if it is missing, then saves there.
        /// </summary>
        public static void SaveToAppData(object obj, string shortfilename)
        {
            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Sam\\";
            if (!Directory.Exists(appdata))
            {
                Directory.CreateDirectory(appdata);
            }
            SaveToXml(obj, appdata + shortfilename);
        }
        /// <summary>
        /// The folder is not created here; a missing folder or file makes LoadFromXml return null.
        /// </summary>
        public static object LoadFromAppData(string shortfilename, Type type)
        {
            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Sam\\";
            return LoadFromXml(appdata + shortfilename, type);
        }
        /// <summary>
        /// The returned path ends in a backslash, so callers can append a file name directly. It
        /// returns null when the folder is missing and createIfNotExists is false.
        /// </summary>
        public static string GetAppDataPath(bool createIfNotExists)
        {
            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Sam\\";
            if (!Directory.Exists(appdata))
            {
                if (!createIfNotExists) return null;
                Directory.CreateDirectory(appdata);
            }
            return appdata;
        }
    }
}
