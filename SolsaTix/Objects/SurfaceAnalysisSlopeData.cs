/*
 * Wraps one slope analysis range of a Civil 3D surface, exposing its minimum and maximum slope and
 * its color scheme, and converts it to and from the text "min|max|color". Getters read the wrapped
 * Civil 3D range, and setters change it inside a transaction that is committed on the active
 * database.
 */
using System;

using LorroRen.Enums;
using LorroRen.Interfaces;

using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

using ADCSD = Autodesk.Civil.DatabaseServices;

namespace SolsaTix.Objects
{
    public class SurfaceAnalysisSlopeData : ISurfaceAnalysisSlopeData
    {
        /// <summary>
        /// Wrapped range; every property dereferences it, and both constructors assign it.
        /// </summary>
        private ADCSD.SurfaceAnalysisSlopeData? _data;
        private LorroRen.Interfaces.ISurface? _surface;
        private ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.SlopeData;

        public double MaximumSlope
        {
            get
            {
                return _data!.MaximumSlope;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MaximumSlope = value;
                });
            }
        }
        public double MinimumSlope
        {
            get
            {
                return _data!.MinimumSlope;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MinimumSlope = value;
                });
            }
        }
        public object? ColorScheme
        {
            get
            {
                return _data!.Scheme;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    // The `as` cast assigns null for any value that is not a Color.
                    _data!.Scheme = value as Color;
                });
            }
        }
        public SurfaceAnalysisSlopeData(ADCSD.SurfaceAnalysisSlopeData data, ObjectId surfaceId)
        {
            _data = data;
            _surfaceId = surfaceId;
        }
        /// <summary>
        /// Example: "0.02|0.1|" followed by a color field gives slopes from 0.02 to 0.1; a
        /// non-numeric slope or fewer than three fields throws.
        /// </summary>
        public SurfaceAnalysisSlopeData(string importedData)
        {
            var data = importedData.Split('|');

            var minSlope = double.Parse(data[0]);
            var maxSlope = double.Parse(data[1]);
            var color = Classes.AutoCAD.GetColor(data[2]);

            _data = new ADCSD.SurfaceAnalysisSlopeData(minSlope, maxSlope, color!);
        }

        public override string ToString()
        {
            // Matches the field order of the string constructor; the numbers are formatted with
            // the current culture, which double.Parse also uses.
            return _data!.MinimumSlope.ToString() + "|"
                + _data!.MaximumSlope + "|" +
                Classes.AutoCAD.GetColor(_data!.Scheme);
        }
    }
}
