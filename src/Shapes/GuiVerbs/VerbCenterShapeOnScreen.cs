/*
 * A property-grid verb that passes the selected shapes to a static centering delegate.
 */
using Weltalor.CustomControls.PropertyGridX;

namespace Weltalor.Shapes.GuiVerbs {

  internal class VerbCenterShapeOnScreen : AVerb
  {
    /// <summary>
    /// This delegate must be assigned before PerformCommand runs; the cast there needs an array
    /// that was created as a shape array.
    /// </summary>
    public static System.Action<HShapeAbstract[]> CenterShapeMethod;

    override public bool IsEligibleForCommand( object [] obj ) {
      foreach ( var item in obj ) {
        if ( !( item is HShapeAbstract ) ) return false;
      }
      return true;
    }
    override public void PerformCommand( object[] obj ) {
      CenterShapeMethod.Invoke( (HShapeAbstract[]) obj );
    }
    override protected string DefaultLocalizedText {
      get { return @"Center shape on screen"; }
    }
  }
}
