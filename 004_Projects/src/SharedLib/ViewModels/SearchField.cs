using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Field of a search filter with a value of <typeparamref name="T"/>; searches the properties its <see cref="PropertyMapAttribute"/>s name.
    /// </summary>
    [InheritedExport(typeof(ISearchField))]
    public abstract class SearchField<T> : ValidateViewModelBase<NullView>, ISearchField
    {
        protected T value;

        public abstract T Value { get; set; }

        /// <summary>
        /// Gets the string key of the field's name.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the type the value should be.
        /// </summary>
        public virtual Type ValueType => typeof(T);

        public IEnumerable<string> TargetProperties => GetType().GetCustomAttributes(typeof(PropertyMapAttribute), true).Cast<PropertyMapAttribute>().Select(map => map.PropertyName);

        public bool HasValue => value != null && !(value is string text && string.IsNullOrWhiteSpace(text));

        object ISearchField.Value
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    public static class PropertyValueExtensions
    {
        /// <summary>
        /// Gets the value of the named public property of the object, default when it has none.
        /// </summary>
        public static T GetPropertyValue<T>(this object source, string propertyName)
        {
            var value = source?.GetType().GetProperty(propertyName)?.GetValue(source);
            return value is T result ? result : default(T);
        }
    }
}
