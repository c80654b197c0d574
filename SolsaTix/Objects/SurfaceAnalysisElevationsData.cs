/*
 * Wraps one elevation analysis range of a Civil 3D surface, exposing its lower and upper elevation
 * and its color scheme, and turns it into or out of the three-field text "min|max|color". Getters
 * read the wrapped range, while setters change it inside a transaction that is committed on the
 * active drawing's database.
 */
using System;

using LorroRen.Enums;
using LorroRen.Interfaces;

using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Acmgd = Autodesk.AutoCAD.ApplicationServices.Application;
using ACDb = Autodesk.AutoCAD.DatabaseServices;

namespace SolsaTix.Objects
{
    public class SurfaceAnalysisElevationsData : ISurfaceAnalysisElevationData
    {
        /// <summary>
        /// Wrapped range; every property reads or writes through it, and both constructors assign
        /// it.
        /// </summary>
        private SurfaceAnalysisElevationData? _data;
        private ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.ElevationData;

        public double MinimumElevation
        {
            get
            {
                return _data!.MinimumElevation;
            }
            set
            {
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
                    // Any value that is not a Color is assigned as null by the `as` cast.
                    _data!.Scheme = value as Color;
                });
            }
        }
        public SurfaceAnalysisElevationsData(SurfaceAnalysisElevationData data, ObjectId surfaceId)
        {
            _data = data;
            _surfaceId = surfaceId;
        }

        /// <summary>
        /// Example: text "10|20|" followed by a color field rebuilds a range from 10 to 20;
        /// non-numeric limits or fewer than three fields throw.
        /// </summary>
        public SurfaceAnalysisElevationsData(string importedData)
        {
            var data = importedData.Split('|');

            var minElev = double.Parse(data[0]);
            var maxElev = double.Parse(data[1]);
            var color = Classes.AutoCAD.GetColor(data[2]);

            _data = new SurfaceAnalysisElevationData(minElev, maxElev, color!);
        }

        public override string ToString()
        {
            // Output follows the order expected by the string constructor, with numbers written in
            // the current culture.
            return _data!.MinimumElevation.ToString() + "|"
                + _data!.MaximumElevation + "|" +
                Classes.AutoCAD.GetColor(_data!.Scheme);
        }
    }
}
