/*
 * Wraps one Civil 3D contour analysis range so that its elevation limits, colors, linetypes and
 * lineweights can be read and edited, and converts the range to and from a pipe-separated text
 * record. Getters read the wrapped object directly, while each property write is made inside a
 * transaction that is committed on the active drawing's database. One constructor wraps a live
 * range together with its surface id. The other rebuilds a range from the text that ToString
 * produces, reading the eight fields in the same order they are written. The surface id lets
 * ToString write the tokens "Min" and "Max" in place of limits that reach the surface's own
 * elevations.
 */
using Autodesk.Civil.DatabaseServices.Styles;
using System;
using LorroRen.Enums;
using LorroRen.Interfaces;

using Acmgd = Autodesk.AutoCAD.ApplicationServices.Application;
using ACDb = Autodesk.AutoCAD.DatabaseServices;
using ADCSD = Autodesk.Civil.DatabaseServices;

namespace SolsaTix.Objects
{
    public class SurfaceAnalysisContourData : ISurfaceAnalysisContourData
    {
        /// <summary>
        /// Wrapped Civil 3D range; every member dereferences it without a null check, so both
        /// constructors must assign it.
        /// </summary>
        private ADCSD.SurfaceAnalysisContourData? _data;
        /// <summary>
        /// Surface that owns the range; when it is set, ToString compares the range limits with
        /// that surface's minimum and maximum elevations.
        /// </summary>
        private ACDb.ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.ContourData;

