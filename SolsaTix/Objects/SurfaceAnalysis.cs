/*
 * Wraps one Civil 3D surface, known only by a stored ObjectId, and reads or writes its analysis
 * tables: contour, direction, elevation, slope arrow, slope, watershed and user-defined contour
 * ranges. Each getter opens the surface for read inside a committed transaction and turns every
 * native entry into a wrapper object that is also handed the surface id. Each setter first
 * converts the incoming interface list into a native array, then opens the surface for write and
 * passes that array in one Set call. No surface object is kept between calls, so every access
 * reopens it from the active document's database, and a null id makes getters return empty lists
 * and writers do nothing.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Enums;
using LorroRen.Interfaces;
using SolsaTix.Classes;
using CivilSurface = Autodesk.Civil.DatabaseServices.Surface;

namespace SolsaTix.Objects;

/// <summary>
/// Holds no analysis data of its own; the surface id is its only state, so two instances built on
/// the same id read and change the same tables.
/// </summary>
public class SurfaceAnalysis : ISurfaceAnalysis
{
    #region Members

    /// <summary>
    /// Set once by either constructor and compared against ObjectId.Null before any database
    /// access; it is always opened through a transaction on AutoCAD.Active.Database.
    /// </summary>
    private ObjectId _civilSurfaceId;

    #endregion

    #region User Defined Analysis (Getter/Setter)

    /// <summary>
    /// Returns a fresh snapshot on each get, so adding or removing items in the returned list
    /// changes nothing on the surface until the whole list is assigned back through the setter.
    /// </summary>
    public List<ISurfaceAnalysisUserContourData> UserContours
    {
        get
        {
            List<ISurfaceAnalysisUserContourData> retVal = new();

            // With a null id no transaction is opened at all and the empty list is returned.
            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    // The as-cast yields null when the id does not name a Civil surface, so the id
                    // must name one; the same precondition holds for every GetObject call in this
                    // class.
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    // Each native entry is wrapped together with the surface id, so the wrapper is
                    // handed both the values and the surface they came from.
                    foreach (SurfaceAnalysisUserDefinedContourData ud in surface.Analysis.GetUserDefinedContourData())
                    {
                        retVal.Add(new SurfaceAnalysisUserContourData(ud, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        // Copies each item field by field into a new native object, in list order, and writes them
        // all in one call.
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                // The native array is sized and filled before any transaction opens, so a cast
                // that throws in the loop ends the assignment before the surface is touched.
                SurfaceAnalysisUserDefinedContourData[] newData = new SurfaceAnalysisUserDefinedContourData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double elevation = value[i].Elevation;

                    SurfaceAnalysisUserDefinedContourData newDesc = new();
                    newDesc.Elevation = elevation;
                    // Color, LineTypeId and LineWeight are converted with explicit casts, so each
                    // must hold a value convertible to Color, ObjectId and LineWeight, otherwise
                    // the cast throws.
                    newDesc.Color = (Color)value[i].Color;
                    newDesc.LineTypeId = (ObjectId)value[i].LineTypeId;
                    newDesc.LineWeight = (LineWeight)value[i].LineWeight;

                    newData[i] = newDesc;
                }

                // All entries go to the surface in a single call; an empty input list passes an
                // empty array.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetUserDefinedContourData(newData);
                });
            }
        }
    }

    /// <summary>
    /// Generates evenly spaced user contours from min up to and including max, writes them to the
    /// surface and returns wrappers for the same entries. For min 100, max 102 and increment 0.5
    /// the loop yields 100, 100.5, 101, 101.5 and 102, five entries described Contour 100 through
    /// Contour 102. If min is greater than max no entry is made and an empty array is written.
    /// increment must be positive for the loop to end.
    /// </summary>
    public List<ISurfaceAnalysisUserContourData> CreateUserContours(double min, double max, double increment, object color, object linetypeId, int lineWeight)
    {
        List<ISurfaceAnalysisUserContourData> retVal = new();

        if (_civilSurfaceId != ObjectId.Null)
        {
            List<SurfaceAnalysisUserDefinedContourData> newUcData = new();

            // elevation advances by repeated addition, so with an increment not exactly
            // representable in binary, such as 0.1, rounding accumulates and the last step can
            // land just above max and be left out.
            for (double elevation = min; elevation <= max; elevation += increment)
            {
                SurfaceAnalysisUserDefinedContourData userDef = new();
                userDef.Elevation = elevation;
                // The description uses the elevation's default string form, so 100.5 becomes
                // Contour 100.5 under the current culture's number format.
                userDef.Description = "Contour " + elevation.ToString();
                // color, linetypeId and lineWeight are cast on every pass; a value of the wrong
                // type throws on the first pass, before anything is written.
                userDef.LineTypeId = (ObjectId)linetypeId;
                userDef.LineWeight = (LineWeight)lineWeight;
                userDef.Color = (Color)color;

                newUcData.Add(userDef);

                // The returned wrapper is built from the same native object that goes into
                // newUcData.
                ISurfaceAnalysisUserContourData newUserDef = new SurfaceAnalysisUserContourData(userDef, _civilSurfaceId);
                retVal.Add(newUserDef);
            }

            // The whole generated set is written in a single call once the loop has finished.
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                surface.Analysis.SetUserDefinedContourData(newUcData.ToArray());
            });
        }

        return retVal;
    }
    #endregion

    #region Contour Analysis (Getter/Setter)

    /// <summary>
    /// Contour ranges are read like the user contours; the setter additionally accepts open-ended
    /// bounds given as infinities.
    /// </summary>
    public List<ISurfaceAnalysisContourData> SurfaceAnalysisContourData
    {
        get
        {
            List<ISurfaceAnalysisContourData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    // Each native contour entry becomes a SurfaceAnalysisContourData wrapper
                    // carrying the surface id.
                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData ed in surface.Analysis.GetContourData())
                    {
                        retVal.Add(new SurfaceAnalysisContourData(ed, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData[] newData = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double minElev = value[i].MinimumElevation;
                    double maxElev = value[i].MaximumElevation;

                    // A minimum of negative infinity is replaced by the surface's lowest elevation
                    // from GetGeneralProperties, read in its own transaction. For example, a range
                    // from negative infinity to 120 on a surface whose lowest point is 95.2 is
                    // stored as 95.2 to 120.
                    if (minElev == double.NegativeInfinity)
                    {
                        //Get MinimumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            minElev = surface.GetGeneralProperties().MinimumElevation;
                        });

                    }

                    // Likewise positive infinity becomes the surface's highest elevation; each
                    // infinite bound costs one extra read of the general properties.
                    if (maxElev == double.PositiveInfinity)
                    {
                        //Get MaximumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            maxElev = surface.GetGeneralProperties().MaximumElevation;
                        });
                    }

                    // ColorValue is converted with as, so anything that is not a ContourValues
                    // instance reaches the native constructor as null instead of throwing here.
                    newData[i] = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData(minElev, maxElev,
                        value[i].ColorValue as ContourValues);
                }

                // The surface is opened for write only after every entry has been resolved, so the
                // bound lookups above never run inside this write transaction.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetContourData(newData);
                });
            }

        }
    }

    #endregion

    #region Direction Analysis (Getter/Setter)

    /// <summary>
    /// Direction ranges use the same snapshot read; each native entry becomes a
    /// SurfaceAnalysisDirectionData wrapper.
    /// </summary>
    public List<ISurfaceAnalysisDirectionData> SurfaceAnalysisDirectionData
    {
        get
        {
            List<ISurfaceAnalysisDirectionData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData dd in surface.Analysis.GetDirectionData())
                    {
                        retVal.Add(new SurfaceAnalysisDirectionData(dd, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        // Builds the native direction array from each item's MinimumDirection and
        // MaximumDirection, then writes it in one call.
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData[] newData = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double minDir = value[i].MinimumDirection;
                    double maxDir = value[i].MaximumDirection;

                    if (minDir == double.NegativeInfinity)
                    {
                        //Get MinimumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            minDir = surface.GetGeneralProperties().MinimumElevation;
                        });

                    }

                    if (maxDir == double.PositiveInfinity)
                    {
                        //Get MaximumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            maxDir = surface.GetGeneralProperties().MaximumElevation;
                        });
                    }

                    // ColorScheme is converted with as Color, so a value of any other type becomes
                    // null rather than throwing.
                    newData[i] = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData(minDir, maxDir, value[i].ColorScheme as Color);
                }

                // Written after the whole array is built, in one write transaction.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetDirectionData(newData);
                });
            }

        }
    }

    #endregion

    #region Elevation Analysis (Getter/Setter)

    /// <summary>
    /// Elevation ranges, read as a snapshot and written back as a complete list.
    /// </summary>
    public List<ISurfaceAnalysisElevationData> SurfaceAnalysisElevationData
    {
        get
        {
            List<ISurfaceAnalysisElevationData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData ed in surface.Analysis.GetElevationData())
                    {
                        // The wrapper class here is SurfaceAnalysisElevationsData, the same one
                        // GetAnalysisByType uses for elevation entries.
                        retVal.Add(new SurfaceAnalysisElevationsData(ed, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData[] newData = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double minElev = value[i].MinimumElevation;
                    double maxElev = value[i].MaximumElevation;

                    // Open bounds are resolved against the surface's general properties just as in
                    // the contour setter, each in its own transaction before the write one; a
                    // range from 100 to positive infinity on a surface topping out at 140 is
                    // stored as 100 to 140.
                    if (minElev == double.NegativeInfinity)
                    {
                        //Get MinimumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            minElev = surface.GetGeneralProperties().MinimumElevation;
                        });

                    }

                    if (maxElev == double.PositiveInfinity)
                    {
                        //Get MaximumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            maxElev = surface.GetGeneralProperties().MaximumElevation;
                        });
                    }

                    // ColorScheme passes through as Color, giving null for any other type.
                    newData[i] = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData(minElev, maxElev, value[i].ColorScheme as Color);
                }

                // One write transaction stores the full elevation array.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetElevationData(newData);
                });
            }

        }
    }

    #endregion

    #region Slope Arrow (Getter/Setter)

    /// <summary>
    /// Slope arrow ranges follow the same snapshot-and-write-back pattern as the other tables.
    /// </summary>
    public List<ISurfaceAnalysisSlopeArrowData> SurfaceAnalysisSlopeArrowData
    {
        get
        {
            List<ISurfaceAnalysisSlopeArrowData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData sa in surface.Analysis.GetSlopeArrowData())
                    {
                        retVal.Add(new SurfaceAnalysisSlopeArrowData(sa, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        // Builds one native slope arrow entry per item from MinimumSlope and MaximumSlope, in list
        // order.
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData[] newData = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double minSlope = value[i].MinimumSlope;
                    double maxSlope = value[i].MaximumSlope;

                    if (minSlope == double.NegativeInfinity)
                    {
                        //Get MinimumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            minSlope = surface.GetGeneralProperties().MinimumElevation;
                        });

                    }

                    if (maxSlope == double.PositiveInfinity)
                    {
                        //Get MaximumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            maxSlope = surface.GetGeneralProperties().MaximumElevation;
                        });
                    }

                    // A ColorScheme that is not a Color arrives at the native constructor as null.
                    newData[i] = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData(minSlope, maxSlope, value[i].ColorScheme as Color);
                }

                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetSlopeArrowData(newData);
                });
            }

        }
    }

    #endregion

    #region Slope Analysis (Getter/Setter)

    /// <summary>
    /// Slope ranges, read as wrappers and written back from the whole list.
    /// </summary>
    public List<ISurfaceAnalysisSlopeData> SurfaceAnalysisSlopeData
    {
        get
        {
            List<ISurfaceAnalysisSlopeData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData sd in surface.Analysis.GetSlopeData())
                    {
                        retVal.Add(new SurfaceAnalysisSlopeData(sd, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
        // Builds one native slope entry per item from MinimumSlope and MaximumSlope before the
        // surface is opened for write.
        set
        {
            if (_civilSurfaceId != ObjectId.Null)
            {
                Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData[] newData = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData[value.Count];

                for (int i = 0; i < value.Count; i++)
                {
                    double minSlope = value[i].MinimumSlope;
                    double maxSlope = value[i].MaximumSlope;

                    if (minSlope == double.NegativeInfinity)
                    {
                        //Get MinimumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            minSlope = surface.GetGeneralProperties().MinimumElevation;
                        });

                    }

                    if (maxSlope == double.PositiveInfinity)
                    {
                        //Get MaximumElevation for surface
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                        {
                            CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;
                            maxSlope = surface.GetGeneralProperties().MaximumElevation;
                        });
                    }

                    // As with the other tables, ColorScheme is converted with as Color.
                    newData[i] = new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData(minSlope, maxSlope, value[i].ColorScheme as Color);
                }

                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;
                    surface.Analysis.SetSlopeData(newData);
                });
            }

        }
    }

    #endregion

    #region Watershed Analysis (Getter/Setter)

    /// <summary>
    /// Watershed entries can only be read through this property; it has no setter.
    /// </summary>
    public List<ISurfaceAnalysisWatershedData> SurfaceAnalysisWatershedData
    {
        get 
        { 
            List<ISurfaceAnalysisWatershedData> retVal = new();

            if (_civilSurfaceId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                    // Each native watershed entry becomes a SurfaceAnalysisWatershedData wrapper
                    // carrying the surface id.
                    foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisWatershedData wa in surface.Analysis.GetWatershedData())
                    {
                        retVal.Add(new SurfaceAnalysisWatershedData(wa, _civilSurfaceId));
                    }
                });
            }

            return retVal;
        }
    }


    #endregion

    #region DataMethods

    /// <summary>
    /// Returns one analysis table as common ISurfaceAnalysisData wrappers, using the same wrapper
    /// classes as the typed properties. The surface is opened for read once and the table is picked
    /// by a switch on type; a type value without a case, like a null id, yields an empty list.
    /// </summary>
    public List<ISurfaceAnalysisData> GetAnalysisByType(SurfaceAnalysisType type)
    {
        List<ISurfaceAnalysisData> retVal = new();

        if (_civilSurfaceId != ObjectId.Null)
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForRead) as CivilSurface;

                switch (type)
                {
                    case SurfaceAnalysisType.ContourData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData sa in surface.Analysis.GetContourData())
                            {
                                retVal.Add(new SurfaceAnalysisContourData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    case SurfaceAnalysisType.DirectionData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData sa in surface.Analysis.GetDirectionData())
                            {
                                retVal.Add(new SurfaceAnalysisDirectionData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    case SurfaceAnalysisType.ElevationData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData sa in surface.Analysis.GetElevationData())
                            {
                                retVal.Add(new SurfaceAnalysisElevationsData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    case SurfaceAnalysisType.SlopeArrowData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData sa in surface.Analysis.GetSlopeArrowData())
                            {
                                retVal.Add(new SurfaceAnalysisSlopeArrowData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    case SurfaceAnalysisType.SlopeData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData sa in surface.Analysis.GetSlopeData())
                            {
                                retVal.Add(new SurfaceAnalysisSlopeData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    case SurfaceAnalysisType.WatershedData:
                        {
                            foreach (Autodesk.Civil.DatabaseServices.SurfaceAnalysisWatershedData sa in surface.Analysis.GetWatershedData())
                            {
                                retVal.Add(new SurfaceAnalysisWatershedData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                    // User-defined contours are wrapped the same way as in UserContours.
                    case SurfaceAnalysisType.UserDefinedContourData:
                        {
                            foreach (SurfaceAnalysisUserDefinedContourData sa in surface.Analysis.GetUserDefinedContourData())
                            {
                                retVal.Add(new SurfaceAnalysisUserContourData(sa, _civilSurfaceId));
                            }
                            break;
                        }
                }
            });
        }

        return retVal;

    }

    /// <summary>
    /// Answers by fetching and wrapping the whole table and counting it, so it costs a full read; a
    /// null id gives false.
    /// </summary>
    public bool HasAnalysis(SurfaceAnalysisType type)
    {
        return GetAnalysisByType(type).Count > 0;
    }

    /// <summary>
    /// Empties one table by passing an empty array to its Set call inside a single write
    /// transaction; a null id does nothing.
    /// </summary>
    public void ClearData(SurfaceAnalysisType type)
    {
        if (_civilSurfaceId != ObjectId.Null)
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilSurface surface = tr.GetObject(_civilSurfaceId, OpenMode.ForWrite) as CivilSurface;

                switch (type)
                {
                    case SurfaceAnalysisType.ContourData:
                        {
                            // An empty array rather than null is passed, so the Set call receives
                            // a valid zero-length table.
                            surface.Analysis.SetContourData(new Autodesk.Civil.DatabaseServices.SurfaceAnalysisContourData[] { });
                            break;
                        }
                    case SurfaceAnalysisType.DirectionData:
                        {
                            surface.Analysis.SetDirectionData(new Autodesk.Civil.DatabaseServices.SurfaceAnalysisDirectionData[] { });
                            break;
                        }
                    case SurfaceAnalysisType.ElevationData:
                        {
                            surface.Analysis.SetElevationData(new Autodesk.Civil.DatabaseServices.SurfaceAnalysisElevationData[] { });
                            break;
                        }
                    case SurfaceAnalysisType.SlopeArrowData:
                        {
                            surface.Analysis.SetSlopeArrowData(new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeArrowData[] { });
                            break;
                        }
                    case SurfaceAnalysisType.SlopeData:
                        {
                            surface.Analysis.SetSlopeData(new Autodesk.Civil.DatabaseServices.SurfaceAnalysisSlopeData[] { });
                            break;
                        }
                   
                }
            });
        }
    }

    #endregion
  
    #region Constructor
 
    /// <summary>
    /// Keeps only civilSurface.Id; the passed object itself is not retained, so later calls reopen
    /// the surface by id.
    /// </summary>
    public SurfaceAnalysis(CivilSurface civilSurface)
    {
        _civilSurfaceId = civilSurface.Id;
    }

    /// <summary>
    /// Accepts any id, including ObjectId.Null, which makes every member return an empty result or
    /// do nothing.
    /// </summary>
    public SurfaceAnalysis(ObjectId surfaceId)
    {
        _civilSurfaceId = surfaceId;
    }
    #endregion
 


}
