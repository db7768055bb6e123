/*
 * Takes a snapshot of the display state of shapes and writes it back later, so that a frame can be
 * replayed. A Frame holds one EntryShape per added shape, along with tagged images and text. Each
 * EntryShape copies visibility, label, label color and pen styles from a live point or curve, and
 * keeps a reference to that object so Recover_NoClear can restore the saved values into it. Both
 * classes keep their lists out of the formatter and carry them through private arrays that are
 * filled just before serializing and copied back just after deserializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltalor.Shapes;
using System.Runtime.Serialization;
using Weltalor.Misc;
using System.Drawing;

namespace Weltalor.Replaying {
  [Serializable]
  public class Frame  {

    #region [   fields & props   ]

    /// <summary>
    /// <remarks>serialized</remarks>
    /// </summary>
    [NonSerialized]
    public List<EntryShape> Entries;



    /// <summary>
    /// Images are owned by the frame, and ClearFrame disposes each one.
    /// </summary>
    [NonSerialized]
    public List<TaggedImage> Images = new List<TaggedImage>();
    public string Comments;
    public string XmlDataV3D;

    #endregion

    #region [   private fields; used only for serialization   ]

    /// <summary>
    /// Array copies of Entries and Images; only these arrays carry the entries and images through
    /// serialization.
    /// </summary>
    private EntryShape[]      ser_Entries;
    private TaggedImage[]     ser_Images;

    #endregion

    #region [   constructors   ]

    /// <summary>
    /// The capacity only presizes Entries; Images is created by its field initializer.
    /// </summary>
    public Frame( int capacity ) {
      Entries = new List<EntryShape>( capacity );
    }

    #endregion

    #region [   public utility methods   ]

    public void AddEntry( HShapeAbstract shape ) {
      Entries.Add( new EntryShape( shape ) );
    }
    
    /// <summary>
    /// Clears each entry's saved styles before emptying the list, then disposes every image, so the
    /// images must not be used after this call.
    /// </summary>
    public void ClearFrame() {
      foreach ( var e in Entries ) {
        e.Clear();
      }
      Entries.Clear();
      foreach ( var img in Images ) {
        img.Image.Dispose();
      }
      Images.Clear();
    }

    /// <summary>
    /// Recovery has to run before ClearFrame, because clearing empties the styles that
    /// Recover_NoClear reads.
    /// </summary>
    public void RecoverAll_WithClear() {
      foreach ( var e in Entries ) {
        e.Recover_NoClear();
      }
      ClearFrame();
    }
    public void RecoverAll_NoClear() {
      foreach ( var e in Entries ) {
        e.Recover_NoClear();
      }
    }



    /// <summary>
    /// The first entry added counts as the main shape; on an empty frame, indexing Entries[0]
    /// throws.
    /// </summary>
    public HShapeAbstract MainShape {
      get { return Entries[0].Shape; }
    }

    /// <summary>
    /// Joins the arguments with no separator; for example, SetComments("step ", 3) gives "step 3".
    /// </summary>
    public void SetComments( params object[] args ) {
      this.Comments = string.Concat( args );
    }

    #endregion

    #region [   serialization   ]

    [OnSerializing]
    private void BeforeSerialize( StreamingContext context ) {
      ser_Entries = Entries.ToArray();
      ser_Images  = Images.ToArray();
    }


    /// <summary>
    /// Rebuilds the lists from the arrays, since the non-serialized lists come back unset.
    /// </summary>
    [OnDeserialized]
    private void AfterDeserialize( StreamingContext context ) {
      Entries = new List<EntryShape>();
      Entries.AddRange( ser_Entries );

      Images = new List<TaggedImage>();
      Images.AddRange( ser_Images );
    }

    #endregion

    [Serializable]
    public class EntryShape {

      #region [   fields & props   ]

      /// <summary>
      /// The constructor sets one of these two, depending on the shape type, and leaves the other
      /// null; the members below use whichever one is non-null.
      /// </summary>
      private HPoint   Point;
      private ACurve   Curve;
      public ShapeVisibility Visibility;
      public string   Label;
      public Color    LabelColor;
      
      /// <summary>
      /// <remarks>serialized</remarks>
      /// </summary>
      [NonSerialized]
      public List<HFinitePoint> Markers;
      
      /// <summary>
      /// <c>for points, use only the first pen specs</c>
      /// <remarks>serialized</remarks>
      /// </summary>
      [NonSerialized]
      public List<PenSpecs> Styles = new List<PenSpecs>();


      private PenSpecs[]       ser_Styles;
      private HFinitePoint[]   ser_Markers;

      #endregion

      #region  [   constructors & initializers   ]

      public EntryShape( HShapeAbstract shape ) {
        Visibility        = shape.Visibility;
        LabelColor        = shape.LabelColor;
        Label             = shape.Label;

        // A point keeps a single pen spec built from its color and size; any other shape is cast
        // to ACurve and keeps one spec per curve style, plus its markers.
        if ( shape is HPoint ) {
          Point = (HPoint) shape;
          Styles.Add( new PenSpecs( Point.Color, Point.Size ) );
        }
        else {
          Curve = (ACurve) shape;
          for ( int i = 0; i < Curve.Styles.Count; i++ ) {
            Styles.Add( ExtractPenSpecs( Curve.Styles[i] ) );
          }
          Curve.GetMarkers( out Markers );
        }
      }

      
      private PenSpecs ExtractPenSpecs( ObservablePen pen ) {
        return new PenSpecs( pen.Color, pen.Width, pen.DashStyle );
      }

      #endregion

      #region  [   clear; recover   ]

      public void Clear() {
        Styles.Clear();
      }
    
      public void Recover_NoClear() {
        if ( Point != null ) {
          Point.Visibility = Visibility;
          Point.Label      = Label;
          Point.LabelColor = LabelColor;
          // Points read only the first style, and the int cast drops any fractional part of the
          // width.
          Point.Color      = Styles[0].Color;
          Point.Size       = (int) Styles[0].Width;
        } 
        else {
          Curve.Visibility = Visibility;
          Curve.Label      = Label;
          Curve.LabelColor = LabelColor;
          Curve.SetStyles( Styles, Markers );
        }
      }

      #endregion

      #region  [   other   ]

      public override string ToString() {
        if ( Point != null ) return Point.ToString();
        else return Curve.ToString();
      }

      public HShapeAbstract Shape {
        get {
          if ( Point != null ) return Point;
          else return  Curve;
        }
        set {
          if ( value is HPoint )
            Point = (HPoint) value;
          else
            Curve = (ACurve) value;
        }
      }      

      #endregion

      #region [   serialization   ]

      [OnSerializing]
      private void BeforeSerializing( StreamingContext context ) {
        // Markers stays null for points, so only curves fill ser_Markers; after deserializing,
        // Markers is null again for points.
        if ( Markers != null ) {
          ser_Markers = Markers.ToArray();
        }
        ser_Styles = Styles.ToArray();
      }

      [OnDeserialized]
      private void AfterDeserializing( StreamingContext context ) {
        Styles = new List<PenSpecs>();
        Styles.AddRange( ser_Styles );
      
        if ( ser_Markers != null ) {
          Markers = new List<HFinitePoint>();
          Markers.AddRange( ser_Markers );
        }
      }
      #endregion

    }

    [Serializable]
    public class TaggedImage {
      public Image Image;
      public string Tag;
      public TaggedImage( Image img, string tag ) {
        this.Image = img;
        this.Tag = tag;
      }

      //
      // ser.ctor
      public TaggedImage() {

      }

    }

  }
}
