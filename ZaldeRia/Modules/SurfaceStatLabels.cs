/*
 * Builds surface statistic labels in an AutoCAD drawing and refreshes labels that already exist.
 * LabelText and LabelTable both walk the same ordered set of Show flags on a
 * SurfaceStatisticLabelStyle and turn each enabled statistic into a caption and a value, with
 * volume-surface statistics appended last. LabelText joins these into newline-separated "caption:
 * value" text for MText and MLeader objects, while LabelTable returns caption/value pairs for a
 * table, transposed when the style asks for that. CreateLabel picks the object kind from the
 * style's LabelType, draws it, and tags it with xdata under the "Melmevex_SurfStatLabels"
 * application name holding the surface handle and the style name. UpdateLabels reads that xdata
 * back to find the surface and rewrites or rebuilds each label, and RecreateLabel uses
 * GetInsertionPointFromLabel to replace a label with a new one at the old location.
 */
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using BelteRix;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using MText = SolsaTix.Objects.MText;
using MLeader = SolsaTix.Objects.MLeader;
using Surface = SolsaTix.Objects.Surface;

namespace ZaldeRia.Modules
{
    /// <summary>
    /// Holds no fields, so every method works only from its arguments and the drawing it reads or
    /// writes, and the methods can be called in any order.
    /// </summary>
    internal static class SurfaceStatLabels
    {
        /// <summary>
        /// Gets a collection of surface statistic attributes as a list of string[], each index of the list is a string[] representing a column for an AcadTable, or a row for MText depending
        /// on the style settings
        /// </summary>
        public static List<string[]> LabelTable(ISurface surface, SurfaceStatisticLabelStyle statLabelStyle)
        {
            // Each entry added below is a two-element array, caption at index 0 and value at index
            // 1, in the fixed order of the checks that follow; Transpose relies on exactly that
            // shape.
            List<string[]> statCollection = new List<string[]>();
            if (statLabelStyle.ShowSurfaceName)
            {
                // With AllCaps set, both the caption and the surface name are upper-cased with the
                // invariant culture; with a null surface the value cell is an empty string, so the
                // row still appears and the table keeps one row per enabled flag.
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatSurfaceName.ToUpperInvariant() : UIStrings.LabelSurfaceStatSurfaceName, (surface != null ? (statLabelStyle.AllCaps ? surface.Name.ToUpperInvariant() : surface.Name) : "") });
            }

