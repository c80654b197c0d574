/*
 * Maps enum values to their Description attribute text and back, which lets a DriveType be
 * recovered from its description string.
 */
using System;
using System.ComponentModel;

namespace DesktopConnectorInterop
{
    public static class ExtensionUtils
    {
        /// <summary>
        /// Throws ArgumentException for structs that are not enums. It falls back to ToString when
        /// the member has no Description attribute, or when the value names no single member, such
        /// as an undefined number.
        /// </summary>
        public static string GetDescription<T>(this T enumerationValue)
            where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            System.Reflection.MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                object[] attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }

            return enumerationValue.ToString();
        }

        /// <summary>
        /// Scans values in enum order with a case-sensitive comparison, so the first match wins if
        /// two share a description. No match, including a null description, gives Undefined.
        /// </summary>
        public static DriveType Desc2DriveType(string description)
        {
            foreach (DriveType driveType in Enum.GetValues(typeof(DriveType)))
            {
                if (driveType.GetDescription().Equals(description))
                {
                    return driveType;
                }
            }

            return DriveType.Undefined;
        }
    }
}
