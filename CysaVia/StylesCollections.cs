/*
 * Holds shared, lazily created instances of two style collections. It also defines the surface
 * statistic label style collection. On construction that collection calls GetCollectibles and, if
 * Count is still zero, seeds three default styles and saves them to the drawing. ReadXml merges
 * imported styles into the loaded ones, renaming clashes, and saves the merged list. WriteXml
 * writes out each loaded style, and ConvertXrecordToCollectible turns drawing records into styles
 * only for the statistic label style type.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using SynoDor.Styles.StyleCollections;
using BelteRix;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using LorroRen.Enums;
using Autodesk.AutoCAD.Geometry;
using AcCoreDb = Autodesk.AutoCAD.DatabaseServices;
using AcCoreApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcCommandResult = Autodesk.AutoCAD.EditorInput.PromptStatus;
using AcPoint = Autodesk.AutoCAD.Geometry.Point3d;
using LorroRen.Interfaces.Collections;
using Settings;
namespace CysaVia
{
    /// <summary>
    /// Both collections live in static fields, so every caller in the process shares the same
    /// instance until a setter or LoadCollections replaces it.
    /// </summary>
    public static class StylesCollections
    {

        private static SurfaceStatisticLabelStyleCollection _SurfaceStatisticLabelStyleCollection;

        private static ExtFeatureLineOffsetsCollection _FLStepOffsetExtended_Offsets;


        public static SurfaceStatisticLabelStyleCollection SurfaceStatisticLabels
        {
            get {
                // The collection is created on first read. Assigning null through the setter makes
                // the next read build a new instance, whose constructor reloads from the drawing.
                if (_SurfaceStatisticLabelStyleCollection == null) { _SurfaceStatisticLabelStyleCollection = new SurfaceStatisticLabelStyleCollection(); }
       
                return _SurfaceStatisticLabelStyleCollection;
            }
            set => _SurfaceStatisticLabelStyleCollection = value;
        }
        public static ExtFeatureLineOffsetsCollection ExtendedFeatureLineOffsetsCollection
        {
            get
            {
                // Same lazy pattern as SurfaceStatisticLabels: a null field is replaced with a new
                // collection on the next read.
                if (_FLStepOffsetExtended_Offsets == null) { _FLStepOffsetExtended_Offsets= new ExtFeatureLineOffsetsCollection(); }

                return _FLStepOffsetExtended_Offsets;
            }
            set => _FLStepOffsetExtended_Offsets = value;
        }



        public static void SaveCollections()
        {
        }

        public static void LoadCollections()
        {
            // Replaces both instances outright rather than clearing them, so a reference obtained
            // earlier still points at the old collection. The new statistic label collection runs
            // its constructor again and so rereads the drawing.
            _SurfaceStatisticLabelStyleCollection = new SurfaceStatisticLabelStyleCollection();
            _FLStepOffsetExtended_Offsets = new ExtFeatureLineOffsetsCollection();
        }


    }

    [XmlRoot(ElementName = "SurfaceStatisticLabelStyles")]
    public class SurfaceStatisticLabelStyleCollection:SurfaceStyleCollectionBase
    {


        public SurfaceStatisticLabelStyleCollection() : base("Melmevex_SurfStatLabels")
        {
            // IsLoading stays true while the collection is filled and seeded, and is cleared only
            // after the optional save at the end of the constructor.
            IsLoading = true;


            // The same key is passed to the base constructor and later to SaveToDrawing.
            collectibleKey = "Melmevex_SurfStatLabels";
            GetCollectibles();
            // Defaults are seeded only when Count is zero after GetCollectibles, so a drawing that
            // already holds any statistic label style keeps exactly what it has.
            if (Count == 0)
            {
                // The three defaults have IDs 0, 1 and 2. They differ in AppliesTo and in which
                // Show flags are set, and the Tin Volume style uses the Annotative text style.
                collectibles.Add(new SurfaceStatisticLabelStyle()
                {
                    Name = "Mtext - All Surface Coords",
                    ID = 0,
                    AppliesTo = SurfaceSelectionType.AllSurfaces,
                    LabelHeight = 0.1,
                    LabelType = 0,
                    SelectedLabelLayerName = "0",
                    SelectedLabelStyleName = "Standard",
                    
     AllCaps                = true,
                    LinesAsRow             = true,

     Show2DSurfaceArea      = true,
     Show3DSurfaceArea      = true,
     ShowCutVol             = true,
     ShowFillVol            = true,
     ShowMaxGradeSlope      = true,
     ShowMaxXCoord          = true,
     ShowMaxYCoord          = true,
     ShowMeanGradeSlope     = true,
     ShowMinGradeSlope      = true,
     ShowMinXCoord          = true,
     ShowMinYCoord          = true,
     ShowNetVol             = true,
     ShowSurfaceName        = true
                });
                collectibles.Add(new SurfaceStatisticLabelStyle()
                {
                    Name = "Mtext - Tin Surface",
                    ID = 1,
                    LabelType = 0,
                    LabelHeight = 0.1,
                    AppliesTo = SurfaceSelectionType.TinOnly,
                    SelectedLabelLayerName = "0",
                    SelectedLabelStyleName = "Standard",
                    
                    AllCaps            = true,
                    LinesAsRow         = true,
                    Show2DSurfaceArea  = true,
                    Show3DSurfaceArea  = true,
                    ShowCutVol         = true,
                    ShowFillVol        = true,
                    ShowMaxElevation   = true,
                    ShowMaxGradeSlope  = true,
                    ShowMeanElevation  = true,
                    ShowMeanGradeSlope = true,
                    ShowMinElevation   = true,
                    ShowMinGradeSlope  = true,
                    ShowNetVol         = true,
                    ShowSurfaceName    = true

                });
                collectibles.Add(new SurfaceStatisticLabelStyle()
                {
                    Name = "Mtext - Tin Volume",
                    ID = 2,
                    AppliesTo = SurfaceSelectionType.TinVolumeOnly,
                    LabelHeight = 0.1,
                    LabelType = 0,
                    SelectedLabelLayerName = "0",
                    SelectedLabelStyleName = "Annotative",
                    
					AllCaps          = true,     
                    LinesAsRow       = true,
                    ShowCutVol       = true,
                    ShowFillVol      = true,
                    ShowMaxElevation = true,
                    ShowMeanElevation= true,
                    ShowMinElevation = true,
                    ShowNetVol       = true,
                    ShowSurfaceName  = true

                });
                // Writes the seeded defaults to the drawing under collectibleKey.
                SaveToDrawing(collectibles, collectibleKey);
            }
            IsLoading = false;
        }

        public override void ReadXml(XmlReader reader)
        {
            // Loads the current styles first so that imported names are checked against what is
            // already held.
            GetCollectibles();

            reader.MoveToContent();
            // If the root element is empty or has a different name, the collection is left
            // unchanged and nothing is saved.
            if (reader.Name == "SurfaceStatisticLabelStyles" && !reader.IsEmptyElement)
            {
                reader.ReadToFollowing("SurfaceStatisticLabelStyle");
                var elements = new List<SurfaceStatisticLabelStyle>();
                // The loop continues while the reader sits on an element, so it stops at the first
                // non-element node, which is normally the root end tag consumed below.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    var ret = new SurfaceStatisticLabelStyle();
                    ret.ReadXml(reader);
                    if (ret != null)
                    {
                        elements.Add(ret);
                    }
                }



                foreach (var styleCopy in elements)
                {
                    var copys = 0;
                    var newName = styleCopy.Name;
                    // Clashing names get a numbered suffix: importing Foo when Foo and Foo - (1)
                    // already exist yields Foo - (2). Because each style is added before the next
                    // one is checked, duplicates within the same import are numbered too.
                    while (collectibles.Any(x => x.Name == newName))
                    {
                        copys++;
                        newName = styleCopy.Name + string.Format(" - ({0})", copys);
                    }

                    if (copys > 0)
                    {
                        styleCopy.Name = newName;
                    }
                    collectibles.Add(styleCopy);
                }

                // Consumes the root end tag left after the loop.
                reader.ReadEndElement();



                // The old and imported styles are written back together in one call.
                SaveToDrawing(collectibles, collectibleKey);
            }

        }

        public override void WriteXml(XmlWriter writer)
        {
            GetCollectibles();
            // Writes only the style elements; no enclosing element is written here.
            foreach (SurfaceStatisticLabelStyle style in collectibles)
            {
                style.WriteXml(writer);
            }

        }

        protected override ICollectible ConvertXrecordToCollectible(object xrecord, KeyValuePair<string, Type> contentKeyPair)
        {
            // Records stored under another collection's key are not statistic label styles; the
            // type filter of ReadFromDrawing drops the plain collectible returned for them.
            if (contentKeyPair.Value != typeof(SurfaceStatisticLabelStyle)) return new CollectibleBase();
            return (SurfaceStatisticLabelStyle)(AcCoreDb.Xrecord)xrecord;
        }
    }
}
