/// <summary>
/// Civil 3D Settings Class
/// </summary>
//: namespaces

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Security;
using System.Windows.Media;
using System.Xml.Serialization;
using static System.Math;
using static System.Net.Mime.MediaTypeNames;

namespace SolsaTix.Classes
{
    /// <summary>
    /// Civil 3D Settings Class
    /// </summary>
    public static partial class Civil3D
    {
        #region Settings Sub Class

        /// <summary>
        /// Civil 3D Settings Sub Class
        /// </summary>
        public static partial class Settings
        {
            #region Drawing Settings Sub Class
            /// <summary>
            /// Civil 3D Settings Drawing Settings Sub Class
            /// </summary>
            public static partial class DrawingSettings
            {
                #region Unit Zone Settings Sub Class
                /// <summary>
                /// Civil 3D Settings Drawing Settings Unit Zone Settings Sub Class
                /// </summary>
                public static partial class UnitZoneSettings
                {
                    #region Measurement Use US Imperial Method
                    /// <summary>
                    /// Checks whether the drawing converts imperial units using the US survey foot
                    /// </summary>
                    /// <param name="civilDocument">Civil document to check, the active one when omitted</param>
                    /// <returns>True when the US survey foot is used</returns>
                    public static bool UseUSSurveyFoot(CivilDocument civilDocument = null)
                    {
                        // Falls back to the active document so callers can omit the argument; a
                        // null from the active lookup would fail on the next line.
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        // Any other conversion setting, including the international foot, yields
                        // false, so false does not mean metric units.
                        return civilDocument.Settings.DrawingSettings.UnitZoneSettings.ImperialToMetricConversion == ImperialToMetricConversion.UsSurveyFoot;
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
