/*
 * Represents a named label expression (a description, an integer format code and the expression
 * text) and moves it in and out of an AutoCAD Xrecord. Writing goes through the implicit Xrecord
 * operator, which stores each field as a "Key=value" ASCII string. Reading goes through the
 * explicit operator, which matches those prefixes back to fields. A third path builds the same
 * fields from a list of key/value pairs, so all three must agree on the names ID, Desc, Name,
 * Format and Content.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;

namespace SolsaTix.Objects.Labels
{
    public class Expression : CysaVia.CollectibleBase, IExpression
    {
        public int FormatResultAs { get; set; } = 7;
        public string ExpressionString { get; set; } = "";

        public Expression() { }
        public Expression(string name, string desc = "")
        {
            Name = name;
            Description = desc;
        }
        /// <summary>
        /// Keys are matched exactly and case-sensitively, unknown keys are ignored, and missing
        /// ones keep their defaults. ID and Format go through Parse, so a value whose text is not a
        /// whole number throws a FormatException.
        /// </summary>
        public Expression(List<KeyValuePair<string, object>> data) 
        {
            foreach (var item in data)
            {
                if (item.Key == "ID")
                {
                    ID = long.Parse(item.Value.ToString());
                }
                else if (item.Key == "Desc")
                {
                    Description = item.Value.ToString();
                }
                else if (item.Key == "Name")
                {
                    Name = item.Value.ToString();
                }
                else if (item.Key == "Format")
                {
                    FormatResultAs = int.Parse(item.Value.ToString());
                }
                else if (item.Key == "Content")
                {
                    ExpressionString = item.Value.ToString();
                }
            }
        }




        #region Base Overrides

        /// <summary>
        /// The parent dictionary argument is not used; the record comes entirely from the implicit
        /// Xrecord conversion below.
        /// </summary>
        public override object ToXRecord(object prentDictionary = null)
        {
            return (Xrecord)this;
        }

        #endregion

        #region ISerialization Implementation

        public IProperty AsProperty()
        {
            return new Property((IExpression)this, double.NaN, "");
        }

        #endregion

        #region Operatores

        public static implicit operator Xrecord(Expression expression)
        {
            Xrecord retVal = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            // Entries are written in the order ID, Desc, Name, Format, Content, with Desc left out
            // when it is null or empty. The reader matches by prefix, so the order does not matter
            // when reading back.
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + expression.ID.ToString()));
            if (!string.IsNullOrEmpty(expression.Description))
            {
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Desc=" + expression.Description));
            }
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + expression.Name));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Format=" + expression.FormatResultAs.ToString()));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Content=" + expression.ExpressionString));

            retVal.Data = rb;

            return retVal;
        }

        public static explicit operator Expression(Xrecord data)
        {
            Expression retVal = new Expression();
            var enumerator = data.Data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TypedValue tValue = enumerator.Current;
                string str = tValue.Value.ToString();
                if (str.StartsWith("ID"))
                {
                    // Trim strips any leading or trailing 'I', 'D' or '=' characters rather than
                    // the exact prefix, so "ID=42" becomes "42". An Xrecord without an ID entry
                    // leaves ID at its default.
                    retVal.ID = long.Parse(tValue.Value.ToString().Trim("ID=".ToCharArray()));
                }
                else if (str.StartsWith("Desc="))
                {
                    // Substring removes only the prefix, so a value that itself contains '='
                    // survives whole, e.g. "Desc=a=b" gives "a=b".
                    retVal.Description = str.Substring("Desc=".Length);
                }
                else if (str.StartsWith("Name="))
                {
                    retVal.Name = str.Substring("Name=".Length);
                }
                else if (str.StartsWith("Format="))
                {
                    retVal.FormatResultAs = int.Parse(tValue.Value.ToString().Trim("Format=".ToCharArray()));
                }
                else if (str.StartsWith("Content="))
                {
                    retVal.ExpressionString = str.Substring("Content=".Length);
                }
            }
            return retVal;
        }
        #endregion
    }
}
