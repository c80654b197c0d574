/*
 * Holds one row of stage-storage results for a single contour elevation: 2D and 3D contour areas,
 * cut and fill areas, and incremental and cumulative cut and fill volumes, all public doubles
 * starting at zero.
 */
using System.Extensions;
using SolsaTix.Objects;
using SolsaTix.Objects.Styles;

namespace ZaldeRia.Objects
{
    public class StageStorageVolumeData
    {
        public double ContourElevation = 0.0;
        public double ContourArea2D = 0.0;
        public double ContourArea3D = 0.0;
        public double IncrementalVolumeCut = 0.0;
        public double IncrementalVolumeFill = 0.0;
        public double CumulativeVolumeCut = 0.0;
        public double CumulativeVolumeFill = 0.0;
        public double AreaCut2D = 0.0;
        public double AreaCut3D = 0.0;
        public double AreaFill2D = 0.0;
        public double AreaFill3D = 0.0;
    }
}
