namespace System.Linq.Expressions
{
    /// <summary>
    /// How a <see cref="Filter"/> compares a property with its value.
    /// </summary>
    public enum Op
    {
        Equal,
        Equals = Equal,
        EqualTo = Equal,
        Eq = Equal,
        NotEquals,
        GreaterOrEqual,
        GreaterThanOrEqualTo = GreaterOrEqual,
        LessOrEqual,
        LessThanOrEqualTo = LessOrEqual,
    }
}
