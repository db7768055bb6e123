using System;

namespace Weltalor.Shapes
{
    /// <summary>
    /// Marks a property that HShapeAbstract writes and reads itself when it is serialized, because
    /// its backing field is not serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForceSerializationAttribute : Attribute
    {
    }
}
