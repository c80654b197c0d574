/*
 * Builds the modal dialogs of the surface tools. Each public method pairs a view model with its
 * user control inside a Dlg_Container and returns that container for the caller to show and read,
 * except the labels help, which is shown at once. The profile view, profile, style and surface
 * pickers all go through EntitySelector, which uses one list-box view and turns the
 * multiple-selection flag into a list selection mode. SelectSurfaces first collects the names of
 * the current drawing's surfaces, keeping those whose type IsOfSelection admits for the requested
 * kind.
 */
using System.Windows.Interop;
using MELMEVEX_AppCoreResources.UI;
using BridaLor.ViewModels;
using BridaLor.Views;
using MELMEVEX_AppCoreResources.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CalviVex.Localization;
using CalviVex.Modules;
using LorroRen.Enums;
using LorroRen.Interfaces;

namespace BridaLor
{
    /// <summary>
    /// Holds no state: every member is static and each call builds a fresh view model and view.
    /// </summary>
    public class DialogHelper
    {
        /// <summary>
        /// Shows the help text modally and returns once the dialog closes; unlike the other members
        /// it hands nothing back to the caller.
        /// </summary>
        public static void ShowImportExportLabelsHelp(string helpString)
        {
            var vm = new VmImportExportLabelsHelp(helpString);
            var uc = new ucImportExportLabelsHelp();
            uc.DataContext = vm;
            var dlg = new Dlg_Container(uc);
            dlg.ShowDialog();
        }

        /// <summary>
        /// The product's about window, closed by its Close button.
        /// </summary>
        public static Dlg_Container AboutDialog(AppCommon appCommon)
        {
            var vm = new VmSurfContainerBase { AppCommon = appCommon };
            // The null-conditional chain leaves the title null, rather than throwing, when
            // appCommon or its software is null.
            vm.WindowTitle = appCommon?.software?.LongTitle;
            vm.CommandName = Commands.Btn_About_Text;
            vm.HideButtonApply = true;
            vm.HelpVisibility = false;
            vm.ButtonCancelText = Keywords.KeywordClose;
            vm.WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/About Logo.png";
            return new Dlg_Container(new ucAbout(appCommon), vm);
        }

        /// <summary>
        /// The associated surface styles: its view model's StyleRows hold the rows when the dialog
        /// closes with OK.
        /// </summary>
        public static Dlg_Container AssociatedSurfaceStyles()
        {
            var vm = new VmAssociatedStyles();
            return new Dlg_Container(new ucAssociatedStyles(), vm);
        }

        /// <summary>
        /// Rows for the given surfaces (existing volume surfaces read only) to which new volume
        /// surfaces are added; a null list starts empty.
        /// </summary>
        public static Dlg_Container CreateMultipleVolumeSurfaces(List<IVolumeSurface> volumeSurfaces)
        {
            // A null list picks the parameterless view model, so the grid starts with no rows
            // instead of receiving null.
            var vm = volumeSurfaces == null ? new VmCreateMultipleVolumeSurfaces() : new VmCreateMultipleVolumeSurfaces(volumeSurfaces);
            return new Dlg_Container(new ucCreateMultipleVolumeSurfaces(), vm);
        }

        /// <summary>
        /// Edits the given new volume surface row.
        /// </summary>
        public static Dlg_Container CreateVolumeSurface(ref VmVolumeSurface volumeSurface)
        {
            // The caller's own view model instance becomes the dialog's data context, so edits
            // land in it directly; the ref parameter is never reassigned here.
            return new Dlg_Container(new ucVolumeSurface(), volumeSurface);
        }

        /// <summary>
        /// The surfaces and elevations to extract contours at.
        /// </summary>
        public static Dlg_Container ExtractContourFromSurface()
        {
            var vm = new VmExtractContoursFromSurface();
            return new Dlg_Container(new ucExtractContoursFromSurface(), vm);
        }

