/*
 * Offers a "Name all" command for selections made only of shapes, passing them to a static
 * callback.
 */
using System;

using Weltalor.Shapes;
using Weltalor.Localization;
using Weltalor.CustomControls.PropertyGridX;

namespace Weltalor.Shapes.GuiVerbs
{
    class VerbAutoNameShape : AVerb
    {
        public static Action<HShapeAbstract[]> NameShapesCallback;

        override public bool IsEligibleForCommand(object[] obj)
        {
            foreach (object o in obj)
                if (!(o is HShapeAbstract))
                    return false;

            return true;
        }

        override public void PerformCommand(object[] obj)
        {
            // NameShapesCallback must be assigned first, and the array itself must be a shape
            // array for this cast to succeed.
            NameShapesCallback((HShapeAbstract[])obj);
        }

        override protected string DefaultLocalizedText { get { return "Name all"; } }
    }
}
