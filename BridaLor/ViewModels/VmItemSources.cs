/*
 * Supplies the fixed and drawing-dependent option lists that the view models bind to, as
 * ObservableCollection instances of ListItem or string. Every list is a static property whose
 * getter builds a new collection on each read, so callers always see the current state and edits
 * to a returned collection are not kept. Lists that depend on the drawing read names through the
 * static Drawing property and come back empty, or hold only their leading placeholder, when no
 * drawing is available. Variants ending in WithNotAssigned or WithBlank put one extra entry at
 * index 0 ahead of the names, so real names start at index 1.
 */
using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces;
using CalviVex.Graphics;
using CalviVex.Localization;
using CalviVex.Modules;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Settings.Enums;

namespace BridaLor.ViewModels
{
    /// <summary>
    /// Has no instance state; every member is static, so the empty constructor exists only so the
    /// type can be created, for example as a binding source.
    /// </summary>
    public class VmItemSources
    {
        /// <summary>
        /// Reads the shared drawing from Globals on every access rather than caching it, so a list
        /// built after the active drawing changes reflects the new one; every drawing-backed getter
        /// below goes through this property.
        /// </summary>
        public static IDrawing Drawing { get { return CalviVex.Modules.Globals.Drawing; } }

        public VmItemSources()
        {

        }

