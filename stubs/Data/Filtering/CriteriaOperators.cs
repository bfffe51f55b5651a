// Stand-in for the criteria library's operator tree (DevExpress.Data.Filtering): the operators that
// CriteriaOperator.TryParse builds and the criteria processors visit, and the custom function registry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering {
    public abstract class CriteriaOperator {
        private static readonly ConcurrentDictionary<string, ICustomFunctionOperator> customFunctions =
            new ConcurrentDictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

        public static CriteriaOperator TryParse(string criteria) {
            if (string.IsNullOrWhiteSpace(criteria)) {
                return null;
            }
            try {
                return new CriteriaParser(criteria).Parse();
            }
            catch (FormatException) {
                return null;
            }
        }
        public static void RegisterCustomFunction(ICustomFunctionOperator customFunction) {
            customFunctions[customFunction.Name] = customFunction;
        }
        public static ICustomFunctionOperator GetCustomFunction(string functionName) {
            ICustomFunctionOperator customFunction;
            return customFunctions.TryGetValue(functionName, out customFunction) ? customFunction : null;
        }
    }
    /// <summary>
    /// Has only Name and Evaluate here. The library's interface also declares ResultType, which
    /// reports the function's result type from its operand types.
    /// </summary>
    public interface ICustomFunctionOperator {
        string Name { get; }
        object Evaluate(params object[] operands);
    }
    public class OperandProperty : CriteriaOperator {
        public OperandProperty(string propertyName) {
            PropertyName = propertyName;
        }
        public string PropertyName { get; private set; }
    }
    public class OperandValue : CriteriaOperator {
        public OperandValue(object value) {
            Value = value;
        }
        public object Value { get; set; }
    }
    public class ConstantValue : OperandValue {
        public ConstantValue(object value) : base(value) { }
    }
    public class OperandParameter : OperandValue {
        public OperandParameter() : base(null) { }
    }
    /// <summary>
    /// Lacks the BitwiseAnd, BitwiseOr and BitwiseXor members that the library's BinaryOperatorType
    /// has.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like, Plus, Minus, Multiply, Divide, Modulo }
    public class BinaryOperator : CriteriaOperator {
        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType operatorType) {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
            OperatorType = operatorType;
        }
        public CriteriaOperator LeftOperand { get; private set; }
        public CriteriaOperator RightOperand { get; private set; }
        public BinaryOperatorType OperatorType { get; private set; }
    }
    /// <summary>
    /// Lacks the library's BitwiseNot and Plus members.
    /// </summary>
    public enum UnaryOperatorType { Not, IsNull, Minus }
    public class UnaryOperator : CriteriaOperator {
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand) {
            OperatorType = operatorType;
            Operand = operand;
        }
        public UnaryOperatorType OperatorType { get; private set; }
        public CriteriaOperator Operand { get; private set; }
    }
    public enum GroupOperatorType { And, Or }
    public class GroupOperator : CriteriaOperator {
        public GroupOperator(GroupOperatorType operatorType, params CriteriaOperator[] operands) {
            OperatorType = operatorType;
            Operands = new List<CriteriaOperator>(operands);
        }
        public GroupOperatorType OperatorType { get; private set; }
        public List<CriteriaOperator> Operands { get; private set; }
    }
    public class InOperator : CriteriaOperator {
        public InOperator(CriteriaOperator leftOperand, List<CriteriaOperator> operands) {
            LeftOperand = leftOperand;
            Operands = operands;
        }
        public CriteriaOperator LeftOperand { get; private set; }
        public List<CriteriaOperator> Operands { get; private set; }
    }
    public class BetweenOperator : CriteriaOperator {
        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression) {
            TestExpression = testExpression;
            BeginExpression = beginExpression;
            EndExpression = endExpression;
        }
        public CriteriaOperator TestExpression { get; private set; }
        public CriteriaOperator BeginExpression { get; private set; }
        public CriteriaOperator EndExpression { get; private set; }
    }
    public enum FunctionOperatorType {
        Custom, CustomNonDeterministic, Iif, IsNull, IsNullOrEmpty,
        Trim, Len, Substring, Upper, Lower, Concat, ToStr, Replace, Reverse, Insert, CharIndex, Remove,
        PadLeft, PadRight, StartsWith, EndsWith, Contains, ToInt, ToLong, ToFloat, ToDouble, ToDecimal,
        LocalDateTimeThisYear, LocalDateTimeThisMonth, LocalDateTimeLastWeek, LocalDateTimeThisWeek,
        LocalDateTimeYesterday, LocalDateTimeToday, LocalDateTimeNow, LocalDateTimeTomorrow,
        LocalDateTimeDayAfterTomorrow, LocalDateTimeNextWeek, LocalDateTimeTwoWeeksAway, LocalDateTimeNextMonth,
        LocalDateTimeNextYear, LocalDateTimeTwoMonthsAway, LocalDateTimeTwoYearsAway, LocalDateTimeLastMonth,
        LocalDateTimeLastYear, LocalDateTimeYearBeforeToday,
        IsOutlookIntervalBeyondThisYear, IsOutlookIntervalLaterThisYear, IsOutlookIntervalLaterThisMonth,
        IsOutlookIntervalNextWeek, IsOutlookIntervalLaterThisWeek, IsOutlookIntervalTomorrow, IsOutlookIntervalToday,
        IsOutlookIntervalYesterday, IsOutlookIntervalEarlierThisWeek, IsOutlookIntervalLastWeek,
        IsOutlookIntervalEarlierThisMonth, IsOutlookIntervalEarlierThisYear, IsOutlookIntervalPriorThisYear,
        IsThisWeek, IsThisMonth, IsThisYear, IsNextMonth, IsNextYear, IsLastMonth, IsLastYear, IsYearToDate, IsSameDay,
        IsJanuary, IsFebruary, IsMarch, IsApril, IsMay, IsJune, IsJuly, IsAugust, IsSeptember, IsOctober, IsNovember, IsDecember,
        DateDiffTick, DateDiffSecond, DateDiffMilliSecond, DateDiffMinute, DateDiffHour, DateDiffDay, DateDiffMonth, DateDiffYear,
        GetDate, GetMilliSecond, GetSecond, GetMinute, GetHour, GetDay, GetMonth, GetYear, GetDayOfWeek, GetDayOfYear, GetTimeOfDay,
        Now, Today, AddTimeSpan, AddTicks, AddMilliSeconds, AddSeconds, AddMinutes, AddHours, AddDays, AddMonths, AddYears
    }
    public class FunctionOperator : CriteriaOperator {
        public FunctionOperator(FunctionOperatorType operatorType, params CriteriaOperator[] operands) {
            OperatorType = operatorType;
            Operands = new List<CriteriaOperator>(operands);
        }
        public FunctionOperatorType OperatorType { get; private set; }
        public List<CriteriaOperator> Operands { get; private set; }
    }
    /// <summary>
    /// Both have empty bodies here, so an aggregate or a join keeps none of its collection,
    /// condition or aggregated expression. The library's classes carry them.
    /// </summary>
    public class AggregateOperand : CriteriaOperator { }
    public class JoinOperand : CriteriaOperator { }
    public static class LikeCustomFunction {
        public static bool IsBinaryCompatibleLikeFunction(FunctionOperator function) {
            OperandValue name = function.Operands.Count == 3 ? function.Operands[0] as OperandValue : null;
            return function.OperatorType == FunctionOperatorType.Custom && name != null
                && string.Equals(name.Value as string, "Like", StringComparison.OrdinalIgnoreCase);
        }
    }
}
