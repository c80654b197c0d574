/*
 * Names the value a label text component shows. Expression is -1; 0 to 27 cover the higher pipe's
 * and then the lower pipe's measurements. They are followed by reference alignment and alignment
 * values, surface values, a counter, separation distance, conflict text and coordinates, with
 * abbreviated elevations at 45 to 49.
 */
namespace LorroRen.Enums
{
    public enum LabelStylePropertyType
    {
        Expression = -1,
        HigherPipeInnerPipeDiameter = 0,
        HigherPipeInnerPipeWidth = 1,
        HigherPipeInnerPipeHeight = 2,
        HigherPipeOuterPipeDiameter = 3,
        HigherPipeOuterPipeWidth = 4,
        HigherPipeOuterPipeHeight = 5,
        HigherPipePartSizeName = 6,
        HigherPipePipeDescription = 7,
        HigherPipePipeMaterial = 8,
        HigherPipePipeInvert = 9,
        HigherPipePipeBottom = 10,
        HigherPipePipeCenterline = 11,
        HigherPipePipeCrown = 12,
        HigherPipePipeTop = 13,
        /// <summary>
        /// The lower-pipe block repeats the fourteen higher-pipe members in the same order, so each
        /// one equals its higher-pipe counterpart plus 14; for example, invert is 9 for the higher
        /// pipe and 23 for the lower.
        /// </summary>
        LowerPipeInnerPipeDiameter = 14,
        LowerPipeInnerPipeWidth = 15,
        LowerPipeInnerPipeHeight = 16,
        LowerPipeOuterPipeDiameter = 17,
        LowerPipeOuterPipeWidth = 18,
        LowerPipeOuterPipeHeight = 19,
        LowerPipePartSizeName = 20,
        LowerPipePipeDescription = 21,
        LowerPipePipeMaterial = 22,
        LowerPipePipeInvert = 23,
        LowerPipePipeBottom = 24,
        LowerPipePipeCenterline = 25,
        LowerPipePipeCrown = 26,
        LowerPipePipeTop = 27,
        ReferenceAlignmentName = 28,
        ReferenceAlignmentStation = 29,
        ReferenceAlignmentOffset = 30,
        ReferenceAlignmentSide = 31,
        AlignmentName = 32,
        AlignmentStation = 33,
        AlignmentOffset = 34,
        AlignmentSide = 35, 
        SurfaceName = 36,
        SurfaceElevation = 37,
        Counter = 38,
        SeparationDistance = 39,
        ConflictText = 40,
        Northing = 41,
        Easting = 42,
        Latitude = 43,

        /// <summary>
        /// Not in .NET API.  
        /// Type found in ObjectARX used for Longitude
        /// </summary>
        Longitude = 44,
        AbbrevTopElev = 45,
        AbbrevCrownElev = 46,
        AbbrevCenterlineElev = 47,
        AbbrevInvertElev = 48,
        AbbrevBottomElev = 49       
    }
}
