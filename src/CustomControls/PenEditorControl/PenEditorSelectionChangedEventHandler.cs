/*
 * Delegate for handlers of PenEditorSelectionChangedEventArgs events.
 */
namespace Weltalor.CustomControls.PenEditorControl
{
	public delegate void PenEditorSelectionChangedEventHandler(object sender, PenEditorSelectionChangedEventArgs e);
}
