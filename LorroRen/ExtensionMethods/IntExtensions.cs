using System;

namespace LorroRen.ExtensionMethods
{
    /// <summary>
    /// Same padding rule as the double version: the result has leadingCount + 1 digits.
    /// int.MinValue makes Math.Abs throw.
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// Checks if the value has at least the supplied integer value characters leading before the decimal point.
        /// If it doesn't then leading 0's are added
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <param name="leadingCount"></param>
        /// <returns></returns>
        public static string LeadingDigits(this int valueToCheck, int leadingCount)
        {
            bool isNeg = valueToCheck < 0;
            var absValue = Math.Abs(valueToCheck);
            string workingStr;
            workingStr = absValue.ToString();

            if (leadingCount > 0)
            {
                while (leadingCount >= (workingStr.Length))
                {
                        workingStr = "0" + workingStr;
                    
                }
            }

            //add the sign back if the original value was negative
            if (isNeg)
            {
                workingStr = "-" + workingStr;
            }

            return workingStr;
        }
    }
}
