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
            AddRule(GdtCode.SoftwareManufacturer);
            AddRule(GdtCode.SoftwareName);
            AddRule(GdtCode.SoftwareVersion);
            AddRule(GdtCode.PatientNumber, 10);
            AddRule(GdtCode.PatientPrefix, 15);
            AddRule(GdtCode.LastName, 28);
            AddRule(GdtCode.FirstName, 10);
            AddRule(GdtCode.BirthDate, 8, Operator.EQ, ValueType.Date);
            AddRule(GdtCode.Title, 15);
            AddRule(GdtCode.InsuranceNumber, 12);
            AddRule(GdtCode.Address2, 30);
            AddRule(GdtCode.Address, 28);
            AddRule(GdtCode.TypeOfInsurance, 1, Operator.EQ, ValueType.InsuranceStatus);
            AddRule(GdtCode.Gender, 1, Operator.EQ, ValueType.Gender);
            // Named arguments keep the defaults of LEQ 60 and change only the type.
            AddRule(GdtCode.Height, type: ValueType.Float);
            AddRule(GdtCode.Weight, type: ValueType.Float);
            AddRule(GdtCode.Language);
            AddRule(GdtCode.DayOfTreatment, 8, Operator.EQ, ValueType.Date);
            AddRule(GdtCode.TimeOfTreatment, 6, Operator.EQ, ValueType.Time);
            AddRule(GdtCode.CurrentDiagnose);
            AddRule(GdtCode.Result);
            AddRule(GdtCode.ResultFromDevice);
            AddRule(GdtCode.NumberAdditionalLines, 4, Operator.LEQ, ValueType.Integer);
            AddRule(GdtCode.Comments);
            AddRule(GdtCode.ResultTableText);
            AddRule(GdtCode.AttributeArchiveFile);
            AddRule(GdtCode.FileFormat);
            AddRule(GdtCode.FileContentInformation);
            AddRule(GdtCode.FileReference);
            // Adds the codes 6330 through 6399; each gets the default rule of at most 60
            // characters of String, and invariant formatting gives plain four-digit keys.
            for(int i = 6330; i < 6400; ++i)
                AddRule(i.ToString(CultureInfo.InvariantCulture));
            AddRule(GdtCode.GdtType, 4, Operator.EQ);
            AddRule(GdtCode.LengthOfFile, 5, Operator.EQ, ValueType.Integer);
            AddRule(GdtCode.GdtIdReceiver, 8, Operator.EQ);
            AddRule(GdtCode.GdtIdSender, 8, Operator.EQ);
            AddRule(GdtCode.Instrument, 6);
            AddRule(GdtCode.RequestedTestId, 20);
            AddRule(GdtCode.TestName);
            AddRule(GdtCode.TestStatus, 1, Operator.EQ);
            AddRule(GdtCode.ResultValue, type: ValueType.Float);
            AddRule(GdtCode.ResultUnit);
            AddRule(GdtCode.TestMaterialId, 8);
            AddRule(GdtCode.TestMaterialIndex, 2, Operator.EQ, ValueType.Integer);
            AddRule(GdtCode.TestMaterialName);
            AddRule(GdtCode.TestMaterialSpecification);
            AddRule(GdtCode.TestDate, 8, Operator.EQ, ValueType.Date);
            AddRule(GdtCode.DateUnits);
            AddRule(GdtCode.DataValues);
            AddRule(GdtCode.TestTime, 6, Operator.EQ, ValueType.Time);
            AddRule(GdtCode.StandardValueText);
            AddRule(GdtCode.StandardValueLowerThreshold, type: ValueType.Float);
            AddRule(GdtCode.StandardValueUpperThreshold, type: ValueType.Float);
            AddRule(GdtCode.TestNotes);
            AddRule(GdtCode.ResultsText);
            AddRule(GdtCode.Signature);
            AddRule(GdtCode.CharacterSet, 1, Operator.EQ, ValueType.Integer);
            AddRule(GdtCode.GdtVersion, 5, Operator.EQ);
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
