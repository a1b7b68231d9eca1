using System.Collections.Generic;

namespace System.Linq.Expressions
{
    /// <summary>
    /// The conditions of a server query.
    /// </summary>
    public interface IFilterSet : IEnumerable<Filter>
    {
        List<string> Includes { get; }

        int? Take { get; set; }

        int? Skip { get; set; }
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

        /// <summary>
        /// Gets or sets the number of results to skip.
        /// </summary>
        public int? Skip { get; set; }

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

        /// <summary>
        /// Creates the condition that an item of <typeparamref name="T"/> passes every filter.
        /// </summary>
        public static Expression<Func<T, bool>> GetExpression<T>(this IEnumerable<Filter> filters)
        {
            var item = Expression.Parameter(typeof(T));
            Expression body = Expression.Constant(true);
            foreach (var filter in filters)
            {
                var property = Expression.Property(item, filter.PropertyName);
                var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                var value = Expression.Constant(filter.Value == null ? null : type.IsEnum ? Enum.ToObject(type, filter.Value) : Convert.ChangeType(filter.Value, type), property.Type);
                switch (filter.Operation)
                {
                    case Op.NotEquals:
                        body = Expression.AndAlso(body, Expression.NotEqual(property, value));
                        break;
                    case Op.GreaterOrEqual:
                        body = Expression.AndAlso(body, Expression.GreaterThanOrEqual(property, value));
                        break;
                    case Op.LessOrEqual:
                        body = Expression.AndAlso(body, Expression.LessThanOrEqual(property, value));
                        break;
                    default:
                        body = Expression.AndAlso(body, Expression.Equal(property, value));
                        break;
                }
            }

            return Expression.Lambda<Func<T, bool>>(body, item);
        }
    }
}
