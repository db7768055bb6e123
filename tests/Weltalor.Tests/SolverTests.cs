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
            if (hedron1 == null)
                return Path.Combine(sDataFolder, "sample.xml");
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
            using (Ui.Answer<Form>(failure => failure.Close()))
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
            var view3D = Application.OpenForms.OfType<View3D.View3DForm>().Single();
            Assert.True(view3D.Visible);
            // Shrunk to no picture at all, the 3D view keeps its drawing.
            var size = view3D.ClientSize;
            view3D.ClientSize = new Size(size.Width, 50);
            view3D.ClientSize = size;
            Assert.True(Application.OpenForms.OfType<ImagesForm>().Single(f => f.Visible).Visible);
            Ui.Find<Button>("btnPlayStop").PerformClick();
        }
    

        [Theory]
        // μ/π, a base vertex on x′ (the pyramid+prism μ/π solving passed the x′ ticks for the y′ crossing)
        [InlineData("Pyramid; S 2 6 8; A 6 0 0; B 4 2 0; C 1 6 0", "Prism; D0 4 1 4; D 0 4 5; E 0 8 6; F 0 6 9", "A′ S′ 0.58 0.8478|B′ S′ 0.6182 0.8444|C′ S′ 0.6744 0.8133")]
        // two prisms on μ (a middle axis was passed with no second trace)
        [InlineData("Prism; A0 5 8 2; A 3 1 0; B 5 5 0; C 6 3 0", "Prism; D0 1 4 9; D 6 8 0; E 8 2 0; F 3 9 0", "A′ A°′ 0.6534 0.8963|B′ B°′ 0.098 0.3484|C′ C°′ 0.147 0.2903|D′ D°′ 0.1333 0.1911")]
        // μ/ν prisms, the ν prism's edges parallel to μ (Ng had no second projection yet)
        [InlineData("Prism; A0 1 2 8; A 5 4 0; B 9 3 0; C 1 7 0", "Prism; D0 7 6 6; D 8 0 6; E 3 0 4; F 3 0 8", "A′ A°′ 0.5205 0.6154|B′ B°′ 0.6781 0.8617|E′ E°′ 0.5714 0.7273|F′ F°′ 0.2609 0.3636")]
        // a vertex below μ (it was drawn above)
        [InlineData("Pyramid; S 3 3 8; A 2 7 0; B 3 2 0; C 8 7 0", "Prism; D0 8 6 7; D 0 6 -2; E 0 1 2; F 0 5 2", "A′ S′ 0.411 0.6182|B′ S′ 0.5199 0.6719|C′ S′ 0.5947 0.8073|D′ D°′ 0.2765 0.4444")]
        // the puncture scheme wraps past the last side (its visibilities were read past their end)
        [InlineData("Pyramid; S 8 8 4; A 1 3 0; B 3 6 0; C 5 6 0", "Pyramid; T 2 2 4; D 5 7 0; E 6 8 0; F 7 4 0", "A′ S′ 0.4 0.4545|C′ S′ 0.0625 0.1667|D′ T′ 0.1429 0.4|E′ T′ 0.25 0.4545")]
        public void MendedSlipsPutThePuncturesInTheirPlaces(string hedron1, string hedron2, string punctures)
        {
            Assert.Equal(10, Solve(Task(hedron1, hedron2)).Length);
            AssertPunctures(punctures.Split('|'));
        }

        [Theory]
        // pass two of π/μ names the prism's edge
        [InlineData("Pyramid; S 8 4 9; A 0 8 3; B 0 1 9; C 0 2 1", "Prism; D0 4 5 8; D 1 4 0; E 4 1 0; F 8 6 0", "β(DD° x t)", "β(AS x t) има първа")]
        // pass two of two μ/ν prisms names the second prism's edge
        [InlineData("Prism; A0 1 2 8; A 5 4 0; B 9 3 0; C 1 7 0", "Prism; D0 7 6 6; D 8 0 6; E 3 0 4; F 3 0 8", "γ(γ∥α и EE°∈γ)", "γ(γ∥α и BB°∈γ)")]
        // pass two of two prisms on μ names the second prism's edge
        [InlineData("Prism; A0 1 7 9; A 3 3 0; B 9 4 0; C 1 4 0", "Prism; D0 2 8 6; D 9 9 0; E 4 7 0; F 9 6 0", "γ(γ∥α и DD°∈γ)", "γ(γ∥α и CC°∈γ)")]
        // μ and π meet in y′
        [InlineData(null, null, "m’β ∩ y′=Y′β", "m’β ∩ z′")]
        // the trace of a μ/ν pair meets x′
        [InlineData("Prism; A0 3 3 7; A 1 4 0; B 6 5 0; C 8 7 0", "Prism; D0 3 6 1; D 3 0 1; E 1 0 8; F 6 0 4", "nα ∩ x′ = Xα", "nα ∩ y′")]
        // the planes of π/μ tasks, the auxiliary plane's one name, and primes
        [InlineData("Pyramid; S 3 3 6; A 1 1 0; B 6 2 0; C 3 6 0", "Pyramid; T 3 8 6; D 0 1 1; E 0 7 1; F 0 4 6", "не пресича координатните равнини μ и π", "μ и ν")]
        [InlineData("Pyramid; S 8 4 9; A 0 8 3; B 0 1 9; C 0 2 1", "Prism; D0 4 5 8; D 1 4 0; E 4 1 0; F 8 6 0", "стъпките ѝ върху координатните равнини μ и π", "μ и ν")]
        [InlineData(null, null, "то следва че σ не го пресича", "δ")]
        [InlineData("Prism; A0 1 2 8; A 5 4 0; B 9 3 0; C 1 7 0", "Prism; D0 7 6 6; D 8 0 6; E 3 0 4; F 3 0 8", "втората диря на σ не пресича", "δ")]
        [InlineData("Pyramid; S 6 1 7; A 5 7 0; B 4 5 0; C 7 5 0", "Prism; D0 3 1 6; D 9 5 0; E 9 6 0; F 1 7 0", "M′t", "'")]
        [InlineData("Pyramid; S 2 5 2; A 1 0 3; B 3 0 3; C 2 0 8", "Prism; D0 4 6 5; D 4 9 0; E 1 4 0; F 4 8 0", "t′", "'")]
        public void FramesAndLabelsNameTheConstructionRight(string hedron1, string hedron2, string expected, string wrong)
        {
            var frames = Solve(Task(hedron1, hedron2));

            var text = string.Join("\n", frames.Select(f => f.Comments).Concat(ListWrapper.mShapes.Select(s => s.Label)));
            Assert.Contains(expected, text);
            Assert.DoesNotContain(wrong, text);
        }
    

        [Fact]
        public void TheTracesOfTwoPrismsOnMuAndPiAreShownInTheResult()
        {
            Solve(Task("Prism; A0 5 7 6; A 2 2 0; B 6 3 0; C 3 6 0", "Prism; D0 6 2 2; D 0 1 1; E 0 7 1; F 0 4 6"));

            var traces = ListWrapper.mShapes.OfType<HLine>().Where(l => l.Label == "mα" || l.Label == "pα").ToList();
            Assert.Equal(2, traces.Count);
            Assert.All(traces, trace => Assert.Equal(ShapeVisibility.Visible, trace.Visibility));
        }

        [Fact]
        public void AFileThatIsNoTaskOrATaskTheSolverCannotFinishLeavesTheDrawingAsItWas()
        {
            var form = Ui.NewForm();
            Ui.Click("tsbPoint");
            Ui.ClickAt(50, 50);
            var point = ListWrapper.mShapes.Single();
            var noTask = Path.GetTempFileName();
            File.WriteAllText(noTask, "<Settings />");

            foreach (var path in new[] { noTask, Task("Pyramid; S 2 2 8; A 5 7 0; B 5 1 0; C 8 4 0", "Prism; T 5 3 4; D 5 0 7; E 1 0 2; F 5 0 2") })
            {
                var told = false;
                using (Ui.Answer<Form>(message => { told = true; message.Close(); }))
                    form.AutoSolve(path);

                Assert.True(told);
                Assert.Equal(new HShapeAbstract[] { point }, ListWrapper.mShapes);
                Assert.Empty(Replayer.Save().Frames);
                Assert.Single(Ui.Find<TreeView>("treeView1").Nodes);
            }
        }
    }
}
