// Stand-in for the criteria library's evaluation helpers (DevExpress.Data.Filtering.Helpers): the local
// dates of the LocalDateTime functions, and the date-interval functions expanded into plain criteria.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.Data.Filtering.Helpers {
    public static class EvalHelpers {
        private static readonly Dictionary<FunctionOperatorType, FunctionOperatorType?[]> intervals = new Dictionary<FunctionOperatorType, FunctionOperatorType?[]> {
            { FunctionOperatorType.IsOutlookIntervalBeyondThisYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeNextYear, null } },
            { FunctionOperatorType.IsOutlookIntervalLaterThisYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeNextMonth, FunctionOperatorType.LocalDateTimeNextYear } },
            { FunctionOperatorType.IsOutlookIntervalLaterThisMonth, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeTwoWeeksAway, FunctionOperatorType.LocalDateTimeNextMonth } },
            { FunctionOperatorType.IsOutlookIntervalNextWeek, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeNextWeek, FunctionOperatorType.LocalDateTimeTwoWeeksAway } },
            { FunctionOperatorType.IsOutlookIntervalLaterThisWeek, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeDayAfterTomorrow, FunctionOperatorType.LocalDateTimeNextWeek } },
            { FunctionOperatorType.IsOutlookIntervalTomorrow, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeTomorrow, FunctionOperatorType.LocalDateTimeDayAfterTomorrow } },
            { FunctionOperatorType.IsOutlookIntervalToday, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeToday, FunctionOperatorType.LocalDateTimeTomorrow } },
            { FunctionOperatorType.IsOutlookIntervalYesterday, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeYesterday, FunctionOperatorType.LocalDateTimeToday } },
            { FunctionOperatorType.IsOutlookIntervalEarlierThisWeek, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisWeek, FunctionOperatorType.LocalDateTimeYesterday } },
            { FunctionOperatorType.IsOutlookIntervalLastWeek, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeLastWeek, FunctionOperatorType.LocalDateTimeThisWeek } },
            { FunctionOperatorType.IsOutlookIntervalEarlierThisMonth, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisMonth, FunctionOperatorType.LocalDateTimeLastWeek } },
            { FunctionOperatorType.IsOutlookIntervalEarlierThisYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisYear, FunctionOperatorType.LocalDateTimeThisMonth } },
            { FunctionOperatorType.IsOutlookIntervalPriorThisYear, new FunctionOperatorType?[] { null, FunctionOperatorType.LocalDateTimeThisYear } },
            { FunctionOperatorType.IsThisWeek, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisWeek, FunctionOperatorType.LocalDateTimeNextWeek } },
            { FunctionOperatorType.IsThisMonth, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisMonth, FunctionOperatorType.LocalDateTimeNextMonth } },
            { FunctionOperatorType.IsThisYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisYear, FunctionOperatorType.LocalDateTimeNextYear } },
            { FunctionOperatorType.IsNextMonth, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeNextMonth, FunctionOperatorType.LocalDateTimeTwoMonthsAway } },
            { FunctionOperatorType.IsNextYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeNextYear, FunctionOperatorType.LocalDateTimeTwoYearsAway } },
            { FunctionOperatorType.IsLastMonth, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeLastMonth, FunctionOperatorType.LocalDateTimeThisMonth } },
            { FunctionOperatorType.IsLastYear, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeLastYear, FunctionOperatorType.LocalDateTimeThisYear } },
            { FunctionOperatorType.IsYearToDate, new FunctionOperatorType?[] { FunctionOperatorType.LocalDateTimeThisYear, FunctionOperatorType.LocalDateTimeTomorrow } },
        };

        public static OperandValue EvaluateLocalDateTime(FunctionOperatorType operatorType) {
            DateTime today = DateTime.Today;
            DateTime thisWeek = today.AddDays(-(((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
            DateTime thisMonth = new DateTime(today.Year, today.Month, 1);
            DateTime thisYear = new DateTime(today.Year, 1, 1);
            switch (operatorType) {
                case FunctionOperatorType.LocalDateTimeNow: return new ConstantValue(DateTime.Now);
                case FunctionOperatorType.LocalDateTimeToday: return new ConstantValue(today);
                case FunctionOperatorType.LocalDateTimeYesterday: return new ConstantValue(today.AddDays(-1));
                case FunctionOperatorType.LocalDateTimeTomorrow: return new ConstantValue(today.AddDays(1));
                case FunctionOperatorType.LocalDateTimeDayAfterTomorrow: return new ConstantValue(today.AddDays(2));
                case FunctionOperatorType.LocalDateTimeThisWeek: return new ConstantValue(thisWeek);
                case FunctionOperatorType.LocalDateTimeLastWeek: return new ConstantValue(thisWeek.AddDays(-7));
                case FunctionOperatorType.LocalDateTimeNextWeek: return new ConstantValue(thisWeek.AddDays(7));
                case FunctionOperatorType.LocalDateTimeTwoWeeksAway: return new ConstantValue(thisWeek.AddDays(14));
                case FunctionOperatorType.LocalDateTimeThisMonth: return new ConstantValue(thisMonth);
                case FunctionOperatorType.LocalDateTimeLastMonth: return new ConstantValue(thisMonth.AddMonths(-1));
                case FunctionOperatorType.LocalDateTimeNextMonth: return new ConstantValue(thisMonth.AddMonths(1));
                case FunctionOperatorType.LocalDateTimeTwoMonthsAway: return new ConstantValue(thisMonth.AddMonths(2));
                case FunctionOperatorType.LocalDateTimeThisYear: return new ConstantValue(thisYear);
                case FunctionOperatorType.LocalDateTimeLastYear: return new ConstantValue(thisYear.AddYears(-1));
                case FunctionOperatorType.LocalDateTimeNextYear: return new ConstantValue(thisYear.AddYears(1));
                case FunctionOperatorType.LocalDateTimeTwoYearsAway: return new ConstantValue(thisYear.AddYears(2));
                case FunctionOperatorType.LocalDateTimeYearBeforeToday: return new ConstantValue(today.AddYears(-1));
                default: throw new ArgumentException(operatorType + " is not a local date function.", "operatorType");
            }
        }
        public static CriteriaOperator ExpandIsOutlookInterval(FunctionOperator function) {
            CriteriaOperator date = function.Operands[0];
            if (function.OperatorType >= FunctionOperatorType.IsJanuary && function.OperatorType <= FunctionOperatorType.IsDecember) {
                int month = function.OperatorType - FunctionOperatorType.IsJanuary + 1;
                return new BinaryOperator(new FunctionOperator(FunctionOperatorType.GetMonth, date), new ConstantValue(month), BinaryOperatorType.Equal);
            }
            if (function.OperatorType == FunctionOperatorType.IsSameDay) {
                DateTime day = ((DateTime)((OperandValue)function.Operands[1]).Value).Date;
                return Range(date, new ConstantValue(day), new ConstantValue(day.AddDays(1)));
            }
            FunctionOperatorType?[] interval = intervals[function.OperatorType];
            return Range(date, interval[0].HasValue ? EvaluateLocalDateTime(interval[0].Value) : null,
                interval[1].HasValue ? EvaluateLocalDateTime(interval[1].Value) : null);
        }
        private static CriteriaOperator Range(CriteriaOperator date, OperandValue from, OperandValue to) {
            CriteriaOperator fromCriteria = from == null ? null : new BinaryOperator(date, from, BinaryOperatorType.GreaterOrEqual);
            CriteriaOperator toCriteria = to == null ? null : new BinaryOperator(date, to, BinaryOperatorType.Less);
            if (fromCriteria == null || toCriteria == null) {
                return fromCriteria ?? toCriteria;
            }
            return new GroupOperator(GroupOperatorType.And, fromCriteria, toCriteria);
        }
    }
}
