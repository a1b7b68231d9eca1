using System;
using System.Linq.Expressions;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Gives property names of <typeparamref name="T"/> from expressions, to compare them with changed property names.
    /// </summary>
    public sealed class PropertyComparer<T>
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static PropertyComparer<T> Instance { get; } = new PropertyComparer<T>();

        private PropertyComparer()
        {
        }

        /// <summary>
        /// Returns the name of the property the expression reads.
        /// </summary>
        public string GetPropertyName<TProperty>(Expression<Func<T, TProperty>> property)
        {
            return ViewModel.GetMemberName(property);
        }
    }
}
