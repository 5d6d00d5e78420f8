/*
 * Names comparison operators for search conditions: equality, ordering and set membership.
 */
using System;

namespace ServerlessBackend.Search
{
    [Serializable]
    public enum SearchOp {
        Equals,
        NotEqual,
        GreaterThan,
        GreaterOrEqual,
        LessThan,
        LessOrEqual,
        In,
        NotIn
    }
}
