// Stand-in for the criteria library's parser behind CriteriaOperator.TryParse: reads criteria text into
// the operator tree. Throws FormatException on text that is not a criteria.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.Data.Filtering {
    internal class CriteriaParser {
        private static readonly string[] comparisonSymbols = { "==", "=", "<>", "!=", "<=", ">=", "<", ">" };
        private static readonly BinaryOperatorType[] comparisonTypes = {
            BinaryOperatorType.Equal, BinaryOperatorType.Equal, BinaryOperatorType.NotEqual, BinaryOperatorType.NotEqual,
            BinaryOperatorType.LessOrEqual, BinaryOperatorType.GreaterOrEqual, BinaryOperatorType.Less, BinaryOperatorType.Greater };
        private static readonly string[] aggregates = { "Exists", "Count", "Sum", "Min", "Max", "Avg", "Single" };
        private static readonly string[] keywords = { "And", "Or", "Not", "Like", "Is", "In", "Between" };
        private readonly string text;
        private int position;

        public CriteriaParser(string text) {
            this.text = text;
        }
        public CriteriaOperator Parse() {
            CriteriaOperator result = ParseOr();
            SkipSpaces();
            if (position < text.Length) {
                throw Error();
            }
            return result;
        }
        private CriteriaOperator ParseOr() {
            var operands = new List<CriteriaOperator> { ParseAnd() };
            while (TryWord("Or") || TrySymbol("||")) {
                operands.Add(ParseAnd());
            }
            return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.Or, operands.ToArray());
        }
        private CriteriaOperator ParseAnd() {
            var operands = new List<CriteriaOperator> { ParseNot() };
            while (TryWord("And") || TrySymbol("&&")) {
                operands.Add(ParseNot());
            }
            return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.And, operands.ToArray());
        }
        private CriteriaOperator ParseNot() {
            if (TryWord("Not") || TrySymbol("!")) {
                return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            }
            return ParseComparison();
        }
        private CriteriaOperator ParseComparison() {
            CriteriaOperator left = ParseAdditive();
            if (TryWord("Is")) {
                bool isNot = TryWord("Not");
                if (!TryWord("Null")) {
                    throw Error();
                }
                CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return isNot ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
            }
            if (TryWord("Like")) {
                return new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.Like);
            }
            if (TryWord("In")) {
                return new InOperator(left, ParseList());
            }
            if (TryWord("Between")) {
                List<CriteriaOperator> range = ParseList();
                if (range.Count != 2) {
                    throw Error();
                }
                return new BetweenOperator(left, range[0], range[1]);
            }
            for (int i = 0; i < comparisonSymbols.Length; i++) {
                if (TrySymbol(comparisonSymbols[i])) {
                    return new BinaryOperator(left, ParseAdditive(), comparisonTypes[i]);
                }
            }
            return left;
        }
        private CriteriaOperator ParseAdditive() {
            CriteriaOperator left = ParseMultiplicative();
            while (true) {
                if (TrySymbol("+")) {
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Plus);
                }
                else if (TrySymbol("-")) {
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Minus);
                }
                else {
                    return left;
                }
            }
        }
        private CriteriaOperator ParseMultiplicative() {
            CriteriaOperator left = ParseUnary();
            while (true) {
                if (TrySymbol("*")) {
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Multiply);
                }
                else if (TrySymbol("/")) {
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Divide);
                }
                else if (TrySymbol("%")) {
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Modulo);
                }
                else {
                    return left;
                }
            }
        }
        private CriteriaOperator ParseUnary() {
            if (TrySymbol("-")) {
                return new UnaryOperator(UnaryOperatorType.Minus, ParseUnary());
            }
            return ParsePrimary();
        }
        private CriteriaOperator ParsePrimary() {
            SkipSpaces();
            if (position >= text.Length) {
                throw Error();
            }
            char current = text[position];
            if (TrySymbol("(")) {
                CriteriaOperator inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (current == '\'') {
                return new ConstantValue(ReadString());
            }
            if (current == '#') {
                int end = text.IndexOf('#', position + 1);
                if (end < 0) {
                    throw Error();
                }
                string date = text.Substring(position + 1, end - position - 1);
                position = end + 1;
                return new ConstantValue(DateTime.Parse(date, CultureInfo.InvariantCulture));
            }
            if (char.IsDigit(current)) {
                return new ConstantValue(ReadNumber());
            }
            if (TrySymbol("?")) {
                return new OperandParameter();
            }
            if (current == '[') {
                return ParseBracketed();
            }
            if (char.IsLetter(current) || current == '_') {
                string name = ReadName();
                if (IsWord(name, "True") || IsWord(name, "False")) {
                    return new ConstantValue(IsWord(name, "True"));
                }
                if (IsWord(name, "Null")) {
                    return new ConstantValue(null);
                }
                if (TrySymbol("(")) {
                    return ParseFunction(name);
                }
                if (Array.Exists(keywords, keyword => IsWord(name, keyword))) {
                    throw Error();
                }
                return new OperandProperty(name);
            }
            throw Error();
        }
        private CriteriaOperator ParseFunction(string name) {
            var operands = new List<CriteriaOperator>();
            if (!TrySymbol(")")) {
                do {
                    operands.Add(ParseOr());
                } while (TrySymbol(","));
                Expect(")");
            }
            FunctionOperatorType operatorType;
            if (Enum.TryParse(name, true, out operatorType)) {
                return new FunctionOperator(operatorType, operands.ToArray());
            }
            operands.Insert(0, new ConstantValue(name));
            return new FunctionOperator(FunctionOperatorType.Custom, operands.ToArray());
        }
        /// <summary>
        /// The condition in [Collection][condition] and the expression in .Sum(expression) are
        /// parsed only to move past them and are then dropped, so the result is an empty
        /// AggregateOperand or JoinOperand. The library's parser keeps both in the operand it
        /// returns.
        /// </summary>
        private CriteriaOperator ParseBracketed() {
            int end = text.IndexOf(']', position);
            if (end < 0) {
                throw Error();
            }
            string name = text.Substring(position + 1, end - position - 1).Trim();
            position = end + 1;
            bool hasCondition = TrySymbol("[");
            if (hasCondition) {
                ParseOr();
                Expect("]");
            }
            bool hasAggregate = TrySymbol(".");
            if (hasAggregate) {
                string aggregateType = ReadName();
                if (!Array.Exists(aggregates, aggregate => IsWord(aggregateType, aggregate))) {
                    throw Error();
                }
                if (TrySymbol("(") && !TrySymbol(")")) {
                    ParseOr();
                    Expect(")");
                }
            }
            if (name.StartsWith("<") && name.EndsWith(">")) {
                return new JoinOperand();
            }
            return hasCondition || hasAggregate ? new AggregateOperand() : new OperandProperty(name);
        }
        private List<CriteriaOperator> ParseList() {
            Expect("(");
            var operands = new List<CriteriaOperator>();
            do {
                operands.Add(ParseOr());
            } while (TrySymbol(","));
            Expect(")");
            return operands;
        }
        private string ReadString() {
            var value = new System.Text.StringBuilder();
            position++;
            while (true) {
                if (position >= text.Length) {
                    throw Error();
                }
                if (text[position] == '\'') {
                    if (position + 1 < text.Length && text[position + 1] == '\'') {
                        value.Append('\'');
                        position += 2;
                        continue;
                    }
                    position++;
                    return value.ToString();
                }
                value.Append(text[position++]);
            }
        }
        /// <summary>
        /// Reads only plain digits with an optional fractional part, giving int, long or decimal. A
        /// type suffix after a number, which the library's parser accepts, is left unread here, so
        /// the whole text fails to parse.
        /// </summary>
        private object ReadNumber() {
            int start = position;
            while (position < text.Length && char.IsDigit(text[position])) {
                position++;
            }
            if (position + 1 < text.Length && text[position] == '.' && char.IsDigit(text[position + 1])) {
                position++;
                while (position < text.Length && char.IsDigit(text[position])) {
                    position++;
                }
                return decimal.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture);
            }
            string digits = text.Substring(start, position - start);
            int intValue;
            if (int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out intValue)) {
                return intValue;
            }
            return long.Parse(digits, CultureInfo.InvariantCulture);
        }
        private string ReadName() {
            SkipSpaces();
            int start = position;
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.')) {
                position++;
            }
            if (start == position) {
                throw Error();
            }
            return text.Substring(start, position - start);
        }
        private bool TryWord(string word) {
            SkipSpaces();
            int end = position + word.Length;
            if (end > text.Length || string.Compare(text, position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0
                || (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))) {
                return false;
            }
            position = end;
            return true;
        }
        private bool TrySymbol(string symbol) {
            SkipSpaces();
            if (string.CompareOrdinal(text, position, symbol, 0, symbol.Length) != 0) {
                return false;
            }
            position += symbol.Length;
            return true;
        }
        private void Expect(string symbol) {
            if (!TrySymbol(symbol)) {
                throw Error();
            }
        }
        private void SkipSpaces() {
            while (position < text.Length && char.IsWhiteSpace(text[position])) {
                position++;
            }
        }
        private static bool IsWord(string name, string word) {
            return string.Equals(name, word, StringComparison.OrdinalIgnoreCase);
        }
        private FormatException Error() {
            return new FormatException(string.Format("Criteria '{0}' cannot be parsed at position {1}.", text, position));
        }
    }
}
