using System;

namespace Weltalor.CustomControls.PropertyGridX
{
    /// <summary>
    /// Names a command (an AVerb) that the property grid offers for objects of the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class CommandVerbAttribute : Attribute
    {
        public CommandVerbAttribute(Type commandClass)
        {
            CommandClass = commandClass;
        }

        public Type CommandClass { get; private set; }
    }

    /// <summary>
    /// The property's name is shown localized; without ResourceEntry the ident is
    /// "DeclaringType.Property".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyNameLocalizationAttribute : Attribute
    {
        public string ResourceEntry { get; set; }
    }

    /// <summary>
    /// The enum values are shown localized; without Prefix the ident is "EnumType.Value".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumerationLocalizationAttribute : Attribute
    {
        public string Prefix { get; set; }
    }

    public enum BrowsableEnumValuesMode
    {
        Allow,
        Deny
    }

    /// <summary>
    /// Limits the enum values that the property grid offers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BrowsableEnumValuesAttribute : Attribute
    {
        public enum ConstraintMode
        {
            IncludeOnlyThese,
            ExcludeThese
        }

        public BrowsableEnumValuesAttribute(ConstraintMode mode, params object[] values)
        {
            Mode = mode == ConstraintMode.IncludeOnlyThese ? BrowsableEnumValuesMode.Allow : BrowsableEnumValuesMode.Deny;
            Constraint = values;
        }

        public BrowsableEnumValuesMode Mode { get; private set; }

        public object[] Constraint { get; private set; }
    }

    /// <summary>
    /// Chooses the editor of a numeric property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NumericValueEditorTypeAttribute : Attribute
    {
        public NumericValueEditorTypeAttribute(NumericValueEditorType editorType)
        {
            EditorType = editorType;
        }

        public NumericValueEditorType EditorType { get; private set; }
    }
}