        /// <summary>
        /// Builds two localized entries, true first and false second, each with an icon and the
        /// numeric arguments 20 and 20; a binding that maps by index relies on that order.
        /// </summary>
        public static ObservableCollection<ListItem> TrueFalse
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordTrue, Icons._True, 20,20,""),
                    new ListItem(Keywords.KeywordFalse, Icons._False, 20,20,"")
                };
            }
        }

        /// <summary>
        /// Gives the same two keywords as TrueFalse in the same order but as plain strings, for
        /// controls that bind to text rather than to ListItem.
        /// </summary>
        public static ObservableCollection<string> TrueFalseString
        {
            get
            {
                return new ObservableCollection<string>
                {
                    Keywords.KeywordTrue,
                    Keywords.KeywordFalse
                };
            }
        }

        /// <summary>
        /// Holds five fixed number patterns in which the index equals the count of digits after the
        /// decimal point: index 0 is "0" and index 3 is "0.000". These entries carry an empty icon
        /// and zeros for the numeric arguments.
        /// </summary>
        public static ObservableCollection<ListItem> Precision
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem("0", "", 0, 0, ""),
                    new ListItem("0.0", "", 0, 0, ""),
                    new ListItem("0.00", "", 0, 0, ""),
                    new ListItem("0.000", "", 0, 0, ""),
                    new ListItem("0.0000", "", 0, 0, ""),
                };
            }
        }

        /// <summary>
        /// Holds five fixed patterns that keep one decimal place while the index sets the width
        /// before the point: index i has i + 1 zeros there, so index 2 is "000.0".
        /// </summary>
        public static ObservableCollection<ListItem> LeadingZeros
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem("0.0", "", 0, 0, ""),
                    new ListItem("00.0", "", 0, 0, ""),
                    new ListItem("000.0", "", 0, 0, ""),
                    new ListItem("0000.0", "", 0, 0, ""),
                    new ListItem("00000.0", "", 0, 0, ""),
                };
            }
        }

        /// <summary>
        /// Lists every layer name the drawing reports, in the order it reports them, with no
        /// filtering of empty names; the result is empty when there is no drawing.
        /// </summary>
        public static ObservableCollection<ListItem> Layers
        {
            get
            {
                ObservableCollection<ListItem> layers = new ObservableCollection<ListItem>();
                if (Drawing != null)
                {
                    foreach (string layerName in Drawing.LayerNames)
                    {
                        layers.Add(new ListItem(layerName, Icons.Layer, 20, 20, ""));
                    }
                }
                return layers;
            }
        }

        /// <summary>
        /// Puts the localized not-assigned text, wrapped in angle brackets, at index 0 before the
        /// layer names. With layers "A" and "B" the result is the placeholder, "A", "B", so
        /// selected index 0 means no layer. The placeholder uses the three-argument ListItem
        /// constructor, unlike the layer entries.
        /// </summary>
        public static ObservableCollection<ListItem> LayersWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> layers = new ObservableCollection<ListItem>();
                layers.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.Layer, ""));
                if (Drawing != null)
                {
                    foreach (string sLayerName in Drawing.LayerNames)
                    {
                        layers.Add(new ListItem(sLayerName, Icons.Layer, 20, 20, ""));
                    }
                }
                return layers;
            }
        }

        /// <summary>
        /// Skips null or empty names from the drawing's text style list, so the count can be lower
        /// than the source's; there is no placeholder entry.
        /// </summary>
        public static ObservableCollection<ListItem> TextStyles
        {
            get
            {
                ObservableCollection<ListItem> textStyles = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.AutoCADStyles.TextStyleNames)
                    {
                        // Without this check a null or empty style name from the source would show
                        // up as a blank row in the list.
                        if (!string.IsNullOrEmpty(styleName))
                        {
                            textStyles.Add(new ListItem(styleName, Icons.MtextStyle, 20, 20, ""));
                        }
                    }
                }

                return textStyles;
            }
        }

        /// <summary>
        /// Follows the same pattern as TextStyles, reading multileader style names and dropping
        /// null or empty ones.
        /// </summary>
        public static ObservableCollection<ListItem> MLeaderStyles
        {
            get
            {
                ObservableCollection<ListItem> mLeaderStyles = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.AutoCADStyles.MLeaderStyleNames)
                    {
                        if (!string.IsNullOrEmpty(styleName))
                        {
                            mLeaderStyles.Add(new ListItem(styleName, Icons.MultileaderStyle, 20, 20, ""));
                        }
                    }
                }

                return mLeaderStyles;
            }
        }

        /// <summary>
        /// Reads table style names with the same empty-name filter; it yields the same items from
        /// the same source as TableStyles below.
        /// </summary>
        public static ObservableCollection<ListItem> TableStyleStrings
        {
            get
            {
                ObservableCollection<ListItem> ts = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.AutoCADStyles.TableStyleNames)
                    {
                        if (!string.IsNullOrEmpty(styleName))
                        {
                            ts.Add(new ListItem(styleName, Icons.TableStyle, 20, 20, ""));
                        }
                    }
                }

                return ts;
            }
        }

        /// <summary>
        /// Builds the same list as TableStyleStrings: every non-empty table style name with the
        /// table style icon.
        /// </summary>
        public static ObservableCollection<ListItem> TableStyles
        {
            get
            {
                ObservableCollection<ListItem> ts = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string tableStyleName in Drawing.AutoCADStyles.TableStyleNames)
                    {
                        if (!string.IsNullOrEmpty(tableStyleName))
                        {
                            ts.Add(new ListItem(tableStyleName, Icons.TableStyle, 20, 20, ""));
                        }
                    }
                }

                return ts;
            }
        }

        /// <summary>
        /// Copies the civil surface style names as they come, with no empty-name filter, unlike the
        /// text, multileader and table style lists above.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceStyles
        {
            get
            {
                ObservableCollection<ListItem> surfaceStyles = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceStyleNames)
                    {
                        surfaceStyles.Add(new ListItem(styleName, Icons.SurfaceStyle, 20, 20, ""));
                    }
                }

                return surfaceStyles;
            }
        }

        /// <summary>
        /// Prefixes the surface style names with the bracketed not-assigned entry; that placeholder
        /// uses the surface icon while the names use the surface style icon.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> surfaceStyles = new ObservableCollection<ListItem>();
                surfaceStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.Surface, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceStyleNames)
                    {
                        surfaceStyles.Add(new ListItem(styleName, Icons.SurfaceStyle, 20, 20, ""));
                    }
                }

                return surfaceStyles;
            }
        }

        /// <summary>
        /// Lists the contour label style names after a bracketed not-assigned entry at index 0, all
        /// with the label style icon.
        /// </summary>
        public static ObservableCollection<ListItem> ContourLabelStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> labelStyles = new ObservableCollection<ListItem>();
                labelStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.LabelStyle, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceLabelContourStyleNames)
                    {
                        labelStyles.Add(new ListItem(styleName, Icons.LabelStyle, 20, 20, ""));
                    }
                }

                return labelStyles;
            }
        }

        /// <summary>
        /// Same shape as the contour list, reading spot label style names; index 0 is the bracketed
        /// placeholder.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceSpotLabelStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> labelStyles = new ObservableCollection<ListItem>();
                labelStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.LabelStyle, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceLabelSpotStyleNames)
                    {
                        labelStyles.Add(new ListItem(styleName, Icons.LabelStyle, 20, 20, ""));
                    }
                }

                return labelStyles;
            }
        }

        /// <summary>
        /// Lists spot marker style names after the bracketed placeholder; both the placeholder and
        /// the names use the label style icon.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceLabelSpotMarkerStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> markerStyles = new ObservableCollection<ListItem>();
                markerStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.LabelStyle, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceLabelSpotMarkerStyleNames)
                    {
                        markerStyles.Add(new ListItem(styleName, Icons.LabelStyle, 20, 20, ""));
                    }
                }

                return markerStyles;
            }
        }

        /// <summary>
        /// Lists slope label style names after the bracketed placeholder, with no filtering of the
        /// names.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceLabelSlopeStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> labelStyles = new ObservableCollection<ListItem>();
                labelStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.LabelStyle, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SurfaceLabelSlopeStyleNames)
                    {
                        labelStyles.Add(new ListItem(styleName, Icons.LabelStyle, 20, 20, ""));
                    }
                }

                return labelStyles;
            }
        }

        /// <summary>
        /// Lists profile style names after the bracketed placeholder, all with the profile style
        /// icon.
        /// </summary>
        public static ObservableCollection<ListItem> ProfileStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> profileStyles = new ObservableCollection<ListItem>();
                profileStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.Profile_Style, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.ProfileStyleNames)
                    {
                        profileStyles.Add(new ListItem(styleName, Icons.Profile_Style, 20, 20, ""));
                    }
                }

                return profileStyles;
            }
        }

        /// <summary>
        /// Lists section style names after the bracketed placeholder, all with the section style
        /// icon.
        /// </summary>
        public static ObservableCollection<ListItem> SectionStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> sectionStyles = new ObservableCollection<ListItem>();
                sectionStyles.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.SectionStyle, ""));
                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.SectionStyleNames)
                    {
                        sectionStyles.Add(new ListItem(styleName, Icons.SectionStyle, 20, 20, ""));
                    }
                }

                return sectionStyles;
            }
        }

        /// <summary>
        /// Lists every surface name in the drawing with the surface icon, using the three-argument
        /// ListItem constructor; the result is empty when there is no drawing.
        /// </summary>
        public static ObservableCollection<ListItem> Surfaces
        {
            get
            {
                ObservableCollection<ListItem> surfaces = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string name in Drawing.SurfaceNames)
                    {
                        surfaces.Add(new ListItem(name, Icons.Surface, ""));
                    }
                }
                return surfaces;
            }
        }

        /// <summary>
        /// The placeholder here is the not-assigned text without angle brackets and with an empty
        /// icon, which differs from the bracketed placeholders in the style lists; code that
        /// compares selected text against the placeholder has to match this exact form.
        /// </summary>
        public static ObservableCollection<ListItem> SurfacesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> surfaces = new ObservableCollection<ListItem>();
                surfaces.Add(new ListItem(UIStrings.ListItemNotAssigned, "", ""));
                if (Drawing != null)
                {
                    foreach (string name in Drawing.SurfaceNames)
                    {
                        surfaces.Add(new ListItem(name, Icons.Surface, ""));
                    }
                }
                return surfaces;
            }
        }

        /// <summary>
        /// Reads the drawing's non-volume surface names, a source separate from SurfaceNames, so
        /// volume surfaces are not listed here.
        /// </summary>
        public static ObservableCollection<ListItem> NonVolumeSurfaces
        {
            get
            {
                ObservableCollection<ListItem> surfaces = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string name in Drawing.NonVolumeSurfaceNames)
                    {
                        surfaces.Add(new ListItem(name, Icons.Surface, ""));
                    }
                }
                return surfaces;
            }
        }

        /// <summary>
        /// Puts the unbracketed not-assigned entry with an empty icon at index 0, then the
        /// non-volume surface names.
        /// </summary>
        public static ObservableCollection<ListItem> NonVolumeSurfacesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> surfaces = new ObservableCollection<ListItem>();
                surfaces.Add(new ListItem(UIStrings.ListItemNotAssigned, "", ""));
                if (Drawing != null)
                {
                    foreach (string name in Drawing.NonVolumeSurfaceNames)
                    {
                        surfaces.Add(new ListItem(name, Icons.Surface, ""));
                    }
                }
                return surfaces;
            }
        }

        /// <summary>
        /// Puts an entry with empty text and empty icon at index 0 instead of a not-assigned label,
        /// so an unset choice shows as a blank row; surface names follow from index 1.
        /// </summary>
        public static ObservableCollection<ListItem> SurfacesWithBlank
        {
            get
            {
                ObservableCollection<ListItem> surfaces = new ObservableCollection<ListItem>();
                surfaces.Add(new ListItem("", "", ""));
                if (Drawing != null)
                {
                    foreach (string name in Drawing.SurfaceNames)
                    {
                        surfaces.Add(new ListItem(name, Icons.Surface, ""));
                    }
                }
                return surfaces;
            }
        }

        /// <summary>
        /// Four fixed localized surface types, in the order TIN, grid, TIN volume and grid volume,
        /// each with its own icon; a consumer that maps by index depends on that order.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceTypeList
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(UIStrings.SurfaceTypeTin, Icons.Surface, ""),
                    new ListItem(UIStrings.SurfaceTypeGrid, Icons.SurfaceGrid, ""),
                    new ListItem(UIStrings.SurfaceTypeTinVolume, Icons.SurfaceTinVol, ""),
                    new ListItem(UIStrings.SurfaceTypeGridVolume, Icons.SurfaceGridVol, "")
                };
            }
        }

        /// <summary>
        /// Two fixed unit keywords, inches at index 0 and millimeters at index 1, with an empty
        /// icon and zero numeric arguments.
        /// </summary>
        public static ObservableCollection<ListItem> Units
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordUnitInches, "", 0, 0, ""),
                    new ListItem(Keywords.KeywordUnitMillimeter, "", 0, 0, "")
                };
            }
        }

        /// <summary>
        /// Lists the drawing's alignment names with the alignment icon; the result is empty when
        /// there is no drawing.
        /// </summary>
        public static ObservableCollection<ListItem> Alignments
        {
            get
            {
                ObservableCollection<ListItem> alignments = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string name in Drawing.AlignmentNames)
                    {
                        alignments.Add(new ListItem(name, Icons.Alignment, ""));
                    }
                }

                return alignments;
            }
        }

        /// <summary>
        /// Puts a blank entry at index 0 ahead of the alignment names, matching the pattern of
        /// SurfacesWithBlank.
        /// </summary>
        public static ObservableCollection<ListItem> AlignmentsWithBlank
        {
            get
            {
                ObservableCollection<ListItem> alignments = new ObservableCollection<ListItem>();

                // Added before the drawing check, so even without a drawing the list holds this
                // one blank row.
                alignments.Add(new ListItem("", "", ""));

                if (Drawing != null)
                {
                    foreach (string name in Drawing.AlignmentNames)
                    {
                        alignments.Add(new ListItem(name, Icons.Alignment, ""));
                    }
                }

                return alignments;
            }
        }

        /// <summary>
        /// Three fixed output types whose text is literal rather than taken from UIStrings or
        /// Keywords; all three share the alignment icon.
        /// </summary>
        public static ObservableCollection<ListItem> OutputTypeList
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem("Feature Line", Icons.Alignment, ""),
                    new ListItem("3D Polyline", Icons.Alignment, ""),
                    new ListItem("Polyline", Icons.Alignment, ""),
                };
            }
        }

        /// <summary>
        /// Builds one entry per value of the DwgVersion enum, using each value's name as the text
        /// and the drawing icon; it does not depend on the drawing.
        /// </summary>
        public static ObservableCollection<ListItem> DwgVersionList
        {
            get
            {
                ObservableCollection<ListItem> dwgVersionName = new ObservableCollection<ListItem>();

                // Enum.GetValues returns the values sorted by their underlying numbers, so the
                // list follows that order and not necessarily the order of declaration; the Cast
                // and ToList steps only copy that array.
                foreach (DwgVersion version in ((DwgVersion[])Enum.GetValues(typeof(DwgVersion))).Cast<DwgVersion>().ToList())
                {
                    // Boxing to Enum does not change the result; ToString still gives the member
                    // name of the value.
                    Enum dwgVersionValue = version;

                    dwgVersionName.Add(new ListItem(dwgVersionValue.ToString(), Icons.Drawing, ""));
                }

                return dwgVersionName;
            }
        }

        /// <summary>
        /// Lists feature line style names with the feature line style icon and no empty-name
        /// filter; the result is empty when there is no drawing.
        /// </summary>
        public static ObservableCollection<ListItem> FeatureLineStyles
        {
            get
            {
                ObservableCollection<ListItem> featureLines = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.FeatureLineStyleNames)
                    {
                        featureLines.Add(new ListItem(styleName, Icons.FeatureLine_Style, ""));
                    }
                }
                return featureLines;
            }
        }

        /// <summary>
        /// Lists the drawing's site names with the site icon in source order; the result is empty
        /// when there is no drawing.
        /// </summary>
        public static ObservableCollection<ListItem> Sites
        {
            get
            {
                ObservableCollection<ListItem> sites = new ObservableCollection<ListItem>();

                if (Drawing != null)
                {
                    foreach (string name in Drawing.SiteNames)
                    {
                        sites.Add(new ListItem(name, Icons.Site, ""));
                    }
                }
                return sites;
            }
        }

        /// <summary>
        /// Puts the bracketed not-assigned entry with the site icon at index 0, then the site
        /// names.
        /// </summary>
        public static ObservableCollection<ListItem> SitesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> sites = new ObservableCollection<ListItem>();
                sites.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.Site, ""));
                if (Drawing != null)
                {
                    foreach (string name in Drawing.SiteNames)
                    {
                        sites.Add(new ListItem(name, Icons.Site, ""));
                    }
                }

                return sites;
            }
        }

        /// <summary>
        /// Like FeatureLineStyles but with the bracketed placeholder first; that placeholder uses
        /// the feature line icon while the style names use the feature line style icon.
        /// </summary>
        public static ObservableCollection<ListItem> FeatureLineStylesWithNotAssigned
        {
            get
            {
                ObservableCollection<ListItem> featureLines = new ObservableCollection<ListItem>();
                // Added before the drawing check, so the list always has at least this entry at
                // index 0.
                featureLines.Add(new ListItem("<" + UIStrings.ListItemNotAssigned + ">", Icons.FeatureLine, ""));

                if (Drawing != null)
                {
                    foreach (string styleName in Drawing.CivilStyles.FeatureLineStyleNames)
                    {
                        featureLines.Add(new ListItem(styleName, Icons.FeatureLine_Style, ""));
                    }
                }

                return featureLines;
            }
        }

    }
}
