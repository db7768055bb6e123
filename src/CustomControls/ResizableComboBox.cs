using System.Windows.Forms;

namespace Weltalor.CustomControls
{
    /// <summary>
    /// The combo box of the property grid's blocks.
    /// </summary>
    class ResizableComboBox : ComboBox
    {
    }
}
