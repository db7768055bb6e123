using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.Shapes;
using Weltalor.Solving;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class SolverTests
    {
        private static readonly string sDataFolder = Path.GetDirectoryName(typeof(SolverTests).Assembly.Location);

        /// <summary>
        /// A task like sample.xml with other solids, each given as "Type; apex or top; base
        /// points…", a point as "Name x y z".
        /// </summary>
        private static string Task(string hedron1, string hedron2)
        {
            var info = SolvingInfoCollection.LoadFromXml(Path.Combine(sDataFolder, "sample.xml"));
            Fill(info.Hedron1, hedron1);
            Fill(info.Hedron2, hedron2);
            var path = Path.GetTempFileName();
            info.SaveToXml(path);
            return path;
        }

        private static void Fill(SolvingInfoCollection.HedronInfo hedron, string text)
        {
            var parts = text.Split(';').Select(p => p.Trim()).ToArray();
            hedron.Type = (SolvingInfoCollection.HedraType)Enum.Parse(typeof(SolvingInfoCollection.HedraType), parts[0]);
            var points = parts.Skip(1).Select(p => p.Split(' ')).Select(w => new NamedPoint3D(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), w[0])).ToList();
            hedron.A0 = points[0];
            hedron.BasePoints = points.Skip(1).ToList();
        }

        private static Frame[] Solve(string path)
        {
            var form = Ui.NewForm();
            form.AutoSolve(path);
            return Replayer.Save().Frames;
        }

        private static HFinitePoint Point(string name)
        {
            return ListWrapper.mShapes.OfType<HFinitePoint>().First(p => p.Label.Split(new[] { " ≡ " }, StringSplitOptions.None).Contains(name));
        }

        /// <summary>
        /// Each puncture, given as "edge's first vertex, its second, fractions of its length", is
        /// a numbered point at that place of the edge's image; a parallel projection keeps the
        /// fractions, so they are worked out in space.
        /// </summary>
        private static void AssertPunctures(params string[] punctures)
        {
            var numbered = ListWrapper.mShapes.OfType<HFinitePoint>()
                .Where(p => p.Exist && p.Label.Split(new[] { " ≡ " }, StringSplitOptions.None).Any(l => l.All(char.IsDigit) && l != "")).ToList();
            foreach (var puncture in punctures)
            {
                var words = puncture.Split(' ');
                PointF from = Point(words[0]).Location, to = Point(words[1]).Location;
                var length = Math.Sqrt((to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y));
                foreach (var t in words.Skip(2).Select(float.Parse))
                {
                    var at = new PointF(from.X + t * (to.X - from.X), from.Y + t * (to.Y - from.Y));
                    var nearest = numbered.Min(p => Math.Sqrt((p.X - at.X) * (p.X - at.X) + (p.Y - at.Y) * (p.Y - at.Y)));
                    Assert.True(nearest < 0.01 * length, puncture + ": " + t + " is off by " + nearest / length);
                }
            }
        }

        [Theory]
        [InlineData("sample.xml", "A′ S′ 0.2059 0.3077|B′ S′ 0.3077 0.5|C′ S′ 0.25 0.8182")]
        [InlineData("task1.xml", "A′ S′ 0.5451 0.7358|C′ S′ 0.4957 0.7569|D′ T′ 0.4225 0.5423|E′ T′ 0.5125 0.6555")]
        [InlineData("task3.xml", "A′ A°′ 0.4909 0.6312|B′ B°′ 0.2727 0.6028|D′ D°′ 0.35 0.8175|F′ F°′ 0.3 0.438")]
        public void TwoSolidsAreSolvedStepByStep(string file, string punctures)
        {
            var frames = Solve(Path.Combine(sDataFolder, file));

            AssertPunctures(punctures.Split('|'));
            Assert.Equal(10, frames.Length);
            var scheme = frames.Single(f => f.Images.Count == 1);
            Assert.NotNull(scheme.XmlDataV3D);
            Assert.Equal(ListWrapper.mShapes, Ui.Find<TreeView>("treeView1").Nodes.Cast<ShapesTreeView.ShapeNode>().Select(n => n.Shape));

            var next = Ui.Find<Button>("btnNext");
            Ui.Find<Button>("btnPlayStop").PerformClick();
            while (Replayer.CurrentShape != scheme.MainShape)
                next.PerformClick();
            Assert.True(Application.OpenForms.OfType<View3D.View3DForm>().Single().Visible);
            Assert.True(Application.OpenForms.OfType<ImagesForm>().Single(f => f.Visible).Visible);
            Ui.Find<Button>("btnPlayStop").PerformClick();
        }
    }
}
