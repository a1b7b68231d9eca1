using System.Collections.Generic;

namespace System.Linq.Expressions
{
    /// <summary>
    /// A condition on one property of the entities a server query returns.
    /// </summary>
    [Serializable]
    public class Filter
    {
        #region Constructors

        public Filter()
        {
        }

        public Filter(string propertyName, object value) : this(propertyName, value, Op.Equal)
        {
        }

        public Filter(string propertyName, object value, Op operation)
        {
            PropertyName = propertyName;
            Value = value;
            Operation = operation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a filter set without conditions: every entity passes.
        /// </summary>
        public static IEnumerable<Filter> Default => new FilterSet();

        public string PropertyName { get; set; }

        public object Value { get; set; }

        public Op Operation { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Creates a filter set holding one condition.
        /// </summary>
        public static IFilterSet CreateSingle(string propertyName, object value, Op operation)
        {
            return new FilterSet { new Filter(propertyName, value, operation) };
        }

        #endregion
    }
}
