/*
 * Holds the style, type and two positions of one surface slope label for the import dialog. It is
 * built either from a live label or from a pipe-separated export string. LabelType holds the enum
 * value, and Type keeps a text form of it.
 */
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using BridaLor.Objects;
using CalviVex.Localization;
using System;

namespace BridaLor.ViewModels
{
    public class VmImportSlopeLabel : VmSurfContainerBase
    {
        #region Properties
        public ISurfaceSlopeLabel OriginalLabel { get; }
        public string StyleName { get; set; }
        public string Type { get; set; }
        public LabelType LabelType { get; set; }
        public IPoint Point1 { get; set; }
        public IPoint Point2 { get; set; }
        public double Point1X => Point1.X;
        public double Point1Y => Point1.Y;
        public double Point2X => Point2.X;
        public double Point2Y => Point2.Y;
        #endregion

        #region Constructors
        public VmImportSlopeLabel()
        {

        }
        public VmImportSlopeLabel(ISurfaceSlopeLabel labelObject)
        {
            OriginalLabel = labelObject;
            if (labelObject.Style != null)
                StyleName = labelObject.Style.Name;
            LabelType = labelObject.Type;
            Type = LabelType.ToString();
            Point1 = labelObject.Location1;
            Point2 = labelObject.Location2;

        }
        /// <summary>
        /// Expects style|type|x,y[,z] with an optional fourth x,y[,z] field; numbers use the
        /// current culture, and a missing z becomes 0.
        /// </summary>
        public VmImportSlopeLabel(string exportData)
        {
            var bits = exportData.Split('|');
            StyleName = bits[0];
            Type = bits[1];
            // Only the exact one-point name selects the one-point type; any other text, including
            // an empty one, gives the two-point type.
            if (Type == ObjectNames.SlopeLabelOnePoint)
                LabelType = LabelType.SurfaceSlopeOnePoint;
            else
                LabelType = LabelType.SurfaceSlopeTwoPoint;

            //Point 1

            var xyz = bits[2].Split(',');
            var X = double.Parse(xyz[0]);
            var Y = double.Parse(xyz[1]);
            var Z = 0.0;

            if (xyz.Length == 3)
            {
                Z = double.Parse(xyz[2]);
            }

            Point1 = new Point(X, Y, Z);

            //Point 2
            if (bits.Length == 4)
            {
                var dxdydz = bits[3].Split(',');
                var dX = double.Parse(dxdydz[0]);
                var dY = double.Parse(dxdydz[1]);
                var dZ = 0.0;

                if (dxdydz.Length == 3)
                {
                    dZ = double.Parse(dxdydz[2]);
                }

                Point2 = new Point(dX, dY, dZ);
            }
            else
            {
                Point2 = new Point(Double.NaN,Double.NaN,Double.NaN);
            }
        }
        #endregion
    }
}
