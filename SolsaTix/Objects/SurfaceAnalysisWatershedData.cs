/*
 * Exposes one watershed analysis entry of a Civil 3D surface as loosely typed values, reading each
 * value straight from the wrapped Civil 3D object. Unlike the other analysis wrappers, it has no
 * text form and no text constructor, so it is built only from a live entry and its surface id.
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
    public class SurfaceAnalysisWatershedData : ISurfaceAnalysisWatershedData
    {
        /// <summary>
        /// Wrapped entry; only the constructor assigns it, and every getter dereferences it.
        /// </summary>
        private ADCSD.SurfaceAnalysisWatershedData? _data;
        private ACDb.ObjectId _surfaceId;

        public SurfaceAnalysisType Type => SurfaceAnalysisType.WatershedData;

        public object? AreaColor
        {
            get
            {
                return _data!.AreaColor;
            }
            set
            {
            }
        }
        public object? AreaHatchPatternName
        {
            get
            {
                return _data!.AreaHatchPatternName;
            }
            set
            {
            }
        }
        /// <summary>
        /// Area id of the entry; like DrainsInto and WatershedType, it is exposed only through a
        /// getter.
        /// </summary>
        public object? AreaId
        {
            get
            {
                return _data!.AreaID;
            }
        }
        public string? Description
        {
            get
            {
                return _data!.Description;
            }
            set
            {
            }
        }
        public object? DrainsInto
        {
            get
            {
                return _data!.DrainsInto;
            }
        }
        public object? SegmentColor
        {
            get
            {
                return _data!.SegmentColor;
            }
            set
            {
            }
        }
        public object? SegmentLineTypeId
        {
            get
            {
                return _data!.SegmentLineTypeId;
            }
            set
            {
            }
        }
        public object? SegmentLineWeight
        {
            get
            {
                return _data!.SegmentLineWeight;
            }
            set
            {
            }
        }
        public object? WatershedType
        {
            get
            {
                // Returns the Civil 3D watershed type of the entry, which is distinct from Type,
                // the kind of analysis this wrapper represents.
                return _data!.Type;
            }
        }
        public bool Visible
        {
            get
            {
                return _data!.Visible;
            }
            set
            {
            }
        }
        /// <summary>
        /// Stores the live entry and the id of the surface it belongs to.
        /// </summary>
        public SurfaceAnalysisWatershedData(ADCSD.SurfaceAnalysisWatershedData data,
            ObjectId surfaceId)
        {
            _data = data;
            _surfaceId = surfaceId;
        }
    }
}
