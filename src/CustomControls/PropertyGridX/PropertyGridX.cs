/*
 * Builds an editing view for the shapes in the current selection. It shows one row per property
 * that every selected shape shares, and one link per command verb that every selected shape type
 * offers. Assigning SelectedObjects or SelectedObject triggers a full rebuild with notifications
 * held back. Shared properties are gathered from each shape's GetGUIProperties and merged by name.
 * Each one is mapped to a PropertyBlock subclass by its category or type, and blocks from the
 * previous layout or a recycle pool are reused before new ones are built. Each block shows the
 * common value across the selection, or a neutral marker when shapes differ, and writes edits back
 * to every selected shape by reflection, raising PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Weltalor.CustomControls.ColorPicker;
using Weltalor.CustomControls.PenEditorControl;
using Weltalor.Localization;
using Weltalor.Misc;
using Weltalor.Shapes;

namespace Weltalor.CustomControls.PropertyGridX
{
    public partial class PropertyGridX : UserControl
    {
        /// <summary>
        /// Editor category set in PropertyEntry.FromPropertyInfo. Only numeric properties carrying
        /// a NumericValueEditorTypeAttribute get a value other than NonSpecial, so these categories
        /// never overlap with the enum, string or Color branches in Blocks_RecycleRemoveCreate.
        /// </summary>
        private enum PropertyCategory
        {
            NonSpecial, PointSize, UpDown, LineWidth
        }

        /// <summary>
        /// Raised once per selected shape with the property name after an edit in a block. Raised
        /// once with an empty name after a verb command. Not raised while mSuspendEvent is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only while UpdateProperdyGridX rebuilds the layout; NotifyPropertyChanged returns
        /// early while it is set.
        /// </summary>
        private bool mSuspendEvent;
        /// <summary>
        /// Null until the first assignment, because the setter turns null into an empty array.
        /// Blocks read the first element, and they are only built when this array is non-empty,
        /// because an empty selection yields no common properties.
        /// </summary>
        private HShapeAbstract[] mSelectedObjects;
        /// <summary>
        /// Properties found on every selected shape. Rebuilt by DetermineCommonProperties and read
        /// in order by Blocks_RecycleRemoveCreate, so the blocks in mBlocks follow the same order.
        /// </summary>
        private List<PropertyEntry> mCommonProperties = new List<PropertyEntry>();
        /// <summary>
        /// One VerbLinkPair per verb shared by all selected types; all of them are destroyed and
        /// recreated on each selection change.
        /// </summary>
        private List<VerbLinkPair> mCommonVerbs = new List<VerbLinkPair>();
        /// <summary>
        /// The subset of mCommonVerbs that is eligible for the current selection and attached to
        /// panelVerbs, kept in mCommonVerbs order for RepositionActiveVerbs.
        /// </summary>
        private List<VerbLinkPair> mActiveVerbs = new List<VerbLinkPair>();
        /// <summary>
        /// Blocks of the current layout, stacked from top to bottom; FixSplitContainerSize reads
        /// the Bottom of the last one.
        /// </summary>
        private List<PropertyBlock> mBlocks = new List<PropertyBlock>();
        /// <summary>
        /// Detached blocks from earlier layouts. A block leaves this pool only when
        /// ExtractForRecycle takes one of the same runtime type.
        /// </summary>
        private List<PropertyBlock> mRecycleBlocks = new List<PropertyBlock>();
        /// <summary>
        /// Vertical gap in pixels between stacked blocks, and between the rows inside a style
        /// block.
        /// </summary>
        private int cRowSpacingY = 1;

        private static TypeCode[] sTypeCodes_NonNumerics = new[] { TypeCode.Boolean, TypeCode.Char, TypeCode.DateTime, TypeCode.DBNull, TypeCode.Empty, TypeCode.Object, TypeCode.String };
        /// <summary>
        /// Type codes for which PropertyBlockUpDown shows two decimal places and steps by 0.1. All
        /// other numeric codes step by whole numbers.
        /// </summary>
        private static TypeCode[] sTypeCodes_Reals = new[] { TypeCode.Decimal, TypeCode.Double, TypeCode.Single };

        public PropertyGridX()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The getter returns the same array that the setter stored. Changing its elements later
        /// does not rebuild anything; only assigning the property does.
        /// </summary>
        public HShapeAbstract[] SelectedObjects
        {
            get { return mSelectedObjects; }
            // A null value counts as an empty array: the layout is rebuilt with no properties and
            // no verbs.
            set
            {
                mSelectedObjects = value ?? new HShapeAbstract[0];
                // Runs on every assignment, including one that passes the same array again, so
                // reassigning is the way to force a full rebuild.
                UpdateProperdyGridX();
            }
        }

        /// <summary>
        /// Single-shape view of the selection. The getter yields the first element, or null when
        /// the selection is empty or was never set.
        /// </summary>
        public HShapeAbstract SelectedObject
        {
            get
            {
                return SelectedObjects != null && SelectedObjects.Length != 0
                            ? SelectedObjects[0]
                            : null;
            }
            set
            {
                // Null clears the selection instead of wrapping null in an array, which would
                // reach GetGUIProperties in DetermineCommonProperties.
                if (value == null)
                {
                    SelectedObjects = new HShapeAbstract[0];
                    return;
                }
                SelectedObjects = new HShapeAbstract[] { value };
            }
        }

        /// <summary>
        /// Properties are laid out before verbs. The flag covers both steps, so loading values into
        /// the new editors sends no PropertyChanged to listeners.
        /// </summary>
        private void UpdateProperdyGridX()
        {
            mSuspendEvent = true;
            UpdateSplit();
            UpdateVerbsPanel();
            mSuspendEvent = false;
        }

        /// <summary>
        /// Re-reads localized texts for verb links and for blocks in the current layout. Pooled
        /// blocks are skipped here; UpdateBlock calls RefreshLocalizedText when one of them is
        /// reused.
        /// </summary>
        public void RefreshLocalizedText()
        {
            foreach (var verb in mCommonVerbs)
                verb.RefreshLocalizedText();
            foreach (var block in mBlocks)
                block.RefreshLocalizedText();
        }

        /// <summary>
        /// The order is required. Common properties must be known before blocks are built, and
        /// blocks must be placed before FixSplitContainerSize reads the last Bottom. Layout is
        /// suspended so that adding and moving many rows does not relayout each time.
        /// </summary>
        private void UpdateSplit()
        {
            splitContainer1.SuspendLayout();
            DetermineCommonProperties();
            Blocks_RecycleRemoveCreate();
            FixSplitContainerSize();
            splitContainer1.ResumeLayout();
        }

        /// <summary>
        /// Stacks one block per common property starting at top 0, choosing the block type by
        /// category first and then by property type. Example: three single-row blocks 20 pixels
        /// high with a spacing of 1 get tops 0, 21 and 42. A style block's Height includes its
        /// secondary rows, so the next block starts below all of them.
        /// </summary>
        private void Blocks_RecycleRemoveCreate()
        {
            // The previous layout is kept as a separate list so ExtractForRecycle can take blocks
            // out of it; whatever remains after the loop is detached and pooled.
            var oldBlocks = mBlocks;
            mBlocks = new List<PropertyBlock>(mCommonProperties.Count);
            int top = 0;
            PropertyBlock block;
            foreach (var prop in mCommonProperties)
            {
                if (prop.Cat == PropertyCategory.UpDown)
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockUpDown), prop, top);
                    if (block == null)
                        block = new PropertyBlockUpDown(prop, this, top);
                }
                else if (prop.Cat == PropertyCategory.PointSize)
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockPointSize), prop, top);
                    if (block == null)
                        block = new PropertyBlockPointSize(prop, this, top);
                }
                else if (prop.Cat == PropertyCategory.LineWidth)
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockLineWidth), prop, top);
                    if (block == null)
                        block = new PropertyBlockLineWidth(prop, this, top);
                }
                else if (prop.PropertyType == typeof(List<ObservablePen>))
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockStyles), prop, top);
                    if (block == null)
                        block = new PropertyBlockStyles(prop, this, top);
                }
                else if (prop.PropertyType.BaseType == typeof(Enum))
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockEnumeration), prop, top);
                    if (block == null)
                        block = new PropertyBlockEnumeration(prop, this, top);
                }
                else if (prop.PropertyType == typeof(string))
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockText), prop, top);
                    if (block == null)
                        block = new PropertyBlockText(prop, this, top);
                }
                else if (prop.PropertyType == typeof(Color))
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockColor), prop, top);
                    if (block == null)
                        block = new PropertyBlockColor(prop, this, top);
                }
                else
                {
                    ExtractForRecycle(oldBlocks, out block, typeof(PropertyBlockBare), prop, top);
                    if (block == null)
                        block = new PropertyBlockBare(prop, this, top);
                }

                mBlocks.Add(block);
                // The next top comes from the block's own Height, which is only correct after
                // UpdateBlock or the constructor has finished laying out the block.
                top += block.Height + cRowSpacingY;
            }

            // Old blocks that no property claimed are removed from the split container but keep
            // their controls, so a later layout can take them from the pool.
            foreach (var oldBlock in oldBlocks)
                oldBlock.Deactivate();
            mRecycleBlocks.AddRange(oldBlocks);
        }

        /// <summary>
        /// Looks first among blocks still attached from the previous layout, which need no
        /// Activate, and then in the detached pool. Matching is by exact runtime type, and the
        /// first match found is taken. Leaves block null when neither list holds that type, and the
        /// caller then constructs a new one.
        /// </summary>
        private void ExtractForRecycle(List<PropertyBlock> oldBlocks, out PropertyBlock block, Type blockType, PropertyEntry prop, int top)
        {
            int idx = oldBlocks.FindIndex(x => x.GetType() == blockType);
            if (idx != -1)
            {
                block = oldBlocks[idx];
                oldBlocks.RemoveAt(idx);
                // Top is set before UpdateBlock. PropertyBlockStyles positions its secondary rows
                // relative to Top inside UpdateBlock, so the main row must already be in place.
                block.Top = top;
                block.UpdateBlock(prop);
                return;
            }

            idx = mRecycleBlocks.FindIndex(x => x.GetType() == blockType);
            if (idx != -1)
            {
                block = mRecycleBlocks[idx];
                mRecycleBlocks.RemoveAt(idx);
                // A pooled block is detached, so it is re-attached before it is moved. For a style
                // block this brings back only the main row; UpdateBlock rebuilds the secondary
                // rows.
                block.Activate();
                block.Top = top;
                block.UpdateBlock(prop);
                return;
            }

            block = null;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (mSuspendEvent)
                return;

            // Reading the event into a local before the null test means the test and the call see
            // the same delegate.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Two entries merge only if they have the same name and type, neither is marked unique,
        /// and they have the same category. A property whose MergablePropertyAttribute disallows
        /// merging never gets past a count of 1, so it appears only when exactly one shape is
        /// selected.
        /// </summary>
        private bool MergeableProperties(PropertyEntry p1, PropertyEntry p2)
        {
            if (p1.Prop.Name != p2.Prop.Name || p1.Prop.PropertyType != p2.Prop.PropertyType)
                return false;
            if (p1.IsUnique || p2.IsUnique)
                return false;
            if (p1.Cat != p2.Cat)
                return false;
            return true;
        }

        /// <summary>
        /// Counts, for each property name, how many selected shapes expose an entry that merges
        /// with the first one seen. Example: three shapes all exposing a mergeable Color of the
        /// same type reach a count of 3 and are kept. Width on only two of them reaches 2 and is
        /// dropped. The kept entry holds the PropertyInfo of the first shape that exposed the name,
        /// and blocks use it to read and write every shape.
        /// </summary>
        private void DetermineCommonProperties()
        {
            var frequencies = new Dictionary<string, PropertyFrequency>();
            PropertyFrequency freq;
            foreach (var obj in mSelectedObjects)
            {
                var props = obj.GetGUIProperties();
                foreach (var prop in props)
                {
                    if (frequencies.TryGetValue(prop.Name, out freq))
                    {
                        // A fresh entry is built so that its uniqueness and category can be
                        // compared. A mismatch leaves the count short, which drops the property
                        // below.
                        if (MergeableProperties(PropertyEntry.FromPropertyInfo(prop), freq.Property))
                            frequencies[prop.Name].Frequency++;
                    }
                    else
                    {
                        frequencies.Add(prop.Name, new PropertyFrequency(PropertyEntry.FromPropertyInfo(prop)));
                    }
                }
            }

            mCommonProperties.Clear();
            foreach (var pair in frequencies)
            {
                // Only names counted once per selected shape survive. With an empty selection
                // nothing was counted, so the list stays empty.
                if (pair.Value.Frequency == mSelectedObjects.Length)
                    mCommonProperties.Add(pair.Value.Property);
            }
        }

        /// <summary>
        /// Old links are always destroyed. New ones are made only for a non-empty selection,
        /// because DetermineCommonVerbs reads the first selected type.
        /// </summary>
        private void UpdateVerbsPanel()
        {
            DestroyOldVerbs();
            if (mSelectedObjects.Length != 0)
            {
                DetermineCommonVerbs();
                RefreshActiveVerbs();
                RepositionActiveVerbs();
            }
        }

        /// <summary>
        /// Lays links out left to right with a 1 pixel gap, and wraps a link to a new line when it
        /// would pass the panel's width. Example: on a 281 pixel panel with links 100 pixels wide,
        /// the second link starts at 101. The third would end at 302, so it moves to x 0 and one
        /// link height plus 1 lower. The first link always starts at the origin.
        /// </summary>
        private void RepositionActiveVerbs()
        {
            if (mActiveVerbs.Count == 0)
                return;

            mActiveVerbs[0].Location = new Point(0, 0);
            var location = new Point(mActiveVerbs[0].Right, 0);
            for (int i = 1; i < mActiveVerbs.Count; i++)
            {
                var link = mActiveVerbs[i].Link;
                location.X += 1;
                link.Location = location;
                if (link.Right > panelVerbs.Width)
                {
                    link.Left = 0;
                    link.Top += link.Height + 1;
                }
                // The next link starts from this link's right edge and row, so a wrap carries over
                // to all links after it.
                location = new Point(link.Right, link.Top);
            }
        }

        /// <summary>
        /// Asks each shared verb whether it accepts the current selection. Eligible links are
        /// attached and kept in order; the others are detached. Activate and Deactivate do nothing
        /// when the link is already in the requested state.
        /// </summary>
        private void RefreshActiveVerbs()
        {
            mActiveVerbs.Clear();
            foreach (var pair in mCommonVerbs)
            {
                if (pair.Verb.IsEligibleForCommand(mSelectedObjects))
                {
                    pair.Activate();
                    mActiveVerbs.Add(pair);
                }
                else
                {
                    pair.Deactivate();
                }
            }
        }

        /// <summary>
        /// Collects the distinct runtime types of the selection, starts from the verbs of the first
        /// type and removes every verb whose CommandClass is missing from another type's list.
        /// Example: type A offers X and Y, and type B offers Y and Z, so only Y remains. Each
        /// remaining command class is then instantiated through its parameterless constructor and
        /// cast to AVerb.
        /// </summary>
        private void DetermineCommonVerbs()
        {
            var types = new List<Type>(mSelectedObjects.Length);
            for (int i = 0, n = mSelectedObjects.Length; i < n; i++)
                types.AddUnique(mSelectedObjects[i].GetType());

            var commonVerbs = GetVerbs(types[0]);
            for (int i = 1, n = types.Count; i < n; i++)
            {
                var verbs = GetVerbs(types[i]);
                for (int j = 0; j < commonVerbs.Count; j++)
                {
                    if (verbs.IndexOf(x => x.CommandClass == commonVerbs[j].CommandClass) == -1)
                    {
                        commonVerbs.RemoveAt(j);
                        // Stepping back after RemoveAt keeps the element that moved into this slot
                        // from being skipped.
                        j--;
                    }
                }
            }

            for (int i = 0, n = commonVerbs.Count; i < n; i++)
            {
                var verb = (AVerb)Activator.CreateInstance(commonVerbs[i].CommandClass);
                mCommonVerbs.Add(new VerbLinkPair(this, verb));
            }
        }

        /// <summary>
        /// Runs the verb on the whole selection, then sends one notification with an empty name,
        /// the INotifyPropertyChanged way of saying any property may have changed. The layout is
        /// not rebuilt: the same blocks re-read their values, and the verb links stay as they are.
        /// </summary>
        private void PerformCommand(AVerb verb)
        {
            verb.PerformCommand(mSelectedObjects);
            NotifyPropertyChanged(string.Empty);
            foreach (var block in mBlocks)
                block.RefreshBlock();
        }

        private List<CommandVerbAttribute> GetVerbs(Type type)
        {
            // Inherited attributes are included, so verbs declared on a base class count for every
            // subclass.
            var attrs = Attribute.GetCustomAttributes(type, true);
            var res = new List<CommandVerbAttribute>();
            for (int i = 0, n = attrs.Length; i < n; i++)
            {
                var attr = attrs[i] as CommandVerbAttribute;
                if (attr != null)
                    res.Add(attr);
            }
            // A new list on every call, so DetermineCommonVerbs can remove entries from it.
            return res;
        }

        /// <summary>
        /// Detaches and disposes every link and empties mCommonVerbs; the pairs cannot be used
        /// afterwards.
        /// </summary>
        private void DestroyOldVerbs()
        {
            for (int i = 0, n = mCommonVerbs.Count; i < n; i++)
                mCommonVerbs[i].Destroy();
            mCommonVerbs.Clear();
        }

        /// <summary>
        /// Makes the split container as tall as the content, or as tall as its parent panel2,
        /// whichever is larger, so the auto-scrolling panel2 can scroll through long lists.
        /// Example: a last block bottom of 500 inside a parent 398 pixels high gives a height of
        /// 499. No blocks gives 398.
        /// </summary>
        private void FixSplitContainerSize()
        {
            int bottom = 0;
            if (mBlocks.Count != 0)
                bottom = mBlocks.Last().Bottom;

            var parent = splitContainer1.Parent;
            splitContainer1.Height = Math.Max(bottom - 1, parent.Height);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Recomputed after every resize, so the container keeps at least its parent's height.
            FixSplitContainerSize();
        }

        /// <summary>
        /// Owns one auto-sized LinkLabel for one verb. Showing and hiding the verb mean adding the
        /// label to, or removing it from, the owner's panelVerbs, and Active is derived from
        /// whether the label has a parent.
        /// </summary>
        private class VerbLinkPair
        {
            public AVerb Verb;
            public LinkLabel Link;
            private PropertyGridX mOwner;

            public VerbLinkPair(PropertyGridX owner, AVerb verb)
            {
                mOwner = owner;

                Verb = verb;
                Link = new LinkLabel();
                // Auto sizing makes Right follow the text width, which RepositionActiveVerbs uses
                // to flow and wrap the links.
                Link.AutoSize = true;
                Link.Text = Verb.LocalizedText;

                Link.LinkClicked += Link_LinkClicked;
            }

            public Point Location
            {
                get { return Link.Location; }
                set { Link.Location = value; }
            }

            public int Right
            {
                get { return Link.Right; }
            }

            public int Bottom
            {
                get { return Link.Bottom; }
            }

            public int Height
            {
                get { return Link.Height; }
            }

            private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
                // The click goes back to the owner, which runs the command on the current
                // selection and refreshes the blocks.
                mOwner.PerformCommand(Verb);
            }

            public void RefreshLocalizedText()
            {
                Link.Text = Verb.LocalizedText;
            }

            /// <summary>
            /// Detaches before disposing. The pair must not be used after this.
            /// </summary>
            public void Destroy()
            {
                Deactivate();
                Link.Dispose();
            }

            public void Activate()
            {
                if (!Active)
                {
                    mOwner.panelVerbs.Controls.Add(Link);
                }
            }

            public void Deactivate()
            {
                if (Active)
                {
                    mOwner.panelVerbs.Controls.Remove(Link);
                }
            }

            public bool Active { get { return Link.Parent != null; } }
        }

        /// <summary>
        /// Combo box item for one enum value. The combo box displays what ToString returns, so
        /// localization happens when the text is drawn, not when the item is built.
        /// </summary>
        private class CustomComboBoxEntry
        {
            public object Value;
            public string LocalizedTextIdent;

            public CustomComboBoxEntry(object value, string locTextIdent)
            {
                Value = value;
                LocalizedTextIdent = locTextIdent;
            }
            public CustomComboBoxEntry(object value)
            {
                Value = value;
            }

            public override string ToString()
            {
                // Without an identifier the raw value name is shown. With one, the Localizer is
                // asked for that identifier, with the value name passed as the second argument.
                return LocalizedTextIdent == null
                            ? Value.ToString()
                            : Localizer.GetLocalizedString(LocalizedTextIdent, Value.ToString());
            }
        }

        /// <summary>
        /// Describes one editable property. It holds the reflected PropertyInfo, the editor
        /// category, whether merging is forbidden, the localization identifier and, for enums, the
        /// values to list. Entries are created only through FromPropertyInfo.
        /// </summary>
        private class PropertyEntry
        {
            public PropertyInfo Prop;
            public PropertyCategory Cat;
            public bool IsUnique;
            public string LocalizedNameIdent;
            public CustomComboBoxEntry[] Enumerators;

            private PropertyEntry() { }

            public Type PropertyType
            {
                get { return Prop.PropertyType; }
            }

            /// <summary>
            /// Returns null without the attribute. With the attribute and a blank ResourceEntry, it
            /// builds declaring type name dot property name; for example, a property Width declared
            /// on type T gives "T.Width".
            /// </summary>
            private static string GetLocalizedNameIdent(PropertyInfo prop, object[] attrs)
            {
                var attr = attrs.FirstOrDefault(x => x is PropertyNameLocalizationAttribute) as PropertyNameLocalizationAttribute;
                return attr == null ? null : string.IsNullOrWhiteSpace(attr.ResourceEntry) ? prop.DeclaringType.Name + "." + prop.Name : attr.ResourceEntry;
            }

            /// <summary>
            /// Merging is allowed unless a MergablePropertyAttribute says otherwise.
            /// </summary>
            private static bool GetMergable(object[] attrs)
            {
                var attr = attrs.FirstOrDefault(x => x is MergablePropertyAttribute) as MergablePropertyAttribute;
                return attr == null ? true : attr.AllowMerge;
            }

            /// <summary>
            /// Any type code not listed here counts as numeric, which covers the integer types as
            /// well as Single, Double and Decimal.
            /// </summary>
            private static TypeCode[] nonNumerics = new[] { TypeCode.Boolean, TypeCode.Char, TypeCode.DateTime, TypeCode.DBNull, TypeCode.Empty, TypeCode.Object, TypeCode.String };

            /// <summary>
            /// Reads the property's attributes once, including inherited ones, and derives every
            /// field from them. The enum branch leaves Cat at NonSpecial. For other types, Cat is
            /// set only for numeric types that carry an editor attribute.
            /// </summary>
            public static PropertyEntry FromPropertyInfo(PropertyInfo prop)
            {
                var res = new PropertyEntry() { Prop = prop };
                var attrs = Attribute.GetCustomAttributes(prop, true);
                res.IsUnique = !GetMergable(attrs);
                // set localized text entry
                res.LocalizedNameIdent = GetLocalizedNameIdent(prop, attrs);
                if (prop.PropertyType.BaseType == typeof(Enum))
                {
                    var bevAttr = attrs.FirstOrDefault(x => x is BrowsableEnumValuesAttribute) as BrowsableEnumValuesAttribute;
                    object[] enumVals;
                    if (bevAttr == null)
                    {
                        // Without a constraint attribute, every defined value is listed in the
                        // order Enum.GetValues returns.
                        enumVals = Enum.GetValues(prop.PropertyType).Cast<object>().ToArray();
                    }
                    else if (bevAttr.Mode == BrowsableEnumValuesMode.Allow)
                    {
                        // In Allow mode the constraint array itself lists the values, in its own
                        // order.
                        enumVals = bevAttr.Constraint;
                    }
                    else
                    {
                        var values = Enum.GetValues(prop.PropertyType);
                        // In the other mode the size is the count of defined values minus the
                        // count of constrained ones. This holds only when each constrained entry
                        // appears once among the defined values. Example: 5 defined values with 2
                        // constrained leave 3 slots, and the loop stops once they are filled.
                        enumVals = new object[values.Length - bevAttr.Constraint.Length];

                        for (int i = 0, j = 0; i < values.Length && j < enumVals.Length; i++)
                        {
                            var val = values.GetValue(i);
                            // Contains compares boxed values with Equals, so a constraint entry
                            // matches only when it has the same enum type and value.
                            if (bevAttr.Constraint.Contains(val))
                                continue;

                            enumVals[j] = val;
                            j++;
                        }

                    }

                    var attr = attrs.FirstOrDefault(x => x is EnumerationLocalizationAttribute) as EnumerationLocalizationAttribute;
                    res.Enumerators = new CustomComboBoxEntry[enumVals.Length];
                    if (attr == null)
                    {
                        for (int i = 0, n = enumVals.Length; i < n; i++)
                            res.Enumerators[i] = new CustomComboBoxEntry(enumVals[i]);
                    }
                    else
                    {
                        var n = enumVals.Length;
                        // The prefix defaults to the enum type name plus a dot. Example: value A
                        // of an enum type E gets the identifier "E.A". An empty prefix yields the
                        // bare value name.
                        var prefix = attr.Prefix == null ? prop.PropertyType.Name + "." : attr.Prefix;
                        for (int i = 0; i < n; i++)
                        {
                            string suffix = enumVals[i].ToString();
                            res.Enumerators[i] = new CustomComboBoxEntry(enumVals[i], prefix + suffix);
                        }
                    }
                }
                else
                {
                    // Without the attribute, or with an editor type not listed in the switch, Cat
                    // stays NonSpecial and the property is shown as plain text.
                    var code = Type.GetTypeCode(prop.PropertyType);
                    if (IsNumeric(code))
                    {
                        var attr = attrs.FirstOrDefault(x => x is NumericValueEditorTypeAttribute) as NumericValueEditorTypeAttribute;
                        if (attr != null)
                        {
                            switch (attr.EditorType)
                            {
                                case NumericValueEditorType.UpDown: res.Cat = PropertyCategory.UpDown;
                                    break;
                                case NumericValueEditorType.PointSizeDropDown: res.Cat = PropertyCategory.PointSize;
                                    break;
                                case NumericValueEditorType.LineWidthDropDown: res.Cat = PropertyCategory.LineWidth;
                                    break;
                            }
                        }
                    }
                }

                return res;
            }

            private static bool IsNumeric(TypeCode code)
            {
                return !nonNumerics.Contains(code);
            }
        }

        /// <summary>
        /// Pairs the first-seen entry for a name with the number of shapes that matched it. The
        /// count starts at 1 for the shape that created it.
        /// </summary>
        private class PropertyFrequency
        {
            public PropertyEntry Property;
            public int Frequency = 1;

            public PropertyFrequency(PropertyEntry prop)
            {
                Property = prop;
            }
        }

        /// <summary>
        /// Base class for the editors. Each block owns a main PropertyRow, with the name in Panel1
        /// and the editor in Panel2, and the entry it edits. Subclasses load values with events
        /// suspended, and their change handlers return while suspended and otherwise write to every
        /// selected shape. UpdateBlock points a reused block at a new entry; RefreshBlock only
        /// re-reads values.
        /// </summary>
        private abstract class PropertyBlock
        {
            protected PropertyGridX Owner;
            protected PropertyRow mMainRow;
            protected PropertyEntry mProp;

            /// <summary>
            /// Kept per block, apart from the owner's mSuspendEvent. It stops the block's own
            /// editor handler from writing back a value the block has just loaded into the editor.
            /// </summary>
            bool mSuspendEvents;

            public abstract int Top { get; set; }
            public abstract int Bottom { get; }
            public abstract int Height { get; }

            public abstract void UpdateBlock(PropertyEntry prop);
            public abstract void RefreshBlock();

            public abstract void Destroy();
            public abstract void Deactivate();
            public abstract void Activate();

            protected bool EventsSuspended { get { return mSuspendEvents; } }
            protected void SuspendEvents()
            {
                mSuspendEvents = true;
            }

            protected void ResumeEvents()
            {
                mSuspendEvents = false;
            }

            public PropertyBlock(PropertyGridX owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// mProp must already be set, because RefreshLocalizedText reads it.
            /// </summary>
            protected void InitMainRow(Control editor, int top)
            {
                mMainRow = new PropertyRow(editor, top, Owner.splitContainer1);
                RefreshLocalizedText();
            }

            public virtual void RefreshLocalizedText()
            {
                // The row label comes from the Localizer for the entry's identifier, with the
                // property name passed as the second argument.
                mMainRow.RefreshName(Localizer.GetLocalizedString(mProp.LocalizedNameIdent, mProp.Prop.Name));
            }
        }

        /// <summary>
        /// NumericUpDown editor limited to -10000 to 10000. It builds its row directly and then
        /// calls UpdateBlock to pick decimal places and load the common value.
        /// </summary>
        private class PropertyBlockUpDown : PropertyBlock
        {
            NumericUpDown mEditor;

            public PropertyBlockUpDown(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                mEditor = new NumericUpDown();
                mEditor.Minimum = -10000;
                mEditor.Maximum = 10000;
                mEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;
                mEditor.TextAlign = HorizontalAlignment.Right;
                mEditor.Font = PropertyRow.Font3;
                mMainRow = new PropertyRow(mEditor, top, Owner.splitContainer1);
                RefreshLocalizedText();
                UpdateBlock(prop);

                // Subscribing after the first load means that load never reaches the handler.
                mEditor.ValueChanged += control_ValueChanged;
            }

            private void control_ValueChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                // The decimal editor value is converted to the property's own type once, and that
                // same object is assigned to every selected shape, with one notification per
                // shape.
                var val = Convert.ChangeType(mEditor.Value, mProp.PropertyType);
                foreach (var obj in Owner.mSelectedObjects)
                {
                    mProp.Prop.SetValue(obj, val, null);
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                }
            }

            /// <summary>
            /// Shows the shared value, or -1 when the selected objects differ. Setting Value throws
            /// if the number lies outside the editor's range of -10000 to 10000.
            /// </summary>
            public void UpdateEditor()
            {
                // Every value goes through Convert.ToSingle, so any numeric property type compares
                // as float. Example: values 3, 3 and 5 make the editor show -1. The loop also
                // compares the first shape with itself, which never differs.
                float v = Convert.ToSingle(mProp.Prop.GetValue(Owner.mSelectedObjects[0], null));
                float vv;
                foreach (var obj in Owner.mSelectedObjects)
                {
                    vv = Convert.ToSingle(mProp.Prop.GetValue(obj, null));
                    if (v != vv)
                    {
                        v = -1;
                        break;
                    }
                }

                SuspendEvents();
                mEditor.Value = (decimal)v;
                ResumeEvents();
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();

                // Single, Double and Decimal show two decimals and step by 0.1. Other numeric
                // types show whole numbers and step by 1.
                if (sTypeCodes_Reals.Contains(Type.GetTypeCode(mProp.PropertyType)))
                {
                    mEditor.DecimalPlaces = 2;
                    mEditor.Increment = 0.1M;
                }
                else
                {
                    mEditor.DecimalPlaces = 0;
                    mEditor.Increment = 1;
                }

                UpdateEditor();
            }

            public override void RefreshBlock()
            {
                UpdateEditor();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Drop-down editor in width mode, loaded before its row is created. The reads unbox the
        /// value straight to float, so the property's value must be a boxed float.
        /// </summary>
        private class PropertyBlockLineWidth : PropertyBlock
        {
            ComboBox_PenStyle mEditor;

            public PropertyBlockLineWidth(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                mEditor = new ComboBox_PenStyle();
                mEditor._StyleMode = ComboBox_PenStyle.StyleMode.Width;
                mEditor.PrepareForUse();
                GetPropertyCommonValue();
                mEditor.Font = PropertyRow.Font2;
                InitMainRow(mEditor, top);
                mEditor.SelectedIndexChanged += control_SelectedIndexChanged;
            }

            private void control_SelectedIndexChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                foreach (var obj in Owner.mSelectedObjects)
                {
                    // Writes SelectedPointSize, the same member the point-size block uses, to
                    // every selected shape.
                    mProp.Prop.SetValue(obj, mEditor.SelectedPointSize, null);
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                }
            }

            public void GetPropertyCommonValue()
            {
                // Shows -1 when any selected shape has a different value.
                float v = (float)mProp.Prop.GetValue(Owner.mSelectedObjects[0], null);
                float vv;
                foreach (var obj in Owner.mSelectedObjects)
                {
                    vv = (float)mProp.Prop.GetValue(obj, null);
                    if (v != vv)
                    {
                        v = -1;
                        break;
                    }
                }

                SuspendEvents();
                mEditor.SelectedPointSize = v;
                ResumeEvents();
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                GetPropertyCommonValue();
            }

            public override void RefreshBlock()
            {
                GetPropertyCommonValue();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Edits a pen list by casting every selected shape to ACurve and working on its Styles;
        /// mProp supplies only the row name and the notification name. The main PenEditor shows
        /// color, width and dash style common to all pens of all selected curves. A single selected
        /// curve whose active style count is not 1 also gets one secondary row per style, each
        /// bound to that style, and surplus rows are pooled inside the block.
        /// </summary>
        private class PropertyBlockStyles : PropertyBlock
        {
            PenEditor mMainEditor;
            List<EditorRowPair> mSecondaryRows;
            List<EditorRowPair> mRecycleRows;

            public PropertyBlockStyles(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                // Held through the whole construction, so loading the main editor and binding
                // secondary editors cannot write to the pens.
                SuspendEvents();

                mMainEditor = new PenEditor();
                UpdateMainEditor();
                mMainEditor.SelectionChanged += mMainEditor_SelectionChanged;
                InitMainRow(mMainEditor, top);
                mSecondaryRows = new List<EditorRowPair>();
                mRecycleRows = new List<EditorRowPair>();
                SetUpSecondaryRows();

                ResumeEvents();
            }

            /// <summary>
            /// Applies only the aspect that changed to every pen of every selected curve. Marker
            /// values that stand for mixed, namely Color.Empty, width -1 and dash style -1, are not
            /// written, and no notification is raised for them. Events stay suspended while pens
            /// are written, so anything raised back into this block meanwhile is ignored.
            /// </summary>
            private void mMainEditor_SelectionChanged(object sender, PenEditorSelectionChangedEventArgs e)
            {
                if (EventsSuspended)
                    return;

                SuspendEvents();

                bool wasChanged = false;
                switch (e.Property)
                {
                    case PenSpecsProperty.Color:
                        // The color is compared by ARGB value, so the mixed marker is recognised
                        // by its integer value rather than by Color equality.
                        if (mMainEditor.SelectedColor.ToArgb() != Color.Empty.ToArgb())
                        {
                            foreach (var obj in Owner.mSelectedObjects)
                            {
                                var curve = (ACurve)obj;
                                foreach (var pen in curve.Styles)
                                {
                                    pen.Color = mMainEditor.SelectedColor;
                                }
                            }

                            wasChanged = true;
                        }
                        break;
                    case PenSpecsProperty.Width:
                        if (mMainEditor.SelectedWidth != -1)
                        {
                            foreach (var obj in Owner.mSelectedObjects)
                            {
                                var curve = (ACurve)obj;
                                foreach (var pen in curve.Styles)
                                {
                                    pen.Width = mMainEditor.SelectedWidth;
                                }
                            }

                            wasChanged = true;
                        }
                        break;
                    case PenSpecsProperty.DashStyle:
                        if (mMainEditor.SelectedDashStyle != (System.Drawing.Drawing2D.DashStyle)(-1))
                        {
                            foreach (var obj in Owner.mSelectedObjects)
                            {
                                var curve = (ACurve)obj;
                                foreach (var pen in curve.Styles)
                                {
                                    pen.DashStyle = mMainEditor.SelectedDashStyle;
                                }
                            }

                            wasChanged = true;
                        }
                        break;
                }

                if (wasChanged)
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                ResumeEvents();
            }

            /// <summary>
            /// A secondary editor changed its own bound style. This block writes nothing; it
            /// recomputes the main editor's common values and raises the notification.
            /// </summary>
            private void penEd_SelectionChanged(object sender, PenEditorSelectionChangedEventArgs e)
            {
                if (EventsSuspended)
                    return;

                SuspendEvents();
                UpdateMainEditor();
                Owner.NotifyPropertyChanged(mProp.Prop.Name);
                ResumeEvents();
            }

            /// <summary>
            /// Starts from the first pen of the first curve. Each aspect is marked mixed at its
            /// first difference, and its value is replaced by the marker. Example: two curves with
            /// pens red, 1, solid and blue, 1, solid give Color.Empty, 1 and solid. A break leaves
            /// only the inner pen loop once all three aspects are mixed; later pens then skip every
            /// test.
            /// </summary>
            private void UpdateMainEditor()
            {
                var specs = new PenSpecs(((ACurve)Owner.mSelectedObjects[0]).Styles[0].Pen);
                bool colorChanged = false;
                bool widthChanged = false;
                bool dashChanged = false;
                var val = specs.Color.ToArgb();
                foreach (var obj in Owner.mSelectedObjects)
                {
                    var curve = ((ACurve)obj);
                    foreach (var pen in curve.Styles)
                    {
                        if (!colorChanged && pen.Color.ToArgb() != val)
                        {
                            colorChanged = true;
                            specs.Color = Color.Empty;
                            if (dashChanged && widthChanged)
                                break;
                        }

                        if (!dashChanged && pen.DashStyle != specs.DashStyle)
                        {
                            dashChanged = true;
                            specs.DashStyle = (System.Drawing.Drawing2D.DashStyle)(-1);
                            if (colorChanged && widthChanged)
                                break;
                        }

                        if (!widthChanged && pen.Width != specs.Width)
                        {
                            widthChanged = true;
                            specs.Width = -1;
                            if (dashChanged && colorChanged)
                                break;
                        }
                    }
                }

                mMainEditor.SelectedPenSpecs = specs;
            }

            /// <summary>
            /// Secondary rows exist only for exactly one selected curve whose active style count is
            /// not 1; otherwise every row goes to the pool. Kept rows are unbound first and rebound
            /// later by RefreshSecondaryRows. Surplus rows are pooled from the end; missing rows
            /// come from the pool's end and are then created. Example: 2 rows, 5 active styles and
            /// 1 pooled row lead to 1 reuse and 2 new rows.
            /// </summary>
            private void RecycleRemoveCreateSecondaryRows()
            {
                if (Owner.mSelectedObjects.Length != 1 || ((ACurve)Owner.mSelectedObjects[0]).NumberOfActiveStyles == 1)
                {
                    DeactivateAllSecondaryRows();
                    return;
                }

                var curve = (ACurve)Owner.mSelectedObjects[0];
                for (int i = 0, n = Math.Min(mSecondaryRows.Count, curve.NumberOfActiveStyles); i < n; i++)
                    mSecondaryRows[i].Editor.UnBind();

                if (mSecondaryRows.Count > curve.NumberOfActiveStyles)
                {
                    var count = mSecondaryRows.Count - curve.NumberOfActiveStyles;
                    var neededAmount = mRecycleRows.Count + count;
                    // Enlarges the pool's capacity once, before the loop below adds to it.
                    if (mRecycleRows.Capacity < neededAmount)
                    {
                        mRecycleRows.Capacity = neededAmount;
                    }
                    for (int i = 0, ind = mSecondaryRows.Count - 1; i < count; i++, ind--)
                    {
                        var row = mSecondaryRows[ind];
                        mSecondaryRows.RemoveAt(ind);
                        row.Row.Deactivate();
                        mRecycleRows.Add(row);
                        row.Editor.UnBind();
                    }
                }
                else if (mSecondaryRows.Count < curve.NumberOfActiveStyles)
                {
                    var count = curve.NumberOfActiveStyles - mSecondaryRows.Count;
                    if (mRecycleRows.Count != 0)
                    {
                        var recyclable = Math.Min(mRecycleRows.Count, count);
                        for (int i = 0, ind = mRecycleRows.Count - 1; i < recyclable; i++, ind--)
                        {
                            var row = mRecycleRows[ind];
                            mRecycleRows.RemoveAt(ind);
                            mSecondaryRows.Add(row);
                            row.Row.Activate(Owner.splitContainer1);
                        }
                        count -= recyclable;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        mSecondaryRows.Add(CreateSecondaryRow());
                    }
                }
            }

            /// <summary>
            /// Row i is placed at Top plus (i + 1) times the main row height plus spacing. Example:
            /// Top 100, height 20 and spacing 1 give 121, 142 and 163.
            /// </summary>
            private void RepositionSecondaryRows()
            {
                var h = mMainRow.Height + Owner.cRowSpacingY;
                var top = Top + h;
                for (int i = 0, n = mSecondaryRows.Count; i < n; i++)
                {
                    mSecondaryRows[i].Row.Top = top + i * h;
                }
            }

            /// <summary>
            /// Labels each row with the curve's segment name and binds row i to style i, so it
            /// relies on the count fixed by RecycleRemoveCreateSecondaryRows.
            /// </summary>
            private void RefreshSecondaryRows()
            {
                var curve = (ACurve)Owner.mSelectedObjects[0];
                for (int i = 0, n = mSecondaryRows.Count; i < n; i++)
                {
                    var row = mSecondaryRows[i];
                    row.Row.Name.Text = curve.GetSegmentName(i);
                    row.Editor.Bind(curve.Styles[i]);
                }
            }

            /// <summary>
            /// Detaches and unbinds every secondary row and moves all of them to the pool, leaving
            /// only the main row.
            /// </summary>
            private void DeactivateAllSecondaryRows()
            {
                foreach (var row in mSecondaryRows)
                {
                    row.Row.Deactivate();
                    row.Editor.UnBind();
                }
                mRecycleRows.AddRange(mSecondaryRows);
                mSecondaryRows.Clear();
            }

            private void SetUpSecondaryRows()
            {
                // The count is adjusted first, then the rows are rebound, then they are positioned
                // relative to the main row's current Top.
                RecycleRemoveCreateSecondaryRows();
                RefreshSecondaryRows();
                RepositionSecondaryRows();
            }

            private EditorRowPair CreateSecondaryRow()
            {
                var ed = new PenEditor();
                ed.SelectionChanged += penEd_SelectionChanged;
                // Uses the row constructor without a top; RepositionSecondaryRows sets the
                // position afterwards.
                return new EditorRowPair(new PropertyRow(ed, Owner.splitContainer1), ed);
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set
                {
                    // Moves the main row and every secondary row by the same delta, so the stack
                    // keeps its shape. Example: moving Top from 100 to 150 shifts every row by 50.
                    var delta = value - Top;
                    if (delta != 0)
                    {
                        mMainRow.Top += delta;
                        foreach (var row in mSecondaryRows)
                            row.Row.Top += delta;
                    }
                }
            }

            public override int Bottom
            {
                get
                {
                    // The bottom of the last secondary row when there is one, so Height spans the
                    // whole stack and the owner places the next block below it.
                    return mSecondaryRows.Count == 0
                        ? mMainRow.Bottom
                        : mSecondaryRows[mSecondaryRows.Count - 1].Row.Bottom;
                }
            }

            public override int Height
            {
                get { return Bottom - Top; }
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                SuspendEvents();
                UpdateMainEditor();
                SetUpSecondaryRows();
                ResumeEvents();
            }

            public override void RefreshBlock()
            {
                SuspendEvents();
                UpdateMainEditor();
                SetUpSecondaryRows();
                ResumeEvents();
            }

            /// <summary>
            /// Disposes the main row, the active secondary rows and the pooled ones.
            /// </summary>
            public override void Destroy()
            {
                mMainRow.Destroy();
                for (int i = 0; i < mSecondaryRows.Count; i++)
                {
                    mSecondaryRows[i].Row.Destroy();
                }
                for (int i = 0; i < mRecycleRows.Count; i++)
                    mRecycleRows[i].Row.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
                // Secondary rows go to the pool here. Activate restores only the main row, and the
                // secondary rows come back through the UpdateBlock call that follows reuse.
                DeactivateAllSecondaryRows();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }

            private class EditorRowPair
            {
                public PropertyRow Row;
                public PenEditor Editor;

                public EditorRowPair(PropertyRow row, PenEditor editor)
                {
                    Row = row; Editor = editor;
                }
            }
        }

        /// <summary>
        /// Combo box listing mProp.Enumerators. It selects the index of the common value, or -1,
        /// which leaves the box without a selection when shapes differ.
        /// </summary>
        private class PropertyBlockEnumeration : PropertyBlock
        {
            ResizableComboBox mEditor;

            public PropertyBlockEnumeration(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                mEditor = new ResizableComboBox();
                ReFillCombo();
                GetPropertyCommonIndex();
                InitMainRow(mEditor, top);
                mEditor.SelectedIndexChanged += control_SelectedIndexChanged;
            }

            private void control_SelectedIndexChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                foreach (var obj in Owner.mSelectedObjects)
                {
                    // Writes the selected entry's boxed enum value to every shape, with one
                    // notification per shape.
                    mProp.Prop.SetValue(obj, ((CustomComboBoxEntry)mEditor.SelectedItem).Value, null);
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                }
            }

            /// <summary>
            /// Needed on UpdateBlock because a reused block may now edit a different enum with
            /// other values.
            /// </summary>
            public void ReFillCombo()
            {
                mEditor.Items.Clear();
                mEditor.Items.AddRange(mProp.Enumerators);
            }

            /// <summary>
            /// Values are compared by their Int32 conversion. Example: with entries A = 0 and B =
            /// 1, two shapes both set to B select index 1, and a mix of A and B selects -1.
            /// </summary>
            public void GetPropertyCommonIndex()
            {
                var val = (Enum)mProp.Prop.GetValue(Owner.mSelectedObjects[0], null);
                var idx = mProp.Enumerators.IndexOf(x => System.Convert.ToInt32(x.Value) == System.Convert.ToInt32(val));
                for (int i = 0; i < Owner.mSelectedObjects.Length; i++)
                {
                    var obj = Owner.mSelectedObjects[i];
                    Enum v = (Enum)mProp.Prop.GetValue(obj, null);
                    if (!AreEqual(val, v))
                    {
                        idx = -1;
                        break;
                    }
                }

                SuspendEvents();
                mEditor.SelectedIndex = idx;
                ResumeEvents();
            }

            bool AreEqual(Enum e1, Enum e2)
            {
                return System.Convert.ToInt32(e1) == System.Convert.ToInt32(e2);
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                ReFillCombo();
                GetPropertyCommonIndex();
            }

            public override void RefreshBlock()
            {
                GetPropertyCommonIndex();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }

            public override void RefreshLocalizedText()
            {
                base.RefreshLocalizedText();
                // Setting each item through the indexer makes the combo box take its display text
                // again, so the localized names from ToString are refreshed.
                for (int i = 0; i < mEditor.Items.Count; i++)
                    mEditor.Items[i] = mEditor.Items[i];
                mEditor.Refresh();
            }
        }

        /// <summary>
        /// Drop-down editor in point-size mode. It works like the line-width block and has the same
        /// need for a boxed float value.
        /// </summary>
        private class PropertyBlockPointSize : PropertyBlock
        {
            ComboBox_PenStyle mEditor;

            public PropertyBlockPointSize(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                mEditor = new ComboBox_PenStyle();
                mEditor._StyleMode = ComboBox_PenStyle.StyleMode.PointSizes;
                mEditor.PrepareForUse();
                GetPropertyCommonValue();
                mEditor.Font = PropertyRow.Font2;
                InitMainRow(mEditor, top);
                mEditor.SelectedIndexChanged += control_SelectedIndexChanged;
            }

            private void control_SelectedIndexChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                foreach (var obj in Owner.mSelectedObjects)
                {
                    // Every selected shape gets the same size, with one notification per shape.
                    mProp.Prop.SetValue(obj, mEditor.SelectedPointSize, null);
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                }
            }

            public void GetPropertyCommonValue()
            {
                float v = (float)mProp.Prop.GetValue(Owner.mSelectedObjects[0], null);
                float vv;
                foreach (var obj in Owner.mSelectedObjects)
                {
                    vv = (float)mProp.Prop.GetValue(obj, null);
                    if (v != vv)
                    {
                        v = -1;
                        break;
                    }
                }

                SuspendEvents();
                mEditor.SelectedPointSize = v;
                ResumeEvents();
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                GetPropertyCommonValue();
            }

            public override void RefreshBlock()
            {
                GetPropertyCommonValue();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Color picker showing Color.Empty when the shapes' colors differ by ARGB value. A picked
        /// color with Color.Empty's ARGB value is not written back.
        /// </summary>
        private class PropertyBlockColor : PropertyBlock
        {
            DropDownColorPicker mEditor;

            public PropertyBlockColor(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                mEditor = new DropDownColorPicker();
                GetPropertyCommonValue();
                InitMainRow(mEditor, top);
                mEditor.SelectedColorChanged += control_ColorChanged;
            }

            private void control_ColorChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                if (mEditor.SelectedColor.ToArgb() != Color.Empty.ToArgb())
                {
                    foreach (var obj in Owner.mSelectedObjects)
                    {
                        mProp.Prop.SetValue(obj, mEditor.SelectedColor, null);
                        Owner.NotifyPropertyChanged(mProp.Prop.Name);
                    }
                }
            }

            public void GetPropertyCommonValue()
            {
                var v = (Color)mProp.Prop.GetValue(Owner.mSelectedObjects[0], null);
                int vv = v.ToArgb();
                foreach (var obj in Owner.mSelectedObjects)
                {
                    var color = (Color)mProp.Prop.GetValue(obj, null);
                    if (vv != color.ToArgb())
                    {
                        v = Color.Empty;
                        break;
                    }
                }

                SuspendEvents();
                mEditor.SelectedColor = v;
                ResumeEvents();
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                GetPropertyCommonValue();
            }

            public override void RefreshBlock()
            {
                GetPropertyCommonValue();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Text box editor whose row is created before the value is loaded, because loading writes
        /// to mMainRow.Editor.
        /// </summary>
        private class PropertyBlockText : PropertyBlock
        {
            public PropertyBlockText(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                var editor = new TextBox();
                editor.BorderStyle = System.Windows.Forms.BorderStyle.None;
                editor.Font = PropertyRow.Font1;
                InitMainRow(editor, top);
                GetPropertyCommonValue();
                editor.TextChanged += control_TextChanged;
            }

            private void control_TextChanged(object sender, EventArgs e)
            {
                if (EventsSuspended)
                    return;

                // TextChanged fires on each edit, so every keystroke writes the whole text to
                // every selected shape.
                foreach (var obj in Owner.mSelectedObjects)
                {
                    mProp.Prop.SetValue(obj, mMainRow.Editor.Text, null);
                    Owner.NotifyPropertyChanged(mProp.Prop.Name);
                }
            }

            public void GetPropertyCommonValue()
            {
                var text = mProp.Prop.GetValue(Owner.mSelectedObjects[0], null).ToString();
                string val;
                foreach (var obj in Owner.mSelectedObjects)
                {
                    val = mProp.Prop.GetValue(obj, null).ToString();
                    if (text != val)
                    {
                        // Differing values, compared as ToString text, leave the box empty.
                        text = string.Empty;
                        break;
                    }
                }

                SuspendEvents();
                mMainRow.Editor.Text = text;
                ResumeEvents();
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                GetPropertyCommonValue();
            }

            public override void RefreshBlock()
            {
                GetPropertyCommonValue();
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Shows the common value as ToString text, or an empty box when the shapes differ. No
        /// change handler is attached, so typing in the box never reaches the shapes.
        /// </summary>
        private class PropertyBlockBare : PropertyBlock
        {
            public PropertyBlockBare(PropertyEntry prop, PropertyGridX owner, int top)
                : base(owner)
            {
                mProp = prop;
                var editor = new TextBox();
                editor.BorderStyle = System.Windows.Forms.BorderStyle.None;
                editor.Font = PropertyRow.Font1;
                editor.Text = GetPropertyCommonValue(prop);
                InitMainRow(editor, top);
            }

            public string GetPropertyCommonValue(PropertyEntry prop)
            {
                var text = prop.Prop.GetValue(Owner.mSelectedObjects[0], null).ToString();
                string val;
                foreach (var obj in Owner.mSelectedObjects)
                {
                    val = prop.Prop.GetValue(obj, null).ToString();
                    if (text != val)
                    {
                        text = string.Empty;
                        break;
                    }
                }

                return text;
            }

            public override void UpdateBlock(PropertyEntry prop)
            {
                mProp = prop;
                RefreshLocalizedText();
                mMainRow.Editor.Text = GetPropertyCommonValue(prop);
            }

            public override void RefreshBlock()
            {
                mMainRow.Editor.Text = GetPropertyCommonValue(mProp);
            }

            public override int Top
            {
                get { return mMainRow.Top; }
                set { mMainRow.Top = value; }
            }

            public override int Bottom
            {
                get { return mMainRow.Bottom; }
            }

            public override int Height
            {
                get { return mMainRow.Height; }
            }

            public override void Destroy()
            {
                mMainRow.Destroy();
            }

            public override void Deactivate()
            {
                mMainRow.Deactivate();
            }

            public override void Activate()
            {
                mMainRow.Activate(Owner.splitContainer1);
            }
        }

        /// <summary>
        /// Pairs a read-only name box in Panel1 with an editor in Panel2 at the same Top. Height is
        /// the name's height, and Bottom is the lower of the two bottoms. Fonts and the tooltip are
        /// shared by all rows.
        /// </summary>
        private class PropertyRow
        {
            public TextBox Name;
            public Control Editor;
            public static Font Font1 = new Font("Segoe UI", 9.5f);
            public static Font Font2 = new Font("Segoe UI", 5f);
            public static Font Font3 = new Font("Segoe UI", 7.75f);
            /// <summary>
            /// Shows the same label as the name box, so a name cut off by a narrow Panel1 can still
            /// be read on hover.
            /// </summary>
            private static ToolTip sToolTip = new ToolTip();

            public PropertyRow(Control editor, int top, SplitContainer split)
                : this(editor, split)
            {
                // Only this constructor sets a position; the other leaves both controls at their
                // default location.
                Name.Location = new Point(0, top);
                Editor.Location = new Point(0, top);
            }

            public PropertyRow(Control editor, SplitContainer split)
            {
                Name = new TextBox();
                Name.BorderStyle = System.Windows.Forms.BorderStyle.None;
                Name.Font = Font1;
                // Sizes are taken from the panels at creation, and the anchors keep the widths
                // following later panel resizes.
                Name.Width = split.Panel1.Width;
                Name.ReadOnly = true;
                Name.BackColor = SystemColors.Window;
                Name.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                Editor = editor;
                // The editor is as tall as the name box so rows line up, and one pixel narrower
                // than Panel2.
                Editor.Size = new Size(split.Panel2.Width - 1, Name.Height);
                Editor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                // A row is attached as soon as it is built.
                Activate(split);
            }

            public void RefreshName(string label)
            {
                Name.Text = label;
                sToolTip.SetToolTip(Name, label);
            }

            public int Top
            {
                get { return Name.Top; }
                // Both controls move together, so they always share one Top.
                set { Name.Top = Editor.Top = value; }
            }

            public int Bottom
            {
                get { return Math.Max(Name.Bottom, Editor.Bottom); }
            }

            public int Height
            {
                get { return Name.Height; }
            }

            public void Destroy()
            {
                // Deactivate dereferences both parents, so it is called only for a row that is
                // still attached.
                if (Name.Parent != null)
                    Deactivate();
                Name.Dispose();
                Editor.Dispose();
            }

            public void Deactivate()
            {
                // Both controls must currently be attached.
                Name.Parent.Controls.Remove(Name);
                Editor.Parent.Controls.Remove(Editor);
            }

            public void Activate(SplitContainer split)
            {
                // Re-attaching puts each control back into the panel it came from, keeping its
                // last position.
                split.Panel1.Controls.Add(Name);
                split.Panel2.Controls.Add(Editor);
            }
        }
    }
}
