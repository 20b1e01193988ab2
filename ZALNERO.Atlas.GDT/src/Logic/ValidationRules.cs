/*
 * Checks each record field against a per-code rule made of a comparison operator, a length and a
 * value type. The static constructor builds the whole rule table once, before first use, so every
 * check sees the full table. HasValidLength compares a field's length with the rule, and
 * HasValidType parses the content as the rule's value type. A code that is not in the table fails
 * both checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZALNERO.Atlas.GDT.Logic
{
    public static class ValidationRules
    {

        /// <summary>
        /// Maps a field code to (operator, length, value type) as Item1, Item2 and Item3; it is a
        /// public, writable field, so anything that replaces or changes it changes every later
        /// check.
        /// </summary>
        public static IDictionary<string, Tuple<Operator, int, ValueType>> Rules;

        /// <summary>
        /// Returns false for an unknown code without breaking into the debugger; for example "3000"
        /// holds LEQ 10, so length 10 passes and 11 fails, while "3103" holds EQ 8, so only length
        /// 8 passes.
        /// </summary>
        public static bool HasValidLength(string code, int length)
        {
            if (!Rules.ContainsKey(code))
                return false;
            var op = Rules[code].Item1;
            var expected_length = Rules[code].Item2;

            switch (op)
            {
                case Operator.LEQ:
                    return length <= expected_length;
                case Operator.EQ:
                    return length == expected_length;
                // Any operator value other than LEQ or EQ breaks into an attached debugger and
                // then falls through to the final false.
                default:
                    Tools.HelperMethods.BreakIfDebuggerIsAttached();
                    break;
            }

            return false;
        }

        /// <summary>
        /// Unlike HasValidLength, an unknown code here breaks into an attached debugger before
        /// returning false.
        /// </summary>
        public static bool HasValidType(string code, string content)
        {
            if (!Rules.ContainsKey(code))
            {
                Tools.HelperMethods.BreakIfDebuggerIsAttached();
                return false;
            }

            var type = Rules[code].Item3;
            return HasValidType(type, content);
        }

        /// <summary>
        /// String accepts any content, even null or empty; every other type must parse in full, so
        /// surrounding text or extra digits make the check fail.
        /// </summary>
        public static bool HasValidType(ValueType type, string content)
        {
            int val_int;
            switch (type)
            {
                case ValueType.String:
                    return true;
                case ValueType.Date:
                    DateTime date;
                    // The pattern is exact and culture-invariant: two-digit day, two-digit month
                    // and four-digit year with no separators, so eight digits with a day or month
                    // out of range fail.
                    return DateTime.TryParseExact(content, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                case ValueType.Time:
                    DateTime time;
                    // HHmmss is a 24-hour clock, so hours 00 to 23 pass and 24 fails.
                    return DateTime.TryParseExact(content, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                case ValueType.Integer:
                    // Unlike the date and time checks, the integer and float parses use the
                    // current culture, so a float's decimal separator depends on the machine's
                    // settings.
                    return int.TryParse(content, out val_int);
                case ValueType.Float:
                    float val_float;
                    return float.TryParse(content, out val_float);
                // Only 1, 3 and 5 pass; the rule for "3108" also requires length 1, so "05" parses
                // to 5 but fails the length check.
                case ValueType.InsuranceStatus:
                    if (!int.TryParse(content, out val_int))
                        return false;
                    return val_int == 1 || val_int == 3 || val_int == 5;
                case ValueType.Gender:
                    if (!int.TryParse(content, out val_int))
                        return false;
                    return val_int == 1 || val_int == 2;
                default:
                    Tools.HelperMethods.BreakIfDebuggerIsAttached();
                    return false;
            }
        }

        static ValidationRules()
        {
            // Dictionary.Add throws on a duplicate key, so listing the same code twice would make
            // the type initializer fail and leave the class unusable.
            Rules = new Dictionary<string,Tuple<Operator,int, ValueType>>();
            AddRule("0102");
            AddRule("0103");
            AddRule("0132");
            AddRule("3000", 10);
            AddRule("3100", 15);
            AddRule("3101", 28);
            AddRule("3102", 10);
            AddRule("3103", 8, Operator.EQ, ValueType.Date);
            AddRule("3104", 15);
            AddRule("3105", 12);
            AddRule("3106", 30);
            AddRule("3107", 28);
            AddRule("3108", 1, Operator.EQ, ValueType.InsuranceStatus);
            AddRule("3110", 1, Operator.EQ, ValueType.Gender);
            // Named arguments keep the defaults of LEQ 60 and change only the type.
            AddRule("3622", type: ValueType.Float);
            AddRule("3623", type: ValueType.Float);
            AddRule("3628");
            AddRule("6200", 8, Operator.EQ, ValueType.Date);
            AddRule("6201", 6, Operator.EQ, ValueType.Time);
            AddRule("6205");
            AddRule("6220");
            AddRule("6221");
            AddRule("6226", 4, Operator.LEQ, ValueType.Integer);
            AddRule("6227");
            AddRule("6228");
            AddRule("6302");
            AddRule("6303");
            AddRule("6304");
            AddRule("6305");
            // Adds the codes 6330 through 6399; each gets the default rule of at most 60
            // characters of String, and invariant formatting gives plain four-digit keys.
            for(int i = 6330; i < 6400; ++i)
                AddRule(i.ToString(CultureInfo.InvariantCulture));
            AddRule("8000", 4, Operator.EQ);
            AddRule("8100", 5, Operator.EQ, ValueType.Integer);
            AddRule("8315", 8, Operator.EQ);
            AddRule("8316", 8, Operator.EQ);
            AddRule("8402", 6);
            AddRule("8410", 20);
            AddRule("8411");
            AddRule("8418", 1, Operator.EQ);
            AddRule("8420", type: ValueType.Float);
            AddRule("8421");
            AddRule("8428", 8);
            AddRule("8429", 2, Operator.EQ, ValueType.Integer);
            AddRule("8430");
            AddRule("8431");
            AddRule("8432", 8, Operator.EQ, ValueType.Date);
            AddRule("8437");
            AddRule("8438");
            AddRule("8439", 6, Operator.EQ, ValueType.Time);
            AddRule("8460");
            AddRule("8461", type: ValueType.Float);
            AddRule("8462", type: ValueType.Float);
            AddRule("8470");
            AddRule("8480");
            AddRule("8990");
            AddRule("9206", 1, Operator.EQ, ValueType.Integer);
            AddRule("9218", 5, Operator.EQ);
        }

        /// <summary>
        /// The parameters come in the order length, op, type, but the tuple stores them as (op,
        /// length, type), which is the order that Item1 to Item3 are read elsewhere.
        /// </summary>
        private static void AddRule(string code, int length = 60, Operator op = Operator.LEQ, ValueType type = ValueType.String)
        {
            Rules.Add(code, new Tuple<Operator, int, ValueType>(op, length, type));
        }
    }
}
