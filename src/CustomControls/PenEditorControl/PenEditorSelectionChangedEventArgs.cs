using System;

namespace Weltalor.CustomControls.PenEditorControl
{
	/// <summary>
	/// Tells which of the pen's properties the pen editor changed.
	/// </summary>
	public class PenEditorSelectionChangedEventArgs : EventArgs
	{
		public PenEditorSelectionChangedEventArgs(PenSpecsProperty property)
		{
			Property = property;
		}

		public PenSpecsProperty Property { get; private set; }
	}
}
