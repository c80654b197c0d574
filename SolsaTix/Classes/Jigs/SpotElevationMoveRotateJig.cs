/*
 * Lets the user rotate a surface spot elevation label interactively around its location. Jig wraps
 * the label in this jig and hands it to the editor's Drag, which calls Sampler to read an angle
 * and Update to apply it to the label. The current angle lives in a static field, so every jig
 * instance shares it and it carries over between calls.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_Logger.Enums;
//: namespaces
using System;

namespace SolsaTix.Classes.Jigs
{
    /// <summary>
    /// Surface Spot Elevation Label Move Rotate Jig Sub Class
    /// </summary>
    public class SpotElevationMoveRotateJig : EntityJig
    {
        static Point2d mPosition; //: 2D Point used to Calculate Current Point of Cursor    
        /// <summary>
        /// Static and never reset by Jig, so a new session compares its first sampled angle against
        /// the previous session's value.
        /// </summary>
        public static double mRotation; //: Current Rotation angle while Jigging

        /// <summary>
        /// Selects the branch taken by Sampler and Update; it starts at 2, the rotation branch, and
        /// no shown code changes it.
        /// </summary>
        private int mCurJigFactorNumber = 2; //: MoveRotateJig curent mode

        public SpotElevationMoveRotateJig(SurfaceElevationLabel ent) : base(ent) { }

        #region Sampler Method
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch (mCurJigFactorNumber)
            {
                // Mode 1 reads no input and reports OK, so Update still runs but returns false.
                case 1:
                    break;
                case 2:
                    var currentLabel = this.Entity as SurfaceElevationLabel;

                    // The angle is measured from the label's location lifted to 3D, with a rubber
                    // band drawn from there; ortho mode can constrain it and an empty response is
                    // accepted.
                    var promptOptions = new JigPromptAngleOptions(Environment.NewLine + CalviVex.Localization.PromptStrings.PromptRotationAngle)
                    {
                        //: JigPromptGeometryOptions
                        BasePoint = AutoCAD.ConvertPoint2dTo3d(currentLabel.Location),
                        UseBasePoint = true,

                        //: JigPromptOptions
                        UserInputControls = UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted,
                        Cursor = CursorType.RubberBand,
                        DefaultValue = 0,
                    };
                    var promptResult = prompts.AcquireAngle(promptOptions);

                    if (promptResult.Status == PromptStatus.Cancel) return SamplerStatus.Cancel;

                    // An angle identical to the stored one keeps the rotation and reports no
                    // change.
                    if (promptResult.Value.Equals(mRotation))
                    {
                        return SamplerStatus.NoChange;
                    }
                    else
                    {
                        mRotation = promptResult.Value;
                        return SamplerStatus.OK;
                    }
            }
            return SamplerStatus.OK;
        }
        #endregion

        #region Update Method
        protected override bool Update()
        {
            var result = false;

            switch (mCurJigFactorNumber)
            {
                case 1:
                    break;
                case 2:
                    var entLabel = this.Entity as SurfaceElevationLabel;

                    // The label and its anchor marker get the same angle so both turn together.
                    entLabel.RotationAngle = mRotation;
                    entLabel.AnchorMarkerRotationAngle = mRotation;

                    result = true;
                    break;
            }
            return result;
        }
        #endregion

        #region Move Rotation Jig Method
        public static bool Jig(SurfaceElevationLabel ent)
        {
            try
            {
                mPosition = ent.Location;

                var jigEnt = new SpotElevationMoveRotateJig(ent);
                PromptResult jigResult;

                var waitForInput = true;
                // Every branch clears the flag on the first pass, so Drag runs once.
                while (waitForInput)
                {
                    jigResult = AutoCAD.Active.Editor.Drag(jigEnt);

                    // Cancel, error and keyword leave the loop and reach the false return at the
                    // end of the method.
                    if (jigResult.Status == PromptStatus.Cancel ||
                        jigResult.Status == PromptStatus.Error ||
                        jigResult.Status == PromptStatus.Keyword)
                    {
                        waitForInput = false;
                    } 
                    else{
                        waitForInput = false;
                        return jigResult.Status == PromptStatus.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while dragging is logged at error level and the method
                // reports false.
                CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message, LogLevel.Error));
            }
            return false;
        }
        #endregion
    }
}
