/*
 * Keeps the named extended feature-line offset presets that are saved to the drawing under one
 * key, and seeds two defaults when none are found. The constructor loads existing presets through
 * GetCollectibles. It adds Curb and Stairs only if the count is zero, then saves them with
 * SaveToDrawing. ReadXml merges presets from XML into the loaded set, renames clashing names, and
 * saves the whole set back. WriteXml reloads the set and emits each preset. Each preset reads and
 * writes its own XML element, so this class handles only the enclosing element and the merge.
 */
using CysaVia;
using LorroRen.Interfaces.Collections;
using Settings;
using BelteRix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SynoDor.Styles.StyleCollections
{
    /// <summary>
    /// ReadXml processes only a root element with this same name.
    /// </summary>
    [XmlRoot(ElementName = "ExtendedFeatureLineOffsets")]
    public class ExtFeatureLineOffsetsCollection : SurfaceStyleCollectionBase
    {
        /// <summary>
        /// The base key and collectibleKey are the same literal, equal to
        /// StyleKeys.ExtendedFeatureLineOffsetsKey; collectibleKey is the key SaveToDrawing
        /// receives below.
        /// </summary>
        public ExtFeatureLineOffsetsCollection() : base("Melmevex_ExtendedFLOffsets")
        {
            // IsLoading stays set through loading, seeding and saving, and is cleared only at the
            // end of the constructor.
            this.IsLoading = true;
            this.collectibleKey = "Melmevex_ExtendedFLOffsets";
            this.GetCollectibles();

            // Defaults are added only when nothing was loaded, so any existing presets are neither
            // overwritten nor joined by a second copy of the defaults.
            if (this.Count == 0)
            {
                // Curb preset, ID 0: two chained steps (Selected, then Previous) using elevation
                // difference, then a Grade-controlled step from the selected line at a negative
                // distance.
                this.collectibles.Add(new FLStepOffsetExtended_Offsets()
                {
                    Name = "Curb",
                    ID = 0,
                    Offsets = new List<FLStepOffsetExtended_Offset>
                    {
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Selected,
                            OffsetDistance = 0.01,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference,
                            ElevationFactor = 0.5,
                        },
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Previous,
                            OffsetDistance = 0.49,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference,
                            ElevationFactor = 0
                        },
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Selected,
                            OffsetDistance = -1.5,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.Grade,
                            ElevationFactor = 1
                        },
                    }
                });
                // Stairs preset, ID 1: a first step from the selected line, then three steps that
                // each take the previous line, alternating elevation difference and Grade control.
                this.collectibles.Add(new FLStepOffsetExtended_Offsets()
                {
                    Name = "Stairs",
                    ID = 1,
                    Offsets = new List<FLStepOffsetExtended_Offset>
                    {
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Selected,
                            OffsetDistance = 0.01,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference,
                            ElevationFactor = 0.5,
                        },
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Previous,
                            OffsetDistance = 0.99,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.Grade,
                            ElevationFactor = 0
                        },
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Previous,
                            OffsetDistance = 0.01,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.ElevationDifference,
                            ElevationFactor = 0.5,
                        },
                        new FLStepOffsetExtended_Offset()
                        {
                            SourceFeatureLine = Settings.Enums.FLStepOffsetSourceType.Previous,
                            OffsetDistance = 0.99,
                            ElevationControl = Settings.Enums.FLStepOffsetElevationControlType.Grade,
                            ElevationFactor = 0
                        },
                    }
                });
                // Seeded defaults are written back at once, so later loads find them and skip
                // seeding.
                this.SaveToDrawing(collectibles, collectibleKey);
            }

            this.IsLoading = false;
        }

        protected override ICollectible ConvertXrecordToCollectible(object xrecord, KeyValuePair<string, Type> contentKeyPair)
        {
            // Presets are read through the name=value reader of ReadFromDrawing, which takes over
            // on the not-implemented exception.
            throw new NotImplementedException();
        }

        public override void ReadXml(XmlReader reader)
        {
            //Load the current definitions
            this.GetCollectibles();

            // An empty or differently named root leaves the collection unchanged, and nothing is
            // saved.
            reader.MoveToContent();
            if ((reader.Name == "ExtendedFeatureLineOffsets") && (!reader.IsEmptyElement))
            {
                reader.ReadToFollowing("ExtendedFeatureLineOffsetDefinition");
                List<FLStepOffsetExtended_Offsets> tempList = new List<FLStepOffsetExtended_Offsets>();
                // Each item's ReadXml must consume its whole element and leave the reader on the
                // next definition or on the closing root tag, or this loop does not advance.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    FLStepOffsetExtended_Offsets item = new FLStepOffsetExtended_Offsets();
                    item.ReadXml(reader);
                    tempList.Add(item);
                }
                foreach (FLStepOffsetExtended_Offsets item in tempList)
                {
                    int sameNameCount = 0;
                    string newName = item.Name;
                    // The suffix is rebuilt from the original name each time, not stacked. With
                    // Curb and Curb - (1) already present, an imported Curb tries Curb - (1) and
                    // then becomes Curb - (2). Items added earlier in this loop count too, so two
                    // imported X with no X present become X and X - (1).
                    while (this.collectibles.Any(x => x.Name == newName))
                    {
                        sameNameCount++;
                        newName = item.Name + string.Format(" - ({0})", sameNameCount);
                    }
                    if (sameNameCount > 0) { item.Name = newName; }
                    this.collectibles.Add(item);
                }
                // Consumes the closing root tag that the item loop stops on.
                reader.ReadEndElement();

                //Save the deserialized collection to the drawing
                this.SaveToDrawing(collectibles, collectibleKey);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            //Load the current definitions
            this.GetCollectibles();

            // The items written are whatever GetCollectibles loaded, so seeded defaults and
            // imported presets are exported alike, in collection order.
            foreach (FLStepOffsetExtended_Offsets item in this.collectibles)
            {
                item.WriteXml(writer);
            }
        }
    }
}
