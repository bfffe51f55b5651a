/*
 * Turns a DevExpress CriteriaOperator tree into a JavaScript expression string by overriding the
 * visits of the C-style base processor. Every property reference becomes the literal text
 * {object}.Name, and each visited name is collected in a list. A construct with no JavaScript form
 * sets a sticky invalid flag and yields a Null result, so the static ToString entry points return
 * null for the whole criteria. Optional declaring-type metadata steers how references, enums and
 * dates are translated. Relative date functions are evaluated into fixed dates while the script is
 * being built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Mobile;
namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    /// <summary>
    /// Each instance is single-use: its property list only grows and its validity flag only turns
    /// false, so the static ToString methods build a fresh processor for each criteria.
    /// </summary>
    public class CriteriaToJsStyleParameterlessProcessor : CriteriaToCStyleParameterlessProcessor {
        /// <summary>
        /// Property names in visit order; a property referenced twice is listed twice, since
        /// nothing checks for duplicates.
        /// </summary>
        private List<String> usedProperties = new List<string>();
        /// <summary>
        /// Starts true and is only ever set to false, by aggregates, joins, unsupported functions
        /// and wrong argument counts; processing still runs to the end after it flips.
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// Shared by the unary IsNull operator and the IsNull/IsNullOrEmpty functions. A bare
        /// property is written as {object}.Name directly rather than through
        /// Visit(OperandProperty), so a persistent reference is tested itself, not its default
        /// member; any other operand is processed as an ordinary expression. For IsNullOrEmpty on
        /// Name the result is "({object}.Name == null || {object}.Name === '')"; the loose == null
        /// also matches undefined in JavaScript.
        /// </summary>
        private CriteriaToStringVisitResult GetIsNullOperatorResult(CriteriaOperator operand, bool isNullOrEmpty) {
            Object result = "";
            if(operand is OperandProperty) {
                result = "{object}."+((OperandProperty)operand).PropertyName;
                usedProperties.Add(((OperandProperty)operand).PropertyName);
            }
            else {
                result = base.Process(operand).Result;
            }
            string resultString = isNullOrEmpty ? "({0} == null || {0} === '')" : "{0} == null";
            return new CriteriaToStringVisitResult(string.Format(resultString, result));
        }
        /// <summary>
        /// Exposes the list itself, not a copy, so it reflects every name recorded so far,
        /// duplicates included.
        /// </summary>
        public IEnumerable<string> UsedProperties {
            get { return usedProperties; }
        }
       
        /// <summary>
        /// Set only by the static ToString overload; when null, the reference, enum and DateTime
        /// special cases below are skipped and members translate generically.
        /// </summary>
        ITypeInfo DeclaringType { get; set; }
        /// <summary>
        /// Read once processing has finished, to decide whether the produced text is returned or
        /// discarded.
        /// </summary>
        bool ValidJSCriteria { get { return isValid; } }

        #region CriteriaToCStyleParameterlessProcessor implementation
        /// <summary>
        /// Not wraps its operand in parentheses so the negation covers the whole translated
        /// expression, not just its first term. IsNull goes through the shared null test; other
        /// unary types, such as minus, are left to the base processor.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(UnaryOperator operand) {
            switch(operand.OperatorType) {
                case UnaryOperatorType.Not:
                    return new CriteriaToStringVisitResult(string.Format("!({0})", Process(operand.Operand).Result));
                case UnaryOperatorType.IsNull:
                    return GetIsNullOperatorResult(operand.Operand, false);
                default:
                    return base.Visit(operand);
            }            
        }
        /// <summary>
        /// Records the name on every visit, before any type lookup, so even expanded references
        /// appear in the list under their own name.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(OperandProperty operand) {
            string propertyName = operand.PropertyName;
            // A property with no name cannot be written as a member access, so translation stops
            // with an exception rather than an invalid flag.
            if(propertyName == null) {
                throw new InvalidOperationException("Test");
            }
            usedProperties.Add(operand.PropertyName);
            // When type info is available and the member's type is persistent, the member is
            // treated as a reference and read through its type's default member, guarded against a
            // missing reference. For a property Customer whose type has default member Name, the
            // text is "!!{object}.Customer && {object}.Customer.Name", which is false when
            // Customer is null or undefined.
            if(DeclaringType != null) {
                IMemberInfo info =DeclaringType.FindMember(operand.PropertyName);
                if(info != null && info.MemberTypeInfo.IsPersistent) {
                    string valuePropertyName = info.MemberTypeInfo.DefaultMember.Name;
                    return new CriteriaToStringVisitResult("!!{object}." + propertyName + " && {object}."+propertyName+"." + valuePropertyName);
                }
            }
            // Without type info, or for a non-persistent member, the property is a plain member
            // access on the {object} token.
            return new CriteriaToStringVisitResult("{object}." + propertyName);
        }
        /// <summary>
        /// Like, enum comparisons and DateTime comparisons get special forms; everything else,
        /// including Like with a non-constant pattern, is left to the base processor.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(BinaryOperator operand) {
            // A constant Like pattern becomes an anchored, case-insensitive regular expression
            // tested against the translated left operand.
            if(operand.OperatorType == BinaryOperatorType.Like) {
                ConstantValue content = operand.RightOperand as ConstantValue;
                if(!object.ReferenceEquals(content, null)) {
                    string value = content.Value as string;
                    // The pattern is regex-escaped, the Like wildcards % and _ become .* and .,
                    // then backslashes and single quotes are escaped so the text survives inside a
                    // single-quoted JavaScript string. For 'Jo%' the result is RegExp('^Jo.*$',
                    // 'gi').test({object}.Name).
                    string regex = Regex.Escape(value).Replace("%", ".*").Replace("_", ".").Replace("\\", "\\\\").Replace("'", "\\'");
                    CriteriaToStringVisitResult left = Process(operand.LeftOperand);
                    string result = string.Format("RegExp('^{0}$', 'gi').test({1})", regex, left.Result);
                    return new CriteriaToStringVisitResult(result);
                }
            }
            // The remaining special cases need a property on the left and declaring type info, so
            // that property's member type can be looked up.
            if(operand.LeftOperand is OperandProperty && DeclaringType != null) {
                IMemberInfo info = DeclaringType.FindMember(((OperandProperty)operand.LeftOperand).PropertyName);
                if(info != null) {
                    // For an enum member compared with a constant, the constant is normalised to
                    // the enum's integer value before the base processor writes it. This assigns
                    // to the right operand itself, so translation changes the caller's criteria
                    // object.
                    if(info.MemberType.IsEnum && operand.RightOperand is OperandValue) {
                        EnumDescriptor enumDescriptor = new EnumDescriptor(info.MemberType);
                        object valueToConvert = ((OperandValue)operand.RightOperand).Value;
                        // A value already of the enum type needs no lookup. A string is treated as
                        // a caption and passed through EnumDescriptor.GetCaption and then
                        // ParseCaption; a string for which GetCaption returns null is left as it
                        // is.
                        if(!info.MemberType.IsAssignableFrom(valueToConvert.GetType())) {
                            String caption = ((OperandValue)operand.RightOperand).Value as String;
                            if(caption != null) {
                                String valueStr = enumDescriptor.GetCaption(caption);
                                if(valueStr != null) {
                                    valueToConvert = enumDescriptor.ParseCaption(valueStr);
                                }
                            }
                        }
                        ((OperandValue)operand.RightOperand).Value = (int)valueToConvert;
                    }
                    else if(typeof(DateTime).IsAssignableFrom(info.MemberType)) {
                        // DateTime members are compared by millisecond timestamps, each side
                        // guarded so a missing date gives false instead of a call on null, e.g.
                        // (!!{object}.Date && {object}.Date.getTime()) > (!!new Date(...) && new
                        // Date(...).getTime()). The operator text comes from the base processor's
                        // GetOperatorString.
                        return new CriteriaToStringVisitResult(
                            string.Format(
                                "(!!{0} && {0}.getTime()) {1} (!!{2} && {2}.getTime())",
                                Process(operand.LeftOperand).Result,
                                GetOperatorString(operand.OperatorType),
                                Process(operand.RightOperand).Result
                            )
                        );
                    }
                }
            }
            // Enum comparisons also end here, after their right-hand value has been rewritten.
            return base.Visit(operand);
        }
        /// <summary>
        /// Aggregates over collections have no translation here, so they mark the whole criteria
        /// invalid.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(AggregateOperand operand) {
            isValid = false;
            return CriteriaToStringVisitResult.Null;
        }
        /// <summary>
        /// Translates function calls into inline JavaScript expressions. Most string and date forms
        /// start with a "!!x &amp;&amp;" guard, so a null or undefined argument gives false instead
        /// of a method call on nothing; an empty string is falsy in JavaScript and also gives
        /// false. A wrong argument count or an unlisted function sets the invalid flag and returns
        /// Null.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(FunctionOperator operand) {
            // Every operand is translated before the switch, even for branches that later ignore
            // these strings, so property names inside arguments are always recorded and any nested
            // unsupported part marks the criteria invalid.
            string[] arguments = operand.Operands.ConvertAll(o => Process(o).Result).ToArray();
            int argumentsCount = operand.Operands.Count;
            switch(operand.OperatorType) {
                case FunctionOperatorType.Custom:
                case FunctionOperatorType.CustomNonDeterministic:
                    // A custom function that the library reports as Like-compatible is handed back
                    // to the base processor.
                    if(LikeCustomFunction.IsBinaryCompatibleLikeFunction(operand)) {
                        return base.Visit(operand);
                    }
                    // The first operand must be a non-blank string constant naming the function;
                    // any other first operand leaves the name empty and makes the call invalid.
                    string functionName = "";
                    if(operand.Operands[0] is OperandValue) {
                        OperandValue firstValue = (OperandValue)operand.Operands[0];
                        if(firstValue.Value is String) {
                            functionName = (string)firstValue.Value;
                        }
                    }
                    if(!string.IsNullOrWhiteSpace(functionName)) {
                        // A registered custom function whose remaining operands are all constants
                        // is run now, in .NET, and only its result is written out through
                        // Visit(OperandValue). If any argument is a property or an expression, the
                        // count comparison fails and the call is invalid.
                        ICustomFunctionOperator customFunction = CriteriaOperator.GetCustomFunction(functionName);
                        object[] args = operand.Operands.Where(o => operand.Operands.IndexOf(o) != 0 && o is OperandValue).Select(o => ((OperandValue)o).Value).ToArray();
                        if(customFunction != null && args.Count() == operand.Operands.Count() - 1) {
                            return new CriteriaToStringVisitResult(
                                Process(new OperandValue(
                                    customFunction.Evaluate(args)
                                )).Result
                            );
                        }
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.Iif:
                    // Iif needs condition/value pairs plus a final else value, so the argument
                    // count must be odd and at least 3.
                    if(argumentsCount < 3 || argumentsCount % 2 == 0) {
                        isValid = false;
                        return CriteriaToStringVisitResult.Null;
                    }
                    string funcResult = "";
                    // Builds an if/else-if chain inside an immediately invoked function. Iif(a, 1,
                    // b, 2, 3) becomes "(function() { if(a) { return 1; } else if(b) { return 2; }
                    // else { return 3; }  })()"; the bound count - 2 stops the loop before the
                    // last argument, which is kept for the else branch.
                    for(int i = 0; i <= argumentsCount - 2; i = i + 2) {
                        funcResult += String.Format("{0}if({1}) {{ return {2}; }} ", String.IsNullOrEmpty(funcResult) ? "" : "else ", arguments[i], arguments[i + 1]);
                    }
                    funcResult = funcResult + String.Format("else {{ return {0}; }} ",arguments.Last());
                    return new CriteriaToStringVisitResult("(function() { " + funcResult + " })()");
                // IsNull with one argument is a null test; any other argument count has no
                // translation here and is invalid.
                case FunctionOperatorType.IsNull:
                    if(argumentsCount == 1) return GetIsNullOperatorResult(operand.Operands[0], false);
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // The same shared null test, with an extra strict comparison against the empty
                // string.
                case FunctionOperatorType.IsNullOrEmpty:
                    if(argumentsCount == 1) return GetIsNullOperatorResult(operand.Operands[0], true);
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // These single-argument string functions pass the arguments array straight to
                // string.Format, so {0} is the translated string argument.
                case FunctionOperatorType.Trim:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.trim()", arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Len gives the JavaScript string length, behind the same guard.
                case FunctionOperatorType.Len:
                    if(argumentsCount == 1) 
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.length",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // JavaScript substring takes an end index, so the length is added to the start:
                // Substring(Name, 2, 3) becomes substring(2, 2 + 3), the characters at positions 2
                // to 4. With two arguments, or with more than three, only the start is used.
                case FunctionOperatorType.Substring:
                    if(argumentsCount < 2) {
                        isValid = false;
                        return CriteriaToStringVisitResult.Null;
                    }
                    string substrFormat = (argumentsCount == 3) ? "!!{0} && {0}.substring({1}, {1} + {2})" : "!!{0} && {0}.substring({1})";
                    return new CriteriaToStringVisitResult(
                        string.Format(substrFormat,arguments)
                    );
                case FunctionOperatorType.Upper:
                    if(argumentsCount == 1) 
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.toUpperCase()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.Lower:
                    if(argumentsCount == 1) 
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.toLowerCase()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Calls concat on the first argument with the rest: Concat(a, b, c) becomes "!!a
                // && a.concat(b , c )". Only the first argument is guarded.
                case FunctionOperatorType.Concat:
                    if(argumentsCount > 1) {
                        string concatResult = string.Format("!!{0} && {0}.concat(",arguments);
                        for(int i = 1; i < argumentsCount; i++) {
                            concatResult += String.Format("{0}{1} ", (i == 1) ? "" : ", ", arguments[i]);
                        }
                        concatResult += ")";
                        return new CriteriaToStringVisitResult(concatResult);
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // ToStr has no !! guard; the argument's own toString is called as it stands.
                case FunctionOperatorType.ToStr:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("{0}.toString()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Splitting on the search text and joining with the replacement replaces every
                // occurrence, not just the first.
                case FunctionOperatorType.Replace:
                    if(argumentsCount == 3)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.split({1}).join({2})",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Reverse splits into single characters, reverses the array and joins it back
                // together.
                case FunctionOperatorType.Reverse:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.split('').reverse().join('')",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Insert rebuilds the string from the part before the position, the inserted text
                // and the rest: Insert('abcd', 2, 'X') gives 'ab' + 'X' + 'cd'.
                case FunctionOperatorType.Insert:
                    if(argumentsCount == 3)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.substring(0, {1}) + {2} + {0}.substring({1})",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // CharIndex takes the text to find first and the text to search second. With four
                // arguments the search is limited to the window start..start + length, and a hit
                // is shifted back by start, else -1: finding 'c' in 'abcabc' from 3 for 3 searches
                // 'abc', finds 2 and returns 5.
                case FunctionOperatorType.CharIndex:
                    if(argumentsCount == 4){
                        return new CriteriaToStringVisitResult(
                            string.Format("(!!{1} && {1}.substring({2}, {2} + {3}).indexOf({0}) >= 0 ? {1}.substring({2}, {2} + {3}).indexOf({0}) + {2} : -1)",arguments)
                        );
                    }
                    else if(argumentsCount > 1 && argumentsCount < 4){
                        // With two arguments the start position is a translated constant 0; with
                        // three, the caller's start is passed to indexOf.
                        string startLocation = (argumentsCount == 3) ? arguments[2] : Process(new OperandValue(0)).Result;
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{1} && {1}.indexOf({0}, {2})",arguments[0], arguments[1], startLocation)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Remove with two arguments keeps only the part before the start; with three it
                // cuts out count characters: Remove('abcdef', 1, 2) gives 'a' + 'def'.
                case FunctionOperatorType.Remove:
                    if(argumentsCount == 2) {
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.substring(0, {1})",arguments)
                        );
                    }
                    if(argumentsCount == 3) {
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.substring(0, {1}) + {0}.substring({1} + {2})",arguments)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Array(n + 1).join(p) produces n copies of the pad text, with n clamped at 0 when
                // the string is already long enough: PadLeft('ab', 5) prepends Array(4).join(' '),
                // three spaces. The default pad is a quoted JavaScript space literal; a third
                // argument replaces it with its translated text.
                case FunctionOperatorType.PadLeft:
                    if(argumentsCount >= 2) {
                        string padChar = "' '";
                        if(argumentsCount == 3) {
                            padChar = arguments[2];
                        }
                        return new CriteriaToStringVisitResult(
                            String.Format("Array(Math.max({1} - {0}.length, 0) + 1).join({2}) + {0}", arguments[0], arguments[1], padChar)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // The same padding, appended after the string instead of placed before it.
                case FunctionOperatorType.PadRight:
                    if(argumentsCount >= 2) {
                        string padChar = "' '";
                        if(argumentsCount == 3) {
                            padChar = arguments[2];
                        }
                        return new CriteriaToStringVisitResult(
                            String.Format("{0} + Array(Math.max({1} - {0}.length, 0) + 1).join({2})", arguments[0], arguments[1], padChar)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // StartsWith checks for a match at index 0.
                case FunctionOperatorType.StartsWith:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.indexOf({1}) === 0",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // EndsWith searches from length minus suffix length, so only a match that ends the
                // string counts: for 'report.pdf' and '.pdf' the search starts at 6 and finds
                // index 6.
                case FunctionOperatorType.EndsWith:
                    if(argumentsCount == 2) 
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.indexOf({1}, {0}.length - {1}.length) !== -1",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.Contains:
                    if(argumentsCount == 2) 
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.indexOf({1}) > -1",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Both integer conversions use base-10 parseInt, which drops any fractional part
                // of a numeric string.
                case FunctionOperatorType.ToInt:
                case FunctionOperatorType.ToLong:
                    if(argumentsCount == 1) 
                        return new CriteriaToStringVisitResult(
                            string.Format("parseInt({0}, 10)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.ToFloat:
                case FunctionOperatorType.ToDouble:
                    if(argumentsCount == 1) {
                        return new CriteriaToStringVisitResult(
                            string.Format("parseFloat({0})",arguments)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // toFixed(2) rounds to two decimals and yields a string, not a number.
                case FunctionOperatorType.ToDecimal:
                    if(argumentsCount == 1) {
                        return new CriteriaToStringVisitResult(
                            string.Format("parseFloat({0}).toFixed(2)",arguments)
                        );
                    }
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Relative dates are evaluated now, in .NET, and written through
                // Visit(OperandValue) as a fixed new Date(...) constant; the generated script
                // keeps that moment rather than recomputing it when it runs.
                case FunctionOperatorType.LocalDateTimeThisYear:
                case FunctionOperatorType.LocalDateTimeThisMonth:
                case FunctionOperatorType.LocalDateTimeLastWeek:
                case FunctionOperatorType.LocalDateTimeThisWeek:
                case FunctionOperatorType.LocalDateTimeYesterday:
                case FunctionOperatorType.LocalDateTimeToday:
                case FunctionOperatorType.LocalDateTimeNow:
                case FunctionOperatorType.LocalDateTimeTomorrow:
                case FunctionOperatorType.LocalDateTimeDayAfterTomorrow:
                case FunctionOperatorType.LocalDateTimeNextWeek:
                case FunctionOperatorType.LocalDateTimeTwoWeeksAway:
                case FunctionOperatorType.LocalDateTimeNextMonth:
                case FunctionOperatorType.LocalDateTimeNextYear:
                case FunctionOperatorType.LocalDateTimeTwoMonthsAway:
                case FunctionOperatorType.LocalDateTimeTwoYearsAway:
                case FunctionOperatorType.LocalDateTimeLastMonth:
                case FunctionOperatorType.LocalDateTimeLastYear:
                case FunctionOperatorType.LocalDateTimeYearBeforeToday:
                    return new CriteriaToStringVisitResult(
                        Process(EvalHelpers.EvaluateLocalDateTime(operand.OperatorType)).Result
                    );
                // Interval and month checks are first expanded by EvalHelpers into another
                // criteria, which this processor then translates recursively, so their output
                // depends on how the other operators here are rendered.
                case FunctionOperatorType.IsOutlookIntervalBeyondThisYear:
                case FunctionOperatorType.IsOutlookIntervalLaterThisYear:
                case FunctionOperatorType.IsOutlookIntervalLaterThisMonth:
                case FunctionOperatorType.IsOutlookIntervalNextWeek:
                case FunctionOperatorType.IsOutlookIntervalLaterThisWeek:
                case FunctionOperatorType.IsOutlookIntervalTomorrow:
                case FunctionOperatorType.IsOutlookIntervalToday:
                case FunctionOperatorType.IsOutlookIntervalYesterday:
                case FunctionOperatorType.IsOutlookIntervalEarlierThisWeek:
                case FunctionOperatorType.IsOutlookIntervalLastWeek:
                case FunctionOperatorType.IsOutlookIntervalEarlierThisMonth:
                case FunctionOperatorType.IsOutlookIntervalEarlierThisYear:
                case FunctionOperatorType.IsOutlookIntervalPriorThisYear:
                case FunctionOperatorType.IsThisWeek:
                case FunctionOperatorType.IsThisMonth:
                case FunctionOperatorType.IsThisYear:
                case FunctionOperatorType.IsNextMonth:
                case FunctionOperatorType.IsNextYear:
                case FunctionOperatorType.IsLastMonth:
                case FunctionOperatorType.IsLastYear:
                case FunctionOperatorType.IsYearToDate:
                case FunctionOperatorType.IsSameDay:
                case FunctionOperatorType.IsJanuary:
                case FunctionOperatorType.IsFebruary:
                case FunctionOperatorType.IsMarch:
                case FunctionOperatorType.IsApril:
                case FunctionOperatorType.IsMay:
                case FunctionOperatorType.IsJune:
                case FunctionOperatorType.IsJuly:
                case FunctionOperatorType.IsAugust:
                case FunctionOperatorType.IsSeptember:
                case FunctionOperatorType.IsOctober:
                case FunctionOperatorType.IsNovember:
                case FunctionOperatorType.IsDecember:
                    return new CriteriaToStringVisitResult(
                        Process(EvalHelpers.ExpandIsOutlookInterval(operand)).Result
                    );
                // One millisecond is 10,000 ticks of 100 nanoseconds, so the millisecond
                // difference is scaled by 10000; the result is the second argument minus the
                // first.
                case FunctionOperatorType.DateDiffTick:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && ({1}.getTime() - {0}.getTime()) * 10000",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Each timestamp is floored to whole seconds before subtracting, so 1900 ms to
                // 2100 ms counts as one second.
                case FunctionOperatorType.DateDiffSecond:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && Math.floor({1}.getTime() / 1000) - Math.floor({0}.getTime() / 1000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.DateDiffMilliSecond:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && {1}.getTime() - {0}.getTime()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Copies of both dates are truncated to the minute by setSeconds(0, 0), which
                // returns the timestamp; the difference is divided by 60000 and rounded, so
                // 10:59:50 to 11:00:10 counts as one minute.
                case FunctionOperatorType.DateDiffMinute:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && Math.round((new Date({1}).setSeconds(0, 0) - new Date({0}).setSeconds(0, 0)) / 60000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // The same pattern truncated to the hour, at 3600000 ms per hour.
                case FunctionOperatorType.DateDiffHour:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && Math.round((new Date({1}).setMinutes(0, 0, 0) - new Date({0}).setMinutes(0, 0, 0)) / 3600000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Both dates are truncated to local midnight before dividing by 86400000; the
                // rounding absorbs days an hour short or long, so 23 hours across a
                // daylight-saving change still gives 1.
                case FunctionOperatorType.DateDiffDay:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && Math.round((new Date({1}).setHours(0, 0, 0, 0) - new Date({0}).setHours(0, 0, 0, 0)) / 86400000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Months are counted from the year and month fields alone, ignoring days: the last
                // day of one month to the first of the next gives 1, and December of one year to
                // January of the next gives 12 + 0 - 11 = 1.
                case FunctionOperatorType.DateDiffMonth:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && ({1}.getFullYear() - {0}.getFullYear()) * 12 + {1}.getMonth() - {0}.getMonth()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // The year difference uses the year fields only, so two dates a day apart across a
                // year boundary give 1.
                case FunctionOperatorType.DateDiffYear:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && !!{1} && {1}.getFullYear() - {0}.getFullYear()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetDate:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getDate()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetMilliSecond:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getMilliseconds()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetSecond:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getSeconds()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetMinute:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getMinutes()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetHour:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getHours()",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetDay:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getDate()", arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // JavaScript months run from 0, so 1 is added to give 1-based months.
                case FunctionOperatorType.GetMonth:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getMonth() + 1", arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.GetYear:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getFullYear()", arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // getDay numbers the days from 0 for Sunday to 6 for Saturday.
                case FunctionOperatorType.GetDayOfWeek:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && {0}.getDay()", arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Subtracting the UTC timestamp of day 0 of January, the last day of the previous
                // year, from the date's UTC timestamp gives a 1-based day number; UTC keeps
                // daylight-saving shifts out of the division. The first of January gives 86400000
                // / 86400000 = 1.
                case FunctionOperatorType.GetDayOfYear:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format(
                                "!!{0} && (Date.UTC({0}.getFullYear(), {0}.getMonth(), {0}.getDate()) - Date.UTC({0}.getFullYear(), 0, 0)) / 24 / 60 / 60 / 1000",
                            arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Milliseconds since midnight are summed from the hour, minute, second and
                // millisecond fields, then scaled by 10000 to ticks: 01:00 gives 3600000 ms, or
                // 36000000000 ticks.
                case FunctionOperatorType.GetTimeOfDay:
                    if(argumentsCount == 1)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && ((({0}.getHours() * 60 + {0}.getMinutes()) * 60000 + {0}.getSeconds() * 1000 + {0}.getMilliseconds()) * 10000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Now and Today are fixed at translation time, in the same way as the relative
                // date functions above.
                case FunctionOperatorType.Now:
                    return new CriteriaToStringVisitResult(
                        Process(EvalHelpers.EvaluateLocalDateTime(FunctionOperatorType.LocalDateTimeNow)).Result
                    );
                case FunctionOperatorType.Today:
                    return new CriteriaToStringVisitResult(
                        Process(EvalHelpers.EvaluateLocalDateTime(FunctionOperatorType.LocalDateTimeToday)).Result
                    );
                // The second argument is added to the millisecond timestamp as it stands.
                case FunctionOperatorType.AddTimeSpan:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date({0}.getTime() + {1})",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Ticks are divided by 10000 to turn them into milliseconds before being added.
                case FunctionOperatorType.AddTicks:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date({0}.getTime() + {1} / 10000)",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Each Add function works on new Date(x), a copy, so the source date is left
                // unchanged; the setter returns a timestamp, which is wrapped in another Date.
                // Out-of-range fields roll over: adding 90 seconds at second 45 gives 135, which
                // moves on two minutes to second 15.
                case FunctionOperatorType.AddMilliSeconds:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setMilliseconds({0}.getMilliseconds() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.AddSeconds:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setSeconds({0}.getSeconds() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.AddMinutes:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setMinutes({0}.getMinutes() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.AddHours:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setHours({0}.getHours() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.AddDays:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setDate({0}.getDate() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // setMonth past 11 carries into the next year, and a day missing from the target
                // month rolls into the month after.
                case FunctionOperatorType.AddMonths:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setMonth({0}.getMonth() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                case FunctionOperatorType.AddYears:
                    if(argumentsCount == 2)
                        return new CriteriaToStringVisitResult(
                            string.Format("!!{0} && new Date(new Date({0}).setFullYear({0}.getFullYear() + {1}))",arguments)
                        );
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
                // Any function type not listed has no translation and marks the criteria invalid.
                default:
                    isValid = false;
                    return CriteriaToStringVisitResult.Null;
            }
        }
        /// <summary>
        /// Writes parameters and constants as JavaScript literals.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(OperandValue operand) {
            CriteriaToStringVisitResult result = null;
            // Parameters render DateTime as new Date(...) from
            // DateTimeJavaScript.ToJavaScriptTicks; their other values go through the base
            // ValueToString.
            if(operand is OperandParameter) {
                if(operand.Value is DateTime) {
                    result = new CriteriaToStringVisitResult("new Date(" + DateTimeJavaScript.ToJavaScriptTicks((DateTime)operand.Value) + ")");
                }
                else {
                    result = new CriteriaToStringVisitResult(ValueToString(operand.Value));
                }
            }
            else if(operand is OperandValue) {
                if(operand.Value is DateTime) {
                    result = new CriteriaToStringVisitResult("new Date(" + DateTimeJavaScript.ToJavaScriptTicks((DateTime)operand.Value) + ")");
                }
                else if (operand.Value is TimeSpan) {
                    result = new CriteriaToStringVisitResult(DateTimeJavaScript.ToJavaScriptTicks((TimeSpan)operand.Value).ToString());
                }
                else if (operand.Value is Guid) {
                    result = new CriteriaToStringVisitResult(string.Format("'{0}'", operand.Value));
                }
                else if (operand.Value is Boolean) {
                    result = new CriteriaToStringVisitResult((Boolean)operand.Value? "true" : "false");
                }
                else {
                    result = base.Visit(operand);
                }
            }
            else {
                result = base.Visit(operand);
            }
            return result;
        }
        /// <summary>
        /// Joins into other object types cannot be expressed, so they mark the criteria invalid.
        /// </summary>
        public override CriteriaToStringVisitResult Visit(JoinOperand operand) {
            isValid = false;
            return CriteriaToStringVisitResult.Null;
        }
        #endregion
        /// <summary>
        /// These convenience overloads discard the property list; this first one also passes no
        /// type info.
        /// </summary>
        public static string ToString(CriteriaOperator operand) {
            IEnumerable<string> usedProperties;
            return ToString(operand, out usedProperties);
        }
        public static string ToString(CriteriaOperator operand, ITypeInfo declaringType) {
            IEnumerable<string> usedProperties;
            return ToString(operand, out usedProperties, declaringType);
        }
        /// <summary>
        /// A null criteria gives an empty string with a null property list, while an untranslatable
        /// one gives null with a null property list, so callers can tell the two cases apart.
        /// </summary>
        public static string ToString(CriteriaOperator operand, out IEnumerable<string> usedProperties, ITypeInfo declaringType = null) {
            if(object.ReferenceEquals(operand, null)) {
                usedProperties = null;
                return string.Empty;
            }
            // A new processor for each call keeps the property list and the validity flag from
            // leaking between criteria.
            CriteriaToJsStyleParameterlessProcessor processor = new CriteriaToJsStyleParameterlessProcessor();
            processor.DeclaringType = declaringType;
            
            CriteriaToStringVisitResult result = processor.Process(operand);
            // The flag is read only after the whole tree has been processed; the collected names
            // are returned as the processor's own list.
            if(processor.ValidJSCriteria) {
                usedProperties = processor.UsedProperties;
                return result.Result;
            }
            usedProperties = null;
            return null;
        }       
    }
}
