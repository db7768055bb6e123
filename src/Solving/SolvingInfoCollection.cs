/*
 * Holds the drawing settings for two hedra, each a pyramid or a prism, along with intersection and
 * auxiliary pens, point size and coordinate-system settings, and stores them as XML. The Pen
 * properties are marked XmlIgnore, so each pen setter records the pen's specs into a matching
 * PenSpecs field through Acquire, and those PenSpecs fields are what the serializer writes. A
 * shared Default instance is loaded during type initialization from an app-data file, and
 * ConstructDefault is used when nothing is loaded. The ConstructDefault methods set PenSpecs
 * values rather than the Pen properties.
 */
using System;
using System.Collections.Generic;
using Weltalor.Misc;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;

namespace Weltalor.Solving
{
    [Serializable]
    public class SolvingInfoCollection
    {
        public enum HedraType
        { Pyramid, Prism };

        [Serializable]
        public class HedronInfo
        {
            public NamedPoint3D A0;
            public List<NamedPoint3D> BasePoints;
            public HedraType Type;
            /// <summary>
            /// Created once per HedronInfo and then reconfigured through SetPenSpecs; no setter
            /// replaces it, and it has no PenSpecs mirror, so XmlSerializer writes none of its
            /// settings.
            /// </summary>
            private Pen mPenInvisible = new Pen(Color.Empty);
            private Pen mPenVisible;
            [XmlIgnore]
            public Pen PenVisible { get { return mPenVisible; } set { mPenVisible = value; PenSpecsVisible.Acquire(value); } }
            [XmlIgnore]
            public Pen PenInvisible { get { return mPenInvisible; } }
            public PenSpecs PenSpecsVisible;

            public HedronInfo() { }

            public HedronInfo(NamedPoint3D apex, List<NamedPoint3D> basePoints, HedraType type, Pen penVis, Pen penInvSample)
            {
                A0 = apex;
                BasePoints = basePoints;
                Type = type;
                PenVisible = penVis;
                // A transparent sample keeps hidden edges transparent; any other sample lends only
                // its width and dash style, while the color comes from the visible pen.
                if (penInvSample.Color.ColorEquals(Color.Transparent))
                    mPenInvisible.SetPenSpecs(Color.Transparent, penInvSample.Width, penInvSample.DashStyle);
                else
                    mPenInvisible.SetPenSpecs(PenVisible.Color, penInvSample.Width, penInvSample.DashStyle);
            }

            public int SidesCount { get { return BasePoints.Count; } }

            /// <summary>
            /// Copies only the apex and the base-point list reference, so both objects then share
            /// one list; Type and the pens stay as they were.
            /// </summary>
            public void CopyFrom(HedronInfo pyr)
            {
                this.A0 = pyr.A0;
                this.BasePoints = pyr.BasePoints;
            }

            public void UpdatePenInvisible(Pen samplePen)
            {
                // As in the constructor, a transparent sample keeps the hidden edges transparent.
                mPenInvisible.SetPenSpecs(samplePen.Color.ColorEquals(Color.Transparent) ? Color.Transparent : PenVisible.Color, samplePen.Width, samplePen.DashStyle);
            }

            internal static HedronInfo ConstructDefault()
            {
                var res = new HedronInfo();
                res.A0 = new NamedPoint3D();
                res.BasePoints = new List<NamedPoint3D>(3) { new NamedPoint3D(), new NamedPoint3D(), new NamedPoint3D() };
                res.Type = HedraType.Pyramid;
                // Only specs are set here, and PenVisible stays unassigned; the result is a
                // pyramid over three default-constructed base points.
                res.mPenInvisible.SetPenSpecs(Color.Black, 1, DashStyle.Dash);
                res.PenSpecsVisible = new PenSpecs(Color.Black, 3);
                return res;
            }

            public string Name
            {
                get
                {
                    // A pyramid name puts the apex first, so apex S with base A, B, C gives SABC;
                    // a prism name repeats the base names with a degree sign after each, so ABC
                    // becomes ABCA°B°C°.
                    string s = "";
                    foreach (var p in BasePoints)
                        s += p.Name;
                    if (Type == HedraType.Prism)
                        foreach (var p in BasePoints)
                            s = s + p.Name + '°';
                    else s = A0.Name + s;
                    return s;
                }
            }
        }

        [Serializable]
        public class CoordSystemInfo
        {
            public Projection Projection;
            public float Scale;
            [XmlIgnore]
            public Color BackColor;
            private Pen mPen;
            [XmlIgnore]
            public Pen Pen { get { return mPen; } set { mPen = value; PenSpecs.Acquire(value); } }
            [XmlIgnore]
            public Color Color { get { return PenSpecs.Color; } }
            public PenSpecs PenSpecs;

            public CoordSystemInfo() { }
            public CoordSystemInfo(Projection proj, float scale, Pen pen)
            {
                this.Projection = proj;
                Scale = scale;
                Pen = pen;
            }

            internal static CoordSystemInfo ConstructDefault()
            {
                return new CoordSystemInfo()
                {
                    Projection = Projection.Cavalier,
                    Scale = 30f,
                    PenSpecs = new PenSpecs(Color.Gray, 1)
                };
            }
        }

