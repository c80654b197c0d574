/*
 * Holds separate depth-range lists for structures and for pipes, with a sample frequency, and can
 * write these settings back to the drawing.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels.NetworkQuantityLabel
{
    public interface IDepthRangeSettings
    {

        #region Properties

        List<IDepthRange> StructureRanges { get; set; }
        List<IDepthRange> PipeRanges { get; set; }
        double SampleFrequency { get; set; }

        #endregion

        #region Methods

        void SaveDepthSettingsToDrawing();

        #endregion
    }
}
