/*
 * Builds room searches fluently. The first criterion added also seeds two criteria requiring the
 * "Public" and "Private" type-name keys that Room.GetRoomInfo writes. Example: p => p.Level on a
 * class Props becomes the key "Props.Level", the same key ToDictionary produces for that field.
 */
using System;
using UnityEngine;
using System.Linq.Expressions;

namespace ServerlessBackend.Search {
    public class RoomQueryBuilder<TPublic, TPrivate> : QueryBuilderBase<TPublic> where TPublic : new() where TPrivate : new() {

        public RoomQueryBuilder<TPublic, TPrivate> AddCriterion<TFilter, TValue>(
            Expression<Func<TPublic, TFilter>> filter,
            SearchOp op, TValue value
        )
            where TFilter : TValue, new()
            where TValue : IComparable, IConvertible {

            if (criteria == null || criteria.Count == 0) {
                var typeCrit = new RoomCriterion<TPublic, TPrivate, string>();
                typeCrit.SetData("Public", SearchOp.Equals, typeof(TPublic).FullName);
                criteria.Add(typeCrit);

                typeCrit = new RoomCriterion<TPublic, TPrivate, string>();
                typeCrit.SetData("Private", SearchOp.Equals, typeof(TPrivate).FullName);
                criteria.Add(typeCrit);
            }

            string epress = ConvertExpressionToString(filter);

            RoomCriterion<TPublic, TFilter, TValue> crit = new RoomCriterion<TPublic, TFilter, TValue>();
            // The path is checked against the public type by reflection. An unknown member, or a
            // path that does not end on a primitive, enum or string, throws before anything is
            // added.
            if (!ValidValueType(epress, value, typeof(TPublic))) {
                ThrowException(epress);
            }

            epress = AddTypeToExpressionString(epress, typeof(TPublic));
            crit.SetData(epress, op, value);
            criteria.Add(crit);

            return this;
        }
    }
}
