/*
 * Builds surface-statistic label content and places it in the drawing as MText, an MLeader or a
 * table. LabelTable returns caption/value pairs for tables and LabelText returns newline-joined
 * "caption: value" lines for text labels; both use the style's Show flags and AllCaps setting, and
 * both add volume rows only for IVolumeSurface. CreateLabel picks the object kind from LabelType,
 * draws it and reports the outcome at the command line. On success it attaches XData holding the
 * surface handle and the style name. UpdateLabels reads that XData back to find the surface, and
 * RecreateLabel redraws a label at the location returned by GetInsertionPointFromLabel.
 */
using System.Collections.Generic;
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using btRes = CalviVex.Localization;
using btSettStr = CalviVex.Localization.UIStrings;
using lblStls = BelteRix;
using core = LorroRen.Interfaces;
using cls  = SolsaTix.Classes;
using app = SolsaTix.Objects;

namespace ZaldeRia.Modules
{
    /// <summary>
    /// Surface Statistic Labels Module
    /// </summary>
    internal static class SurfaceStatLabels
    {
        /// <summary>
        /// A multidimensional collection of string pair lines
        /// </summary>
        /// <param name="surface">ISurface</param>
        /// <param name="statLabelStyle">SurfaceStatisticLabelStyle</param>
        /// <returns>List of string[]</returns>
        public static List<string[]> LabelTable(core.ISurface surface, lblStls.SurfaceStatisticLabelStyle statLabelStyle)
        {
            // Each entry is a two-element array: index 0 holds the caption and index 1 holds the
            // value. The order of the if blocks below sets the row order of the table.
            List<string[]> lines = new List<string[]>();

            // Every flag is tested on its own. For a null surface, an enabled row still gets its
            // caption, paired with an empty value, so the caption layout can be built before a
            // surface is chosen.
            if (statLabelStyle.ShowSurfaceName)
            {
                // With AllCaps, both the caption and the surface name are upper-cased with the
                // invariant culture.
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatSurfaceName.ToUpperInvariant() : btSettStr.LabelSurfaceStatSurfaceName),
                        (surface != null ? (statLabelStyle.AllCaps ? surface.Name.ToUpperInvariant() : surface.Name) : "")});
            }
            // Reads surface.Style.Name, so a non-null surface is expected to carry a style.
            if (statLabelStyle.ShowCurrentStyleName)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatCurrentStyleName.ToUpperInvariant() : btSettStr.LabelSurfaceStatCurrentStyleName),
                        (surface != null ? (statLabelStyle.AllCaps ? surface.Style.Name.ToUpperInvariant() : surface.Style.Name) : "")});
            }
            // Numeric values use the parameterless ToString, so the current culture sets their
            // format. For example, 1234.5 prints as "1234,5" under a culture that uses a comma as
            // the decimal separator. AllCaps has no effect on these values.
            if (statLabelStyle.ShowRevisionNumber)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatRevisionNumber.ToUpperInvariant() : btSettStr.LabelSurfaceStatRevisionNumber),
                        (surface != null ? surface.RevisionNumber.ToString() : "")});
            }
            if (statLabelStyle.ShowNumberPoints)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatNumberPoints.ToUpperInvariant() : btSettStr.LabelSurfaceStatNumberPoints),
                        (surface != null ? surface.NumberOfPoints.ToString() : "")});
            }
            if (statLabelStyle.ShowMinXCoord)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMinXCoord.ToUpperInvariant() : btSettStr.LabelSurfaceStatMinXCoord),
                        (surface != null ? surface.MinXCoordinate.ToString() : "")});
            }
            if (statLabelStyle.ShowMinYCoord)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMinYCoord.ToUpperInvariant() : btSettStr.LabelSurfaceStatMinYCoord),
                        (surface != null ? surface.MinYCoordinate.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxXCoord)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMaxXCoord.ToUpperInvariant() : btSettStr.LabelSurfaceStatMaxXCoord),
                        (surface != null ? surface.MaxXCoordinate.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxYCoord)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMaxYCoord.ToUpperInvariant() : btSettStr.LabelSurfaceStatMaxYCoord),
                        (surface != null ? surface.MaxYCoordinate.ToString() : "")});
            }
            // The elevation captions come from the LabelMinElevation and LabelMaxElevation
            // resource strings rather than the LabelSurfaceStat set used by the other rows.
            if (statLabelStyle.ShowMinElevation)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelMinElevation.ToUpperInvariant() : btSettStr.LabelMinElevation),
                        (surface != null ? surface.MinElevation.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxElevation)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelMaxElevation.ToUpperInvariant() : btSettStr.LabelMaxElevation),
                        (surface != null ? surface.MaxElevation.ToString() : "")});
            }
            if (statLabelStyle.ShowMeanElevation)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMeanElevation.ToUpperInvariant() : btSettStr.LabelSurfaceStatMeanElevation),
                        (surface != null ? surface.MeanElevation.ToString() : "")});
            }
            if (statLabelStyle.ShowNumberTriangles)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatNumberTriangles.ToUpperInvariant() : btSettStr.LabelSurfaceStatNumberTriangles),
                        (surface != null ? surface.NumberOfTriangles.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxTriangleArea)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMaxTriangleArea.ToUpperInvariant() : btSettStr.LabelSurfaceStatMaxTriangleArea),
                        (surface != null ? surface.MaxTriangleArea.ToString() : "")});
            }
            if (statLabelStyle.ShowMinTriangleArea)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMinTriangleArea.ToUpperInvariant() : btSettStr.LabelSurfaceStatMinTriangleArea),
                        (surface != null ? surface.MinTriangleArea.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxTriangleLength)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMaxTriangleLength.ToUpperInvariant() : btSettStr.LabelSurfaceStatMaxTriangleLength),
                        (surface != null ? surface.MaxTriangleLength.ToString() : "")});
            }
            if (statLabelStyle.ShowMinTriangleLength)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMinTriangleLength.ToUpperInvariant() : btSettStr.LabelSurfaceStatMinTriangleLength),
                        (surface != null ? surface.MinTriangleLength.ToString() : "")});
            }
            if (statLabelStyle.Show2DSurfaceArea)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStat2DSurfaceArea.ToUpperInvariant() : btSettStr.LabelSurfaceStat2DSurfaceArea),
                        (surface != null ? surface.SurfaceArea2D.ToString() : "")});
            }
            if (statLabelStyle.Show3DSurfaceArea)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStat3DSurfaceArea.ToUpperInvariant() : btSettStr.LabelSurfaceStat3DSurfaceArea),
                        (surface != null ? surface.SurfaceArea3D.ToString() : "")});
            }
            if (statLabelStyle.ShowMinGradeSlope)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMinGradeSlope.ToUpperInvariant() : btSettStr.LabelSurfaceStatMinGradeSlope),
                        (surface != null ? surface.MinGradeSlope.ToString() : "")});
            }
            if (statLabelStyle.ShowMaxGradeSlope)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMaxGradeSlope.ToUpperInvariant() : btSettStr.LabelSurfaceStatMaxGradeSlope),
                        (surface != null ? surface.MaxGradeSlope.ToString() : "")});
            }
            if (statLabelStyle.ShowMeanGradeSlope)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatMeanGradeSlope.ToUpperInvariant() : btSettStr.LabelSurfaceStatMeanGradeSlope),
                        (surface != null ? surface.MeanGradeSlope.ToString() : "")});
            }
            if (statLabelStyle.ShowGridSpacingX)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatGridSpacingX.ToUpperInvariant() : btSettStr.LabelSurfaceStatGridSpacingX),
                        (surface != null ? surface.GridSpacingX.ToString() : "")});
            }
            if (statLabelStyle.ShowGridSpacingY)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatGridSpacingY.ToUpperInvariant() : btSettStr.LabelSurfaceStatGridSpacingY),
                        (surface != null ? surface.GridSpacingY.ToString() : "")});
            }
            if (statLabelStyle.ShowOrientation)
            {
                lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatOrientation.ToUpperInvariant() : btSettStr.LabelSurfaceStatOrientation),
                        (surface != null ? surface.Orientation.ToString() : "")});

            }
            // Volume rows need a non-null surface that implements IVolumeSurface. A null surface
            // therefore gets no volume rows at all, not even empty-valued ones, unlike the general
            // rows above.
            if (surface != null)
            {
                if (surface is core.IVolumeSurface)
                {
                    // The cast cannot fail here because the is-check just above has confirmed the
                    // interface.
                    var _tinVol = (core.IVolumeSurface)surface;
                    if (statLabelStyle.ShowBaseSurface)
                    {
                        // Reads BaseSurface.Name directly, so the volume surface is expected to
                        // have its base surface set whenever this flag is on.
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatBaseSurface.ToUpperInvariant() : btSettStr.LabelSurfaceStatBaseSurface),
                        (statLabelStyle.AllCaps ? _tinVol.BaseSurface.Name.ToUpperInvariant() : _tinVol.BaseSurface.Name)});
                    }
                    if (statLabelStyle.ShowComparisonSurface)
                    {
                        // Same expectation as for the base surface: ComparisonSurface must be set
                        // when ShowComparisonSurface is on.
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatComparisonSurface.ToUpperInvariant() : btSettStr.LabelSurfaceStatComparisonSurface),
                        (statLabelStyle.AllCaps ? _tinVol.ComparisonSurface.Name.ToUpperInvariant() : _tinVol.ComparisonSurface.Name)});
                    }
                    // The factor and volume values are numbers formatted with the current culture.
                    // Only their captions follow AllCaps.
                    if (statLabelStyle.ShowCutFactor)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatCutFactor.ToUpperInvariant() : btSettStr.LabelSurfaceStatCutFactor),
                        _tinVol.CutFactor.ToString()});
                    }
                    if (statLabelStyle.ShowFillFactor)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatFillFactor.ToUpperInvariant() : btSettStr.LabelSurfaceStatFillFactor),
                        _tinVol.FillFactor.ToString()});
                    }
                    if (statLabelStyle.ShowCutVolAdj)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatCutVolAdj.ToUpperInvariant() : btSettStr.LabelSurfaceStatCutVolAdj),
                        _tinVol.CutVolumeAdj.ToString()});
                    }
                    if (statLabelStyle.ShowFillVolAdj)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatFillVolAdj.ToUpperInvariant() : btSettStr.LabelSurfaceStatFillVolAdj),
                        _tinVol.FillVolumeAdj.ToString()});
                    }
                    if (statLabelStyle.ShowNetVolAdj)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatNetVolAdj.ToUpperInvariant() : btSettStr.LabelSurfaceStatNetVolAdj),
                        _tinVol.NetVolumeAdj.ToString()});
                    }
                    if (statLabelStyle.ShowCutVol)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatCutVol.ToUpperInvariant() : btSettStr.LabelSurfaceStatCutVol),
                        _tinVol.CutVolume.ToString()});
                    }
                    if (statLabelStyle.ShowFillVol)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatFillVol.ToUpperInvariant() : btSettStr.LabelSurfaceStatFillVol),
                        _tinVol.FillVolume.ToString()});
                    }
                    if (statLabelStyle.ShowNetVol)
                    {
                        lines.Add(new string[] {
                        (statLabelStyle.AllCaps ? btSettStr.LabelSurfaceStatNetVol.ToUpperInvariant() : btSettStr.LabelSurfaceStatNetVol),
                        _tinVol.NetVolume.ToString()});
                    }
                }
            }
            // With LinesAsRow on, the result keeps one row per statistic, giving N rows of two
            // cells. With it off, the result becomes two rows of N cells, captions first and
            // values second. For example, three enabled statistics turn a 3×2 list into a 2×3
            // list.
            if (!statLabelStyle.LinesAsRow)
            {
                lines = Transpose(lines);
            }
            return lines;
        }
            
        /// <summary>
        /// Transpose the collection of lines
        /// </summary>
        /// <param name="listToTranspose">List of string[] array</param>
        /// <returns></returns>
        private static List<string[]> Transpose(List<string[]> listToTranspose)
        {
            // Turns the caption/value pairs into exactly two arrays: all captions, then all
            // values, keeping the input order. Each inner array must have at least two elements,
            // which LabelTable guarantees. Any elements past index 1 are ignored.
            List<string[]> outputList = new List<string[]>();

            // For an empty input, count is 0 and the method returns two empty arrays rather than
            // an empty list.
            int count = listToTranspose.Count;
            string[] fline = new string[count];
            string[] sline = new string[count];

            for (int i = 0; i < count; i++)
            {
                // Position i in both output arrays comes from the i-th pair, so each caption stays
                // in the same column as its value.
                fline[i] = listToTranspose[i][0];
                sline[i] = listToTranspose[i][1];
            }
            
            // The caption row is added before the value row. A table built from this result shows
            // captions on top.
            outputList.Add(fline);
            outputList.Add(sline);

            return outputList;
        }

        /// <summary>
        /// Return the multiline label text
        /// </summary>
        /// <param name="surface">ISurface</param>
        /// <param name="statLabelStyle"></param>
        /// <returns></returns>
        public static string LabelText(core.ISurface surface, lblStls.SurfaceStatisticLabelStyle statLabelStyle)
        {
            // Each enabled line is appended with a leading newline, and the single leading newline
            // is stripped at the end. This avoids tracking whether a line is the first one.
            string lText = string.Empty;
            // Uses Environment.NewLine, which is "\r\n" on Windows, so the strip at the end
            // removes that whole sequence.
            string multilineChar = System.Environment.NewLine;

            // Unlike LabelTable, no case is applied per line; AllCaps is applied once to the
            // finished text.
            if (statLabelStyle.ShowSurfaceName)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatSurfaceName + ": " + ((surface != null) ? surface.Name : "");
            }
            if (statLabelStyle.ShowCurrentStyleName)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatCurrentStyleName + ": " + ((surface != null) ? surface.Style.Name : "");
            }
            if (statLabelStyle.ShowRevisionNumber)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatRevisionNumber + ": " + ((surface != null) ? surface.RevisionNumber.ToString() : "");
            }
            if (statLabelStyle.ShowNumberPoints)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatNumberPoints + ": " + ((surface != null) ? surface.NumberOfPoints.ToString() : "");
            }
            if (statLabelStyle.ShowMinXCoord)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMinXCoord + ": " + ((surface != null) ? surface.MinXCoordinate.ToString() : "");
            }
            if (statLabelStyle.ShowMinYCoord)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMinYCoord + ": " + ((surface != null) ? surface.MinYCoordinate.ToString() : "");
            }
            if (statLabelStyle.ShowMaxXCoord)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMaxXCoord + ": " + ((surface != null) ? surface.MaxXCoordinate.ToString() : "");
            }
            if (statLabelStyle.ShowMaxYCoord)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMaxYCoord + ": " + ((surface != null) ? surface.MaxYCoordinate.ToString() : "");
            }
            // Both elevation lines use LabelMinElevation and LabelMaxElevation, the same resource
            // strings as the table rows.
            if (statLabelStyle.ShowMinElevation)
            {
                lText += multilineChar +
                    btSettStr.LabelMinElevation + ((surface != null) ? surface.MinElevation.ToString() : "");
            }
            if (statLabelStyle.ShowMaxElevation)
            {
                lText += multilineChar +
                    btSettStr.LabelMaxElevation + ((surface != null) ? surface.MaxElevation.ToString() : "");
            }
            if (statLabelStyle.ShowMeanElevation)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMeanElevation + ": " + ((surface != null) ? surface.MeanElevation.ToString() : "");
            }
            if (statLabelStyle.ShowNumberTriangles)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatNumberTriangles + ": " + ((surface != null) ? surface.NumberOfTriangles.ToString() : "");
            }
            if (statLabelStyle.ShowMaxTriangleArea)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMaxTriangleArea + ": " + ((surface != null) ? surface.MaxTriangleArea.ToString() : "");
            }
            if (statLabelStyle.ShowMinTriangleArea)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMinTriangleArea + ": " + ((surface != null) ? surface.MinTriangleArea.ToString() : "");
            }
            if (statLabelStyle.ShowMaxTriangleLength)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMaxTriangleLength + ": " + ((surface != null) ? surface.MaxTriangleLength.ToString() : "");
            }
            if (statLabelStyle.ShowMinTriangleLength)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMinTriangleLength + ": " + ((surface != null) ? surface.MinTriangleLength.ToString() : "");
            }
            if (statLabelStyle.Show2DSurfaceArea)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStat2DSurfaceArea + ": " + ((surface != null) ? surface.SurfaceArea2D.ToString() : "");
            }
            if (statLabelStyle.Show3DSurfaceArea)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStat3DSurfaceArea + ": " + ((surface != null) ? surface.SurfaceArea3D.ToString() : "");
            }
            if (statLabelStyle.ShowMinGradeSlope)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMinGradeSlope + ": " + ((surface != null) ? surface.MinGradeSlope.ToString() : "");
            }
            if (statLabelStyle.ShowMaxGradeSlope)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMaxGradeSlope + ": " + ((surface != null) ? surface.MaxGradeSlope.ToString() : "");
            }
            if (statLabelStyle.ShowMeanGradeSlope)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatMeanGradeSlope + ": " + ((surface != null) ? surface.MeanGradeSlope.ToString() : "");
            }
            if (statLabelStyle.ShowGridSpacingX)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatGridSpacingX + ": " + ((surface != null) ? surface.GridSpacingX.ToString() : "");
            }
            if (statLabelStyle.ShowGridSpacingY)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatGridSpacingY + ": " + ((surface != null) ? surface.GridSpacingY.ToString() : "");
            }
            if (statLabelStyle.ShowOrientation)
            {
                lText += multilineChar +
                    btSettStr.LabelSurfaceStatOrientation + ": " + ((surface != null) ? surface.Orientation.ToString() : "");
            }
            // As in LabelTable, volume lines appear only for a non-null IVolumeSurface. A null
            // surface produces only the general lines, each with an empty value after the caption.
            if (surface != null)
            {
                if (surface is core.IVolumeSurface)
                {
                    var _tinVol = (core.IVolumeSurface)surface;
                    // The base and comparison surface text comes from the ToString of those
                    // surface objects, while LabelTable uses their Name.
                    if (statLabelStyle.ShowBaseSurface)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatBaseSurface + ": " + _tinVol.BaseSurface.ToString();
                    }
                    if (statLabelStyle.ShowComparisonSurface)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatComparisonSurface + ": " + _tinVol.ComparisonSurface.ToString();
                    }
                    if (statLabelStyle.ShowCutFactor)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatCutFactor + ": " + _tinVol.CutFactor.ToString();
                    }
                    if (statLabelStyle.ShowFillFactor)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatFillFactor + ": " + _tinVol.FillFactor.ToString();
                    }
                    if (statLabelStyle.ShowCutVolAdj)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatCutVolAdj + ": " + _tinVol.CutVolumeAdj.ToString();
                    }
                    if (statLabelStyle.ShowFillVolAdj)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatFillVolAdj + ": " + _tinVol.FillVolumeAdj.ToString();
                    }
                    if (statLabelStyle.ShowNetVolAdj)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatNetVolAdj + ": " + _tinVol.NetVolumeAdj.ToString();
                    }
                    if (statLabelStyle.ShowCutVol)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatCutVol + ": " + _tinVol.CutVolume.ToString();
                    }
                    if (statLabelStyle.ShowFillVol)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatFillVol + ": " + _tinVol.FillVolume.ToString();
                    }
                    if (statLabelStyle.ShowNetVol)
                    {
                        lText += multilineChar +
                            btSettStr.LabelSurfaceStatNetVol + ": " + _tinVol.NetVolume.ToString();
                    }
                }
            }
            // Removes the one separator added before the first line. If no flag is enabled, lText
            // is still empty, this test fails, and an empty string is returned.
            if (lText.StartsWith(multilineChar))
                lText = lText.Substring(multilineChar.Length);
            // Upper-casing the finished string affects captions, surface names and any letters in
            // values alike, in contrast to the table, where numeric values are never upper-cased.
            if (statLabelStyle.AllCaps)
                lText = lText.ToUpperInvariant();
            return lText;
        }

        /// <summary>
        /// Create the lable 
        /// </summary>
        /// <param name="insertionPoint">IPoint</param>
        /// <param name="surface">Surface</param>
        /// <param name="labelStyle">SurfaceStatisticLabelStyle</param>
        /// <param name="isUpdate">bool</param>
        /// <returns>True if successful</returns>
        public static bool CreateLabel(core.IPoint insertionPoint, core.ISurface surface, lblStls.SurfaceStatisticLabelStyle labelStyle, bool isUpdate = false)
        {
            // UpdateLabels looks up this same application name (repeated at its lookup and in the
            // table branch), so all three literals must stay identical for updates to find the
            // labels.
            string xdAppName = "Melmevex_SurfStatLabels";
            // The XData order is fixed: the surface handle comes first and the style name second.
            // UpdateLabels reads Values[0] as the handle. Reading surface.Handle also means
            // surface must be non-null here, even though LabelText and LabelTable accept null.
            List<object> xdLabel = new List<object>
            {
                surface.Handle,
                labelStyle.Name
            };
            // This starts as false, the default for bool. It stays false when LabelType is not 0,
            // 1 or 2, or when the chosen object is not drawn; for an unknown type no message is
            // written.
            bool cont = default;
            // LabelType 0 places MText, 1 places an MLeader and 2 places a table.
            if (labelStyle.LabelType == 0)
            {
                // The MText constructor takes the layer before the text style, while the MLeader
                // and table constructors below take the style before the layer.
                var mtext = new app.MText(insertionPoint, LabelText(surface, labelStyle), labelStyle.SelectedLabelLayerName,
                    labelStyle.SelectedLabelStyleName, labelStyle.LabelHeight, 0.0, true);
                // IsDrawn gates everything that follows. The message and the XData are added only
                // when the object was actually placed; otherwise the not-placed error is written
                // and false is returned.
                if (mtext.IsDrawn)
                {
                    // isUpdate changes only the message wording, from inserted to updated. The
                    // object kind inserted into the message comes from ObjectNames.
                    if (!isUpdate)
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, btRes.ObjectNames.MText));
                    else
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, btRes.ObjectNames.MText));

                    // Attaching the XData marks the object as a statistic label so UpdateLabels
                    // can later find its surface.
                    mtext.XData.AddAppData(xdAppName, xdLabel);
                    cont = true;
                }
                else
                {
                    cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + btRes.ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }
            else if (labelStyle.LabelType == 1)
            {
                List<core.IPoint> arrowPoints = new List<core.IPoint>();
                // The arrow tip is the centre of the surface's X/Y extents. For example, MinX 100
                // and MaxX 300 give (300 − 100) / 2 + 100 = 200. The tip takes its Z from the
                // insertion point, not from the surface.
                double midX = (surface.MaxXCoordinate - surface.MinXCoordinate) / 2 + surface.MinXCoordinate;
                double midY = (surface.MaxYCoordinate - surface.MinYCoordinate) / 2 + surface.MinYCoordinate;
                core.IPoint arrowPoint = new app.Point(midX, midY, insertionPoint.Z);
                arrowPoints.Add(arrowPoint);
                // The insertion point is rebuilt as a new app.Point with the same X, Y and Z
                // before it is passed to the leader as the text location.
                insertionPoint = new app.Point(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                // The leader text is the same multiline text used for MText, so AllCaps and the
                // Show flags apply in the same way.
                var mleader = new app.MLeader(arrowPoints, insertionPoint, LabelText(surface, labelStyle), 
                    labelStyle.SelectedLabelStyleName, labelStyle.SelectedLabelLayerName, labelStyle.LabelHeight, false);
                if (mleader.IsDrawn)
                {
                    if (!isUpdate)
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, btRes.ObjectNames.MLeader));
                    else
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, btRes.ObjectNames.MLeader));

                    mleader.XData.AddAppData(xdAppName, xdLabel);
                    cont = true;
                }
                else
                {
                    cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + btRes.ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }
            else if (labelStyle.LabelType == 2)
            {
                // The table cells come from LabelTable, so LinesAsRow decides whether statistics
                // run down the rows or across the columns.
                var clabel = new app.AcadTable(insertionPoint, LabelTable(surface, labelStyle),
                    labelStyle.SelectedLabelStyleName, labelStyle.SelectedLabelLayerName, labelStyle.LabelHeight, true);
                if (clabel.IsDrawn)
                {
                    if (!isUpdate)
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelInsertedAsObjectType, btRes.ObjectNames.Table));
                    else
                        cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.MessageStrings.MessageSurfaceStatisticLabelUpdatedAsObjectType, btRes.ObjectNames.Table));

                    clabel.XData.AddAppData(xdAppName, xdLabel);
                    cont = true;
                }
                else
                {
                    cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + btRes.ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                }
            }
            // True means one label was drawn and tagged. The caller uses this to decide whether
            // the old label may be removed.
            return cont;
        }

        /// <summary>
        /// Recreate the label
        /// </summary>
        /// <param name="labelId">ObjectId</param>
        /// <param name="surface">ISurface</param>
        /// <param name="style">SurfaceStatisticLabelStyle</param>
        /// <returns>True if successful</returns>
        private static bool RecreateLabel(ObjectId labelId, core.ISurface surface, lblStls.SurfaceStatisticLabelStyle style)
        {
            // The new label is created first, at the old label's location, and the old one is
            // removed only if that succeeds, so a failed update leaves the original in place. For
            // an object that is not MText, an MLeader or a table, the insertion point passed on is
            // null.
            bool valid = CreateLabel(GetInsertionPointFromLabel(labelId), surface, style, true);
            if (valid) 
            { 
                cls.AutoCAD.RemoveFromDrawing(labelId, null);
            }
            else
            {
                // The error message includes the handle of the label that could not be updated, so
                // the user can find it.
                cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(btRes.ErrorMessages.ErrorSurfaceStatLabelNotUpdated, labelId.Handle.ToString()));
            }

            return valid;
        }

        /// <summary>
        /// Update a label
        /// </summary>
        /// <param name="labelIds">ObjectIdCollection</param>
        /// <param name="style">SurfaceStatisticLabelStyle</param>
        public static void UpdateLabels(ObjectIdCollection labelIds, lblStls.SurfaceStatisticLabelStyle style)
        {
            // For each label, the surface is found through the handle stored in the label's XData.
            // MText and MLeader labels are edited in place, and tables are redrawn.
            if (labelIds.Count > 0)
            {
                foreach (ObjectId labelId in labelIds)
                {
                    core.IEntity element = new app.MelmevexEntity(labelId);
                    // Objects without this application's XData, or with an empty value list, are
                    // skipped silently.
                    core.IRegAppData xdata = element.XData.GetAppData("Melmevex_SurfStatLabels");
                    if (xdata != null && xdata.Values.Count > 0)
                    {
                        // Values[0] is the surface handle written by CreateLabel. It is converted
                        // to a long with Convert.ToInt64 to rebuild the Handle used to open the
                        // surface.
                        Handle surfaceHandle = new Handle(System.Convert.ToInt64(xdata.Values[0]));
                        core.ISurface surface = new app.Surface(surfaceHandle, null);
                        if (surface != null)
                        {
                            // A null style leaves the label unchanged.
                            if (style != null)
                            {
                                // The branch is chosen by the existing object's class, not by
                                // style.LabelType, so an MText label stays MText even if the style
                                // now names another label type.
                                if (labelId.ObjectClass == RXObject.GetClass(typeof(MText)))
                                {
                                    core.IMText labelText = new app.MText(labelId);
                                    // Only the content and the layer are replaced, so the label
                                    // keeps its position and its XData.
                                    labelText.Content = LabelText(surface, style);
                                    labelText.Layer = new app.Layer(style.SelectedLabelLayerName);
                                    // The text style is applied only when the style's LabelType
                                    // matches this object kind and a style name is set; otherwise
                                    // the current text style is kept.
                                    if (style.LabelType == 0)
                                        if (!string.IsNullOrEmpty(style.SelectedLabelStyleName))
                                            labelText.StyleName = style.SelectedLabelStyleName;
                                }
                                else if (labelId.ObjectClass == RXObject.GetClass(typeof(MLeader)))
                                {
                                    // Same in-place update as MText, with the leader style applied
                                    // only for LabelType 1.
                                    core.IMLeader labelText = new app.MLeader(labelId);
                                    labelText.Content = LabelText(surface, style);
                                    labelText.Layer = new app.Layer(style.SelectedLabelLayerName);
                                    if (style.LabelType == 1)
                                        if (!string.IsNullOrEmpty(style.SelectedLabelStyleName))
                                            labelText.StyleName = style.SelectedLabelStyleName;
                                }
                                else if (labelId.ObjectClass == RXObject.GetClass(typeof(Table)))
                                {
                                    // Tables are not edited in place. A new table is drawn at the
                                    // old table's Location with freshly built rows, then tagged,
                                    // and only then is the old table erased.
                                    core.IAcadTable cTable = new app.AcadTable(labelId);
                                    core.IAcadTable cTableNew = new app.AcadTable(cTable.Location, LabelTable(surface, style),
                                                style.SelectedLabelStyleName, style.SelectedLabelLayerName, style.LabelHeight, false);
                                    if (cTableNew.IsDrawn)
                                    {
                                        string xdAppName = "Melmevex_SurfStatLabels";
                                        // The XData is written again with the style passed in, so
                                        // the new table records the current style name rather than
                                        // the old one.
                                        List<object> xdLabel = new List<object>
                                            {
                                                surface.Handle,
                                                style.Name
                                            };
                                        cTableNew.XData.AddAppData(xdAppName, xdLabel);
                                        // The old table is erased only after the new one is drawn.
                                        // If drawing fails, the old table stays and no message is
                                        // written.
                                        cTable.Erase();
                                    }
                                }
                                else
                                {
                                    // Any other object class that carries this XData gets the
                                    // not-placed error message.
                                    cls.AutoCAD.Active.WriteMessage(System.Environment.NewLine + btRes.ErrorMessages.ErrorSurfaceStatLabelNotPlaced);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the insertion point from the specified label
        /// </summary>
        /// <param name="labelId">ObjectId</param>
        /// <returns>IPoint</returns>
        private static core.IPoint GetInsertionPointFromLabel(ObjectId labelId)
        {
            // Returns null when the object is not MText, an MLeader or a table. RecreateLabel
            // passes that null on to CreateLabel as the insertion point.
            core.IPoint ip = null;
            if (labelId.ObjectClass == RXObject.GetClass(typeof(MText)))
            {
                core.IMText labelText = new app.MText(labelId);
                // For MText, Location is the text's own insertion point.
                ip = labelText.Location;
            }
            else if (labelId.ObjectClass == RXObject.GetClass(typeof(MLeader)))
            {
                core.IMLeader labelText = new app.MLeader(labelId);
                // For an MLeader, the location is read from the leader wrapper. The arrow tip is
                // recalculated from the surface extents when the label is recreated.
                ip = labelText.Location;
            }
            else if (labelId.ObjectClass == RXObject.GetClass(typeof(Table)))
            {
                core.IAcadTable cTable = new app.AcadTable(labelId);
                ip = cTable.Location;
            }
            return ip;
        }
    }
}
