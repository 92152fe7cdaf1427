// Plain stand-in for DevExpress.Data.Filtering (not served by any registry): criteria built from a
// lambda, written as "[Field] = value" text and read back by the grids' FilterString; no vendor
// code. Comparisons of a field with a value (= and <>), joined by And, are covered.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        /// <summary>Whether a row passes the criteria.</summary>
        public abstract bool Fit(object row);

        /// <summary>
        /// Only ==, != between a lambda parameter's member and a value, joined by &amp;&amp;, are
        /// converted here, and anything else (such as &lt;, || or a method call) throws
        /// NotSupportedException; DevExpress's FromLambda converts those as well.
        /// </summary>
        public static CriteriaOperator FromLambda<T>(Expression<Func<T, bool>> expression) => Convert(expression.Body);

        /// <summary>Reads the text that ToString writes; null or blank text gives null.</summary>
        public static CriteriaOperator Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            // Only '=' and '<>' comparisons joined by ' And ' are read here, with no Or, Not,
            // parentheses or functions as in DevExpress's parser, and an unquoted literal such as
            // 5 stays the string "5".
            var parts = text.Split(" And ").Select(BinaryOperator.Parse).ToArray();
            return parts.Skip(1).Aggregate((CriteriaOperator)parts[0], (left, right) => new GroupOperator(left, right));
        }

        private static CriteriaOperator Convert(Expression expression)
        {
            if (expression is BinaryExpression { NodeType: ExpressionType.AndAlso } and)
                return new GroupOperator(Convert(and.Left), Convert(and.Right));
            if (expression is BinaryExpression { NodeType: ExpressionType.Equal or ExpressionType.NotEqual } comparison)
            {
                var equal = comparison.NodeType == ExpressionType.Equal;
                if (Unwrap(comparison.Left) is MemberExpression { Expression: ParameterExpression } left)
                    return new BinaryOperator(left.Member.Name, Evaluate(comparison.Right), equal);
                if (Unwrap(comparison.Right) is MemberExpression { Expression: ParameterExpression } right)
                    return new BinaryOperator(right.Member.Name, Evaluate(comparison.Left), equal);
            }
            throw new NotSupportedException($"Criteria from '{expression}' are not supported.");
        }

        private static Expression Unwrap(Expression expression) =>
            expression is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression;

        private static object Evaluate(Expression expression) => Expression.Lambda(Unwrap(expression)).Compile().DynamicInvoke();
    }

    /// <summary>"[Field] = value" or "[Field] &lt;&gt; value".</summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, bool equal)
        {
            PropertyName = propertyName;
            Value = value;
            IsEqual = equal;
        }

        public string PropertyName { get; }
        public object Value { get; }
        public bool IsEqual { get; }

        public override bool Fit(object row)
        {
            var value = row == null ? null : TypeDescriptor.GetProperties(row)[PropertyName]?.GetValue(row);
            var equal = value == null || Value == null
                ? value == null && Value == null
                : string.Equals(Text(value), Text(Value), StringComparison.OrdinalIgnoreCase);
            return equal == IsEqual;
        }

        public override string ToString() => $"[{PropertyName}] {(IsEqual ? "=" : "<>")} {Literal(Value)}";

        internal static BinaryOperator Parse(string text)
        {
            text = text.Trim();
            var close = text.IndexOf(']');
            if (!text.StartsWith("[", StringComparison.Ordinal) || close < 0)
                throw new FormatException($"Criteria '{text}': '[Field] = value' expected.");
            var rest = text[(close + 1)..].TrimStart();
            var equal = !rest.StartsWith("<>", StringComparison.Ordinal);
            if (equal && !rest.StartsWith("=", StringComparison.Ordinal))
                throw new FormatException($"Criteria '{text}': '=' or '<>' expected.");
            var literal = rest[(equal ? 1 : 2)..].Trim();
            object value = literal.Equals("null", StringComparison.OrdinalIgnoreCase) ? null
                : literal.StartsWith("'", StringComparison.Ordinal) ? literal.Trim('\'').Replace("''", "'")
                : literal;
            return new BinaryOperator(text[1..close], value, equal);
        }

        private static string Text(object value) => System.Convert.ToString(value, CultureInfo.InvariantCulture);

        private static string Literal(object value) => value switch
        {
            null => "null",
            string s => "'" + s.Replace("'", "''") + "'",
            bool b => b ? "True" : "False",
            _ => Text(value)
        };
    }

    /// <summary>Both criteria.</summary>
    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(CriteriaOperator left, CriteriaOperator right)
        {
            Left = left;
            Right = right;
        }

        public CriteriaOperator Left { get; }
        public CriteriaOperator Right { get; }

        public override bool Fit(object row) => Left.Fit(row) && Right.Fit(row);

        public override string ToString() => $"{Left} And {Right}";
    }

    /// <summary>A unary operator of a filter editor's items; it filters nothing out here.</summary>
    public class UnaryOperator : CriteriaOperator
    {
        /// <summary>
        /// Unlike DevExpress's UnaryOperator, this one has no operand or operator type, and every
        /// row passes it.
        /// </summary>
        public override bool Fit(object row) => true;
    }

    /// <summary>A function call of a filter editor's items; it filters nothing out here.</summary>
    public class FunctionOperator : CriteriaOperator
    {
        public override bool Fit(object row) => true;
    }
}
