using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using BridaLor;
using CalviVex.Localization;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace SolsaTix.Modules
{

    /// <summary>
    ///     A class for the selection of objects.
    /// </summary>
    public static class Selections
    {

        #region PromptForEntityByType

        /// <summary>
        ///     Prompts the user to select an entity of a specific type within the editor. Function can return additional values
        ///     like picked point, pressed keys. It can open custom dialogs (set by useDialog flag)
        /// </summary>
        /// <typeparam name="T">Type of entity to prompt for.</typeparam>
        /// <param name="editor">Editor instance where the prompt is displayed.</param>
        /// <param name="promptMessage">Message to display when prompting the user.</param>
        /// <param name="selectionPoint">Output parameter representing the point where the user's input is selected.</param>
        /// <param name="useDialog">Reference parameter indicating whether to use a dialog for the selection.</param>
        /// <param name="defaultKeyword">Reference parameter for providing the default keyword during the prompt.</param>
        /// <param name="keywords">List of keywords to display for additional options.</param>
        /// <returns>Object ID of the selected entity, or ObjectId.Null if prompt is canceled or if keyword is clicked.</returns>
        public static ObjectId PromptForEntityByType<T>(Editor editor, string promptMessage, ref Point3d selectionPoint, ref bool? useDialog, 
            ref string defaultKeyword, List<string> keywords = null) where T : Entity
        {
            // The prompt is prefixed with a newline so it starts on its own command line. A
            // message that already starts with one is not given a second.
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }

            var retVal = ObjectId.Null; // Return value - by default none
            selectionPoint = Point3d.Origin; // default selectionPoint

            // Initialize a new PromptEntityOptions object with the specified prompt message
            var peo = new PromptEntityOptions(promptMessage);
            // Set a rejection message to inform the user if the selected object does not match the expected type
            peo.SetRejectMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, typeof(T).Name));
            // Add the expected class type (in this case, type T) to the list of allowed classes for selection
            peo.AddAllowedClass(typeof(T), false);
            // Disable the option to select no objects based on the provided 'useDialog' flag
            peo.AllowNone = !useDialog.HasValue || useDialog.Value;
            // Handle keywords whether to open a dialog
            //  Find selected keyword if some is already selected
            // if keyword is clicked selection cannot return object
            PromptEntityResult peres;
            // The keywords are added only when the list is non-empty. The default keyword is set
            // only when it is one of them, since a default outside the list would not be valid for
            // the prompt.
            if (keywords != null && keywords.Count > 0)
            {
                // no point in inserting both up and down, the keywords are case insensitive
                foreach (string kw in keywords)
                {
                    peo.Keywords.Add(kw);
                }
                if (keywords.Contains(defaultKeyword))
                {
                    peo.Keywords.Default = defaultKeyword;
                }
            }

            // After a keyword, the ObjectId stays Null and selectionPoint stays at the origin. The
            // caller can tell a keyword from a cancel only by the changed defaultKeyword and
            // useDialog.
            peres = editor.GetEntity(peo);
            if (peres.Status == PromptStatus.OK)
            {
                retVal = peres.ObjectId;
                selectionPoint = peres.PickedPoint;
                useDialog = false;
            }
            else if (peres.Status == PromptStatus.Keyword)
            {
                // The chosen keyword becomes the default for the next call, so repeated prompts
                // come back with the last option.
                defaultKeyword = peres.StringResult;
                useDialog = false;
            }
            else if (peres.Status == PromptStatus.None)
            {
                // On Cancel, useDialog is left as the caller passed it in.
                useDialog = true;
            }
            return retVal;
        }


        /// <summary>
        /// Prompts the user to select an entity of a specific type within the editor. Function can return additional values
        /// like picked point, pressed keys.
        /// This function omit dialogs and keywords
        /// </summary>
        /// <typeparam name="T">Type of entity to prompt for.</typeparam>
        /// <param name="editor">Editor instance where the prompt is displayed.</param>
        /// <param name="promptMessage">Message to display when prompting the user.</param>
        /// <param name="selectionPoint">Output parameter representing the point where the user's input is selected.</param>
        /// <param name="useDialog">Reference parameter indicating whether to use a dialog for the selection.</param>
        /// <returns>Object ID of the selected entity, or ObjectId.Null if prompt is canceled or if keyword is clicked.</returns>

        public static ObjectId PromptForEntityByType<T>(Editor editor, string promptMessage, ref Point3d selectionPoint, ref bool? useDialog) where T : Entity
        {
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }
            var retVal = ObjectId.Null;       // Return value - by default none
            selectionPoint = Point3d.Origin;  // default selection point
            // The flag is set to false up front, so every outcome except an empty Enter reports
            // false.
            useDialog = false;                // this method dont supports dialog and keywords
            var peo = new PromptEntityOptions(promptMessage);
            peo.SetRejectMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, typeof(T).Name));
            peo.AddAllowedClass(typeof(T), false);
            // Enter is always allowed here, and it is the only way to make useDialog true.
            peo.AllowNone = true;
            var peres = editor.GetEntity(peo);
            if (peres.Status == PromptStatus.OK)
            {
                retVal = peres.ObjectId;
                selectionPoint = peres.PickedPoint;
                useDialog = false;
            }            
            if (peres.Status == PromptStatus.Cancel)
            {
                useDialog = false;
            }
            if (peres.Status == PromptStatus.None)
            {
                useDialog = true;
            }
            return retVal;
        }

 
        /// <summary>
        ///     Prompts the user to select an entity that is any of the specified types within the editor. It can return additional values
        ///     like picked point, pressed keys and open custom dialogs (set by useDialog flag)
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="objectTypes">The types allowed for selection.</param>
        /// <param name="selectionPoint">output parameter representing the point where the user's selected entity is picked</param>
        /// <param name="useDialog">boolean reference dialog - modified by object state</param>
        /// <param name="defaultKeyword">default keyword reference</param>
        /// <param name="keywords">The keywords.</param>
        /// <returns>
        ///     The ObjectId of the selected disposition area polyline or profile. Null if the prompt is canceled.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static ObjectId PromptForEntityByType(Editor editor, string promptMessage, List<Type> objectTypes, ref Point3d selectionPoint, 
            ref bool? useDialog, ref string defaultKeyword, List<string> keywords = null)
        {
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }

            var retVal = ObjectId.Null; // Return value - by default none
            selectionPoint = Point3d.Origin; // default selectionPoint

            // Initialize a new PromptEntityOptions object with the specified prompt message
            var peo = new PromptEntityOptions(promptMessage);
            // Set a rejection message to inform the user if the selected object does not match the expected type
            var objectNamesText = "";
            // Each name before the second-to-last is followed by ", ", the second-to-last by "or
            // ", and the last by nothing. A single type gives just its name, and an empty list
            // gives an empty text with no allowed classes.
            for (var i = 0; i < objectTypes.Count; i++)
            {
                objectNamesText += objectTypes[i].Name;
                if (i < objectTypes.Count - 2)
                {
                    objectNamesText += ", ";
                }
                else if (i == objectTypes.Count - 2)
                {
                    objectNamesText += "or ";
                }
            }
            peo.SetRejectMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, objectNamesText));

            // Add the expected class type (in this case, type T) to the list of allowed classes for selection
            for (var i = 0; i < objectTypes.Count; i++)
            {
                // The false argument means exact classes only, so subclasses of the listed types
                // are rejected with the message above.
                peo.AddAllowedClass(objectTypes[i], false);
            }
            // Disable the option to select no objects based on the provided 'useDialog' flag
            peo.AllowNone = !useDialog.HasValue || useDialog.Value;

            // Handle keywords whether to open a dialog
            //  Find selected keyword if some is already selected
            // if keyword is clicked selection cannot return object
            if (keywords != null && keywords.Count > 0)
            {
                // no point in inserting both up and down, the keywords are case insensitive
                foreach (string kw in keywords)
                {
                    peo.Keywords.Add(kw);
                }
                if (keywords.Contains(defaultKeyword))
                {
                    peo.Keywords.Default = defaultKeyword;
                }
            }
            
            // Unlike the generic overload, the status checks that follow are independent ifs.
            // Because the statuses are mutually exclusive, they behave the same way.
            var peres = editor.GetEntity(peo);
            if (peres.Status == PromptStatus.OK)
            {
                retVal = peres.ObjectId;
                selectionPoint = peres.PickedPoint;
                useDialog = false;
            }
            if (peres.Status == PromptStatus.Keyword)
            {
                defaultKeyword = peres.StringResult;
                useDialog = false;
            } 
            if (peres.Status == PromptStatus.None)
            {
                useDialog = true;
            }
            return retVal;
        }

        /// <summary>
        ///     Prompts the user to select an entity that is any of the specified types within the editor. It can return additional values
        ///     like picked point, and open custom dialogs(set by useDialog flag). This method does not support keywords!
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="objectTypes">The types allowed for selection.</param>
        /// <param name="selectionPoint">output parameter representing the point where the user's selected entity is picked</param>
        /// <param name="useDialog">boolean reference dialog - modified by object state</param>
        /// <returns>
        ///     The ObjectId of the selected disposition area polyline or profile. Null if the prompt is canceled.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static ObjectId PromptForEntityByType(Editor editor, string promptMessage, List<Type> objectTypes, ref Point3d selectionPoint,
            ref bool? useDialog)
        {
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }

            var retVal = ObjectId.Null; // Return value - by default none
            selectionPoint = Point3d.Origin; // default selectionPoint

            // Initialize a new PromptEntityOptions object with the specified prompt message
            var peo = new PromptEntityOptions(promptMessage);
            // Set a rejection message to inform the user if the selected object does not match the expected type
            var objectNamesText = "";
            for (var i = 0; i < objectTypes.Count; i++)
            {
                objectNamesText += objectTypes[i].Name;
                if (i < objectTypes.Count - 2)
                {
                    objectNamesText += ", ";
                }
                else if (i == objectTypes.Count - 2)
                {
                    objectNamesText += "or ";
                }
            }
            peo.SetRejectMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedObjectDoesNotMatch, objectNamesText));

            // Add the expected class type (in this case, type T) to the list of allowed classes for selection
            for (var i = 0; i < objectTypes.Count; i++)
            {
                peo.AddAllowedClass(objectTypes[i], false);
            }
            // Disable the option to select no objects based on the provided 'useDialog' flag
            peo.AllowNone = !useDialog.HasValue || useDialog.Value;

            var peres = editor.GetEntity(peo);
            if (peres.Status == PromptStatus.OK)
            {
                retVal = peres.ObjectId;
                selectionPoint = peres.PickedPoint;
                useDialog = false;
            }
            // On Cancel, useDialog keeps the value passed in, and the result is ObjectId.Null.
            if(peres.Status == PromptStatus.None)
            {
                useDialog = true;
            }
            return retVal;
        }


        #endregion

        #region PromptForEntitiesByType

        /// <summary>
        ///     Handles the selection of all objects of specified type in acad editor. Predefine both messages for selection and
        ///     deselection, set <see cref="ObjectType" /> type. 
        ///     use <see cref="PromptEntityResult" /> Status key word to check if any object was selected.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="addMessage">The select message.</param>
        /// <param name="useDialog">'O' whether to open custom dialog or 'X' whether to use original selection - modified state</param>
        /// <param name="removeMessage">The deselect message.</param>
        /// <param name="objectList">options available - profiles or profile View</param>
        /// <param name="defaultObject">The default object for selection.</param>
        /// <param name="parentObjectName">alignment name - valid only when object is profile!</param>
        /// <param name="includeExaggerated">boolean if exaggerate profile view is allowed.</param>
        /// <exception cref="Autodesk.AutoCAD.Runtime.Exception">
        /// </exception>
        /// <returns>
        ///     The ObjectIdCollection of the selected objects.
        /// </returns>
        /// <example>This method can return 0 to x selected objects up to the type T</example>
        public static ObjectIdCollection PromptForEntitiesByType<T>(Editor editor, string addMessage, out bool? useDialog, ref string defaultObject,
            string removeMessage = "", List<string> objectList = null, string parentObjectName = null, bool includeExaggerated = false) where T : Entity
        {
            // Null is the result for a preselection with no objects and for a keyword. Only the
            // prompt paths set it to true or false.
            useDialog = null;
            if (!addMessage.StartsWith(Environment.NewLine))
            {
                addMessage = Environment.NewLine + addMessage;
            }

            ObjectIdCollection retVal = new ObjectIdCollection(); // Create a new object ID collection for selected objects and return value
            PromptSelectionResult pSelResult = null; // Create a prompt selection result and initialize it
            pSelResult = editor.SelectImplied(); // Perform an implicit (also known as pre-selection without running any command) selection

            // if null is selected take all; Check if the status of the selection result is "OK" (entities are selected)
            if (pSelResult.Status == PromptStatus.OK)
            {
                // Selected objects are counted before filtering by type, so the message can report
                // more objects than the returned collection holds.
                editor.WriteMessage(Environment.NewLine + string.Format(
                    pSelResult.Value.Count == 1
                        ? MessageStrings.MessageObjectSelectedCountSingle
                        : MessageStrings.MessageObjectSelectedCountMultiple, pSelResult.Value.Count
                ));

                foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                {
                    // The check compares ObjectClass for equality, so only objects of exactly type
                    // T are kept. Objects of classes derived from T are dropped without a message.
                    if (objId.ObjectClass == RXObject.GetClass(typeof(T)))
                    {
                        // We must check if the object is profile view. If so we must check the exaggeration
                        // which has been already selected by the user, only do by parameters
                        if (RXObject.GetClass(typeof(T)) == RXObject.GetClass(typeof(ProfileView)))
                        {
                            // With includeExaggerated true, only exaggerated profile views are
                            // kept. With false, only non-exaggerated ones are kept and each
                            // rejected view produces a message. The two sets never overlap.
                            if (includeExaggerated)
                            {
                                if (Classes.Civil3D.ProfileView.IsExaggerated(objId, null))
                                {
                                    retVal.Add(objId);
                                }
                            }
                            else
                            {
                                if (!Classes.Civil3D.ProfileView.IsExaggerated(objId, null))
                                {
                                    retVal.Add(objId);
                                }
                                else
                                {
                                    editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedProfileViewHasExaggeration);
                                }
                            }
                        }
                        else
                        {
                            retVal.Add(objId); // Add selected object ID to return value
                        }
                    }
                }
            }
            else if (pSelResult.Status == PromptStatus.None)
            {
                // When nothing is preselected, SelectImplied reports None and the method returns
                // null rather than an empty collection, so callers must test for null. useDialog
                // stays null on this path.
                retVal = null;
            }
            else
            {
                // Case when nothing is initially selected (or null is selected)
                // Handle specific keyword 
                var dialogHandled = false;
                var oInfo = "";
                // The "current style" line is only built for SurfaceStyle and FeatureLine, and
                // only when a non-empty default exists. defaultObject must not be null here.
                if (((typeof(T) == typeof(SurfaceStyle)) | (typeof(T) == typeof(FeatureLine))) && defaultObject.Length > 0)
                {
                    oInfo = $"{string.Format(MessageStrings.MessageCurrentSelectedStyle, defaultObject)} ";
                }

                var pso = new PromptSelectionOptions();
                // Objects on locked layers cannot be picked, so the returned IDs never include
                // them.
                pso.RejectObjectsOnLockedLayers = true;
                // keywords
                string kwd = "";
                var newSelObj = defaultObject;
                // The collection is seeded with the current default so it is never empty before
                // the dialog replaces it.
                var newSelObjs = new System.Collections.ObjectModel.ObservableCollection<string>();

                newSelObjs.Add(newSelObj);

                if (objectList != null && objectList.Count > 0)
                {
                    // The dialog keyword is only offered when there are names to choose from.
                    // Without objectList the prompt has no keywords, and kwd stays empty.
                    pso.Keywords.Add(Keywords.KeywordDialog);
                    // The keyword display text is appended to both the adding and the removal
                    // messages, so the user sees the option in either mode.
                    kwd = pso.Keywords.GetDisplayString(true);
                    // The handler runs while GetSelection is still active. It opens a modal WPF
                    // dialog that matches typeof(T), fills retVal or newSelObj, and then aborts
                    // the prompt. If T matches none of the three branches, nothing is thrown and
                    // the selection prompt simply goes on.
                    pso.KeywordInput += (sender, e) =>
                    {
                        if (typeof(T) == typeof(ProfileView))
                        {

                            var dialog = DialogHelper.SelectProfileViews(PromptStrings.PromptSelectProfileViews, objectList, true);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);
                            VmEntitySelector vm = (dialog.DataContext as VmEntitySelector);
                            newSelObjs = vm.SelectedEntityNames;
                            // This replaces the captured retVal with a new collection built from
                            // the chosen names. Because the lambda captures the local, the method
                            // returns this new collection and drops anything gathered before.
                            retVal = Classes.Civil3D.ProfileView.GetProfileViewsByNames(newSelObjs, null);
                            dialogHandled = true;
                            // Throwing an AutoCAD exception with ErrorStatus.OK from inside the
                            // KeywordInput handler is what ends the running GetSelection once the
                            // dialog has closed. The catch around GetSelection swallows only this
                            // status, and dialogHandled tells the code after it that retVal
                            // already holds the dialog's result.
                            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.OK);
                        }
                        if (typeof(T) == typeof(Profile))
                        {
                            // parentObjectName is passed to scope the profile dialog. Any name
                            // that ProfileIdByName cannot resolve returns ObjectId.Null and is
                            // skipped, so the result may hold fewer IDs than names picked.
                            var dialog = DialogHelper.SelectProfilesFromProfileView(parentObjectName, PromptStrings.PromptSelectProfiles, objectList, true);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);
                            VmEntitySelector vm = (dialog.DataContext as VmEntitySelector);
                            newSelObjs = vm.SelectedEntityNames;
                            foreach (string singleSel in vm.SelectedEntityNames)
                            {
                                var profId = Classes.Civil3D.ProfileIdByName(singleSel, null, null);
                                if (profId != ObjectId.Null)
                                {
                                    retVal.Add(profId);
                                }
                            }
                            dialogHandled = true;
                            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.OK);
                        }
                        if (
                            (typeof(T) == typeof(SurfaceStyle)) | (typeof(T) == typeof(FeatureLine))
                        )
                        {
                            var dialog = DialogHelper.SelectStyles(PromptStrings.PromptSelectStyleUI, objectList, false);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);
                            VmEntitySelector vm = (dialog.DataContext as VmEntitySelector);
                            // An empty choice in the style dialog keeps the previous newSelObj, so
                            // the default is left unchanged when the user picks nothing.
                            if (!string.IsNullOrEmpty(vm.SelectedEntityName))
                            {
                                newSelObj = vm.SelectedEntityName;
                                oInfo = string.Format(MessageStrings.MessageCurrentSelectedStyle, newSelObj);
                                Classes.AutoCAD.Active.WriteMessage($"{Environment.NewLine}{oInfo}");
                            }
                            dialogHandled = true;
                            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.OK);
                        }
                    };
                }

                // kwd is empty when no object list is given, which leaves only a trailing space
                // after the message.
                pso.MessageForAdding = addMessage + " " + kwd; // Set the message for adding an object     
                // An empty removeMessage leaves the default removal prompt of AutoCAD in place.
                if (removeMessage.Length > 0)
                {
                    if (!removeMessage.StartsWith(Environment.NewLine))
                    {
                        removeMessage = Environment.NewLine + removeMessage;
                    }
                    pso.MessageForRemoval = removeMessage + " " + kwd; // Set the message for removing an object
                }

                // This line is written even when oInfo is empty, so the prompt always starts on a
                // fresh line.
                Classes.AutoCAD.Active.WriteMessage($"{Environment.NewLine}{oInfo}");

                
                try
                {
                    pSelResult = editor.GetSelection(pso); // Perform a user-defined selection
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Only the ErrorStatus.OK exception raised by the keyword handler is absorbed
                    // here. Any other AutoCAD error still reaches the caller. When it is absorbed,
                    // pSelResult keeps the value from SelectImplied, so nothing after this may
                    // read it unless dialogHandled is false.
                    if (ex.ErrorStatus != ErrorStatus.OK)
                    {
                        throw;
                    }
                }

                // This must be checked before pSelResult, because after a dialog pSelResult was
                // never reassigned by GetSelection. useDialog is reported as true and
                // defaultObject takes the style picked in the dialog, or keeps its old value.
                if (dialogHandled)
                {
                    useDialog = true;
                    defaultObject = newSelObj;
                    return retVal;
                }

                // Both an empty Enter and an error turn on the dialog path for the caller. Cancel
                // falls to the last branch and sets useDialog to false with an empty result.
                if (pSelResult.Status == PromptStatus.None || pSelResult.Status == PromptStatus.Error)
                {
                    useDialog = true;
                }
                else if (pSelResult.Status == PromptStatus.Keyword)
                {
                    // After a keyword, useDialog stays null, which tells the caller that neither a
                    // selection nor the dialog path applies.
                    defaultObject = newSelObj;
                }
                else
                {
                    defaultObject = newSelObj;
                    if (pSelResult.Status == PromptStatus.OK)
                    {
                        // The same exact-class and exaggeration filter as for preselection is
                        // applied to objects picked at the prompt.
                        foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                        {
                            if (objId.ObjectClass == RXObject.GetClass(typeof(T)))
                            {
                                // We must check if the object is profile view. If so we must check the exaggeration
                                // which has been already selected by the user, only do by parameters
                                if (RXObject.GetClass(typeof(T)) == RXObject.GetClass(typeof(ProfileView)))
                                {
                                    if (includeExaggerated)
                                    {
                                        if (Classes.Civil3D.ProfileView.IsExaggerated(objId, null))
                                        {
                                            retVal.Add(objId);
                                        }
                                    }
                                    else
                                    {
                                        if (!Classes.Civil3D.ProfileView.IsExaggerated(objId, null))
                                        {
                                            retVal.Add(objId);
                                        }
                                        else
                                        {
                                            editor.WriteMessage(Environment.NewLine  + ErrorMessages.ErrorSelectedProfileViewHasExaggeration);
                                        }
                                    }
                                }
                                else
                                {
                                    retVal.Add(objId); // Add selected object ID to return value
                                }
                            }
                        }
                    }
                    // This is reached on Cancel as well as on OK, so false together with an empty
                    // collection means the user cancelled.
                    useDialog = false;
                }
            }
            return retVal; // Return the object ID   
        }


        /// <summary>
        ///     Handles the selection of all objects of specified type in acad editor. Predefine both messages for selection and
        ///     deselection, set <see cref="ObjectType" /> type. 
        ///     use <see cref="PromptEntityResult" /> Status key word to check if any object was selected.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="addMessage">The select message.</param>
        /// <param name="useDialog">'O' whether to open custom dialog or 'X' whether to use original selection - modified state</param>
        /// <param name="removeMessage">The deselect message.</param>
        /// <exception cref="Autodesk.AutoCAD.Runtime.Exception">
        /// </exception>
        /// <returns>
        ///     The ObjectIdCollection of the selected objects.
        /// </returns>
        /// <example>This method can return 0 to x selected objects up to the type T</example>
        public static ObjectIdCollection PromptForEntitiesByType<T>(Editor editor, string addMessage, out bool? useDialog,
 
            string removeMessage = "") where T : Entity
        {
            useDialog = null;
            if (!addMessage.StartsWith(Environment.NewLine))
            {
                addMessage = Environment.NewLine + addMessage;
            }

            ObjectIdCollection retVal = new ObjectIdCollection(); // Create a new object ID collection for selected objects  and return value

            PromptSelectionResult pSelResult = null; // Create a prompt selection result and initialize it
            pSelResult = editor.SelectImplied(); // Perform an implicit (also known as pre-selection without running any command) selection

            // if null is selected take all; Check if the status of the selection result is "OK" (entities are selected)
            if (pSelResult.Status == PromptStatus.OK)
            {
                editor.WriteMessage(Environment.NewLine + string.Format(
                    pSelResult.Value.Count == 1
                        ? MessageStrings.MessageObjectSelectedCountSingle
                        : MessageStrings.MessageObjectSelectedCountMultiple, pSelResult.Value.Count
                    ));

                foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                {
                    // Only exact class matches are kept, with no exaggeration check and no
                    // keywords in this overload.
                    if (objId.ObjectClass == RXObject.GetClass(typeof(T)))
                    {
                        retVal.Add(objId); // Add selected object ID to return value
                    }
                }
            }
            else
            if (pSelResult.Status == PromptStatus.None)
            {
                retVal = null;
            }
            else
            {
                var pso = new PromptSelectionOptions();
                pso.RejectObjectsOnLockedLayers = true;
                pso.MessageForAdding = addMessage; // Set the message for adding an object   

                if (removeMessage.Length > 0)
                {
                    if (!removeMessage.StartsWith(Environment.NewLine))
                    {
                        removeMessage = Environment.NewLine + removeMessage;
                    }
                    pso.MessageForRemoval = removeMessage; // Set the message for removing an object
                }

                pSelResult = editor.GetSelection(pso); // Perform a user-defined selection


                // Enter or an error asks the caller to fall back to a dialog. A keyword status
                // leaves useDialog null.
                if (pSelResult.Status == PromptStatus.None || pSelResult.Status == PromptStatus.Error)
                {
                    useDialog = true;
                }
                else if (pSelResult.Status != PromptStatus.Keyword)
                {
                    if (pSelResult.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                        {
                            if (objId.ObjectClass == RXObject.GetClass(typeof(T)))
                            {
                                retVal.Add(objId);
                            }
                        }
                    }

                    useDialog = false;
                }
            }
            return retVal; // Return the object ID
        }




        /// <summary>
        ///     Handles the selection of all objects of specified types in acad editor. Predefine both messages for selection and
        ///     deselection, set <see cref="ObjectType" /> type. 
        ///     use <see cref="PromptEntityResult" /> Status key word to check if any object was selected.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="addMessage">The select message.</param>
        /// <param name="objectTypes">The types.</param>
        /// <param name="useDialog">'O' whether to open custom dialog or 'X' whether to use original selection - modified state</param>
        /// <param name="removeMessage">The deselect message.</param>
        /// <exception cref="Autodesk.AutoCAD.Runtime.Exception">
        /// </exception>
        /// <returns>
        ///     The ObjectIdCollection of the selected objects.
        /// </returns>
        /// <example>This method can return 0 to x selected objects up to the type T</example>
        public static ObjectIdCollection PromptForEntitiesByTypes(Editor editor, string addMessage, List<Type> objectTypes, out bool? useDialog,

            string removeMessage = "")
        {
            useDialog = null;
            if (!addMessage.StartsWith(Environment.NewLine))
            {
                addMessage = Environment.NewLine + addMessage;
            }

            ObjectIdCollection retVal = new ObjectIdCollection(); // Create a new object ID collection for selected objects and return value
            PromptSelectionResult pSelResult = null; // Create a prompt selection result and initialize it
            pSelResult = editor.SelectImplied(); // Perform an implicit (also known as pre-selection without running any command) selection

            // if null is selected take all
            // Check if the status of the selection result is "OK" (entities are selected)
            if (pSelResult.Status == PromptStatus.OK)
            {
                editor.WriteMessage(Environment.NewLine + string.Format(
                    pSelResult.Value.Count == 1
                        ? MessageStrings.MessageObjectSelectedCountSingle
                        : MessageStrings.MessageObjectSelectedCountMultiple, pSelResult.Value.Count
                ));
                // One ID is added at most once because its class can equal only one type. A type
                // listed twice in objectTypes would add the ID twice here, since there is no
                // Contains check on this path.
                foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                {
                    foreach (Type item in objectTypes)
                    {
                        if (objId.ObjectClass == RXObject.GetClass(item))
                        {
                            retVal.Add(objId); // Add selected object ID to return value
                        }
                    }
                }
            }
            else
            if (pSelResult.Status == PromptStatus.None)
            {
                retVal = null;
            }
            else
            {
                var pso = new PromptSelectionOptions();
                pso.RejectObjectsOnLockedLayers = true;
                pso.MessageForAdding = addMessage; // Set the message for adding an object

                if (removeMessage.Length > 0)
                {
                    if (!removeMessage.StartsWith(Environment.NewLine))
                    {
                        removeMessage = Environment.NewLine + removeMessage;
                    }
                    pso.MessageForRemoval = removeMessage; // Set the message for removing an object
                }

                pSelResult = editor.GetSelection(pso); // Perform a user-defined selection


                if (pSelResult.Status == PromptStatus.None || pSelResult.Status == PromptStatus.Error)
                {
                    useDialog = true;
                }
                else
                {
                    if (pSelResult.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId objId in pSelResult.Value.GetObjectIds())
                        {
                            foreach (Type item in objectTypes)
                            {
                                // The Contains check keeps an ID single even when objectTypes
                                // lists the same type twice.
                                if (objId.ObjectClass == RXObject.GetClass(item) && !retVal.Contains(objId))
                                {
                                    retVal.Add(objId);
                                }
                            }
                        }
                    }
                    // Reached on Cancel too, in which case the collection is empty.
                    useDialog = false;
                }
            }

            return retVal; // Return the object ID
        }


        #endregion

        #region C3D/AeccXUiLandEditorPickSurfaceTinEntity.vb




        /// <summary>
        ///     Prompts the  for string with optional keyword selection.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="state">State of the dialog - 'O' dialog will open</param>
        /// <param name="defaultKeyword">The default keyword.</param>
        /// <param name="keywords">The keywords.</param>
        /// <returns>String if a value is provided or the <see cref="PromptResult.StringResult" /> when key is clicked</returns>
        public static string PromptForString(Editor editor, string promptMessage, ref bool state, ref string defaultKeyword, List<string> keywords = null, bool allowArbitraryInput = true)
        {
            state = true;
            string retVal = "";
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }
            // Both option sets are built, but only one is shown. Plain string input is used
            // without keywords, and a keyword prompt is used with them.
            var pso = new PromptStringOptions(promptMessage);
            var pko = new PromptKeywordOptions(promptMessage);
            // When arbitrary input is allowed, text that is not a keyword returns as OK and can be
            // any string.
            pko.AllowArbitraryInput = allowArbitraryInput;

            PromptResult pr;
            if (keywords != null && keywords.Count > 0)
            {
                foreach (string kw in keywords)
                {
                    pko.Keywords.Add(kw);
                }

                if (!string.IsNullOrEmpty(defaultKeyword) && keywords.Contains(defaultKeyword))
                {
                    pko.Keywords.Default = defaultKeyword;
                }
            }
            // The default is cleared before prompting, so after a cancel or a plain value it comes
            // back empty. Only a chosen keyword or an OK value equal to a keyword refills it.
            defaultKeyword = "";
            if (keywords == null || keywords.Count == 0)
            {
                pr = editor.GetString(pso);
            }
            else
            {
                pr = editor.GetKeywords(pko);
            }
            // A keyword status fills retVal, but the following if treats every non-OK status as a
            // failure, so state is false for keywords as well as for cancel.
            if (pr.Status == PromptStatus.Keyword)
            {
                retVal = defaultKeyword = pr.StringResult;
            }
            if (pr.Status == PromptStatus.OK)
            {
                retVal = pr.StringResult; 
                // With arbitrary input, a typed word that matches a keyword is stored as the
                // default just like a clicked one.
                if (keywords != null && keywords.Contains(retVal))
                {
                    defaultKeyword = retVal;
                }
            }
            else
            {
                
                state = false;
            }
            return retVal;
        }



        /// <summary>
        ///     Prompts the for Point  with optional keyword selection.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="state">To check whether user has selected keyword or value</param>
        /// <returns><see cref="Point3d" /></returns>
        public static Point3d PromptForPoint(Editor editor, string promptMessage, ref bool state)
        {
            var keyword = "";
            return PromptForPoint(editor, promptMessage, ref state, ref keyword);
        }


        /// <summary>
        ///     Prompts the for Point  with optional keyword selection.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="state">To check whether user has selected keyword or value</param>
        /// <param name="keyword">The default keyword.</param>
        /// <param name="keywords">selectable keywords</param>
        /// <returns><see cref="Point3d" /></returns>
        public static Point3d PromptForPoint(Editor editor, string promptMessage, ref bool state, ref string keyword, List<string> keywords = null)
        {
            state = true;
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }
            var retVal = Point3d.Origin;
            var ppo = new PromptPointOptions(promptMessage);
            // Enter without a point is rejected, so an empty reply cannot reach the OK branch.
            ppo.AllowNone = false;
            // Unlike the string prompt, an empty list still enters this block. It only adds
            // nothing.
            if (keywords != null)
            {
                foreach (string kw in keywords)
                {
                    ppo.Keywords.Add(kw);
                }
                if (!string.IsNullOrEmpty(keyword) && keywords.Contains(keyword))
                {
                    ppo.Keywords.Default = keyword;
                }
            }

            // The keyword is cleared, so after a point or a cancel it reads empty. A non-empty
            // value means a keyword was chosen.
            keyword = "";
            var ppr = editor.GetPoint(ppo);
            if (ppr.Status == PromptStatus.Keyword)
            {
                keyword = ppr.StringResult;
            }
            if (ppr.Status == PromptStatus.OK)
            {
                retVal = ppr.Value;
            }
            else
            {
                // state is false for both a keyword and a cancel. The returned point is then
                // Point3d.Origin, which the caller must not use.
                state = false;
            }
            
            return retVal;
        }


        /// <summary>
        ///     Prompts the for double without declaring keyword.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="defValue">The default value.</param>
        /// <returns>
        ///     Double value - return <see cref="double.NaN" /> if not provided otherwise returns according double, could
        ///     be negative
        /// </returns>
        public static double PromptForDouble(Editor editor, string promptMessage, double defValue = double.NaN)
        {
            var keyword = "";
            // The empty keyword and null list mean no keyword default is set, and the prompt
            // offers no keywords.
            return PromptForDouble(editor, promptMessage, ref keyword, defValue);
        }



        /// <summary>
        ///     Prompts the for double with optional keyword selection.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="promptMessage">The prompt message.</param>
        /// <param name="keyword">The default keyword.</param>
        /// <param name="defValue">The default value.</param>
        /// <param name="keywords">The keywords.</param>
        /// <returns>
        ///     Double value - return <see cref="double.NaN" /> if not provided otherwise returns according double, could
        ///     be negative
        /// </returns>
        public static double PromptForDouble(Editor editor, string promptMessage, ref string keyword, double defValue = double.NaN, List<string> keywords = null)
        {
            if (!promptMessage.StartsWith(Environment.NewLine))
            {
                promptMessage = Environment.NewLine + promptMessage;
            }
            var retVal = defValue;
            var pdo = new PromptDoubleOptions(promptMessage);
            // NaN means that no default is shown. If the user cancels or picks a keyword, the
            // method returns defValue, so NaN then signals "no value".
            if (!double.IsNaN(defValue))
            {
                pdo.DefaultValue = retVal;
            }

            if (keywords != null)
            {
                foreach (string kw in keywords)
                {
                    pdo.Keywords.Add(kw);
                }
                if (!string.IsNullOrEmpty(keyword) && keywords.Contains(keyword))
                {
                    pdo.Keywords.Default = keyword;
                }
            }
            // Cleared so that a non-empty keyword after the call can only come from this prompt.
            keyword = "";
            var pdr = editor.GetDouble(pdo);
            if (pdr.Status == PromptStatus.Keyword)
            {
                keyword = pdr.StringResult;
            }
            // A keyword or cancel leaves retVal at defValue. A non-NaN default is therefore
            // indistinguishable from an entered value of the same number unless the keyword is
            // checked.
            if (pdr.Status == PromptStatus.OK)
            {
                retVal = pdr.Value;
            }
                        
            return retVal;
        }


        #endregion
    
    
    
        #region Polylines

        /// <summary>
        ///     Prompts the for polyline.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="selectionPoint">output parameter representing the point where the user's selected entity is picked</param>
        /// <returns>
        ///     The ObjectId of the selected disposition area polyline or profile. Null if the prompt is canceled.
        /// </returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static ObjectId PromptForPolyline(Editor editor, out Point3d selectionPoint)
        {
            // Lightweight, 2D and 3D polylines are accepted, each as an exact class only.
            var peo = new PromptEntityOptions(Environment.NewLine + PromptStrings.PromptSelectPolylineSingle);
            // Define the selection to accept multiple object types
            peo.SetRejectMessage(Environment.NewLine + ErrorMessages.ErrorSelectObjectNotPolylines);
            // Allow Polyline
            peo.AddAllowedClass(typeof(Polyline), false);
            // Allow Polyline2D
            peo.AddAllowedClass(typeof(Polyline2d), false);
            // Allow Polyline3D
            peo.AddAllowedClass(typeof(Polyline3d), false);
            // Enter is not accepted, so the only non-OK outcome is a cancel, which returns
            // ObjectId.Null and the origin.
            peo.AllowNone = false;
            var per = editor.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                selectionPoint = per.PickedPoint;
                return per.ObjectId;
            }
            selectionPoint = Point3d.Origin;
            return ObjectId.Null;
        }


        #endregion
    }
}
