/*
 * Reads and writes the extended data that one registered application has attached to a drawing
 * object, found by the parent object's id and the app name. Values and ToString read the xdata in
 * a transaction that is aborted, since they change nothing. The Values setter builds a result
 * buffer and commits it back to the object. The app name entry at the head of the buffer is hidden
 * from Values but shown by ToString.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces;
using System.Collections.Generic;
using SolsaTix.Classes;

namespace SolsaTix.Objects
{
    public class RegAppData : IRegAppData
    {
        public string RegAppName { get; set; }
        public List<object> Values
        {
            get
            {
                List<object> values = new List<object>();
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                {
                    ResultBuffer xdr = tr.GetObject(_parentObjectId, OpenMode.ForRead).GetXDataForApplication(RegAppName);
                    if (xdr != null)
                    {
                        foreach (TypedValue value in xdr)
                        {
                            // The app name entry is skipped, so Values holds only the data items.
                            if (value.TypeCode != (int) DxfCode.ExtendedDataRegAppName)
                                values.Add(value.Value);
                        }
                    }
                });
                return values;
            }
            set
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    Autodesk.AutoCAD.DatabaseServices.DBObject entity = tr.GetObject(_parentObjectId, OpenMode.ForRead);
                    ResultBuffer xdr = entity.GetXDataForApplication(RegAppName);
                    if (xdr == null)
                    {
                        // A new buffer has to start with the app name entry, which ties the values
                        // that follow to RegAppName.
                        xdr = new ResultBuffer();
                        xdr.Add(new TypedValue((int) DxfCode.ExtendedDataRegAppName, RegAppName));
                    }

                    if (value != null)
                    {
                        foreach (object t in value)
                        {
                            // Only string, int, double and long items are written, as ASCII
                            // string, 32-bit integer, real and handle codes; items of any other
                            // type are dropped without notice.
                            if (t.GetType() == typeof(string))
                            {
                                xdr.Add(new TypedValue((int) DxfCode.ExtendedDataAsciiString, t));
                            }
                            else if (t.GetType() == typeof(int))
                            {
                                xdr.Add(new TypedValue((int) DxfCode.ExtendedDataInteger32, t));
                            }
                            else if (t.GetType() == typeof(double))
                            {
                                xdr.Add(new TypedValue((int) DxfCode.ExtendedDataReal, t));
                            }
                            else if (t.GetType() == typeof(long))
                            {
                                xdr.Add(new TypedValue((int) DxfCode.ExtendedDataHandle, t));
                            }
                        }
                    }
                    // The object was opened for read to fetch its xdata, so it is upgraded to
                    // write before XData is assigned.
                    entity.UpgradeOpen();
                    entity.XData = xdr;
                });
            }
        }

        public RegAppData(ObjectId parentObjectId, string regAppId)
        {
            _parentObjectId = parentObjectId;
            RegAppName = regAppId;
        }

        /// <summary>
        /// When the app has no xdata on the object, the result is just ().
        /// </summary>
        public string ToString()
        {
            string retVal = "(";

            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
            {
                ResultBuffer xdr = tr.GetObject(_parentObjectId, OpenMode.ForRead).GetXDataForApplication(RegAppName);
                if (xdr != null)
                {
                    foreach (TypedValue value in xdr)
                    {
                        retVal += value.ToString() + ", ";
                    }

                    // This strips the separator left after the last entry, so two entries print as
                    // (e1, e2).
                    retVal = retVal.TrimEnd(", ".ToCharArray());
                }
            });

            retVal += ")";

            return retVal;
        }

        private ObjectId _parentObjectId;
    }
}
