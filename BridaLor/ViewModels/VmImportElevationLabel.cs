/*
 * Holds the style, marker, positions and rotation of one surface spot elevation label for the
 * import dialog. It is built either from a live label or from a pipe-separated export string. The
 * X, Y and Z read-only properties read the stored points directly, so those points must be set
 * before they are read.
 */
using System;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using BridaLor.Objects;
using CalviVex.Localization;

namespace BridaLor.ViewModels
{
    public class VmImportElevationLabel : VmSurfContainerBase
    {
        #region Properties
        public ISurfaceElevationLabel OriginalLabel { get; }
        public string StyleName { get; set; }
        public string MarkerName { get; set; }
        public IPoint InsertionLocation { get; set; }
        public double InsertionLocationX => InsertionLocation.X;
        public double InsertionLocationY => InsertionLocation.Y;
        public IPoint DraggedPoint { get; set; }
        public double DraggedPointX => DraggedPoint.X;
        public double DraggedPointY => DraggedPoint.Y;
        public double DraggedPointZ => DraggedPoint.Z;
        public double Rotation { get; set; }
        #endregion

        #region Constructors
        public VmImportElevationLabel()
        {

        }
        /// <summary>
        /// StyleName stays null when the label has no style.
        /// </summary>
        public VmImportElevationLabel(ISurfaceElevationLabel labelObject)
        {
            OriginalLabel = labelObject;
            if(labelObject.Style != null)
                StyleName = labelObject.Style.Name;
            MarkerName = labelObject.MarkerStyle.Name;
            InsertionLocation = labelObject.Location;
            DraggedPoint = labelObject.DraggedLocation;
            Rotation = labelObject.Rotation;
        }
        /// <summary>
        /// Expects style|marker|x,y[,z]|x,y[,z] with an optional fifth rotation field, and numbers
        /// are parsed with the current culture. A two-value position gets NaN as its elevation, so
        /// 10,20 becomes (10, 20, NaN), and a missing rotation stays 0.
        /// </summary>
        public VmImportElevationLabel(string exportData)
        {
            var bits = exportData.Split('|');
            StyleName = bits[0];
            MarkerName = bits[1];

            var xyz = bits[2].Split(',');
            var X = Double.Parse(xyz[0]);
            var Y = Double.Parse(xyz[1]);
            var Z = xyz.Length == 3 ? Double.Parse(xyz[2]) : Double.NaN;

            if (xyz.Length == 3)
            {
                Z = Double.Parse(xyz[2]);
            }

            InsertionLocation = new Point(X,Y,Z);

            var dxdydz = bits[3].Split(',');
            var dX = Double.Parse(dxdydz[0]);
            var dY = Double.Parse(dxdydz[1]);
            var dZ = dxdydz.Length == 3 ? Double.Parse(dxdydz[2]) : Double.NaN;

            if (dxdydz.Length == 3)
            {
                dZ = Double.Parse(dxdydz[2]);
            }

            DraggedPoint = new Point(dX,dY,dZ);

            if(bits.Length > 4)
                Rotation = Double.Parse(bits[4]);
        }
        #endregion
    }
}
