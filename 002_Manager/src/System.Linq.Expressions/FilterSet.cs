using System.Collections.Generic;

namespace System.Linq.Expressions
{
    /// <summary>
    /// The conditions of a server query.
    /// </summary>
    public interface IFilterSet : IEnumerable<Filter>
    {
    }

    /// <summary>
    /// The conditions of a server query, with the related entities to load and the most results to return.
    /// </summary>
    [Serializable]
    public class FilterSet : List<Filter>, IFilterSet
    {
        #region Constructors

        public FilterSet()
        {
        }

        public FilterSet(IEnumerable<Filter> filters) : base(filters)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the names of the navigation properties to load with the entities.
        /// </summary>
        public List<string> Includes { get; } = new List<string>();

        /// <summary>
        /// Gets or sets the most results to return; all when null.
        /// </summary>
        public int? Take { get; set; }

        #endregion
    }

    /// <summary>
    /// Extensions building filter sets.
    /// </summary>
    public static class FilterSetExtensions
    {
        /// <summary>
        /// Creates a filter set of the filters returning at most <paramref name="take"/> results.
        /// </summary>
        public static FilterSet ToFilterSet(this IEnumerable<Filter> filters, int? take)
        {
            return new FilterSet(filters) { Take = take };
        }
    }
}
