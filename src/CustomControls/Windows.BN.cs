using System.Windows.Forms;

namespace Weltalor.CustomControls
{
	/// <summary>
	/// These delegates have the same signatures as the standard draw-item, measure-item and plain
	/// event handlers.
	/// </summary>
	public delegate void BNDrawItemEventHandler(object sender, DrawItemEventArgs e);
	public delegate void BNMeasureItemEventHandler(object sender, MeasureItemEventArgs e);
	public delegate void BNDroppedDownEventHandler(object sender, System.EventArgs e);
}
