using System;
using System.Collections.Generic;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Settings;
using LorroRen.Interfaces.Styles;
namespace LorroRen.Interfaces
{
    /// <summary>
    /// Contract for one open drawing in the host program. Equality comes from both IEquatable and
    /// IEqualityComparer, so a drawing can be compared directly or used as the comparer for hashed
    /// collections of drawings. Most members return fresh name lists or object lists.
    /// ActiveDrawingChanged lets listeners react when another drawing takes focus.
    /// </summary>
    public interface IDrawing : IEquatable<IDrawing>, IEqualityComparer<IDrawing>
    {
        /// <summary>
        /// The name of the drawing.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The file path of the drawing.
        /// </summary>
        string Path { get; }
        /// <summary>
        /// Sets or returns the saved state of the drawing.
        /// </summary>
        bool IsSaved { get; set; }
        /// <summary>
        /// The valid state of the drawing.
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// The list of Layer names in the drawing.
        /// </summary>
        List<string> LayerNames { get; }
        /// <summary>
        /// The list of Surface names in the drawing.
        /// </summary>
        List<string> SurfaceNames { get; }
        /// <summary>
        /// The list of Surfaces that are not volume surfaces in the drawing.
        /// </summary>
        List<string> NonVolumeSurfaceNames { get; }
        /// <summary>
        /// The list of Alignment names in the drawing.
        /// </summary>
        List<string> AlignmentNames { get; }
        /// <summary>
        /// The list of Site names in the drawing.
        /// </summary>
        List<string> SiteNames { get; }
        /// <summary>
        /// The list of external references in the drawing.
        /// </summary>
        List<IDrawing> ExternalReferences { get; }
        /// <summary>
        /// The list of profile views in the drawing.
        /// </summary>
        List<IProfileView> ProfileViews { get; }
        /// <summary>
        /// The list of alignments in the drawing.
        /// </summary>
        List<IAlignment> Alignments { get; }
        /// <summary>
        /// The list of surfaces in the drawing.
        /// </summary>
        List<ISurface> Surfaces { get; }
        /// <summary>
        /// Returns the first selected polyline from the drawing.
        /// </summary>
        /// <returns></returns>
        IPolyline GetPolyline();
        /// <summary>
        /// Returns the current layer of the drawing.
        /// </summary>
        /// <returns></returns>
        string GetCurrentLayer();
        /// <summary>
        /// Gets the list of styles from the drawing of specified type.
        /// </summary>
        Dictionary<Enums.StyleType, List<IStyle>> Styles { get; }
        /// <summary>
        /// Raised when the active drawing changes.
        /// </summary>
        event EventHandler ActiveDrawingChanged;
        /// <summary>
        /// AutoCAD Civil 3D Styles for the given enum.
        /// </summary>
        ICivilStyles CivilStyles { get; }
        /// <summary>
        /// AutoCAD Styles for the given enum.
        /// </summary>
        IAutoCADStyles AutoCADStyles { get; }
    }
}