        /// <summary>
        /// Loaded when the type is first initialized, so the app-data file is read once; later
        /// changes to that file take effect only if Default is replaced.
        /// </summary>
        private static SolvingInfoCollection defaultInstance = LoadFromXmlWithDefault(Strings.LastAutoSolveSettingsFileName);
        public HedronInfo Hedron1, Hedron2;
        private Pen mIntersectionPen;
        [XmlIgnore]
        public Pen IntersectionPen { get { return mIntersectionPen; } set { mIntersectionPen = value; PenSpecs_Intersection.Acquire(value); } }
        private Pen mIntrsctn_Invsbl_Pen;
        [XmlIgnore]
        public Pen Intrsctn_Invsbl_Pen { get { return mIntrsctn_Invsbl_Pen; } set { mIntrsctn_Invsbl_Pen = value; PenSpecs_Intrsctn_Invsbl.Acquire(value); } }
        private Pen mPen_Aux1;
        [XmlIgnore]
        public Pen Pen_Aux1 { get { return mPen_Aux1; } set { mPen_Aux1 = value; PenSpecs_Aux1.Acquire(value); } }
        private Pen mPen_Aux2;
        [XmlIgnore]
        public Pen Pen_Aux2 { get { return mPen_Aux2; } set { mPen_Aux2 = value; PenSpecs_Aux2.Acquire(value); } }
        public float PointSize = 4;
        public PenSpecs PenSpecs_Intersection, PenSpecs_Intrsctn_Invsbl, PenSpecs_Aux1, PenSpecs_Aux2;
        public CoordSystemInfo SystemInfo;

        public SolvingInfoCollection() { }
        public SolvingInfoCollection(HedronInfo pyrPri1, HedronInfo pyrPri2, Pen intrPen, Pen intrInvPen, Pen penAux1, Pen penAux2, CoordSystemInfo sysInfo)
        {
            this.Hedron1 = pyrPri1;
            this.Hedron2 = pyrPri2;
            this.IntersectionPen = intrPen;
            this.Intrsctn_Invsbl_Pen = intrInvPen;
            this.SystemInfo = sysInfo;
            this.Pen_Aux1 = penAux1;
            this.Pen_Aux2 = penAux2;
        }

        /// <summary>
        /// Hedron1 is checked first, so when both hedra are prisms Hedron1 is returned, and null
        /// means neither is a prism; GetPyramidInfo below follows the same order.
        /// </summary>
        public HedronInfo GetPrismInfo()
        {
            if (Hedron1.Type == HedraType.Prism)
                return Hedron1;
            if (Hedron2.Type == HedraType.Prism)
                return Hedron2;
            return null;
        }
        public HedronInfo GetPyramidInfo()
        {
            if (Hedron1.Type == HedraType.Pyramid)
                return Hedron1;
            if (Hedron2.Type == HedraType.Pyramid)
                return Hedron2;
            return null;
        }

        public void CopyFrom(SolvingInfoCollection sinfoc)
        {
            // Works on the pen fields, not the properties, so the setters' Acquire step does not
            // run and the four PenSpecs are copied separately below; the hedra and SystemInfo are
            // not copied.
            this.mIntersectionPen.Imitate(sinfoc.mIntersectionPen);
            this.mIntrsctn_Invsbl_Pen.Imitate(sinfoc.mIntrsctn_Invsbl_Pen);
            this.mPen_Aux1.Imitate(sinfoc.mPen_Aux1);
            this.mPen_Aux2.Imitate(sinfoc.mPen_Aux2);

            this.PenSpecs_Aux1.CopyFrom(sinfoc.PenSpecs_Aux1);
            this.PenSpecs_Aux2.CopyFrom(sinfoc.PenSpecs_Aux2);
            this.PenSpecs_Intersection.CopyFrom(sinfoc.PenSpecs_Intersection);
            this.PenSpecs_Intrsctn_Invsbl.CopyFrom(sinfoc.PenSpecs_Intrsctn_Invsbl);

            this.PointSize = sinfoc.PointSize;
        }

        public void SaveToXml(string filename)
        {
            var xs = new XmlSerializer(typeof(SolvingInfoCollection));
            // FileMode.Create replaces any existing file of the same name.
            using (var fs = new FileStream(filename, FileMode.Create))
                xs.Serialize(fs, this);
        }

        public static SolvingInfoCollection LoadFromXml(string filename)
        {
            var xs = new XmlSerializer(typeof(SolvingInfoCollection));
            // FileMode.Open throws when the file does not exist instead of creating it.
            using (var fs = new FileStream(filename, FileMode.Open))
            {
                return xs.Deserialize(fs) as SolvingInfoCollection;
            }
        }

        public static SolvingInfoCollection LoadFromXmlWithDefault(string filename)
        {
            // A null result from LoadFromAppData falls back to ConstructDefault.
            var res = Misc.Extensions.LoadFromAppData(filename, typeof(SolvingInfoCollection));
            if (res == null)
                return ConstructDefault();
            return (SolvingInfoCollection)res;
        }

        public static SolvingInfoCollection Default
        {
            get
            {
                return defaultInstance;
            }
            set
            {
                defaultInstance = value;
            }
        }

        /// <summary>
        /// Defaults are black one-pixel pens, dashed for hidden intersection lines, a point size of
        /// 4, and the default coordinate system and hedra.
        /// </summary>
        public static SolvingInfoCollection ConstructDefault()
        {
            return new SolvingInfoCollection()
            {
                PenSpecs_Aux1 = new PenSpecs(Color.Black, 1),
                PenSpecs_Aux2 = new PenSpecs(Color.Black, 1),
                PenSpecs_Intersection = new PenSpecs(Color.Black, 1),
                PenSpecs_Intrsctn_Invsbl = new PenSpecs(Color.Black, 1, DashStyle.Dash),
                PointSize = 4,
                SystemInfo = CoordSystemInfo.ConstructDefault(),
                Hedron1 = HedronInfo.ConstructDefault(),
                Hedron2 = HedronInfo.ConstructDefault()
            };
        }
    }
}
