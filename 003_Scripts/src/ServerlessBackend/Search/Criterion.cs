/*
 * Search criteria: each one holds a property key, a comparison operator and a value, and the query
 * builders collect them and serialize them for the server. Room and user criteria only carry this
 * data through SetData. The data criteria can also test an object locally by compiling a stored
 * expression and comparing its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

namespace ServerlessBackend.Search {
    [Serializable]
    public abstract class CriterionBase<T> {
        public string Key;
        public SearchOp Op;
        public object Value;
        public abstract bool IsMatch(T value);
    }

    /// <summary>
    /// Instances are created by RoomQueryBuilder, which passes its filter type in the TPrivate
    /// position; its new() constraint satisfies the one declared here.
    /// </summary>
    [Serializable]
    public class RoomCriterion<TPublic, TPrivate, TValue> : CriterionBase<TPublic> where TPublic : new() where TPrivate : new() {
        internal void SetData(string key, SearchOp op, TValue value) {
            this.Key = key;
            this.Op = op;
            this.Value = value;
        }

        public override bool IsMatch(TPublic value) {
            throw new NotImplementedException();
        }
    }

    [Serializable]
    public class UserCriterion<TProperties, TValue> : CriterionBase<TProperties> {
        internal void SetData(string key, SearchOp op, TValue value) {
            this.Key = key;
            this.Op = op;
            this.Value = value;
        }

        public override bool IsMatch(TProperties value) {
            throw new NotImplementedException();
        }
    }

    [Serializable]
    public class DataCriterion<TClass, TProperty, TValue> : CriterionBase<TClass> where TProperty : TValue where TValue : IComparable, IConvertible {
        private Expression<Func<TClass, TProperty>> filter;

        internal void SetData(Expression<Func<TClass, TProperty>> filter, string key, SearchOp op, TValue value) {
            this.Key = key;
            this.Op = op;
            this.Value = value;
            this.filter = filter;
        }

        /// <summary>
        /// The stored expression is compiled and run against the object, and the result is compared
        /// with Value using the default comparer. Example: Op GreaterThan, Value 5, property 7
        /// gives compare greater than 0, so the result is true.
        /// </summary>
        public override bool IsMatch(TClass value) {
            TProperty retVal = filter.Compile().Invoke(value);

            // Value was stored from a TValue in SetData, so this cast restores its type. TProperty
            // converts implicitly because of the TProperty : TValue constraint.
            int compare = Comparer<TValue>.Default.Compare(retVal, (TValue)Value);
            switch (Op) {
                case SearchOp.Equals:
                    return compare == 0;
                case SearchOp.NotEqual:
                    return compare != 0;
                case SearchOp.GreaterThan:
                    return compare > 0;
                case SearchOp.GreaterOrEqual:
                    return compare >= 0;
                case SearchOp.LessThan:
                    return compare < 0;
                case SearchOp.LessOrEqual:
                    return compare <= 0;
                default:
                    throw new NotImplementedException("Search operation compare function not implemented");
            }
        }
    }

    [Serializable]
    public class DataCollectionCriterion<TClass, TProperty, TValue> : CriterionBase<TClass> where TProperty : TValue where TValue : IComparable, IConvertible {
        private Expression<Func<TClass, TProperty>> filter;

        internal void SetData(Expression<Func<TClass, TProperty>> filter, string key, SearchOp op, IEnumerable<TValue> values) {
            this.Key = key;
            this.Op = op;
            this.Value = values;
            this.filter = filter;
        }

        public override bool IsMatch(TClass value) {
            TProperty retVal = filter.Compile().Invoke(value);

            // SetData stores the whole collection in Value; In and NotIn test membership with
            // Enumerable.Contains.
            var values = (IEnumerable<TValue>)Value;
            switch (Op) {
                case SearchOp.In:
                    return values.Contains(retVal);
                case SearchOp.NotIn:
                    return !values.Contains(retVal);
                default:
                    throw new NotImplementedException("Search operation compare function not implemented");
            }
        }
    }
}
