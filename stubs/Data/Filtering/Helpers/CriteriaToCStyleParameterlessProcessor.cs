// Stand-in for the criteria library's C-style criteria processor (DevExpress.Data.Filtering.Helpers):
// writes a criteria as C-style text that JavaScript also reads.
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering.Helpers {
    public class CriteriaToStringVisitResult {
        public static readonly CriteriaToStringVisitResult Null = new CriteriaToStringVisitResult(null);
        public CriteriaToStringVisitResult(string result) {
            Result = result;
        }
        public string Result { get; private set; }
    }
    public class CriteriaToCStyleParameterlessProcessor {
        public CriteriaToStringVisitResult Process(CriteriaOperator operand) {
            switch (operand) {
                case BinaryOperator binary: return Visit(binary);
                case UnaryOperator unary: return Visit(unary);
                case GroupOperator group: return Visit(group);
                case InOperator inOperator: return Visit(inOperator);
                case BetweenOperator between: return Visit(between);
                case FunctionOperator function: return Visit(function);
                case OperandProperty property: return Visit(property);
                case OperandValue value: return Visit(value);
                case AggregateOperand aggregate: return Visit(aggregate);
                case JoinOperand join: return Visit(join);
                default: return CriteriaToStringVisitResult.Null;
            }
        }
        public virtual CriteriaToStringVisitResult Visit(BinaryOperator operand) {
            return new CriteriaToStringVisitResult(string.Format("({0} {1} {2})",
                Process(operand.LeftOperand).Result, GetOperatorString(operand.OperatorType), Process(operand.RightOperand).Result));
        }
        public virtual CriteriaToStringVisitResult Visit(UnaryOperator operand) {
            string value = Process(operand.Operand).Result;
            switch (operand.OperatorType) {
                case UnaryOperatorType.Minus: return new CriteriaToStringVisitResult("-" + value);
                case UnaryOperatorType.IsNull: return new CriteriaToStringVisitResult("(" + value + " == null)");
                default: return new CriteriaToStringVisitResult("!(" + value + ")");
            }
        }
        public virtual CriteriaToStringVisitResult Visit(GroupOperator operand) {
            string separator = operand.OperatorType == GroupOperatorType.And ? " && " : " || ";
            return new CriteriaToStringVisitResult("(" + string.Join(separator, operand.Operands.Select(o => Process(o).Result)) + ")");
        }
        public virtual CriteriaToStringVisitResult Visit(InOperator operand) {
            string left = Process(operand.LeftOperand).Result;
            return new CriteriaToStringVisitResult("(" + string.Join(" || ", operand.Operands.Select(o => left + " == " + Process(o).Result)) + ")");
        }
        public virtual CriteriaToStringVisitResult Visit(BetweenOperator operand) {
            string test = Process(operand.TestExpression).Result;
            return new CriteriaToStringVisitResult(string.Format("({0} >= {1} && {0} <= {2})",
                test, Process(operand.BeginExpression).Result, Process(operand.EndExpression).Result));
        }
        public virtual CriteriaToStringVisitResult Visit(FunctionOperator operand) {
            if (LikeCustomFunction.IsBinaryCompatibleLikeFunction(operand)) {
                return Process(new BinaryOperator(operand.Operands[1], operand.Operands[2], BinaryOperatorType.Like));
            }
            throw new NotSupportedException("The function " + operand.OperatorType + " has no C-style form.");
        }
        public virtual CriteriaToStringVisitResult Visit(OperandProperty operand) {
            return new CriteriaToStringVisitResult(operand.PropertyName);
        }
        public virtual CriteriaToStringVisitResult Visit(OperandValue operand) {
            return new CriteriaToStringVisitResult(ValueToString(operand.Value));
        }
        public virtual CriteriaToStringVisitResult Visit(AggregateOperand operand) {
            throw new NotSupportedException("An aggregate has no C-style form.");
        }
        public virtual CriteriaToStringVisitResult Visit(JoinOperand operand) {
            throw new NotSupportedException("A join has no C-style form.");
        }
        protected string GetOperatorString(BinaryOperatorType operatorType) {
            switch (operatorType) {
                case BinaryOperatorType.Equal: return "==";
                case BinaryOperatorType.NotEqual: return "!=";
                case BinaryOperatorType.Greater: return ">";
                case BinaryOperatorType.GreaterOrEqual: return ">=";
                case BinaryOperatorType.Less: return "<";
                case BinaryOperatorType.LessOrEqual: return "<=";
                case BinaryOperatorType.Plus: return "+";
                case BinaryOperatorType.Minus: return "-";
                case BinaryOperatorType.Multiply: return "*";
                case BinaryOperatorType.Divide: return "/";
                case BinaryOperatorType.Modulo: return "%";
                default: throw new NotSupportedException("The operator " + operatorType + " has no C-style form.");
            }
        }
        protected string ValueToString(object value) {
            switch (value) {
                case null: return "null";
                case string text: return "'" + text.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                case bool flag: return flag ? "true" : "false";
                case Enum enumValue: return Convert.ToInt64(enumValue).ToString(CultureInfo.InvariantCulture);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return ValueToString(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
