/*
 * Shows a wireframe 3D view in a picture box. Show(string) deserializes an XML View3DInfo and
 * builds, per scene, lists of pyramids, prisms and segments with their own pens. It then draws the
 * scene chosen in the combo box into an off-screen bitmap that Paint copies out. Mouse drags pan,
 * rotate or zoom by changing the point coordinates in mV3D and redrawing. Closing by the user only
 * hides the form; the pens made in Parse are disposed on the next Show or on any other close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;
using System.IO;

using Weltalor.Misc;
using Weltalor.Shapes;
using Weltalor.CustomControls.PropertyGridX;

namespace Weltalor.View3D
{
	public partial class View3DForm : Form
	{
		public View3DForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Off-screen target for all drawing; Paint copies it to the box unscaled.
		/// </summary>
		Bitmap mImage;
		Color mBGColor;
		View3DInfo mV3D;
		DrawingArea mDrArea = new DrawingArea();
		/// <summary>
		/// Last mouse position, set on MouseDown and after every MouseMove, so each move works on
		/// the delta since the previous event.
		/// </summary>
		Point oldPoint;

		private class Scene
		{
			public List<Pyramid> mPyramids = new List<Pyramid>();
			public List<Prism> mPrisms = new List<Prism>();
			public List<Segment> mSegments = new List<Segment>(10);
			public List<NamedPoint3D> PointsToDraw = new List<NamedPoint3D>();
			/// <summary>
			/// Keeps only points named by at least one pyramid, prism or segment of this scene, so
			/// labels of unused points are skipped; it appends, so it is called once per new Scene.
			/// </summary>
			public void UpdatePointsToDraw(View3DInfo v3d, View3DSceneInfo scene)
			{
				foreach (NamedPoint3D pt in v3d.Points)
				{
					if (scene.Pyramids.IndexOf(pyr => pyr.IndexOf(pt.Name) != -1) == -1
						 && scene.Prisms.IndexOf(pri => pri.IndexOf(pt.Name) != -1) == -1
						 && scene.Segments.IndexOf(seg => seg.IndexOf(pt.Name) != -1) == -1)
						continue;
					PointsToDraw.Add(pt);
				}
			}
		}

		private class Pyramid
		{
			public NamedPoint3D Apex;
			public NamedPoint3D[] BasePoints;
			public int SidesCount;
			public Pen PenNormal;
			public Pen PenInvisible;
			public Pyramid(NamedPoint3D apex, NamedPoint3D[] points, Pen penNormal, Pen penInv)
			{
				Apex = apex;
				BasePoints = points;
				// The apex is not part of the base, so a pyramid with base A, B, C has three
				// sides.
				SidesCount = points.Length;

				PenNormal = penNormal;
				PenInvisible = penInv;
			}
		}

		private class Prism
		{
			public NamedPoint3D[] BasePoints2;
			public NamedPoint3D[] BasePoints;
			public int SidesCount;
			public Pen PenNormal;
			public Pen PenInvisible;
			public Prism(NamedPoint3D[] points, Pen penNormal, Pen penInv)
			{
				BasePoints = Extensions.SubList(points, 0, points.Length / 2).ToArray();
				BasePoints2 = Extensions.SubList(points, points.Length / 2, points.Length / 2).ToArray();
				// Names are split into two bases of equal size, so eight names give four sides.
				SidesCount = points.Length / 2;
				PenNormal = penNormal;
				PenInvisible = penInv;
			}
		}

		private class Segment
		{
			public NamedPoint3D[] Points = new NamedPoint3D[2];
			public Pen PenNormal;
			public Pen PenInvisible;
			public Segment(NamedPoint3D p1, NamedPoint3D p2, Pen penNorm, Pen penInv)
			{
				Points[0] = p1;
				Points[1] = p2;

				PenNormal = penNorm;
				PenInvisible = penInv;
			}
		}

		List<Scene> mScenes = new List<Scene>();
		/// <summary>
		/// Viewer position on the depth axis, half the primary screen width and negative; a 1920
		/// wide screen gives -960.
		/// </summary>
		float vZ = -Screen.PrimaryScreen.Bounds.Width / 2;

		#region Sight Manipulation

		private void InitGraphics()
		{
			// The bitmap is rebuilt only when the box size changes. A zero width or height, as
			// when minimised, keeps the old bitmap.
			if (mImage == null || (pictureBox1.Width != 0 && pictureBox1.Height != 0 && (pictureBox1.Width != mImage.Width || pictureBox1.Height != mImage.Height)))
			{
				if (mImage != null)
				{
					// The Graphics is disposed before the bitmap it draws on.
					mDrArea.Graphics.Dispose();
					mImage.Dispose();
				}
				mImage = new Bitmap(pictureBox1.Width, pictureBox1.Height);
				mDrArea.Graphics = Graphics.FromImage(mImage);
				mDrArea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				mDrArea.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				mDrArea.Size = pictureBox1.Size;
			}
		}

		private void InitGraphics_WithReDraw()
		{
			InitGraphics();
			ReDraw();
		}

		private Scene CurrentScene
		{
			get
			{
				// A SelectedIndex of -1 makes the list indexer throw, so ReDraw must wait until a
				// scene is selected.
				return mScenes[cbScenes.SelectedIndex];
			}
		}

		private void ReDraw()
		{
			// Labels are drawn last so they sit above every edge; Refresh then forces Paint to
			// copy the bitmap out at once.
			mDrArea.Graphics.Clear(mBGColor);
			foreach (Pyramid pyr in CurrentScene.mPyramids)
			{
				DrawPyramid(pyr);
			}

			foreach (Prism prism in CurrentScene.mPrisms)
			{
				DrawPrism(prism);
			}

			foreach (Segment seg in CurrentScene.mSegments)
			{
				DrawSegment(seg);
			}

			if (mV3D != null)
				foreach (var pt in CurrentScene.PointsToDraw)
				{
					DrawPoint(pt);
				}

			pictureBox1.Refresh();
		}

		private void DrawPyramid(Pyramid pyr)
		{
			PointF ptP = GetPerspectiveCoords(pyr.BasePoints[0].Coords);
			PointF mVP = GetPerspectiveCoords(pyr.Apex.Coords);

			// Each step draws the base edge from corner i to the next, wrapping to 0 by modulo,
			// and the edge from corner i to the apex; four corners give edges 0-1, 1-2, 2-3, 3-0
			// plus four to the apex.
			for (int i = 0; i < pyr.SidesCount; i++)
			{
				int ip1 = (i + 1) % pyr.SidesCount;
				PointF oldP = ptP;
				ptP = GetPerspectiveCoords(pyr.BasePoints[ip1].Coords);

				mDrArea.Graphics.DrawLine(pyr.PenNormal, oldP, ptP);
				mDrArea.Graphics.DrawLine(pyr.PenNormal, oldP, mVP);
			}
		}

		private void DrawPrism(Prism prism)
		{
			PointF ptP = GetPerspectiveCoords(prism.BasePoints[0].Coords);
			PointF ptP2 = GetPerspectiveCoords(prism.BasePoints2[0].Coords);
			// Each step draws edge i to i+1 on both bases and the side edge joining the two
			// corners i.
			for (int i = 0; i < prism.SidesCount; i++)
			{
				int ip1 = (i + 1) % prism.SidesCount;
				PointF oldP = ptP;
				PointF oldP2 = ptP2;
				ptP = GetPerspectiveCoords(prism.BasePoints[ip1].Coords);
				ptP2 = GetPerspectiveCoords(prism.BasePoints2[ip1].Coords);
				mDrArea.Graphics.DrawLine(prism.PenNormal, oldP, ptP);
				mDrArea.Graphics.DrawLine(prism.PenNormal, oldP2, ptP2);
				mDrArea.Graphics.DrawLine(prism.PenNormal, oldP, oldP2);
			}
		}

		private void DrawSegment(Segment seg)
		{
			mDrArea.Graphics.DrawLine(seg.PenNormal, GetPerspectiveCoords(seg.Points[0].Coords), GetPerspectiveCoords(seg.Points[1].Coords));
		}

		private void DrawPoint(NamedPoint3D pt)
		{
			// A brush is created and disposed for each label.
			using (Brush brush = new SolidBrush(mBGColor.Invert()))
			{
				mDrArea.Graphics.DrawString(pt.Name, HShapeAbstract.CommonFont, brush, GetPerspectiveCoords(pt.Coords));
			}
		}

		private PointF GetPerspectiveCoords(Point3D pt)
		{
			// Y is depth and Z is up, with screen y flipped. With vZ = -960, the point (100, 0,
			// 50) maps to (100, -50) from the centre, while at Y = 960 the factor is -960/-1920 =
			// 0.5, giving (50, -25). A Y equal to vZ gives a zero divisor.
			return new PointF((pt.X * vZ) / (vZ - pt.Y) + mDrArea.Center.X, -(pt.Z * vZ) / (vZ - pt.Y) + mDrArea.Center.Y);
		}

		private PointF GetPerspectiveCoords(Point3D pt, Point3D vector)
		{
			// Same projection, applied to pt shifted by vector.
			return new PointF((pt.X + vector.X) * vZ / (vZ - (pt.Y + vector.Y)) + mDrArea.Center.X,
				-((pt.Z + vector.Z) * vZ) / (vZ - (pt.Y + vector.Y)) + mDrArea.Center.Y);
		}

		#endregion

		#region Data Parsing

		private void Parse(string data)
		{
			mScenes.Clear();

			XmlSerializer s = new XmlSerializer(typeof(View3DInfo));
			StringReader r = new StringReader(data);

			// ScaleAndCenter receives mDrArea, whose size InitGraphics sets before Show calls
			// Parse.
			mV3D = (View3DInfo)s.Deserialize(r);
			mV3D.ScaleAndCenter(mDrArea);

			foreach (View3DSceneInfo sceneInfo in mV3D.Scenes)
			{
				Scene scene = new Scene();
				mScenes.Add(scene);

				for (int j = 0; j < sceneInfo.Pyramids.Count; j++)
				{
					List<String> pyrStr = sceneInfo.Pyramids[j];
					// The first name is the apex and the rest form the base; PyramidPens is
					// indexed in step with Pyramids, so it needs one entry per pyramid.
					NamedPoint3D apex = mV3D.GetPointByName(pyrStr[0]);
					var baseArr = new NamedPoint3D[pyrStr.Count - 1];
					for (int i = 0; i < baseArr.Length; i++)
					{
						baseArr[i] = mV3D.GetPointByName(pyrStr[i + 1]);
					}

					// Each shape owns its new Pen, which ReleaseResources disposes; the shared
					// Pens.Gray is never disposed.
					Pen penNorm = new Pen(sceneInfo.PyramidPens[j].Color);

					scene.mPyramids.Add(new Pyramid(apex, baseArr, penNorm, Pens.Gray));
				}

				for (int i = 0; i < sceneInfo.Prisms.Count; i++)
				{
					List<String> priStr = sceneInfo.Prisms[i];
					var points = new NamedPoint3D[priStr.Count];
					for (int j = 0; j < points.Length; j++)
					{
						points[j] = mV3D.GetPointByName(priStr[j]);
					}

					Pen penNorm = new Pen(sceneInfo.PrismPens[i].Color);

					scene.mPrisms.Add(new Prism(points, penNorm, Pens.Gray));
				}

				foreach (List<String> segStr in sceneInfo.Segments)
				{
					var p1 = mV3D.GetPointByName(segStr[0]);
					var p2 = mV3D.GetPointByName(segStr[1]);
					// Only the first two names are used; all segments share one colour but each
					// gets its own Pen.
					scene.mSegments.Add(new Segment(p1, p2, new Pen(sceneInfo.PenSegments.Color), Pens.Gray));
				}

				scene.UpdatePointsToDraw(mV3D, sceneInfo);
			}
		}

		#endregion

		#region GUI Events
		/// <summary>
		/// The order matters: the old pens are released, the form is shown so the box has its size,
		/// the bitmap is made, and then the data is parsed. Setting SelectedIndex to 0 fires a
		/// redraw, which needs mBGColor already set, and it throws if the data has no scenes.
		/// </summary>
		public void Show(string data)
		{
			ReleaseResources();

			cbScenes.Items.Clear();

			this.Show();
			InitGraphics();

			Parse(data);

			mBGColor = ColorTranslator.FromHtml(mV3D.BackColor);
			// A half turn in the XY plane before the first draw.
			mV3D.RotateAllXY((float)Math.PI);

			foreach (View3DSceneInfo scene in mV3D.Scenes)
			{
				cbScenes.Items.Add(scene.Name);
			}

			cbScenes.SelectedIndex = 0;

			ReDraw();
		}

		private void pictureBox1_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImageUnscaled(mImage, 0, 0);
		}

		private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) != 0)
			{
				// With both buttons held, the view zooms by the change in distance from the
				// centre. Moving from radius 100 to 110 shifts every point by -20 in Y, toward vZ,
				// which makes the projection larger.
				if ((e.Button & MouseButtons.Right) != 0)
				{
					#region Radial Zoom
					float oldX = oldPoint.X - mDrArea.Center.X;
					float oldY = oldPoint.Y - mDrArea.Center.Y;
					float newX = e.X - mDrArea.Center.X;
					float newY = e.Y - mDrArea.Center.Y;

					float oldRadius = (float)Math.Sqrt(oldX * oldX + oldY * oldY);
					float newRadius = (float)Math.Sqrt(newX * newX + newY * newY);

					mV3D.MoveAllXYZ(0, 2 * (oldRadius - newRadius), 0);
					#endregion
				}
				else
				{
					// Screen y is negated into Z because the projection flips Z.
					mV3D.MoveAllXZ(e.X - oldPoint.X, -e.Y + oldPoint.Y);
				}

				ReDraw();
			}
			else if ((e.Button & MouseButtons.Right) != 0)
			{
				// 80 pixels per radian, so a 40 pixel drag to the right turns the view by -0.5
				// radians. The vertical drag rotates the view only when the checkbox is ticked.
				float mY = (e.Y - oldPoint.Y) / 80.0f;
				float mX = (e.X - oldPoint.X) / 80.0f;

				mV3D.RotateAllXY(-mX);

				if (checkBox1.Checked)
				{
					mV3D.RotateAllYZ(-mY);
				}
				ReDraw();
			}

			oldPoint = e.Location;
		}

		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			oldPoint = e.Location;
		}

		private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
		{

		}

		private void View3DForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close only hides the form so Show(data) can reuse it; any other close reason
			// releases the pens.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
				return;
			}
			ReleaseResources();
		}

		private void ReleaseResources()
		{
			// Only the per-shape pens are disposed; the scene lists are cleared later, by Parse.
			foreach (var scene in mScenes)
			{
				foreach (var prism in scene.mPrisms)
				{
					DisposeIfNotNull(prism.PenNormal);
				}
				foreach (var pyramid in scene.mPyramids)
				{
					DisposeIfNotNull(pyramid.PenNormal);
				}
				foreach (var segment in scene.mSegments)
				{
					DisposeIfNotNull(segment.PenNormal);
				}
			}
		}

		private void DisposeIfNotNull(IDisposable obj)
		{
			if (obj != null)
				obj.Dispose();
		}

		private void pictureBox1_Resize(object sender, EventArgs e)
		{
			// Rebuilds the bitmap when the box size changes.
			InitGraphics();
			// Mono scales the form inside InitializeComponent, before any scene is loaded.
			if (cbScenes.SelectedIndex != -1)
				ReDraw();
		}

		private void cbScenes_SelectedIndexChanged(object sender, EventArgs e)
		{
			ReDraw();
		}

		#endregion
	}
}
