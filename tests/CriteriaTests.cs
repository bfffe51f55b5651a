/*
 * Checks CriteriaToJsStyleParameterlessProcessor.ToString, which turns a parsed criteria into
 * JavaScript over an {object} placeholder and reports the properties it reads. Tests compare exact
 * strings, so spacing and parentheses matter. Date, Before and From build the expected date
 * comparisons, and a null result marks a criteria with no JavaScript form.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance.Mobile;
using Xunit;

namespace ConditionalAppearance.Mobile.Tests {
    public class CriteriaTests {
        private static string ToJs(string criteria) {
            IEnumerable<string> usedProperties;
            return ToJs(criteria, out usedProperties);
        }
        /// <summary>
        /// Person's type info is passed in, and the enum, date and reference tests expect output
        /// that depends on member types.
        /// </summary>
        private static string ToJs(string criteria, out IEnumerable<string> usedProperties) {
            return CriteriaToJsStyleParameterlessProcessor.ToString(CriteriaOperator.TryParse(criteria), out usedProperties, XafTypesInfo.Instance.FindTypeInfo(typeof(Person)));
        }
        /// <summary>
        /// new DateTimeOffset(date) reads an Unspecified or Local date as local time, so the number
        /// depends on the machine's time zone. Midnight on 2000-01-01 at a zero offset gives
        /// 946684800000.
        /// </summary>
        private static string Date(DateTime date) {
            return "new Date(" + new DateTimeOffset(date).ToUnixTimeMilliseconds() + ")";
        }
        /// <summary>
        /// The doubled braces keep {object} literal through string.Format. The !! guard on each
        /// side gives false for a missing date instead of calling getTime on null.
        /// </summary>
        private static string Before(string property, DateTime date) {
            return string.Format("(!!{{object}}.{0} && {{object}}.{0}.getTime()) < (!!{1} && {1}.getTime())", property, Date(date));
        }
        private static string From(string property, DateTime date) {
            return string.Format("(!!{{object}}.{0} && {{object}}.{0}.getTime()) >= (!!{1} && {1}.getTime())", property, Date(date));
        }

        [Fact]
        public void TranslatesCriteriaToJavaScriptWithTheUsedProperties() {
            IEnumerable<string> usedProperties;
            Assert.Equal("(({object}.Age > 30) && ({object}.Name != 'Bob'))", ToJs("[Age] > 30 And [Name] <> 'Bob'", out usedProperties));
            Assert.Equal(new[] { "Age", "Name" }, usedProperties);
        }

        [Fact]
        public void TranslatesOperators() {
            // Parentheses follow the parse tree. Not In becomes a negated chain of == tests, and
            // Between becomes an inclusive pair of bounds.
            Assert.Equal("(((({object}.Age * 2) + 1) >= 10) || !(({object}.Age == 1 || {object}.Age == 2)))", ToJs("[Age] * 2 + 1 >= 10 Or Not [Age] In (1, 2)"));
            Assert.Equal("(({object}.Age % 3) == -1)", ToJs("[Age] % 3 = -1"));
            Assert.Equal("({object}.Age >= 1 && {object}.Age <= 5)", ToJs("[Age] Between (1, 5)"));
        }

        [Fact]
        public void TranslatesLikeNullChecksAndStringFunctions() {
            Assert.Equal("RegExp('^A.*$', 'gi').test({object}.Name)", ToJs("[Name] Like 'A%'"));
            Assert.Equal("RegExp('^A.$', 'gi').test({object}.Name)", ToJs("Like([Name], 'A_')"));
            Assert.Equal("({object}.Name == null || {object}.Name === '')", ToJs("IsNullOrEmpty([Name])"));
            // The doubled quote becomes \' and the literal dot is escaped. The JavaScript string
            // '^O\'Neil\\..*$' is therefore the pattern ^O'Neil\..*$, while % still becomes .*.
            Assert.Equal("RegExp('^O\\'Neil\\\\..*$', 'gi').test({object}.Name)", ToJs("[Name] Like 'O''Neil.%'"));
            Assert.Equal("{object}.Manager == null", ToJs("[Manager] Is Null"));
            Assert.Equal("!({object}.Manager == null)", ToJs("[Manager] Is Not Null"));
            Assert.Equal("((function() { if(({object}.Age > 60)) { return 'old'; } else { return 'young'; }  })() == 'old')", ToJs("Iif([Age] > 60, 'old', 'young') = 'old'"));
            Assert.Equal("(!!{object}.Name && {object}.Name.length > 3)", ToJs("Len([Name]) > 3"));
            Assert.Equal("(!!{object}.Name && {object}.Name.toUpperCase() == 'BOB')", ToJs("Upper([Name]) = 'BOB'"));
            Assert.Equal("({object}.Name == 'O\\'Neil')", ToJs("[Name] = 'O''Neil'"));
            // For a three-letter name, Math.max(5 - 3, 0) + 1 is 3, and Array(3).join(' ') is two
            // spaces, so the result is the name padded to five characters.
            Assert.Equal("(Array(Math.max(5 - {object}.Name.length, 0) + 1).join(' ') + {object}.Name == '  Bob')", ToJs("PadLeft([Name], 5) = '  Bob'"));
            Assert.Equal("(!!{object}.Name && {object}.Name.split('.').join('') == 'AB')", ToJs("Replace([Name], '.', '') = 'AB'"));
            // CharIndex searches substring(2, 5) and adds the start 2 back to a found index. It
            // gives -1 when nothing is found or the name is null.
            Assert.Equal("((!!{object}.Name && {object}.Name.substring(2, 2 + 3).indexOf('a') >= 0 ? {object}.Name.substring(2, 2 + 3).indexOf('a') + 2 : -1) == -1)", ToJs("CharIndex('a', [Name], 2, 3) = -1"));
        }

        [Fact]
        public void RecordsThePropertiesOfNullChecks() {
            IEnumerable<string> usedProperties;
            Assert.Equal("(({object}.Name == null || {object}.Name === '') && ({object}.Age > 3))", ToJs("IsNullOrEmpty([Name]) And [Age] > 3"));
            ToJs("[Manager] Is Null", out usedProperties);
            Assert.Equal(new[] { "Manager" }, usedProperties);
        }

        [Fact]
        public void TranslatesDateFunctions() {
            // AddTicks divides by 10000, the ticks in a millisecond, so 10000 ticks add 1 ms.
            // DateDiffDay rounds the gap between the two midnights over 86400000 ms a day, while
            // DateDiffTick and GetTimeOfDay multiply milliseconds by 10000.
            Assert.Equal("(!!{object}.Birthday && new Date(new Date({object}.Birthday).setDate({object}.Birthday.getDate() + 1)) > {object}.Birthday)", ToJs("AddDays([Birthday], 1) > [Birthday]"));
            Assert.Equal("(!!{object}.Birthday && new Date({object}.Birthday.getTime() + 10000 / 10000) > {object}.Birthday)", ToJs("AddTicks([Birthday], 10000) > [Birthday]"));
            Assert.Equal("(!!{object}.Birthday && !!{object}.Manager.Birthday && Math.round((new Date({object}.Manager.Birthday).setHours(0, 0, 0, 0) - new Date({object}.Birthday).setHours(0, 0, 0, 0)) / 86400000) > 1)", ToJs("DateDiffDay([Birthday], [Manager.Birthday]) > 1"));
            Assert.Equal("(!!{object}.Birthday && !!{object}.Manager.Birthday && ({object}.Manager.Birthday.getTime() - {object}.Birthday.getTime()) * 10000 > 1)", ToJs("DateDiffTick([Birthday], [Manager.Birthday]) > 1"));
            Assert.Equal("(!!{object}.Birthday && ((({object}.Birthday.getHours() * 60 + {object}.Birthday.getMinutes()) * 60000 + {object}.Birthday.getSeconds() * 1000 + {object}.Birthday.getMilliseconds()) * 10000) > 1)", ToJs("GetTimeOfDay([Birthday]) > 1"));
        }

        [Fact]
        public void ComparesEnumsByNumber() {
            // The name High and the number 1 give the same text, and two enum members are compared
            // as they are.
            Assert.Equal("({object}.Priority == 1)", ToJs("[Priority] = 'High'"));
            Assert.Equal("({object}.Priority == 1)", ToJs("[Priority] = 1"));
            Assert.Equal("({object}.Priority == {object}.Manager.Priority)", ToJs("[Priority] = [Manager.Priority]"));
        }

        [Fact]
        public void ComparesDateTimesByTime() {
            Assert.Equal(Before("Birthday", new DateTime(2000, 1, 1)), ToJs("[Birthday] < #2000-01-01#"));
            // LocalDateTimeToday appears as today's date, so the expected text is also built from
            // DateTime.Today.
            Assert.Equal(Before("Birthday", DateTime.Today), ToJs("[Birthday] < LocalDateTimeToday()"));
        }

        [Fact]
        public void ComparesReferencesThroughTheirDefaultMember() {
            Assert.Equal("(!!{object}.Manager && {object}.Manager.Name == 'Ann')", ToJs("[Manager] = 'Ann'"));
            Assert.Equal("({object}.Manager.Name == 'Ann')", ToJs("[Manager.Name] = 'Ann'"));
        }

        [Fact]
        public void ExpandsDateIntervalFunctions() {
            DateTime today = DateTime.Today;
            DateTime thisMonth = new DateTime(today.Year, today.Month, 1);
            // Each interval is half-open. IsThisMonth runs from the first of this month up to, but
            // not including, the first of next month, and Today runs from today to tomorrow.
            Assert.Equal("(" + From("Birthday", thisMonth) + " && " + Before("Birthday", thisMonth.AddMonths(1)) + ")", ToJs("IsThisMonth([Birthday])"));
            Assert.Equal("(" + From("Birthday", today) + " && " + Before("Birthday", today.AddDays(1)) + ")", ToJs("IsOutlookIntervalToday([Birthday])"));
            Assert.Equal(Before("Birthday", new DateTime(today.Year, 1, 1)), ToJs("IsOutlookIntervalPriorThisYear([Birthday])"));
            Assert.Equal("(!!{object}.Birthday && {object}.Birthday.getMonth() + 1 == 1)", ToJs("IsJanuary([Birthday])"));
        }

        [Fact]
        public void GivesNullWhereTheCriteriaHasNoJavaScriptForm() {
            // A collection filter, an aggregate count, a free join, Len with an extra argument and
            // an unknown function each give null rather than throwing.
            Assert.Null(ToJs("[Manager][Age > 100]"));
            Assert.Null(ToJs("[Manager].Count > 1"));
            Assert.Null(ToJs("[<Person>][Age > 1]"));
            Assert.Null(ToJs("Len([Name], 1) > 3"));
            Assert.Null(ToJs("Unknown([Name]) = 1"));
        }

        [Fact]
        public void EvaluatesRegisteredCustomFunctions() {
            CriteriaOperator.RegisterCustomFunction(new DoubleFunction());
            // With a constant argument the output holds 42, the value of 21 * 2. With a property
            // argument there is no JavaScript form and the result is null.
            Assert.Equal("({object}.Age > 42)", ToJs("[Age] > Double(21)"));
            Assert.Null(ToJs("[Age] > Double([Age])"));
        }

        private class DoubleFunction : ICustomFunctionOperator {
            public string Name {
                get { return "Double"; }
            }
            public object Evaluate(params object[] operands) {
                return (int)operands[0] * 2;
            }
        }
    }
}
