using ServerlessBackend.Data;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ServerlessBackend.Search
{
    /// <summary>
    /// Query builder used to query the database
    /// </summary>
    /// <typeparam name="TProperties"> Type of class we want to search</typeparam>
    public class DataQueryBuilder<TProperties> : QueryBuilderBase<TProperties> where TProperties : DataBase, new()
    {
        /// <summary>
        /// SortingFilter and SortingExpression are set together. A non-null SortingExpression means
        /// sorting was already added.
        /// </summary>
        internal string SortingFilter;
        private object SortingExpression;

        /// <summary>Create a new instance of a DataBase query</summary>
        internal DataQueryBuilder() { }
        
        /// <summary>
        /// Used to add a query filtering criteria
        /// </summary>
        /// <typeparam name="TFilter">The type of the field being referenced by the expression</typeparam>
        /// <typeparam name="TValue">The type of the value</typeparam>
        /// <param name="filter">A lambda expression (<paramref name="_"/>) representing the search criteria. E.g: _ => _.MyClassA.MyClassB.Property
        /// is used to search by the inner class property "Property" of class "MyClassB", which is inside class "MyClassA",</param>
        /// <param name="value">The value</param>
        /// <param name="op">The search operator</param>
        /// <returns></returns>
        public DataQueryBuilder<TProperties> AddCriterion<TFilter, TValue>(Expression<Func<TProperties, TFilter>> filter, SearchOp op, TValue value)
            where TFilter : TValue
            where TValue : IComparable, IConvertible
        {
            // TFilter : TValue ties the value to the field type, e.g. an int field takes an int
            // value. The criterion is built first so its Key can name the field in the exception.
            // It joins criteria only when the value type fits the field.
            var key = this.ConvertExpressionToString(filter);
            var crit = new DataCriterion<TProperties, TFilter, TValue>();
            crit.SetData(filter, key, op, value);

            if (!ValidValueType(key, value, typeof(TProperties)))
                ThrowException(crit.Key);

            criteria.Add(crit);

            return this;
        }

        /// <summary>
        /// Used to add a query filtering criteria of the type 'in'
        /// </summary>
        /// <typeparam name="TFilter">The type of the field being referenced by the expression</typeparam>
        /// <typeparam name="TValue">The type of the value</typeparam>
        /// <param name="filter">A lambda expression (<paramref name="_"/>) representing the search criteria. E.g: _ => _.MyClassA.MyClassB.Property
        /// is used to search by the inner class property "Property" of class "MyClassB", which is inside class "MyClassA",</param>
        /// <param name="value">The values as an IEnumerable list</param>
        /// <returns></returns>
        public DataQueryBuilder<TProperties> AddCriterionIn<TFilter, TValue>(Expression<Func<TProperties, TFilter>> filter, IEnumerable<TValue> values)
            where TFilter : TValue
            where TValue : IComparable, IConvertible
        {
            var key = this.ConvertExpressionToString(filter);
            var crit = new DataCollectionCriterion<TProperties, TFilter, TValue>();
            // The whole collection is checked against the field type, as in AddCriterion.
            crit.SetData(filter, key, SearchOp.In, values);

            if (!ValidValueType(key, values, typeof(TProperties)))
                ThrowException(crit.Key);

            criteria.Add(crit);

            return this;
        }

        /// <summary>
        /// Used to add a query filtering criteria of the type 'not in'
        /// </summary>
        /// <typeparam name="TFilter">The type of the field being referenced by the expression</typeparam>
        /// <typeparam name="TValue">The type of the value</typeparam>
        /// <param name="filter">A lambda expression (<paramref name="_"/>) representing the search criteria. E.g: _ => _.MyClassA.MyClassB.Property
        /// is used to search by the inner class property "Property" of class "MyClassB", which is inside class "MyClassA",</param>
        /// <param name="value">The values as an IEnumerable list</param>
        /// <returns></returns>
        public DataQueryBuilder<TProperties> AddCriterionNotIn<TFilter, TValue>(Expression<Func<TProperties, TFilter>> filter, IEnumerable<TValue> values)
           where TFilter : TValue
           where TValue : IComparable, IConvertible
        {
            var key = this.ConvertExpressionToString(filter);
            var crit = new DataCollectionCriterion<TProperties, TFilter, TValue>();
            // Same checks as AddCriterionIn, only with NotIn as the operator.
            crit.SetData(filter, key, SearchOp.NotIn, values);

            if (!ValidValueType(key, values, typeof(TProperties)))
                ThrowException(crit.Key);

            criteria.Add(crit);

            return this;
        }

        internal SortOrder SortOrder { get; private set; }

        internal Expression<Func<TProperties, object>> GetSortingExpression()
        {
            // Null means no sorting was added.
            if (SortingExpression == null)
                return null;
            else
                return SortingExpression as Expression<Func<TProperties, object>>;
        }

        /// <summary>
        /// Adds a sorting option to the query builder. Only one is allowed per builder.
        /// </summary>
        /// <typeparam name="TFilter">The type of the field being referenced by the expression.</typeparam>
        /// <param name="filter">A lambda expression (<paramref name="_"/>) representing the sorting criteria. E.g: _ => _.MyClassA.MyClassB.Property
        /// is used to sort by the inner class property "Property" of class "MyClassB", which is inside class "MyClassA".</param>
        /// <param name="sortOrder">The sorting direction (ascending or descending).</param>
        /// <returns></returns>
        public DataQueryBuilder<TProperties> AddSorting<TFilter>(Expression<Func<TProperties, TFilter>> filter, SortOrder sortOrder)
        {
            // A second call throws even for the same field, and it changes nothing before
            // throwing.
            if (SortingExpression != null)
                throw new Exception("Sorting already added");

            SortingFilter = this.ConvertExpressionToString(filter);
            // The body is converted to object so every field type fits one expression type. An int
            // field, for example, becomes a boxed object.
            SortingExpression = Expression.Lambda<Func<TProperties, object>>(Expression.Convert(filter.Body, typeof(object)), filter.Parameters);

            SortOrder = sortOrder;

            return this;
        }

        /// <summary>
        /// Null until AddPagination is called. A later call replaces the earlier value.
        /// </summary>
        internal Pagination Pagination { get; private set; }

        /// <summary>
        /// Adds a pagination argument to the query builder. Only one is allowed per builder.
        /// </summary>
        /// <param name="pagination">The pagination object. The Page index and the number of Results Per Page.</param>
        /// <returns></returns>
        public DataQueryBuilder<TProperties> AddPagination(Pagination pagination)
        {
            Pagination = pagination;
            return this;
        }

    }

    /// <summary>
    /// Pagination object used in query builders
    /// Used to control the returned results by a query.
    /// </summary>
    public class Pagination
    {
        /// <summary>
        /// Page number. Starts at 0.
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// Results per pages to be returned.
        /// </summary>
        public int PerPage { get; set; }

        /// <summary>Create a new instance of a Pagination object.</summary>
        /// <param name="page">Page number. Starts at 0.</param>
        /// <param name="perPage">Results per pages to be returned.</param>
        public Pagination(int page, int perPage)
        {
            // After these checks every Pagination has Page at least 0 and PerPage at least 1. No
            // upper bound is checked.
            if (page < 0)
                throw new Exception("Pagination error: page is less than 0");

            if (perPage < 1)
                throw new Exception("Pagination error: results per page is less than 1");

            Page = page;
            PerPage = perPage;
        }
    }
}
