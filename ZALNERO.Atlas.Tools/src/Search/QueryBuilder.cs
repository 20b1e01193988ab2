/*
 * Builds the LINQ filters and orders of a search, which the data-service client sends as $filter
 * and $orderby. Texts compare without regard to case: a free value is looked for inside each
 * default text field, a field value matches the field's beginning (=) or bounds it (>=, <=).
 * Number and yes/no fields compare as numbers and yes/no.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ZALNERO.Atlas.Tools.Search
{
    public static class QueryBuilder
    {
        private static readonly MethodInfo ToLower = typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes);
        private static readonly MethodInfo Contains = typeof(string).GetMethod(nameof(string.Contains), new[] { typeof(string) });
        private static readonly MethodInfo StartsWith = typeof(string).GetMethod(nameof(string.StartsWith), new[] { typeof(string) });
        private static readonly MethodInfo Compare = typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) });

        /// <summary>Maps a field name as typed to the property's name; unknown names pass through.</summary>
        public static Func<string, string> FieldStrings { get; set; }

        /// <summary>
        /// Adds the criteria to the query: each free value must be found in one of the default
        /// fields, each field criterion must hold. Fields that T does not have are left out.
        /// </summary>
        public static IQueryable<T> Where<T>(IQueryable<T> query, List<Criteria> criteriaList, string[] defaultSearchFields)
        {
            var item = Expression.Parameter(typeof(T), "x");
            Expression filter = null;
            for (var i = 0; i < criteriaList.Count; i++)
            {
                Expression condition;
                if (criteriaList[i].IsValue)
                {
                    var value = criteriaList[i].Text;
                    condition = defaultSearchFields.Select(f => Property(item, f))
                        .Where(p => p != null)
                        .Select(p => Condition(p, "~", value))
                        .Where(c => c != null)
                        .Aggregate((Expression)Expression.Constant(false), Expression.OrElse);
                }
                else
                {
                    var property = Property(item, criteriaList[i].Text);
                    condition = property == null ? null : Condition(property, criteriaList[i].Operation, criteriaList[i + 1].Text);
                    i++;
                    if (condition == null)
                    {
                        continue;
                    }
                }

                filter = filter == null ? condition : Expression.AndAlso(filter, condition);
            }

            return filter == null ? query : query.Where(Expression.Lambda<Func<T, bool>>(filter, item));
        }

        public static IQueryable<T> OrderBy<T>(IQueryable<T> query, string property) => Order(query, property, nameof(Queryable.OrderBy));

        public static IQueryable<T> OrderByDescending<T>(IQueryable<T> query, string property) => Order(query, property, nameof(Queryable.OrderByDescending));

        public static IQueryable<T> ThenBy<T>(IQueryable<T> query, string property) => Order(query, property, nameof(Queryable.ThenBy));

        public static IQueryable<T> ThenByDescending<T>(IQueryable<T> query, string property) => Order(query, property, nameof(Queryable.ThenByDescending));

        private static IQueryable<T> Order<T>(IQueryable<T> query, string property, string method)
        {
            var item = Expression.Parameter(typeof(T), "x");
            var member = Property(item, property) ?? throw new ArgumentException("No property " + property + " on " + typeof(T).Name);
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), member.Type }, query.Expression, Expression.Quote(Expression.Lambda(member, item)));
            return query.Provider.CreateQuery<T>(call);
        }

        private static MemberExpression Property(Expression item, string name)
        {
            var propertyName = FieldStrings == null ? name : FieldStrings(name);
            var property = item.Type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property == null ? null : Expression.Property(item, property);
        }

        /// <summary>
        /// The test of a property against a typed value: "~" contains, "=" begins with (texts) or
        /// equals, "&gt;=" and "&lt;=" bound it. A value that does not fit the property's type gives null.
        /// </summary>
        private static Expression Condition(MemberExpression property, string operation, string value)
        {
            if (property.Type == typeof(string))
            {
                var text = Expression.Constant(value.ToLower(CultureInfo.InvariantCulture));
                var lower = Expression.Call(property, ToLower);
                var notNull = Expression.NotEqual(property, Expression.Constant(null, typeof(string)));
                switch (operation)
                {
                    case "~":
                        return Expression.AndAlso(notNull, Expression.Call(lower, Contains, text));
                    case "=":
                        return Expression.AndAlso(notNull, Expression.Call(lower, StartsWith, text));
                    default:
                        var comparison = Expression.Call(Compare, lower, text);
                        return Expression.AndAlso(notNull, operation == ">=" ? Expression.GreaterThanOrEqual(comparison, Expression.Constant(0)) : Expression.LessThanOrEqual(comparison, Expression.Constant(0)));
                }
            }

            var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
            object typed;
            try
            {
                typed = type == typeof(bool) ? bool.Parse(value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return null;
            }

            var constant = Expression.Constant(typed, property.Type);
            switch (operation)
            {
                case ">=":
                    return Expression.GreaterThanOrEqual(property, constant);
                case "<=":
                    return Expression.LessThanOrEqual(property, constant);
                default:
                    return Expression.Equal(property, constant);
            }
        }
    }
}