        public double MinimumElevation
        {
            get
            {
                return _data!.MinimumElevation;
            }
            set
            {
                // The wrapped object is changed while a transaction on the active database is
                // open, and that transaction is then committed.
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MinimumElevation = value;
                });
            }
        }
        public double MaximumElevation
        {
            get
            {
                return _data!.MaximumElevation;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MaximumElevation = value;
                });
            }
        }
        public object? ColorValue
        {
            get
            {
                return _data!.ContourValue;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    // The `as` cast turns any value that is not a ContourValues into null before
                    // it is assigned.
                    _data!.ContourValue = value as ContourValues;
                });
            }
        }
        public object MajorColor
        {
            get
            {
                return _data!.ContourValue.MajorColor;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.ContourValue.MajorColor = value as Autodesk.AutoCAD.Colors.Color;
                });
            }
        }
        public object MinorColor
        {
            get
            {
                return _data!.ContourValue.MinorColor;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.ContourValue.MinorColor = value as Autodesk.AutoCAD.Colors.Color;
                });
            }
        }
        public object MajorLinetype
        {
            get
            {
                // Resolves the stored linetype id to its record and returns the record's name,
                // which is the same text that ToString writes and the string constructor reads
                // back.
                return Classes.AutoCAD.Linetype(_data!.ContourValue.MajorLineTypeId)!.Name;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    // Expects a linetype name, which is looked up to an id; a value that is not a
                    // string reaches the lookup as null.
                    _data!.ContourValue.MajorLineTypeId = Classes.AutoCAD.LineTypeId(value as string);
                });
            }
        }
        public object MinorLinetype
        {
            get
            {
                return Classes.AutoCAD.Linetype(_data!.ContourValue.MinorLineTypeId)!.Name;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.ContourValue.MinorLineTypeId = Classes.AutoCAD.LineTypeId(value as string);
                });
            }
        }
        public object MajorLineWeight
        {
            get
            {
                // GetLineWeight works in both directions: here it turns the stored lineweight into
                // text, and the setter turns text back into a lineweight.
                return Classes.AutoCAD.GetLineWeight(_data!.ContourValue.MajorLineWeight);
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.ContourValue.MajorLineWeight = Classes.AutoCAD.GetLineWeight(value as string);
                });
            }
        }
        public object MinorLineWeight
        {
            get
            {
                return Classes.AutoCAD.GetLineWeight(_data!.ContourValue.MinorLineWeight);
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.ContourValue.MinorLineWeight = Classes.AutoCAD.GetLineWeight(value as string);
                });
            }
        }
        public SurfaceAnalysisContourData(ADCSD.SurfaceAnalysisContourData data, ACDb.ObjectId surfaceId)
        {
            _data = data;
            _surfaceId = surfaceId;
        }
        /// <summary>
        /// Expects text of the form
        /// min|max|majorColor|minorColor|majorLinetype|minorLinetype|majorWeight|minorWeight; with
        /// fewer than eight fields, indexing the split array throws.
        /// </summary>
        public SurfaceAnalysisContourData(string importedData)
        {
            var data = importedData.Split('|');
            // These defaults describe an open range: a limit that cannot be parsed stays infinite
            // unless the surface lookup below replaces it.
            var minElev = double.NegativeInfinity;
            var maxElev = double.PositiveInfinity;

            // A non-numeric field such as "Min" makes Parse throw, which sends control to the
            // token handling in the catch block.
            try
            {
                minElev = double.Parse(data[0]);
            }
            catch (Exception)
            {
                // The surface is read only when a surface id is present, and only the exact token
                // "Min" takes the surface's minimum elevation; any other text leaves negative
                // infinity. Example: "Min|Max|..." with no surface gives a range from negative to
                // positive infinity.
                if (_surfaceId.IsNull == false)
                {
                    Classes.AutoCAD.UsingTransactionAbort(Classes.AutoCAD.Active.Database, tr =>
                    {
                        var surface = tr.GetObject(_surfaceId, ACDb.OpenMode.ForRead) as ADCSD.Surface;
                        if (data[0] == "Min")
                        {
                            minElev = surface!.GetGeneralProperties().MinimumElevation;
                        }
                    });
                }
                else
                {
                    minElev = double.NegativeInfinity;
                }
            }

            try
            {
                // The maximum is handled the same way: "Max" maps to the surface's maximum
                // elevation when a surface is available, otherwise the limit stays at positive
                // infinity, while "12.5" simply gives 12.5.
                maxElev = double.Parse(data[1]);
            }
            catch (Exception)
            {
                if (_surfaceId.IsNull == false)
                {
                    Classes.AutoCAD.UsingTransactionAbort(Classes.AutoCAD.Active.Database, tr =>
                    {
                        var surface = tr.GetObject(_surfaceId, ACDb.OpenMode.ForRead) as ADCSD.Surface;
                        if (data[1] == "Max")
                        {
                            maxElev = surface!.GetGeneralProperties().MaximumElevation;
                        }
                    });
                }
                else
                {
                    maxElev = double.PositiveInfinity;
                }
            }

            // Fields 2 to 7 are converted in the order ToString writes them: two colors, then two
            // linetype names looked up to ids, then two lineweights.
            var cv = new ContourValues(
                Classes.AutoCAD.GetColor(data[2]),
                Classes.AutoCAD.GetColor(data[3]),
                Classes.AutoCAD.LineTypeId(data[4]),
                Classes.AutoCAD.LineTypeId(data[5]),
                Classes.AutoCAD.GetLineWeight(data[6]),
                Classes.AutoCAD.GetLineWeight(data[7])
                );

            _data = new ADCSD.SurfaceAnalysisContourData(minElev, maxElev, cv);
        }
        public override string ToString()
        {
            string retVal = string.Empty;

            // The transaction is aborted rather than committed because it only opens objects for
            // reading.
            Classes.AutoCAD.UsingTransactionAbort(Classes.AutoCAD.Active.Database, tr =>
            {
                if (_surfaceId.IsNull == false)
                {
                    var surface = tr.GetObject(_surfaceId, ACDb.OpenMode.ForRead) as ADCSD.Surface;
                    // A limit at or beyond the surface's own range is written as a token. Example:
                    // with a surface minimum of 50, a stored minimum of 40 or 50 gives "Min",
                    // while 60 gives "60".
                    if (surface!.GetGeneralProperties().MinimumElevation >= _data!.MinimumElevation)
                    {
                        retVal = "Min";
                    }
                    else
                    {
                        // Numbers are written with the current culture, which double.Parse in the
                        // string constructor also uses.
                        retVal = _data!.MinimumElevation.ToString();
                    }

                    retVal += "|";

                    if (surface.GetGeneralProperties().MaximumElevation <= _data!.MaximumElevation)
                    {
                        retVal += "Max";
                    }
                    else
                    {
                        retVal += _data!.MaximumElevation.ToString();
                    }
                }
                else
                {
                    // Without a surface, only the infinite defaults from the string constructor
                    // become "Min" and "Max", so an open range keeps its form across a round trip.
                    if (_data!.MinimumElevation == double.NegativeInfinity)
                    {
                        retVal = "Min";
                    }
                    else
                    {
                        retVal = _data!.MinimumElevation.ToString();
                    }

                    retVal += "|";

                    if (_data!.MaximumElevation == double.PositiveInfinity)
                    {
                        retVal += "Max";
                    }
                    else
                    {
                        retVal += _data!.MaximumElevation.ToString();
                    }
                }

                retVal += "|";

                retVal += Classes.AutoCAD.GetColor(_data!.ContourValue.MajorColor) + "|";
                retVal += Classes.AutoCAD.GetColor(_data!.ContourValue.MinorColor) + "|";
                // Each linetype id is opened in this transaction to get its name, because the text
                // form stores names rather than ids.
                var mjLT = tr.GetObject(_data!.ContourValue.MajorLineTypeId, ACDb.OpenMode.ForRead) as ACDb.LinetypeTableRecord;
                retVal += mjLT!.Name + "|";
                var mnLT = tr.GetObject(_data!.ContourValue.MinorLineTypeId, ACDb.OpenMode.ForRead) as ACDb.LinetypeTableRecord;
                retVal += mnLT!.Name + "|";
                retVal += Classes.AutoCAD.GetLineWeight(_data!.ContourValue.MajorLineWeight) + "|";
                retVal += Classes.AutoCAD.GetLineWeight(_data!.ContourValue.MinorLineWeight);
            });

            return retVal;
        }
    }
}
