using System;
using System.Text.RegularExpressions;

namespace LorroRen.ExtensionMethods
{
    /// <summary>
    /// A bunch of extensions for the string class
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// A copy of DoubleExtensions.ConvertToStation with the same rounding and padding. It is
        /// not an extension method.
        /// </summary>
        public static string ConvertToStation(double value, int precision)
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
                    var stationValue = Math.Abs(roundedValue) / 100.0;
                    var sign = roundedValue < 0 ? "-" : "";
                    var feetPart = Math.Truncate(stationValue);
                    var roundedLeft = Math.Round((stationValue - feetPart) * 100.0, 2);

                    if (roundedLeft >= 10.0)
                    {
                        stationString = sign + feetPart.ToString() + "+" + String.Format("{0:F" + precision.ToString() + "}", Math.Round(roundedLeft, precision));
                    }
                    else
                    {
                        stationString = sign + feetPart.ToString() + "+0" + String.Format("{0:F" + precision.ToString() + "}", Math.Round(roundedLeft, precision));
                    }
                }
            }

            return stationString;
        }

        /// <summary>
        /// This should not be doing station formatting,  and is very useful for the instances where it is needed.
        /// The problem is that certain labels and label settings are using the raw string value in this calculation and then
        /// converting it to station later.
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <param name="leadingCount"></param>
        /// <returns></returns>
        public static string LeadingDigits(this string valueToCheck, int leadingCount)
        {
            bool isNeg = valueToCheck.StartsWith("-");

            string workingStr = valueToCheck;
            if (isNeg)
            {
                //remove the negative at the front. we will add it back again later because we can't have something like -0012334.42453
                workingStr = workingStr.Remove(workingStr.IndexOf("-"), 1);
            }

            if (leadingCount > 0)
            {
                if (workingStr.Contains("."))
                {
                    while (leadingCount >= workingStr.IndexOf("."))
                    {
                        workingStr = "0" + workingStr;
                    }
                }
                else
                {
                    while (leadingCount >= (workingStr.Length ))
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
        /// Text that cannot be parsed becomes 0, so "abc" with precision 2 gives "0.00".
        /// </summary>
        public static string CorrectPrecision(this string valueToCheck, int precision)
        {
            double value;
            double.TryParse(valueToCheck, out value);
            string precisionString;

            precisionString = Math.Round(value, precision).ToString();

            if (precision > 0)
            {
                int indexOfDec = precisionString.IndexOf(".");
                if (indexOfDec < 0)
                {
                    //expand the working string to have a decimal value appended to the end
                    precisionString = precisionString + ".0";
                    indexOfDec = precisionString.IndexOf(".");
                }
                int numOfDecimalValues = precisionString.Substring(indexOfDec + 1).Length;
                while (numOfDecimalValues < precision)
                {
                    precisionString = precisionString + "0";
                    indexOfDec = precisionString.IndexOf(".");
                    numOfDecimalValues = precisionString.Substring(indexOfDec + 1).Length;

                }
            }

            return precisionString;
        }
        /// <summary>
        /// Checks the string and determines if it is an uppercase word
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <returns></returns>
        public static bool? IsUpperCase(this string valueToCheck)
        {
            bool? isUppercase = null;
            int uppercaseCharCount = 0;
            int lowercaseCharCount = 0;
            for (int index = 0; index < valueToCheck.Length; index++)
            {
                if (Char.IsLetter(valueToCheck[index]))
                {
                    if (Char.IsUpper(valueToCheck[index]))
                    {
                        uppercaseCharCount++;
                    }
                    else
                    {
                        lowercaseCharCount++;
                    }
                }
            }

            if (uppercaseCharCount == 0) isUppercase = false;
            if (lowercaseCharCount == 0) isUppercase = true;

            return isUppercase;
        }

        /// <summary>
        /// Checks if the string has at least one of the following characters
        ///  which is not allowed in civil3d names
        /// &lt;, &gt;, /, :, ;, =, |, ,, *, ?, '
        /// </summary>
        /// <param name="nm"></param>
        /// <returns></returns>
        public static bool DoesStringContainInvalidCivil3DCharacter(this string nm)
        {
            // Despite the variable name, a match means a forbidden character was found.
            Regex onlyLettersAndNumbers = new Regex("[<>/:;=|,*?']");
            return onlyLettersAndNumbers.IsMatch(nm);
        }
    }
}
