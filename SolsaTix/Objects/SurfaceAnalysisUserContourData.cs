/*
 * Wraps one user-defined contour of a Civil 3D surface analysis, exposing its elevation, color,
 * linetype id and lineweight, and converts it to and from the text "elevation|color|linetype
 * name|lineweight". Getters read the wrapped contour, and setters apply their changes inside a
 * transaction that is committed on the active database. The text form stores the linetype by name,
 * while the property works with the id.
 */
using System;

using LorroRen.Enums;
using LorroRen.Interfaces;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using ACDb = Autodesk.AutoCAD.DatabaseServices;
using ADCSD = Autodesk.Civil.DatabaseServices;

namespace SolsaTix.Objects
{
    public class SurfaceAnalysisUserContourData : ISurfaceAnalysisUserContourData
    {
        /// <summary>
        /// Wrapped contour; both constructors assign it, and every member dereferences it.
        /// </summary>
        private ADCSD.SurfaceAnalysisUserDefinedContourData? _ucd;
        private ACDb.ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.UserDefinedContourData;

        public double Elevation
        {
            get
            {
                return _ucd!.Elevation;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _ucd!.Elevation = value;
                });
            }
        }
        public object? Color
        {
            get
            {
                return _ucd!.Color;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _ucd!.Color = value as Color;
                });
            }
        }
        public object? LineTypeId
        {
            get
            {
                return _ucd!.LineTypeId;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    // The value is unboxed to ObjectId, so null or a value of any other type
                    // throws rather than being ignored.
                    _ucd!.LineTypeId = (ObjectId)value!;
                });
            }
        }
        public int LineWeight
        {
            get
            {
                // The lineweight is exposed as the integer value of the LineWeight enum and is
                // cast back to the enum in the setter.
                return (int)_ucd!.LineWeight;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _ucd!.LineWeight = (LineWeight)value;
                });
            }
        }
        public SurfaceAnalysisUserContourData(ADCSD.SurfaceAnalysisUserDefinedContourData ucd,
            ACDb.ObjectId surfaceId)
        {
            _ucd = ucd;
            _surfaceId = surfaceId;
        }

        /// <summary>
        /// Starts from a new contour and sets each property from the four fields, looking up the
        /// linetype name to an id; a non-numeric elevation or fewer than four fields throws.
        /// </summary>
        public SurfaceAnalysisUserContourData(string importedData)
        {
            var data = importedData.Split('|');
            var elev = double.Parse(data[0]);
            var color = Classes.AutoCAD.GetColor(data[1]);
            var ltID = Classes.AutoCAD.LineTypeId(data[2]);
            var lw = Classes.AutoCAD.GetLineWeight(data[3]);

            _ucd = new ADCSD.SurfaceAnalysisUserDefinedContourData();
            _ucd.Elevation = elev;
            _ucd.Color = color;
            _ucd.LineWeight = lw;
            _ucd.LineTypeId = ltID;
        }

        public override string ToString()
        {
            // The elevation is read through the property and the rest through the wrapped contour;
            // the linetype is written by name after it is opened through GetDBObject rather than a
            // local transaction.
            var retVal = Elevation.ToString() + "|";
            retVal += Classes.AutoCAD.GetColor(_ucd!.Color) + "|";
            var lt = Classes.AutoCAD.GetDBObject(_ucd!.LineTypeId) as ACDb.LinetypeTableRecord;
            retVal += lt!.Name + "|";
            retVal += Classes.AutoCAD.GetLineWeight(_ucd!.LineWeight);
            return retVal;
        }
    }
}
