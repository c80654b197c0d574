namespace LorroRen.Interfaces
{
    /// <summary>
    /// Defines a volume surface object.
    /// </summary>
    public interface IVolumeSurface : ISurface
    {
        /// <summary>
        /// The base surface in the volume surface.
        /// </summary>
        ISurface BaseSurface { get; }
        /// <summary>
        /// The comparison surface in the volume surface.
        /// </summary>
        ISurface ComparisonSurface { get; }
        /// <summary>
        /// The cut volume adjustment in the volume surface.
        /// </summary>
        double CutVolumeAdj { get; }
        /// <summary>
        /// The fill volume adjustment in the volume surface.
        /// </summary>
        double FillVolumeAdj { get; }
        /// <summary>
        /// The net volume adjustment in the volume surface.
        /// </summary>
        double NetVolumeAdj { get; }
        /// <summary>
        /// The cut volume in the volume surface.
        /// </summary>
        double CutVolume { get; }
        /// <summary>
        /// The fill volume in the volume surface.
        /// </summary>
        double FillVolume { get; }
        /// <summary>
        /// The net volume in the volume surface.
        /// </summary>
        double NetVolume { get; }
        /// <summary>
        /// The cut factor in the volume surface.
        /// </summary>
        double CutFactor { get; }
        /// <summary>
        /// The fill factor in the volume surface.
        /// </summary>
        double FillFactor { get; }
    }
}
