using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Misc;
using Weltalor.Localization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Weltalor.Shapes
{
    /// <summary>
    /// Abstract base class for representations of geometric shapes.
    /// </summary>
    /// <remarks>
    /// Requires the non-default constructor to be defined in all concrete subclasses.
    /// </remarks>
    [Serializable]
	[CommandVerb(typeof(Weltalor.Shapes.GuiVerbs.VerbAutoNameShape))]
	[CommandVerb(typeof(Weltalor.Shapes.GuiVerbs.VerbCenterShapeOnScreen))]
    public abstract class HShapeAbstract : ISerializable
    {
        /// <summary>
        /// Backing field of the visibility property.
        /// </summary>
        protected ShapeVisibility mVisible = ShapeVisibility.Visible;

        /// <summary>
        /// Backing field of the existence property.
        /// </summary>
        protected bool mExist = true;

        /// <summary>
        /// The constant part of the distance on the screen at which a point can be clicked with the mouse. Defined in pixels.
        /// </summary>
        public const int SelectionDistance = 4;

        /// <summary>
        /// Backing field of the selection state.
        /// </summary>
        [NonSerialized]
        protected bool mSelected = false;

        /// <summary>
        /// Indicates whether the shape is currently being drawn.
        /// </summary>
        protected bool mDrawing = false;
        /// <summary>
        /// Indicates whether the shape is being prepared for deletion.
        /// </summary>
        [NonSerialized]
        private bool m_IsPreparedForDeletion = false;

        /// <summary>
        /// Backing field of the shape label.
        /// </summary>
        protected string mLabel;

        /// <summary>
        /// Brush, used for drawing the label. 
        /// </summary>
        [NonSerialized]
        protected SolidBrush mLabelBrush;

        /// <summary>
        /// This array maintains the constructors of the figure, in a strict order.
        /// </summary>
        protected HShapeAbstract[] mAncestors;

		/// <summary>
		/// The shapes that are constructed from this shape.
		/// </summary>
		protected List<HShapeAbstract> mSuccessors = new List<HShapeAbstract>();

		/// <summary>
		/// Raised when the existence of the shape changes.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler ExistenceChanged;

        /// <summary>
        /// Values of generic fields read during deserialization, awaiting conversion.
        /// </summary>
        [NonSerialized]
        protected Dictionary<string, object> _serFields = new Dictionary<string, object>();

        /// <summary>
        /// The font of the shape.
        /// </summary>
        [NonSerialized]
        protected Font mFont = CommonFont;

		/// <summary>
		/// The font we use in our shape display.
		/// </summary>
		public static Font CommonFont = new Font("Times New Roman", 12);

        /// <summary>
        /// Initializes a new instance of the shape.
        /// </summary>
        public HShapeAbstract() { }

        /// <summary>
        /// Draws the element. 
        /// </summary>
        /// <param name="drArea">The area to draw on.</param>
        public abstract void Draw(DrawingArea drArea);

        /// <summary>
        /// Checks whether the given point hits the shape.
        /// </summary>
        /// <param name="x">X - the coordinates of the point to check.</param>
        /// <param name="y">y - the coordinates of the point to check.</param>
        /// <returns>True when the point hits the shape. Otherwise, false.</returns>
        public abstract bool HitTest(float x, float y);

		/// <summary>
		/// Indicates whether the shape is selected.
		/// </summary>
		[Browsable(false)]
		public abstract bool Selected { get; set; }

		/// <summary>
		/// Contains the number of ancestors of the shape.
		/// </summary>
		[Browsable(false)]
		public abstract int AncestorsCount { get; }

        /// <summary>
        /// The color of the shape.
        /// </summary>
		[PropertyNameLocalization]
		public abstract Color Color { get; set; }

		/// <summary>
		/// Indicates whether the shape is currently being drawn.
		/// </summary>
		public abstract bool Drawing { get; }



		/// <summary>
		/// Signals the object that the user has pressed the mouse button on the canvas.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public abstract void MouseDown(MouseEventArgs e);

		/// <summary>
		/// Signals the object that the mouse has moved.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public abstract void MouseMove(MouseEventArgs e);

		/// <summary>
		/// Signals the object that the mouse button has been released.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public abstract void MouseUp(MouseEventArgs e);

		/// <summary>
		/// Moves the shape.
		/// </summary>
		/// <param name="dx">Offset along the x coordinate.</param>
		/// <param name="dy">Offset along the y coordinate.</param>
		/// <param name="mouseX">Changing the position of the mouse in the x coordinate.</param>
		/// <param name="mouseY">Changing the position of the mouse in the y coordinate.</param>
		public abstract void Move(float dx, float dy, int mouseX, int mouseY);

		/// <summary>
		/// Moves the shape directly.
		/// </summary>
		/// <param name="dx">Offset along the x coordinate.</param>
		/// <param name="dy">Offset along the y coordinate.</param>
		public abstract void HardMove(float dx, float dy);

		/// <summary>
		/// Rotates the shape.
		/// </summary>
		/// <param name="angle">The value of the angle.</param>
		/// <param name="sin">The sinus value of the angle.</param>
		/// <param name="cos">The value of the cosine angle.</param>
		/// <param name="center">The point, at which to start the rotation.</param>
		public abstract void Rotate(float angle, float sin, float cos, PointF center);

		/// <summary>
		/// Rotates the shape directly.
		/// </summary>
		/// <param name="angle">The value of the angle.</param>
		/// <param name="sin">The sinus value of the angle.</param>
		/// <param name="cos">The value of the cosine angle.</param>
		/// <param name="center">The point, at which to start the rotation.</param>
		public abstract void HardRotate(float angle, float sin, float cos, PointF center);

		/// <summary>
		/// Scales the shape.
		/// </summary>
		/// <param name="kx">The x coordinate of the scale change.</param>
		/// <param name="ky">The y coordinate of the scale change.</param>
		/// <param name="center">The point, in which the change begins.</param>
		public abstract void Scale(float kx, float ky, PointF center);

		/// <summary>
		/// Scales the shape directly.
		/// </summary>
		/// <param name="kx">The x coordinate of the scale change.</param>
		/// <param name="ky">The y coordinate of the scale change.</param>
		/// <param name="center">The point, in which the change begins.</param>
		public abstract void HardScale(float kx, float ky, PointF center);
		
		/// <summary>
		/// Determines the point at which the shape is rotated.
		/// </summary>
		/// <param name="screenCenter">Center of the screen.</param>
		/// <returns>A center of rotation.</returns>
		public abstract PointF GetTransformationCenter(PointF screenCenter);
				
		/// <summary>
		/// Recalculating figure according to its ancestors.
		/// </summary>
		public abstract void ReBuild();
		
		/// <summary>
		/// Is called when the shape begins to be removed.
		/// </summary>
		public abstract void PrepareForDeletion();

		/// <summary>
		/// Returns the n-th ancestor of the shape.
		/// </summary>
		/// <param name="n">The sequence number of the ancestor.</param>
		public abstract HShapeAbstract GetAncestor(int n);

		/// <summary>
		/// Adds a shape to the collection of successors.
		/// </summary>
		/// <param name="succ">Successor, which must be added to the collection.</param>
		public abstract void AddSuccessor(HShapeAbstract succ);

		/// <summary>
		/// Removes a shape from the collection of successors.
		/// </summary>
		/// <param name="uds">The successor to remove.</param>
		public abstract void DropSuccessor(HShapeAbstract uds);

		/// <summary>
		/// Sets the n-th ancestor of the shape.
		/// </summary>
		/// <param name="n">Sequence number of the new ancestor.</param>
		/// <param name="newAncestor">New ancestor figures.</param>
		public virtual void SetAncestor(int n, HShapeAbstract newAncestor)
		{
			// Unregisters from the old ancestor first, so this shape is never left in the
			// successor list of a shape it no longer depends on.
			if (mAncestors[n] != null)
			{
				mAncestors[n].DropSuccessor(this);
			}
			mAncestors[n] = newAncestor;
			// The new ancestor must not be null; it is dereferenced without a check.
			newAncestor.AddSuccessor(this);
		}

		/// <summary>
		/// Registers the shape as a successor of each of its ancestors.
		/// </summary>
		protected void BindWithAncestors()
		{
			// Ancestors are filled from index 0 onward; the first null slot ends the loop, so
			// shapes after a gap are not bound.
			for (int i = 0; i < mAncestors.Length; i++)
			{
				if (mAncestors[i] == null)
					break;
				else
					mAncestors[i].AddSuccessor(this);
			}
		}

		/// <summary>
		/// Determines whether the shape is caught by the rubber band rectangle.
		/// </summary>
		/// <param name="rect">The rubber band rectangle.</param>
		/// <returns>True if the shape is caught. Otherwise, false.</returns>
		public abstract bool IsRubberBandCaught(Rectangle rect);

		/// <summary>
		/// Gives the figure a name.
		/// </summary>
		[PropertyNameLocalization]
		[MergableProperty(false)]
		public virtual string Label
		{
			get { return mLabel; }
			// Refreshes only the cached label variable, not the ancestor entries, so an unchanged
			// label is not recomputed.
			set { mLabel = value; UpdateToStringVarCacheLabelOnly(false); }
		}

		/// <summary>
		/// The color of the label.
		/// </summary>
		[PropertyNameLocalization]
		[ForceSerialization]
		public Color LabelColor
		{
			// Throws if the brush has not been created yet; the setter is what creates it.
			get { return mLabelBrush.Color; }
			set {
				// The brush is not serialized, so after loading it is missing until this setter
				// runs; the constructor restores this property for that reason.
				if (mLabelBrush == null) {
					mLabelBrush = new SolidBrush(value);
				} else {
					mLabelBrush.Color = value;
				}
			}
		}

        /// <summary>
        /// The figure visibility in the working area.
        /// </summary>
		[PropertyNameLocalization]
		[BrowsableEnumValues(BrowsableEnumValuesAttribute.ConstraintMode.IncludeOnlyThese, ShapeVisibility.Visible, ShapeVisibility.Invisible, ShapeVisibility.LineVisible)]
		[EnumerationLocalization]
		public ShapeVisibility Visibility
        {
            get { return mVisible; }
            set
            {
                mVisible = value;
            }
        }

        /// <summary>
        /// Sets the existence of figure.
        /// </summary>
        [Browsable(false)]
        public virtual bool Exist
        {
            get { return mExist; }
            set
            {
                if (mExist != value)
                {
                    mExist = value;
                    // Raised only on a real change, so handlers can rebuild dependent state
                    // without looping on repeated assignments.
                    if (ExistenceChanged != null) ExistenceChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The shapes that are constructed from this shape.
        /// </summary>
        [Browsable(false)]
        public List<HShapeAbstract> Successors
        {
            get
            {
                return this.mSuccessors;
            }
        }
        
		/// <summary>
		/// True when the shape is being prepared for deletion.
		/// </summary>
		public bool IsPreparedForDeletion
		{
			get { return m_IsPreparedForDeletion; }
			protected set { m_IsPreparedForDeletion = value; }
		}

		/// <summary>
		/// Replaces an ancestor somewhere in the list.
		/// </summary>
		/// <param name="ancOld">Old ancestor.</param>
		/// <param name="ancNew">New ancestor.</param>
		public void ReplaceAncestor(HShapeAbstract ancOld, HShapeAbstract ancNew)
		{
			// If ancOld is not an ancestor the index is not valid and SetAncestor fails on it.
			int i = mAncestors.IndexOf(x => x == ancOld);
			SetAncestor(i, ancNew);
		}

		/// <summary>
		/// Determines whether the shape is associated with the figure. They are associated when, the one of the figures is a constructor of the other one.
		/// </summary>
		/// <param name="shape">Shape.</param>
		/// <returns>Associated when true. Otherwise, false.</returns>
		public bool IsRelated(HShapeAbstract shape)
		{
			return mAncestors.Contains(shape) || mSuccessors.Contains(shape);
		}

		/// <summary>
		/// Indicates that the shape awaits rebuilding.
		/// </summary>
		[NonSerialized]
		public bool ToBeRebuilt = false;
		/// <summary>
		/// Marks the shape and its successors as awaiting rebuilding.
		/// </summary>
		public void InitializeRebuild()
		{
			// Marks the whole successor subtree depth first; a shape reachable by several paths is
			// visited once per path.
			ToBeRebuilt = true;
			foreach (HShapeAbstract succ in mSuccessors)
			{
				succ.InitializeRebuild();
			}
		}

		/// <summary>
		/// Marks the successors as awaiting rebuilding and rebuilds them.
		/// </summary>
		public void StartSuccessorsRebuilding()
		{
			// Clears this shape's own flag, then marks every successor before rebuilding any, so a
			// successor can tell which of its ancestors are still pending.
			ToBeRebuilt = false;
			foreach (HShapeAbstract succ in mSuccessors)
			{
				succ.InitializeRebuild();
			}
			foreach (HShapeAbstract succ in mSuccessors)
			{
				succ.ReBuild();
			}
		}

		[NonSerialized]
        protected string tostr_PrevLbl;
		[NonSerialized]
		string tostr_PrevLang;
		/// <summary>
		/// Records the current language and reports whether it differs from the last call; the
		/// first call always reports a change because the stored value starts as null.
		/// </summary>
		bool LangChangedUpdate()
		{
			bool langChanged = tostr_PrevLang != Localizer.CurrentLanguage;
			if (langChanged)
			{
				tostr_PrevLang = Localizer.CurrentLanguage;
			}
			return langChanged;
		}

		/// <summary>
		/// Looked up once on the base type, so derived overrides of these properties resolve to the
		/// same entries.
		/// </summary>
		private static PropertyInfo sPropertyColor = typeof(HShapeAbstract).GetProperty("Color");
		private static PropertyInfo sPropertyVisibility = typeof(HShapeAbstract).GetProperty("Visibility");
		private static PropertyInfo sPropertyLabel = typeof(HShapeAbstract).GetProperty("Label");
		private static PropertyInfo sPropertyLabelColor = typeof(HShapeAbstract).GetProperty("LabelColor");
		/// <summary>
		/// Returns the properties shown in the GUI.
		/// </summary>
		/// <returns>The properties shown in the GUI.</returns>
		public virtual List<PropertyInfo> GetGUIProperties()
		{
			List<PropertyInfo> props = new List<PropertyInfo>();
			Type type = this.GetType();
						
			// The order here is the order the properties are offered in the GUI; subclasses append
			// after these four.
			props.Add(sPropertyColor);
			props.Add(sPropertyVisibility);
			props.Add(sPropertyLabel);
			props.Add(sPropertyLabelColor);
			return props;
		}

		[NonSerialized]
		protected List<HShapeAbstract> tostr_PrevAncs = new List<HShapeAbstract>();
		[NonSerialized]
		protected Dictionary<string, string> tostr_VarCache = new Dictionary<string, string>() { { "@label@", "" }, { "@name@", "" } };
		protected virtual void UpdateToStringVarCache()
		{
			bool langChanged = LangChangedUpdate();

			// Update the label variable.
			UpdateToStringVarCacheLabelOnly(langChanged);

			// Update the ancestor label variables.
			if (tostr_PrevAncs.Count != mAncestors.Length)
			{
				for (int i = tostr_PrevAncs.Count; i < mAncestors.Length; i++)
				{
					tostr_PrevAncs.Add(null);
					tostr_VarCache.Add("@ancLabel" + i + "@", null);
				}
			}


			for (int i = 0; i < mAncestors.Length; i++)
			{
				string keyLabel = "@ancLabel" + i + "@";
				// Reads the ancestor's cached label, which is current only if that ancestor has
				// refreshed its own cache first.
				string newLabel = mAncestors[i] == null ? null : mAncestors[i].tostr_VarCache["@label@"];
				if (mAncestors[i] != tostr_PrevAncs[i] || langChanged || tostr_VarCache[keyLabel] != newLabel)
				{
					tostr_VarCache[keyLabel] = newLabel;
				}
			}
		}

		private void UpdateToStringVarCacheLabelOnly(bool force)
		{
			// Forced after a language change because the no-name text is localized even when the
			// label itself is unchanged.
			if (force || mLabel != tostr_PrevLbl)
			{
				tostr_PrevLbl = mLabel;
				// Only the empty string maps to the no-name text; a null label is stored as null.
				if (mLabel == String.Empty)
				{
					tostr_VarCache["@label@"] = Localizer.HShapeAbstract.NoName;
				}
				else
				{
					tostr_VarCache["@label@"] = mLabel;
				}
			}
		}

        /// <summary>
        /// Deserialization must walk the fields in the same order and with the same types that
        /// GetObjectData wrote them.
        /// </summary>
        protected HShapeAbstract(SerializationInfo info, StreamingContext context)
        {
            // Maintained fields are deserialized in order.
            List<FieldInfo> fields = GetFields();
            foreach (FieldInfo fieldInfo in fields)
                if (!fieldInfo.IsNotSerialized)
                {
                    Type fieldType = fieldInfo.FieldType;

                    // Generic fields are read as arrays and kept in _serFields until the
                    // OnDeserialized handlers turn them back into lists.
                    if (fieldType.IsGenericType)
                    {
                        Type fieldElemType = fieldType.GetGenericArguments()[0];
                        // Pen lists are stored as PenSpecs arrays because the pens themselves are
                        // not written out.
                        if (fieldElemType == typeof(ObservablePen))
                        {
                            _serFields[fieldInfo.Name] = info.GetValue(fieldInfo.Name, typeof(PenSpecs[]));
                        }
                        else
                        {
                            Type arrayType = fieldType.GetGenericArguments()[0].MakeArrayType();
                            _serFields[fieldInfo.Name] = info.GetValue(fieldInfo.Name, arrayType);
                        }
                    }
                    else if (fieldType.IsEnum)
                    {
                        fieldInfo.SetValue(this, Enum.Parse(fieldType, info.GetString(fieldInfo.Name)));
                    }
                    else
                    {
                        // Non-generic fields are assigned directly, so the ancestors array and the
                        // label are in place before the property pass runs.
                        fieldInfo.SetValue(this, info.GetValue(fieldInfo.Name, fieldInfo.FieldType));
                    }
                }

            // Properties, that are marked for serialization are deserialized.
            List<PropertyInfo> props = GetProperties();
            foreach (PropertyInfo propInfo in props)
            {
                // Only properties marked with ForceSerialization take part, such as LabelColor,
                // whose backing brush is not serialized.
                object attr = propInfo.GetCustomAttributes(true).FirstOrDefault(a => a is ForceSerializationAttribute);

                if (attr != null)
                    propInfo.SetValue(this, info.GetValue(propInfo.Name, propInfo.PropertyType), null);
            }
        }

        /// <summary>
        /// Serializes the figure data.
        /// </summary>
        /// <param name="info">Holds the serialized data.</param>
        /// <param name="context">Serialization mechanism.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Maintained fields are serialized in order.
            List<FieldInfo> fields = GetFields();
            foreach (FieldInfo fieldInfo in fields)
                if (!fieldInfo.IsNotSerialized)
                {
                    Type fieldType = fieldInfo.FieldType;

                    // Every generic field is assumed to be a list with one type argument; it is
                    // written as an array of that element type.
                    if (fieldType.IsGenericType)
                    {
                        Type fieldElemType = fieldType.GetGenericArguments()[0];
                        if (fieldElemType != typeof(ObservablePen))
                        {
                            System.Collections.IList list = (System.Collections.IList)fieldInfo.GetValue(this);
                            Array array = Array.CreateInstance(fieldElemType, list.Count);
                            int j = 0;
                            foreach (object elem in list)
                            {
                                array.SetValue(elem, j++);
                            }
                            // Elements are copied rather than the list itself, so reading back
                            // needs only the element type, for example a list of 3 points becomes
                            // a point array of length 3.
                            info.AddValue(fieldInfo.Name, array, array.GetType());
                        }
                        else
                        {
                            List<ObservablePen> pensList = (List<ObservablePen>)fieldInfo.GetValue(this);
                            PenSpecs[] ee = new PenSpecs[pensList.Count];

                            for (int i = 0; i < ee.Length; i++)
                                ee[i] = new PenSpecs(pensList[i]);

                            info.AddValue(fieldInfo.Name, ee, ee.GetType());
                        }
                    }
                    else if (fieldType.IsEnum)
                    {
                        // Mono's SoapFormatter reads an enum back as its first value here, so the
                        // name is written instead.
                        info.AddValue(fieldInfo.Name, fieldInfo.GetValue(this).ToString());
                    }
                    else
                    {
                        info.AddValue(fieldInfo.Name, fieldInfo.GetValue(this), fieldType);
                    }
                }

            // Serializes the properties marked for serialization.
            List<PropertyInfo> props = GetProperties();
            foreach (PropertyInfo propInfo in props)
            {
                object attr = propInfo.GetCustomAttributes(true).FirstOrDefault(a => a is ForceSerializationAttribute);

                if (attr != null)
                    info.AddValue(propInfo.Name, propInfo.GetValue(this, null), propInfo.PropertyType);
            }
        }

        /// <summary>
        /// Collects declared fields from the runtime type up to and including the base class; the
        /// walk relies on every shape deriving from HShapeAbstract.
        /// </summary>
        private List<FieldInfo> GetFields()
        {
            Type curType = GetType();

            // DeclaredOnly stops fields from being listed twice when the walk visits each base
            // type.
            List<FieldInfo> fields = new List<FieldInfo>(
                curType.GetFields(
                BindingFlags.Instance |
                BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly));

            if (curType != typeof(HShapeAbstract))
            {
                do
                {
                    curType = curType.BaseType;
                    fields.AddRange(
                        curType.GetFields(
                            BindingFlags.Instance |
                            BindingFlags.Public | BindingFlags.NonPublic |
                            BindingFlags.DeclaredOnly)
                        );
                } while (curType != typeof(HShapeAbstract));
            }

            return fields;
        }

        private List<PropertyInfo> GetProperties()
        {
            Type curType = GetType();

            // Same walk as GetFields, so serializing and deserializing see the properties in the
            // same order.
            List<PropertyInfo> props = new List<PropertyInfo>(
                curType.GetProperties(
                BindingFlags.Instance |
                BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly)
                );

            if (curType != typeof(HShapeAbstract))
            {
                do
                {
                    curType = curType.BaseType;
                    props.AddRange(
                        curType.GetProperties(
                            BindingFlags.Instance |
                            BindingFlags.Public | BindingFlags.NonPublic |
                            BindingFlags.DeclaredOnly)
                        );
                } while (curType != typeof(HShapeAbstract));
            }

            return props;
        }

		/// <summary>
		/// Returns the deserialized array of a field and removes it from the pending values.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		protected T[] GetDeserializedArray<T>(string fieldName)
		{
			// Throws if the field was not read during deserialization; removing the entry means
			// each array can be taken only once.
			T[] arr = (T[])_serFields[fieldName];
			_serFields.Remove(fieldName);
			return arr;
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Each class in the hierarchy must restore its own generic fields here, or their
			// values remain only in _serFields.
			HShapeAbstract[] succA = GetDeserializedArray<HShapeAbstract>("mSuccessors");
			mSuccessors = new List<HShapeAbstract>(succA);
		}
	}
}
