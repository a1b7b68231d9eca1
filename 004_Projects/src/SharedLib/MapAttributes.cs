using System;
using System.Linq.Expressions;

namespace SharedLib
{
    /// <summary>
    /// Maps a filter view model's property to the entity property of a <see cref="Filter"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class FilterPropertyAttribute : Attribute
    {
        public FilterPropertyAttribute(string propertyName, Op operation = Op.Equals)
        {
            PropertyName = propertyName;
            Operation = operation;
        }

        public string PropertyName { get; }

        public Op Operation { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the property makes no filter.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a null value makes a filter too.
        /// </summary>
        public bool IncludeOnNullValue { get; set; }
    }

    /// <summary>
    /// Marks a property whose change refreshes the owner's data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyChangeFilterAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property whose change does not refresh the owner's data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyChangeFilterIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Names a property of the searched items that a search field searches in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PropertyMapAttribute : Attribute
    {
        public PropertyMapAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    /// <summary>
    /// Exports a property as a column: the header's string key and the column's order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExportMapAttribute : Attribute
    {
        public ExportMapAttribute(string headerKey, int order)
        {
            HeaderKey = headerKey;
            Order = order;
        }

        public string HeaderKey { get; }

        public int Order { get; }
    }
}
