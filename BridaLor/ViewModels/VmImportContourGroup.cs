/*
 * Holds the styles, visibility flags and points of one surface contour label group for the label
 * import dialog. An instance is filled either from a live label group or from an export string
 * whose first pipe field lists three style entries separated by semicolons and whose remaining
 * fields are points. StyleNames produces text in the same shape as that first field, and the
 * string constructor reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using BridaLor.Objects;
using CalviVex.Localization;

namespace BridaLor.ViewModels
{
    public class VmImportContourGroup : VmSurfContainerBase
    {
        #region Properties
        public ISurfaceContourLabelGroup OriginalLabel { get; }
        public bool ShowMajorContour { get; set; } = true;
        public string MajorContourStyle { get; set; }
        public bool ShowMinorContour { get; set; } = true;
        public string MinorContourStyle { get; set; }
        public bool ShowUserContour { get; set; } = true;
        public string UserContourStyle { get; set; }
        /// <summary>
        /// Joins the major, minor and user style names with semicolons, appending the lower-cased
        /// off keyword in parentheses to any hidden one. With styles A, B and C and only the minor
        /// hidden, the result is A;B(k);C, where k is that keyword. Each read also raises a change
        /// notification for LabelCountText.
        /// </summary>
        public string StyleNames
        {
            get
            {
                var sb = "";

                sb = MajorContourStyle;
                if (ShowMajorContour == false)
                    sb += "(" + Keywords.KeywordOff.ToLower() + ");";
                else
                    sb += ";";
                
                sb += MinorContourStyle;
                if (ShowMinorContour == false)
                    sb += "(" + Keywords.KeywordOff.ToLower() + ");";
                else
                    sb += ";";

                sb += UserContourStyle;
                if (ShowUserContour == false)
                    sb += "(" + Keywords.KeywordOff.ToLower() + ")";
                
                TriggerChanged("LabelCountText");
                return sb;
            }
        }

        public List<IPoint> Points { get; set; } = new List<IPoint>();
        
        #endregion
        #region "Constructors"
        public VmImportContourGroup()
        {

        }
        public VmImportContourGroup(ISurfaceContourLabelGroup labelObject)
        {
            this.OriginalLabel = labelObject;
            this.MajorContourStyle = labelObject.MajorStyle.Name;
            this.MinorContourStyle = labelObject.MinorStyle.Name;
            this.UserContourStyle=labelObject.UserStyle.Name;
            this.ShowMajorContour = labelObject.MajorIsVisible;
            this.ShowMinorContour = labelObject.MinorIsVisible;
            this.ShowUserContour = labelObject.UserIsVisible;
            Points = labelObject.Points;
        }
        /// <summary>
        /// Expects a first pipe field with three semicolon-separated style entries; fewer entries
        /// throw when indexed. An entry containing the parenthesised off keyword turns its
        /// visibility off and keeps only the text before that marker, and visibility otherwise
        /// stays at its default of true.
        /// </summary>
        public VmImportContourGroup(string exportData)
        {
            var keyOff = "(" + Keywords.KeywordOff.ToLower() + ")";
            var strings = exportData.Split("|".ToCharArray());

            //First add the types
            var types = strings[0].Split(";".ToCharArray());
            if (types[0].Contains(keyOff))
            {
                this.ShowMajorContour = false;
                this.MajorContourStyle = types[0].Remove(types[0].IndexOf(keyOff));
            }
            else
            {
                this.MajorContourStyle = types[0];
            }
            if (types[1].Contains(keyOff))
            {
                this.ShowMinorContour = false;
                this.MinorContourStyle = types[1].Remove(types[1].IndexOf(keyOff));
            }
            else
            {
                this.MinorContourStyle = types[1];
            }
            if (types[2].Contains(keyOff))
            {
                this.ShowUserContour = false;
                this.UserContourStyle = types[2].Remove(types[2].IndexOf(keyOff));
            }
            else
            {
                this.UserContourStyle = types[2];
            }


            //Then the points
            for (int i = 1; i < strings.Length; i++)
            {
                var bits = strings[i].Split(",".ToCharArray());
                var x = Double.Parse(bits[0], CultureInfo.InvariantCulture);
                var y = Double.Parse(bits[1], CultureInfo.InvariantCulture);
                var z = 0.0;
                if (bits.Length == 3)
                    z = Double.Parse(bits[2], CultureInfo.InvariantCulture);

                IPoint point = new Objects.Point(x, y, z);
                Points.Add(point);
            }
        }
        #endregion
    }
}