        public static Dlg_Container SelectProfileViews(string prompt, List<string> profileViewNames, bool multipleSelection = false)
        {
            return EntitySelector(prompt, profileViewNames, multipleSelection);
        }

        /// <summary>
        /// The profiles of the named profile view.
        /// </summary>
        public static Dlg_Container SelectProfilesFromProfileView(string profileViewName, string prompt, List<string> profileNames, bool multipleSelection = false)
        {
            // Appends the view name in parentheses when one is given: prompt "Pick profiles" with
            // view "PV1" gives "Pick profiles (PV1)"; a null or empty view name leaves the prompt
            // unchanged.
            return EntitySelector(string.IsNullOrEmpty(profileViewName) ? prompt : prompt + " (" + profileViewName + ")", profileNames, multipleSelection);
        }

        public static Dlg_Container SelectStyles(string prompt, List<string> styleNames, bool multipleSelection = false)
        {
            return EntitySelector(prompt, styleNames, multipleSelection);
        }

        /// <summary>
        /// The drawing's surfaces of the given kind.
        /// </summary>
        public static Dlg_Container SelectSurfaces(SurfaceSelectionType selectionType = SurfaceSelectionType.AllSurfaces, bool multipleSelection = false)
        {
            var names = new List<string>();
            // With no open drawing the name list stays empty and the selector still opens, just
            // with no entries.
            if (Globals.Drawing != null)
            {
                foreach (ISurface surface in Globals.Drawing.Surfaces)
                {
                    if (IsOfSelection(surface.Type, selectionType)) names.Add(surface.Name);
                }
            }
            // The prompt wording follows the same flag that sets the list's selection mode, so the
            // prompt and the selection behaviour agree.
            return EntitySelector(multipleSelection ? PromptStrings.PromptSelectSurfaceMultiple : PromptStrings.PromptSelectSurfaceSingle, names, multipleSelection);
        }

        /// <summary>
        /// The settings tabs of the given settings; the dialog saves them when closed with OK.
        /// </summary>
        public static Dlg_Container SettingsDialog(Settings.SettingsCollection settingsCollection, string appName = "")
        {
            // The same view model instance feeds both the tab control's constructor and the
            // container.
            var vm = new VmSettings(settingsCollection, appName);
            return new Dlg_Container(new ucSettingsTabControl(vm), vm);
        }

        private static Dlg_Container EntitySelector(string prompt, List<string> names, bool multipleSelection)
        {
            // Falls back to an empty application name when no application object is set.
            var appName = Globals.Application != null ? Globals.Application.AppData.AppName : "";
            var vm = new VmEntitySelector(appName, prompt, names);
            // Extended lets the list take several items with modifier keys; Single allows one
            // item.
            vm.MultipleSelection = multipleSelection ? SelectionMode.Extended : SelectionMode.Single;
            return new Dlg_Container(new UC_ObjectListBox(vm), vm);
        }

        private static bool IsOfSelection(SurfaceType type, SurfaceSelectionType selectionType)
        {
            // Maps each filter kind to the surface types it admits. AllSurfaces, and any kind not
            // listed, falls to default and admits every type. Example: TinAndGridVolume accepts
            // TinVolumeSurface and GridVolumeSurface but rejects TinSurface.
            switch (selectionType)
            {
                case SurfaceSelectionType.TinOnly: return type == SurfaceType.TinSurface;
                case SurfaceSelectionType.GridOnly: return type == SurfaceType.GridSurface;
                case SurfaceSelectionType.TinVolumeOnly: return type == SurfaceType.TinVolumeSurface;
                case SurfaceSelectionType.GridVolumeOnly: return type == SurfaceType.GridVolumeSurface;
                case SurfaceSelectionType.TinAndGrid: return type == SurfaceType.TinSurface || type == SurfaceType.GridSurface;
                case SurfaceSelectionType.TinAndGridVolume: return type == SurfaceType.TinVolumeSurface || type == SurfaceType.GridVolumeSurface;
                default: return true;
            }
        }
    }
}
