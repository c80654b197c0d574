using System;
using System.Globalization;

namespace LorroRen.ExtensionMethods
{
    /// <summary>
    /// Numeric formatters for label text. Each one uses the current culture's ToString, which
    /// matters for the decimal separator.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Corrects the precision to a baseline standard.
        /// Appends 0's to the end if necessary until it reaches the precision level.
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <param name="precision">How many decimal places the parameter has to have. Must be non-negative number</param>
        /// <returns></returns>
        public static string CorrectPrecision(this double valueToCheck, int precision)
        {
            // NaN gives an empty string. Negative precision throws from Math.Round.
            string precisionString = "";

            if( !double.IsNaN(valueToCheck))
            {
                precisionString = Math.Round(valueToCheck, precision).ToString();

                if( precision > 0)
                {
                    // The current culture's decimal separator is used to find and append decimals.
                    string decSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                    int indexOfDec = precisionString.IndexOf(decSep, StringComparison.Ordinal);
                    if( indexOfDec < 0)
                    {
                        //expand the working string to have a decimal value appended to the end
                        precisionString = precisionString + decSep + "0";
                        indexOfDec = precisionString.IndexOf(decSep, StringComparison.Ordinal);
                    }
                    int numOfDecimalValues = precisionString.Substring(indexOfDec + decSep.Length).Length;
                    // Example: 2.5 with precision 3 becomes "2.5", then "2.50", then "2.500".
                    while (numOfDecimalValues < precision)
                    {
                        precisionString = precisionString + "0";
                        indexOfDec = precisionString.IndexOf(decSep, StringComparison.Ordinal);
                        numOfDecimalValues = precisionString.Substring(indexOfDec + decSep.Length).Length;

                    }

                }
            }
            

            return precisionString;
        }

        /// <summary>
        /// Checks if the value has at least the supplied integer value characters leading before the decimal point.
        /// If it doesn't then leading 0's are added
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <param name="leadingCount"></param>
        /// <returns></returns>
        public static string LeadingDigits(this double valueToCheck, int leadingCount)
        {
            bool isNeg = valueToCheck < 0;
            var absValue = Math.Abs(valueToCheck);
            string workingStr;
            workingStr = absValue.ToString();

            if (leadingCount > 0)
            {
                // Very large or very small values print in E notation. The padding then counts
                // against the mantissa's dot or the whole length.
                if (absValue.ToString().Contains("."))
                {
                    while (leadingCount > workingStr.IndexOf("."))
                    {
                        workingStr = "0" + workingStr;
                    }
                }
                else
                {
                    while (leadingCount > (workingStr.Length))
                    {
                        workingStr = "0" + workingStr;
                    }
                }
            }

            //add the sign back if the original value was negative
            if (isNeg)
            {
                workingStr = "-" + workingStr;
            }

            return workingStr;

        }

        /// <summary>
        /// converts a double value representing feet to a string representing the feet and inch value.
        /// </summary>
        /// <param name="aDouble"></param>
        /// <returns></returns>
        public static string ToFeetAndInches(this double aDouble)
        {
            string formattedValue = "";
            if (aDouble < 0.0d)
            {
                formattedValue = "-";
            }

            var feetPart = Math.Truncate(aDouble);
            var inchesFromRemainderOfDecimal = (aDouble - feetPart) * 12;

            if (Math.Round(Math.Abs(inchesFromRemainderOfDecimal), 0) == 12.0)
            {
                //add a foot
                feetPart = feetPart + Math.Sign(aDouble);
                inchesFromRemainderOfDecimal = 0.0;
            }

            formattedValue = formattedValue + Math.Abs(feetPart).ToString() + "' - " + Math.Round(Math.Abs(inchesFromRemainderOfDecimal), 0).ToString() + "\"";



            return formattedValue;
        }

        /// <summary>
        ///  Formats a value as a station 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static string ConvertToStation(this double value, int precision)
        {
            string stationString = "";
            if (!Double.IsNaN(value))
            {
                var roundedValue = Math.Round(value, precision);
                if (roundedValue == 0.0)
                {
                    stationString = "0+00";
                }
                else
                {
                    var stationValue = roundedValue / 100.0;
                    var feetPart = Math.Truncate(stationValue);
                    // The remainder is rounded to 2 places before precision is applied, so a
                    // precision above 2 cannot show more digits. A remainder that rounds up to 100
                    // prints as "+100".
                    var roundedLeft = Math.Round((stationValue - feetPart) * 100.0, 2);

                    // Below 10 a zero is inserted so the part after the plus sign keeps two
                    // integer digits. Example: 1205 gives "12+05.00". Negative values use the
                    // magnitude of the remainder, so -1205 gives "-12+05.00".
                    if (Math.Abs(roundedLeft) >= 10.0)
                    {
                        stationString = (roundedValue < 0 ? "-" : "") + Math.Abs(feetPart).ToString() + "+" + String.Format("{0:F" + precision.ToString() + "}", Math.Round(Math.Abs(roundedLeft), precision));
                    }
                    else
                    {
                        stationString = (roundedValue < 0 ? "-" : "") + Math.Abs(feetPart).ToString() + "+0" + String.Format("{0:F" + precision.ToString() + "}", Math.Round(Math.Abs(roundedLeft), precision));
                    }
                }
            }

            return stationString;
        }

    }
}
