/*
 * Base for the surface style collections. It ties two record keys to the types stored under them
 * and routes drawing reads and record conversion by key. ReadFromDrawing(keyName) reads through
 * the base class's parameterless ReadFromDrawing and keeps only objects whose exact runtime type
 * matches the key. ConvertXrecordDataToCollectible builds the matching type from key/value data
 * and falls back to a plain CollectibleBase for unknown keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelteRix;
using LorroRen.Interfaces.Collections;

using AcCoreDb = Autodesk.AutoCAD.DatabaseServices;
using AcCoreApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcCommandResult = Autodesk.AutoCAD.EditorInput.PromptStatus;
using AcPoint = Autodesk.AutoCAD.Geometry.Point3d;
using LorroRen.Interfaces;
using Settings;

namespace CysaVia
{
    public abstract class SurfaceStyleCollectionBase : CollectionBase
    {
        /// <summary>
        /// A new list is built on each read, so changes a caller makes to the returned list are not
        /// kept.
        /// </summary>
        public override List<KeyValuePair<string, Type>> CollectibleKeys { 
            get 
            { return new List<KeyValuePair<string, Type>>
                { 
                   new KeyValuePair<string, Type>("Melmevex_SurfStatLabels", typeof(SurfaceStatisticLabelStyle))
                   ,new KeyValuePair<string, Type>("Melmevex_ExtendedFLOffsets", typeof(FLStepOffsetExtended_Offsets))
                }; 
            } 
        }

        protected SurfaceStyleCollectionBase()
        {
            
        }
        protected SurfaceStyleCollectionBase(string styleKey) : base(styleKey)
        {
         
      
        }

        protected override List<ICollectible> ReadFromDrawing(string keyName)
        {
            var ret = new List<ICollectible>();
            switch (keyName)
            {
                case "Melmevex_SurfStatLabels":
                    // Compares exact runtime types, so subclasses of the style type are dropped as
                    // well as plain CollectibleBase entries.
                    ret = ReadFromDrawing().Where(s => s.GetType() == typeof(SurfaceStatisticLabelStyle)).ToList();
                    break;
                case "Melmevex_ExtendedFLOffsets":
                    ret = ReadFromDrawing().Where(s => s.GetType() == typeof(FLStepOffsetExtended_Offsets)).ToList();
                    break;
                // Unknown keys return an empty list rather than null.
                default:
                    break;
            }
            return ret;
        }

        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair)
        {
            ICollectible ret = null;
            switch (contentKeyPair.Key)
            {
                case "Melmevex_SurfStatLabels":
                    ret = new SurfaceStatisticLabelStyle(data);
                    break;
                case "Melmevex_ExtendedFLOffsets":
                    ret = new FLStepOffsetExtended_Offsets(data);
                    break;

                // Unknown keys still yield a non-null object, a plain CollectibleBase rather than
                // a style.
                default:
                    ret = new CollectibleBase();
                    break;
            
            }

            return ret;

        }
    }
}
