/*
 * Wraps one direction analysis range of a Civil 3D surface, giving access to its minimum and
 * maximum direction and its color scheme, and converts it to and from the text "min|max|color".
 * Getters read the wrapped range directly, and each setter makes its change inside a transaction
 * that is committed on the active database.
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
    public class SurfaceAnalysisDirectionData : ISurfaceAnalysisDirectionData
    {
        /// <summary>
        /// Wrapped range; every member dereferences it, so both constructors assign it.
        /// </summary>
        private ADCSD.SurfaceAnalysisDirectionData? _data;
        private ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.DirectionData;

        public double MinimumDirection
        {
            get
            {
                return _data!.MinimumDirection;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MinimumDirection = value;
                });
            }
        }
        public double MaximumDirection
        {
            get
            {
                return _data!.MaximumDirection;
            }
            set
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, tr =>
                {
                    _data!.MaximumDirection = value;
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
                    // The `as` cast turns a value that is not a Color into null before it is
                    // assigned.
                    _data!.Scheme = value as Color;
                });
            }
        }
        public SurfaceAnalysisDirectionData(ADCSD.SurfaceAnalysisDirectionData data, ObjectId surfaceId)
        {
            _data = data;
            _surfaceId = surfaceId;
        }
        /// <summary>
        /// Both numbers must parse, so an empty or non-numeric field, or fewer than three fields,
        /// makes this constructor throw; the color text is converted by GetColor.
        /// </summary>
        public SurfaceAnalysisDirectionData(string importedData)
        {
            var data = importedData.Split('|');

            var minDir = double.Parse(data[0]);
            var maxDir = double.Parse(data[1]);
            var color = Classes.AutoCAD.GetColor(data[2]);

            _data = new ADCSD.SurfaceAnalysisDirectionData(minDir, maxDir, color!);
        }
        public override string ToString()
        {
            // Writes the fields in the order the string constructor reads them; the numbers use
            // the current culture, as double.Parse does.
            return _data!.MinimumDirection.ToString() + "|"
                + _data!.MaximumDirection + "|" +
                Classes.AutoCAD.GetColor(_data!.Scheme);
        }
    }
}