            if (statLabelStyle.ShowCurrentStyleName)
            {
                // Reads surface.Style.Name, so a non-null surface is expected to have a style
                // attached.
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatCurrentStyleName.ToUpperInvariant() : UIStrings.LabelSurfaceStatCurrentStyleName, (surface != null ? (statLabelStyle.AllCaps ? surface.Style.Name.ToUpperInvariant() : surface.Style.Name) : "") });
            }

            if (statLabelStyle.ShowRevisionNumber)
            {
                // Numeric values are converted with their parameterless ToString and do not go
                // through the AllCaps branch, unlike the caption and the name cells.
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatRevisionNumber.ToUpperInvariant() : UIStrings.LabelSurfaceStatRevisionNumber, surface != null ? surface.RevisionNumber.ToString() : "" });
            }

            if (statLabelStyle.ShowNumberPoints)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatNumberPoints.ToUpperInvariant() : UIStrings.LabelSurfaceStatNumberPoints, surface != null ? surface.NumberOfPoints.ToString() : "" });
            }

            if (statLabelStyle.ShowMinXCoord)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMinXCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinXCoord, (surface != null ? surface.MinXCoordinate.ToString() : "") });
            }

            if (statLabelStyle.ShowMinYCoord)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMinYCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinYCoord, (surface != null ? surface.MinYCoordinate.ToString() : "") });
            }

            if (statLabelStyle.ShowMaxXCoord)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMaxXCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxXCoord, (surface != null ? surface.MaxXCoordinate.ToString() : "") });
            }

            if (statLabelStyle.ShowMaxYCoord)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMaxYCoord.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxYCoord, (surface != null ? surface.MaxYCoordinate.ToString() : "") });
            }

            if (statLabelStyle.ShowMinElevation)
            {
                // These two captions come from UIStrings.LabelMinElevation and
                // UIStrings.LabelMaxElevation rather than from the LabelSurfaceStat set used by
                // the other rows.
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelMinElevation.ToUpperInvariant() : UIStrings.LabelMinElevation, (surface != null ? surface.MinElevation.ToString() : "") });
            }

            if (statLabelStyle.ShowMaxElevation)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelMaxElevation.ToUpperInvariant() : UIStrings.LabelMaxElevation, (surface != null ? surface.MaxElevation.ToString() : "") });
            }

            if (statLabelStyle.ShowMeanElevation)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMeanElevation.ToUpperInvariant() : UIStrings.LabelSurfaceStatMeanElevation, (surface != null ? surface.MeanElevation.ToString() : "") });
            }

            if (statLabelStyle.ShowNumberTriangles)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatNumberTriangles.ToUpperInvariant() : UIStrings.LabelSurfaceStatNumberTriangles, surface != null ? surface.NumberOfTriangles.ToString() : "" });
            }

            if (statLabelStyle.ShowMaxTriangleArea)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMaxTriangleArea.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxTriangleArea, surface != null ? surface.MaxTriangleArea.ToString() : "" });
            }

            if (statLabelStyle.ShowMinTriangleArea)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMinTriangleArea.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinTriangleArea, surface != null ? surface.MinTriangleArea.ToString() : "" });
            }

            if (statLabelStyle.ShowMaxTriangleLength)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMaxTriangleLength.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxTriangleLength, surface != null ? surface.MaxTriangleLength.ToString() : "" });
            }

            if (statLabelStyle.ShowMinTriangleLength)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMinTriangleLength.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinTriangleLength, surface != null ? surface.MinTriangleLength.ToString() : "" });
            }

            if (statLabelStyle.Show2DSurfaceArea)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStat2DSurfaceArea.ToUpperInvariant() : UIStrings.LabelSurfaceStat2DSurfaceArea, surface != null ? surface.SurfaceArea2D.ToString() : "" });
            }

            if (statLabelStyle.Show3DSurfaceArea)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStat3DSurfaceArea.ToUpperInvariant() : UIStrings.LabelSurfaceStat3DSurfaceArea, surface != null ? surface.SurfaceArea3D.ToString() : ""});
            }

            if (statLabelStyle.ShowMinGradeSlope)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMinGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMinGradeSlope, surface != null ? surface.MinGradeSlope.ToString() : "" });
            }

            if (statLabelStyle.ShowMaxGradeSlope)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMaxGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMaxGradeSlope, surface != null ? surface.MaxGradeSlope.ToString() : "" });
            }

            if (statLabelStyle.ShowMeanGradeSlope)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatMeanGradeSlope.ToUpperInvariant() : UIStrings.LabelSurfaceStatMeanGradeSlope, surface != null ? surface.MeanGradeSlope.ToString() : "" });
            }

            if (statLabelStyle.ShowGridSpacingX)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatGridSpacingX.ToUpperInvariant() : UIStrings.LabelSurfaceStatGridSpacingX, surface != null ? surface.GridSpacingX.ToString() : "" });
            }

            if (statLabelStyle.ShowGridSpacingY)
            {
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatGridSpacingY.ToUpperInvariant() : UIStrings.LabelSurfaceStatGridSpacingY, surface != null ? surface.GridSpacingY.ToString() : "" });
            }

            if (statLabelStyle.ShowOrientation)
            {
                // The Orientation value is written as its ToString result and is not upper-cased
                // here even with AllCaps, whereas LabelText upper-cases its whole output.
                statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatOrientation.ToUpperInvariant() : UIStrings.LabelSurfaceStatOrientation, surface != null ? surface.Orientation.ToString() : ""});
            }

            // Volume rows are added only for a non-null surface that implements IVolumeSurface;
            // for a plain surface or a null one these Show flags have no effect, so the row count
            // depends on the surface type as well as on the style.
            if (surface != null && surface is IVolumeSurface)
            {
                IVolumeSurface volSurf = (IVolumeSurface) surface;
                if (statLabelStyle.ShowBaseSurface)
                {
                    // BaseSurface and ComparisonSurface are dereferenced for their names with no
                    // null check, so a volume surface is expected to have both of them set.
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatBaseSurface.ToUpperInvariant() : UIStrings.LabelSurfaceStatBaseSurface, (statLabelStyle.AllCaps ? volSurf.BaseSurface.Name.ToUpperInvariant() : volSurf.BaseSurface.Name) });
                }

                if (statLabelStyle.ShowComparisonSurface)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatComparisonSurface.ToUpperInvariant() : UIStrings.LabelSurfaceStatComparisonSurface, (statLabelStyle.AllCaps ? volSurf.ComparisonSurface.Name.ToUpperInvariant() : volSurf.ComparisonSurface.Name) });
                }

                if (statLabelStyle.ShowCutFactor)
                {
                    // The factor and volume values below use their parameterless ToString and are
                    // not upper-cased, in the same way as the numeric rows above.
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatCutFactor.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutFactor, volSurf.CutFactor.ToString() });
                }

                if (statLabelStyle.ShowFillFactor)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatFillFactor.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillFactor, volSurf.FillFactor.ToString() });
                }

                if (statLabelStyle.ShowCutVolAdj)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatCutVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutVolAdj, volSurf.CutVolumeAdj.ToString() });
                }

                if (statLabelStyle.ShowFillVolAdj)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatFillVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillVolAdj, volSurf.FillVolumeAdj.ToString() });
                }

                if (statLabelStyle.ShowNetVolAdj)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatNetVolAdj.ToUpperInvariant() : UIStrings.LabelSurfaceStatNetVolAdj, volSurf.NetVolumeAdj.ToString() });
                }

                if (statLabelStyle.ShowCutVol)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatCutVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatCutVol, volSurf.CutVolume.ToString() });
                }

                if (statLabelStyle.ShowFillVol)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatFillVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatFillVol, volSurf.FillVolume.ToString() });
                }

                if (statLabelStyle.ShowNetVol)
                {
                    statCollection.Add(new string[] { statLabelStyle.AllCaps ? UIStrings.LabelSurfaceStatNetVol.ToUpperInvariant() : UIStrings.LabelSurfaceStatNetVol, volSurf.NetVolume.ToString() });
                }
            }

            // LinesAsRow keeps the list of caption/value pairs as built; otherwise Transpose turns
            // it into exactly two arrays, all captions then all values. For example, three enabled
            // statistics give three two-element arrays, or after transposing two three-element
            // arrays.
            if (!statLabelStyle.LinesAsRow)
            {
                statCollection = Transpose(statCollection);
            }

            return statCollection;
        }

        /// <summary>
        /// Reads only indexes 0 and 1 of each input array, so every entry must have at least two
        /// elements, which holds for every entry LabelTable builds. For example,
        /// [["Name","EG"],["Points","120"]] becomes [["Name","Points"],["EG","120"]]. An empty
        /// input yields two empty arrays, not an empty list.
        /// </summary>
        private static List<string[]> Transpose(List<string[]> listToTranspose)
        {
            List<string[]> transList = new List<string[]>();
            int listLength = listToTranspose.Count;

            string[] headers = new string[listLength];
            string[] values = new string[listLength];

            for (int i = 0; i < listLength; i++)
            {
                headers[i] = listToTranspose[i][0];
                values[i] = listToTranspose[i][1];
            }

            // Captions are added first, so the first array holds the captions and the second the
            // values, matching the order of each input pair.
            transList.Add(headers);
            transList.Add(values);
            return transList;
        }

        /// <summary>
        /// Produces multi-line text with one "caption: value" line per enabled statistic, in the
        /// same order as LabelTable, for use as MText or MLeader content. Each line is prefixed
        /// with Environment.NewLine and the leading one is trimmed at the end, so the conditional
        /// blocks need no separator bookkeeping between them.
        /// </summary>
        public static string LabelText(ISurface surface, SurfaceStatisticLabelStyle statLabelStyle)
        {
            string statString = string.Empty;
            if (statLabelStyle.ShowSurfaceName)
            {
                // With a null surface the line still appears, holding the caption and ": " with
                // nothing after it.
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatSurfaceName + ": " + (surface != null ? surface.Name : "");
            }

            if (statLabelStyle.ShowCurrentStyleName)
            {
                // Reads surface.Style.Name, so a non-null surface is expected to carry a style.
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatCurrentStyleName + ": " + (surface != null ? surface.Style.Name : "");
            }

            if (statLabelStyle.ShowRevisionNumber)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatRevisionNumber + ": " + (surface != null ? surface.RevisionNumber.ToString() : "");
            }

            if (statLabelStyle.ShowNumberPoints)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatNumberPoints + ": " + (surface != null ? surface.NumberOfPoints.ToString() : "");
            }

            if (statLabelStyle.ShowMinXCoord)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMinXCoord + ": " + (surface != null ? surface.MinXCoordinate.ToString() : "");
            }

            if (statLabelStyle.ShowMinYCoord)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMinYCoord + ": " + (surface != null ? surface.MinYCoordinate.ToString() : "");
            }

            if (statLabelStyle.ShowMaxXCoord)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMaxXCoord + ": " + (surface != null ? surface.MaxXCoordinate.ToString() : "");
            }

            if (statLabelStyle.ShowMaxYCoord)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMaxYCoord + ": " + (surface != null ? surface.MaxYCoordinate.ToString() : "");
            }

            if (statLabelStyle.ShowMinElevation)
            {
                statString += Environment.NewLine + UIStrings.LabelMinElevation + (surface != null ? surface.MinElevation.ToString() : "");
            }

            if (statLabelStyle.ShowMaxElevation)
            {
                statString += Environment.NewLine + UIStrings.LabelMaxElevation + (surface != null ? surface.MaxElevation.ToString() : "");
            }

            if (statLabelStyle.ShowMeanElevation)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMeanElevation + ": " + (surface != null ? surface.MeanElevation.ToString() : "");
            }

            if (statLabelStyle.ShowNumberTriangles)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatNumberTriangles + ": " + (surface != null ? surface.NumberOfTriangles.ToString() : "");
            }

            if (statLabelStyle.ShowMaxTriangleArea)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMaxTriangleArea + ": " + (surface != null ? surface.MaxTriangleArea.ToString() : "");
            }

            if (statLabelStyle.ShowMinTriangleArea)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMinTriangleArea + ": " + (surface != null ? surface.MinTriangleArea.ToString() : "");
            }

            if (statLabelStyle.ShowMaxTriangleLength)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMaxTriangleLength + ": " + (surface != null ? surface.MaxTriangleLength.ToString() : "");
            }

            if (statLabelStyle.ShowMinTriangleLength)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMinTriangleLength + ": " + (surface != null ? surface.MinTriangleLength.ToString() : "");
            }

            if (statLabelStyle.Show2DSurfaceArea)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStat2DSurfaceArea + ": " + (surface != null ? surface.SurfaceArea2D.ToString() : "");
            }

            if (statLabelStyle.Show3DSurfaceArea)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStat3DSurfaceArea + ": " + (surface != null ? surface.SurfaceArea3D.ToString() : "");
            }

            if (statLabelStyle.ShowMinGradeSlope)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMinGradeSlope + ": " + (surface != null ? surface.MinGradeSlope.ToString() : "");
            }

            if (statLabelStyle.ShowMaxGradeSlope)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMaxGradeSlope + ": " + (surface != null ? surface.MaxGradeSlope.ToString() : "");
            }

            if (statLabelStyle.ShowMeanGradeSlope)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatMeanGradeSlope + ": " + (surface != null ? surface.MeanGradeSlope.ToString() : "");
            }

            if (statLabelStyle.ShowGridSpacingX)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatGridSpacingX + ": " + (surface != null ? surface.GridSpacingX.ToString() : "");
            }

            if (statLabelStyle.ShowGridSpacingY)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatGridSpacingY + ": " + (surface != null ? surface.GridSpacingY.ToString() : "");
            }

            if (statLabelStyle.ShowOrientation)
            {
                statString += Environment.NewLine + UIStrings.LabelSurfaceStatOrientation + ": " + (surface != null ? surface.Orientation.ToString() : "");
            }

            // As in LabelTable, volume lines appear only for a non-null IVolumeSurface; their
            // values are joined by string concatenation, which uses each value's default string
            // conversion.
            if (surface != null && surface is IVolumeSurface)
            {
                IVolumeSurface volSurf = (IVolumeSurface) surface;
                if (statLabelStyle.ShowBaseSurface)
                {
                    // BaseSurface and ComparisonSurface are read for their names without a null
                    // check.
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatBaseSurface + ": " + volSurf.BaseSurface.Name;
                }

                if (statLabelStyle.ShowComparisonSurface)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatComparisonSurface + ": " + volSurf.ComparisonSurface.Name;
                }

                if (statLabelStyle.ShowCutFactor)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatCutFactor + ": " + volSurf.CutFactor;
                }

                if (statLabelStyle.ShowFillFactor)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatFillFactor + ": " + volSurf.FillFactor;
                }

                if (statLabelStyle.ShowCutVolAdj)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatCutVolAdj + ": " + volSurf.CutVolumeAdj;
                }

                if (statLabelStyle.ShowFillVolAdj)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatFillVolAdj + ": " + volSurf.FillVolumeAdj;
                }

                if (statLabelStyle.ShowNetVolAdj)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatNetVolAdj + ": " + volSurf.NetVolumeAdj;
                }

                if (statLabelStyle.ShowCutVol)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatCutVol + ": " + volSurf.CutVolume;
                }

                if (statLabelStyle.ShowFillVol)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatFillVol + ": " + volSurf.FillVolume;
                }

                if (statLabelStyle.ShowNetVol)
                {
                    statString += Environment.NewLine + UIStrings.LabelSurfaceStatNetVol + ": " + volSurf.NetVolume;
                }
            }

            // Strips the single newline that the first appended line brought with it; with no
            // enabled statistics the string stays empty and is returned as an empty string.
            if (statString.StartsWith(Environment.NewLine))
            {
                statString = statString.Substring(Environment.NewLine.Length);
            }

            // Upper-casing is done once over the whole text, so captions, names and values alike
            // are affected, unlike LabelTable, which upper-cases only captions and name cells one
            // cell at a time.
            if (statLabelStyle.AllCaps)
            {
                statString = statString.ToUpperInvariant();
            }

            return statString;
        }

        /// <summary>
        /// Create a label at a point
        /// </summary>
        /// <param name="insertionPoint">Point to use as a location for label anchor</param>
        /// <param name="surface">Surface to label with stats</param>
        /// <param name="labelStyle">Style of label</param>
        /// <param name="isUpdate">Whether this is used as an update</param>
        public static bool CreateLabel(IPoint insertionPoint, ISurface surface, SurfaceStatisticLabelStyle labelStyle, bool isUpdate = false)
        {
            // create xdata
            string _appName = "Melmevex_SurfStatLabels";
            // The xdata payload is the surface handle followed by the style name; UpdateLabels
            // reads index 0 back as an Int64 handle and looks up the same application name string,
            // so both the order and the name must stay in step with it. surface must be non-null
            // here, since its Handle is read before any branch is chosen.
            List<object> _appDataValues = new List<object>() { surface.Handle, labelStyle.Name };

            // created stays false when LabelType is not 0, 1 or 2; in that case nothing is drawn
            // and no message is written.
            bool created = false;
            if (labelStyle.LabelType == 0) // mtext labels
            {
                // The MText constructor takes the layer name before the style name, while the
                // MLeader and AcadTable constructors below take the style name before the layer
                // name.
                IMText lbl = new MText(insertionPoint, LabelText(surface, labelStyle), labelStyle.SelectedLabelLayerName, labelStyle.SelectedLabelStyleName, labelStyle.LabelHeight);
                // xdata is attached and created is set only when the object was actually drawn;
                // otherwise the not-placed error is written and the method returns false.
                if (lbl.IsDrawn)
                {
                    // isUpdate only switches between the inserted and updated messages; the
                    // drawing work is the same either way.
                    if (!isUpdate)
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MText));
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, ObjectNames.MText));
                    }

                    lbl.XData.AddAppData(_appName, _appDataValues);
                    created = true;
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }
            else if (labelStyle.LabelType == 1) // mleader labels
            {
                List<IPoint> cPoints = new List<IPoint>();
                // The leader points to the centre of the surface's XY extents at the insertion
                // point's elevation; for MinX 100 and MaxX 300, x = (300 - 100) / 2 + 100 = 200,
                // and y is found the same way.
                double x = ((surface.MaxXCoordinate - surface.MinXCoordinate) / 2) + surface.MinXCoordinate;
                double y = ((surface.MaxYCoordinate - surface.MinYCoordinate) / 2) + surface.MinYCoordinate;
                IPoint cPoint = new Point(x, y, insertionPoint.Z);
                cPoints.Add(cPoint);
                // A new Point with the same three coordinates as the given insertion point is
                // passed as the text location.
                insertionPoint = new Point(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                IMLeader lbl = new MLeader(cPoints, insertionPoint, LabelText(surface, labelStyle), labelStyle.SelectedLabelStyleName, labelStyle.SelectedLabelLayerName, labelStyle.LabelHeight, false);
                // Same drawn check as the MText branch: only a drawn leader gets the xdata and a
                // success message.
                if (lbl.IsDrawn)
                {
                    if (!isUpdate)
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.MLeader));
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, ObjectNames.MLeader));
                    }

                    lbl.XData.AddAppData(_appName, _appDataValues);
                    created = true;
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }
            else if (labelStyle.LabelType == 2) // table labels
            {
                // The table content comes from LabelTable, so whether captions run down or across
                // follows the style's LinesAsRow.
                IAcadTable lbl = new AcadTable(insertionPoint, LabelTable(surface, labelStyle), labelStyle.SelectedLabelStyleName, labelStyle.SelectedLabelLayerName, labelStyle.LabelHeight);
                if (lbl.IsDrawn)
                {
                    if (!isUpdate)
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, ObjectNames.Table));
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, ObjectNames.Table));
                    }

                    lbl.XData.AddAppData(_appName, _appDataValues);
                    created = true;
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }

            // True only when one of the three branches drew its object and attached the xdata.
            return created;
        }

        /// <summary>
        /// Replaces a label by drawing a new one at the old label's location with isUpdate set,
        /// then removing the old one. The old label is removed only after the new one succeeds, so
        /// a failed creation leaves the original in the drawing and reports its handle instead.
        /// </summary>
        private static bool RecreateLabel(ObjectId labelId, ISurface surface, SurfaceStatisticLabelStyle style)
        {
            // GetInsertionPointFromLabel returns null for ids that are not MText, MLeader or
            // table, and that value is passed on to CreateLabel as it is.
            bool success = CreateLabel(GetInsertionPointFromLabel(labelId), surface, style, true);
            if(success)
            {
                AutoCAD.RemoveFromDrawing(labelId);
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSurfaceStatLabelNotUpdated, labelId.Handle.ToString()));
            }

            return success;
        }

        /// <summary>
        /// Refreshes existing labels with the given style, for every id carrying this module's
        /// xdata. Values[0] is converted with Convert.ToInt64 into a Handle to open the surface;
        /// Values[1], the stored style name, is not read, so every label takes the passed style.
        /// Ids with no xdata under the application name or with an empty value list are skipped
        /// without a message, as is every id when style is null.
        /// </summary>
        public static void UpdateLabels(ObjectIdCollection labelIds, SurfaceStatisticLabelStyle style)
        {
            // An empty collection does nothing.
            if (labelIds.Count > 0)
            {
                // go through each id
                foreach (ObjectId id in labelIds)
                {
                    // get xdata from label
                    IRegAppData labelData = new MelmevexEntity(id).XData.GetAppData("Melmevex_SurfStatLabels");

                    // if there is some data, update the label from it
                    if (labelData != null && labelData.Values.Count > 0)
                    {
                        // get the surface
                        ISurface surface = new Surface(new Handle(Convert.ToInt64(labelData.Values[0])));

                        // continue if there is a style and surface
                        if (surface != null && style != null)
                        {
                            // check the label's object type and continue with update
                            if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText)))
                            {
                                // mtext update
                                IMText mText = new MText(id)
                                {
                                    Content = LabelText(surface, style),
                                    Layer = new Layer(style.SelectedLabelLayerName)
                                };

                                // Content and layer are always rewritten, but the text style name
                                // is applied only when the style's LabelType is the MText kind and
                                // the name is non-empty; the object stays an MText even if the
                                // style now asks for another label type, and its xdata is not
                                // rewritten.
                                if (style.LabelType == 0 && !string.IsNullOrEmpty(style.SelectedLabelStyleName))
                                {
                                    mText.StyleName = style.SelectedLabelStyleName;
                                }
                            }
                            else if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MLeader)))
                            {
                                // mleader update
                                IMLeader mLeader = new MLeader(id)
                                {
                                    Content = LabelText(surface, style),
                                    Layer = new Layer(style.SelectedLabelLayerName),
                                };

                                // Same rule as the MText branch: the style name is applied only
                                // for an MLeader-type style with a non-empty name, and the object
                                // keeps its kind.
                                if (style.LabelType == 1 && !string.IsNullOrEmpty(style.SelectedLabelStyleName))
                                {
                                    mLeader.StyleName = style.SelectedLabelStyleName;
                                }
                            }
                            else if (id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Table)))
                            {
                                // table update
                                IAcadTable tbl = new AcadTable(id);
                                // Tables are not edited in place: a new table is built at the old
                                // table's location from LabelTable with the current style
                                // settings.
                                IAcadTable newTbl = new AcadTable(tbl.Location, LabelTable(surface, style), style.SelectedLabelStyleName, style.SelectedLabelLayerName, style.LabelHeight, false);
                                // The new table gets fresh xdata and the old one is erased only if
                                // the new one was drawn; if drawing fails the old table stays and
                                // no message is written.
                                if (newTbl.IsDrawn)
                                {
                                    // attach data
                                    string _appName = "Melmevex_SurfStatLabels";
                                    // Same payload as CreateLabel, surface handle first and style
                                    // name second, so a later UpdateLabels call can find the
                                    // surface again.
                                    List<object> _appDataValues = new List<object>() { surface.Handle, style.Name };
                                    newTbl.XData.AddAppData(_appName, _appDataValues);

                                    // delete old
                                    tbl.Erase();
                                }
                            }
                            else
                            {
                                // Ids whose object class is none of the three label kinds report
                                // the not-placed error and are left untouched.
                                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a label id to its location by object class, checking MText, then MLeader, then
        /// table; any other class yields null.
        /// </summary>
        private static IPoint GetInsertionPointFromLabel(ObjectId labelId)
        {
            IPoint pt = null;
            if (labelId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MText)))
            {
                pt = new MText(labelId).Location;
            }
            else if (labelId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MLeader)))
            {
                pt = new MLeader(labelId).Location;
            }
            else if (labelId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Table)))
            {
                pt = new AcadTable(labelId).Location;
            }

            return pt;
        }
    }
}
