/*
 * Builds a tree of surface contour label style wrappers by following each style's parent id and
 * its child ids through recursive constructor calls. Static caches shared by all instances record
 * every id and wrapper met during one top-level build. buildDepth counts the constructors
 * currently running, and only a call at depth zero clears the caches. Within one build, an id that
 * has already been met is reused from the cache instead of being built again. Because of this, a
 * child that points back to its parent ends the recursion with the existing wrapper, and the tree
 * holds at most one wrapper per id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces.LabelStyles;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using CalviVex.Modules;

namespace SolsaTix.Objects.Styles
{
    public class SurfaceContourLabelStyle : ISurfaceContourLabelStyle, IEquatable<SurfaceContourLabelStyle>
    {
        private ObjectId _styleId;
        /// <summary>
        /// Process-wide caches, cleared each time a new top-level tree is built; they hold the ids
        /// of the styles met in that tree.
        /// </summary>
        private static ObjectIdCollection surfaceContourLabelIds = new ObjectIdCollection();
        /// <summary>
        /// Number of constructors currently on the stack; zero means the next constructor starts a
        /// new top-level tree.
        /// </summary>
        private static int buildDepth;
        /// <summary>
        /// Wrappers met in the current build; they are searched by id when a parent or child id is
        /// already in surfaceContourLabelIds.
        /// </summary>
        private static List<SurfaceContourLabelStyle> surfaceContourLabelStyles =
            new List<SurfaceContourLabelStyle>();

        /// <summary>
        /// Identity is the style id alone, which lets Contains on the cache list find an existing
        /// wrapper for the same id.
        /// </summary>
        public bool Equals(SurfaceContourLabelStyle other)
        {
            try
            {
                return _styleId == other._styleId;
            }
            catch (Exception e)
            {
                Globals.Application.Logger.Current.Add(
                    new LogData(e.Message, LogLevel.Error, "Equals",
                        "C:\\Users\\devuser\\source\\repos\\ExampleWorks\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Objects\\Styles\\SurfaceContourLabelStyle.cs",
                        52));
                return false;
            }
        }

        public override bool Equals(object obj) => Equals(obj as SurfaceContourLabelStyle);

        /// <summary>
        /// Hashes only the id, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 241822014 + _styleId.GetHashCode();
        }

        public ObjectId ObjectId => _styleId;

        public long ID => ObjectId.Handle.Value;

        /// <summary>
        /// Set during construction; stays null when the style has no parent or when reading the
        /// parent throws.
        /// </summary>
        public ISurfaceContourLabelStyle Parent { get; set; }

        /// <summary>
        /// Filled by the constructor; left null when the constructor receives a null id.
        /// </summary>
        public List<ISurfaceContourLabelStyle> Children { get; set; }

        public string Name
        {
            get
            {
                string retVal = "";
                // Reads the name under its own committed transaction on the active database.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    LabelStyle style = tr.GetObject(_styleId, OpenMode.ForRead) as LabelStyle;

                    retVal = style.Name;
                });

                return retVal;
            }
            set
            {

            }
        }
        
        /// <summary>
        /// Exposes Parent as the base IStyle type for INestableStyle callers.
        /// </summary>
        IStyle INestableStyle.Parent => Parent;

        List<IStyle> INestableStyle.Children
        {
            get
            {
                // A new list is needed because List<T> is invariant, so a
                // List<ISurfaceContourLabelStyle> cannot be returned as a List<IStyle>.
                List<IStyle> retVal = new List<IStyle>();
                foreach (var ch in Children)
                {
                    retVal.Add(ch);
                }

                return retVal;
            }
        }

        public SurfaceContourLabelStyle(ObjectId styleId)
        {
            // A null id builds nothing: the id stays null and Parent and Children stay unset.
            if (!styleId.IsNull)
            {
                _styleId = styleId;
                // Only a top-level call drops the previous tree's caches; nested calls keep adding
                // to the same caches.
                if (buildDepth == 0)
                {
                    surfaceContourLabelIds.Clear();
                    surfaceContourLabelStyles.Clear();
                }
                // The id and wrapper are cached before the parent and children are read, so a
                // back-reference found during recursion reuses this wrapper instead of recursing
                // again.
                if (!surfaceContourLabelIds.Contains(styleId))
                {
                    surfaceContourLabelIds.Add(styleId);
                }
                if (!surfaceContourLabelStyles.Contains(this))
                {
                    surfaceContourLabelStyles.Add(this);
                }
                
                // Example: style A has child B, whose parent is A. new A runs at depth 0, clears
                // the caches, caches A and moves to depth 1. B is not cached yet, so new B runs at
                // depth 1, skips the clear and caches B. B's parent A is cached, so B reuses A's
                // wrapper. A.Children becomes [B], and depth returns to 0.
                buildDepth++;
                try
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        LabelStyle style = tr.GetObject(styleId, OpenMode.ForRead) as LabelStyle;

                        try
                        {
                            ObjectId plsId = style.ParentLabelStyleId;
                            if (!plsId.IsNull)
                            {
                                // An unseen parent is built recursively; a seen one is taken from
                                // the cache, which holds it because both caches are filled
                                // together.
                                if (!surfaceContourLabelIds.Contains(style.ParentLabelStyleId))
                                {
                                    Parent = new SurfaceContourLabelStyle(style.ParentLabelStyleId);
                                }
                                else
                                {
                                    Parent = surfaceContourLabelStyles
                                        .Where(s => s._styleId == plsId)
                                        .FirstOrDefault();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        // get children:
                        Children = new List<ISurfaceContourLabelStyle>();
                        // Children are read by index from the style; each is built once per tree and
                        // then reused from the cache.
                        for (int i = 0; i < style.ChildrenCount; i++)
                        {
                            // The indexer gives the i-th child's id.
                            if (!surfaceContourLabelIds.Contains(style[i]))
                            {
                                Children.Add(new SurfaceContourLabelStyle(style[i]));
                            }
                            else
                            {
                                // Copied to a local so the lambda captures this child's id.
                                ObjectId childId = style[i];
                                Children.Add(surfaceContourLabelStyles
                                    .Where(s => s._styleId == childId)
                                    .FirstOrDefault());
                            }
                        }
                    });
                }
                finally
                {
                    // Decrementing in finally restores the depth even if the transaction throws,
                    // so the next top-level call still clears the caches.
                    buildDepth--;
                }
            }
        }
    }
    
}
