// Stand-in for the vendor's object layer (DevExpress.Xpo): LINQ over a session's persistent objects
// (XPQuery<T>), run as LINQ to objects over the objects the session reads when the query runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.Xpo
{
    public class XPQuery<T> : IOrderedQueryable<T>
    {
        public XPQuery(Session session) : this(session, false) { }
        public XPQuery(Session session, bool inTransaction)
        {
            Session = session;
            InTransaction = inTransaction;
            Expression = Expression.Constant(this);
            Provider = new XPQueryProvider(this);
        }

        public Session Session { get; }
        public bool InTransaction { get; }
        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider { get; }

        /// <summary>The objects the query runs over, read now.</summary>
        internal IEnumerable<T> Source() =>
            Session.GetObjects(Session.GetClassInfo(typeof(T)), null, null, 0, false, false, InTransaction).Cast<T>();

        public IEnumerator<T> GetEnumerator() => Source().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Runs a query expression over XPQuery roots by putting the objects in their place.</summary>
    internal sealed class XPQueryProvider : IQueryProvider
    {
        readonly object root;
        public XPQueryProvider(object root) { this.root = root; }

        public IQueryable CreateQuery(Expression expression)
        {
            Type element = ElementTypeOf(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(XPQueryPart<>).MakeGenericType(element), this, expression);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new XPQueryPart<TElement>(this, expression);

        public object Execute(Expression expression) => Run(expression, expression.Type);

        public TResult Execute<TResult>(Expression expression) => (TResult)Run(expression, typeof(TResult));

        /// <summary>Max, Min and Average of no objects give the type's default, as the store's aggregate (NULL) does.</summary>
        object Run(Expression expression, Type resultType)
        {
            try { return Compile(expression).DynamicInvoke(); }
            catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException
                && expression is MethodCallExpression call && call.Method.DeclaringType == typeof(Queryable)
                && (call.Method.Name == "Max" || call.Method.Name == "Min" || call.Method.Name == "Average"))
            {
                return resultType.IsValueType ? Activator.CreateInstance(resultType) : null;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal IEnumerable<TElement> Run<TElement>(Expression expression) => (IEnumerable<TElement>)Run(expression, typeof(IEnumerable<TElement>));

        static Delegate Compile(Expression expression)
        {
            // The replaced roots are lists holding every object of the class, read before any part
            // of the query runs. So Where, OrderBy, Take and aggregates all run in memory after a
            // full read. The library's XPQuery instead turns the expression into criteria that its
            // data store runs.
            Expression body = new RootReplacer().Visit(expression);
            body = new NullSafeMembers().Visit(body);
            return Expression.Lambda(body).Compile();
        }

        static Type ElementTypeOf(Type seqType)
        {
            Type ienum = seqType.IsGenericType && seqType.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? seqType
                : seqType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return ienum?.GetGenericArguments()[0] ?? seqType;
        }

        /// <summary>Puts each XPQuery root's current objects (as LINQ to objects) in the expression.</summary>
        sealed class RootReplacer : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value != null && node.Value.GetType().IsGenericType && node.Value.GetType().GetGenericTypeDefinition() == typeof(XPQuery<>))
                {
                    Type element = node.Value.GetType().GetGenericArguments()[0];
                    MethodInfo source = node.Value.GetType().GetMethod("Source", BindingFlags.Instance | BindingFlags.NonPublic);
                    object items = source.Invoke(node.Value, null);
                    MethodInfo toList = typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(element);
                    object list = toList.Invoke(null, new[] { items });
                    MethodInfo asQueryable = typeof(Queryable).GetMethods().First(m => m.Name == "AsQueryable" && m.IsGenericMethod).MakeGenericMethod(element);
                    return Expression.Constant(asQueryable.Invoke(null, new[] { list }), typeof(IQueryable<>).MakeGenericType(element));
                }
                return base.VisitConstant(node);
            }
        }

        /// <summary>Member access through a null reference gives the member type's default, as a query on the store would.</summary>
        sealed class NullSafeMembers : ExpressionVisitor
        {
            protected override Expression VisitMember(MemberExpression node)
            {
                Expression inner = Visit(node.Expression);
                if (inner == null || inner.Type.IsValueType || inner is ConstantExpression || inner is ParameterExpression
                    || !typeof(IXPSimpleObject).IsAssignableFrom(inner.Type))
                    return node.Update(inner);
                Type resultType = node.Type;
                ParameterExpression temp = Expression.Variable(inner.Type);
                Expression access = node.Update(temp);
                Expression fallback = Expression.Default(resultType);
                return Expression.Block(resultType, new[] { temp },
                    Expression.Assign(temp, inner),
                    Expression.Condition(Expression.Equal(temp, Expression.Constant(null, inner.Type)), fallback, access, resultType));
            }

            /// <summary>A method called on a null value (such as ToString on a column without a value) gives the result type's default, as the store's NULL does.</summary>
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                Expression target = Visit(node.Object);
                var arguments = node.Arguments.Select(Visit).ToList();
                if (target == null || target.Type.IsValueType || target is ConstantExpression || node.Type == typeof(void))
                    return node.Update(target, arguments);
                ParameterExpression temp = Expression.Variable(target.Type);
                return Expression.Block(node.Type, new[] { temp },
                    Expression.Assign(temp, target),
                    Expression.Condition(Expression.Equal(temp, Expression.Constant(null, target.Type)), Expression.Default(node.Type), node.Update(temp, arguments), node.Type));
            }

            static readonly MethodInfo stringEquals = typeof(string).GetMethod(nameof(string.Equals), new[] { typeof(string), typeof(string), typeof(StringComparison) });

            /// <summary>Strings compare without case, as the store's SQL does.</summary>
            protected override Expression VisitBinary(BinaryExpression node)
            {
                if ((node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
                    && node.Left.Type == typeof(string) && node.Right.Type == typeof(string))
                {
                    Expression call = Expression.Call(stringEquals, Visit(node.Left), Visit(node.Right), Expression.Constant(StringComparison.OrdinalIgnoreCase));
                    return node.NodeType == ExpressionType.Equal ? call : Expression.Not(call);
                }
                return base.VisitBinary(node);
            }
        }
    }

    internal sealed class XPQueryPart<T> : IOrderedQueryable<T>
    {
        readonly XPQueryProvider provider;
        public XPQueryPart(XPQueryProvider provider, Expression expression) { this.provider = provider; Expression = expression; }
        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider => provider;
        public IEnumerator<T> GetEnumerator() => provider.Run<T>(Expression).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class XPQueryExtensions
    {
        public static IQueryable<T> Query<T>(this Session session) => new XPQuery<T>(session);
        public static IQueryable<T> QueryInTransaction<T>(this Session session) => new XPQuery<T>(session, true);
    }
}
