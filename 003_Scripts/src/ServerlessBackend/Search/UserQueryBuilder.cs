/*
 * Builds user searches fluently for one property type. The first criterion added is preceded by a
 * "Type" criterion equal to the full type name, matching the key ToDictionary writes. Each later
 * filter path is checked against the type, prefixed with the type name and stored.
 */
using System;
using UnityEngine;
using System.Linq.Expressions;

namespace ServerlessBackend.Search {
    public class UserQueryBuilder<TProperties> : QueryBuilderBase<TProperties> where TProperties : new() {

        public UserQueryBuilder<TProperties> AddCriterion<TFilter, TValue>(
            Expression<Func<TProperties, TFilter>> filter,
            SearchOp op, TValue value
        )
            where TFilter : TValue, new()
            where TValue : IComparable, IConvertible {

            if (criteria.Count == 0) {
                UserCriterion<TProperties, string> typeCrit = new UserCriterion<TProperties, string>();
                typeCrit.SetData("Type", SearchOp.Equals, typeof(TProperties).FullName);
                criteria.Add(typeCrit);
            }

            string epress = ConvertExpressionToString(filter);

            UserCriterion<TProperties, TValue> crit = new UserCriterion<TProperties, TValue>();
            // An unknown member, or a path that does not end on a primitive, enum or string,
            // throws here and leaves the list unchanged.
            if (!ValidValueType(epress, value, typeof(TProperties))) {
                ThrowException(epress);
            }

            epress = AddTypeToExpressionString(epress, typeof(TProperties));
            crit.SetData(epress, op, value);
            criteria.Add(crit);

            return this;
        }
    }
}
