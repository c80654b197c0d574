using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BridaLor.ViewModels;
using CalviVex.Modules;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// One tab per command settings shown on the settings dialog. Each tab's view and view model
    /// are created from the settings' ViewPath and ViewModelPath and collected in the dialog view
    /// model's VmSettingsCollection; the selected tab follows SettingsTabIndex.
    /// </summary>
    public class ucSettingsTabControl : UserControl
    {
        public ucSettingsTabControl(VmSettings viewModel, Type settingsType = null)
        {
            DataContext = viewModel;
            var tabs = new TabControl();
            Content = tabs;

            if (viewModel.VmSettingsCollection == null)
                viewModel.VmSettingsCollection = new ObservableCollection<VmSurfContainerBase>();
            viewModel.VmSettingsCollection.Clear();

            if (viewModel.SettingsCollection != null)
            {
                var assembly = GetType().Assembly;
                foreach (var settings in viewModel.SettingsCollection.CommandSettings.Where(s => s.DisplayOnSettings).OrderBy(s => s.OrderId))
                {
                    var viewModelType = assembly.GetType(settings.ViewModelPath);
                    var viewType = assembly.GetType(settings.ViewPath);
                    if (viewModelType == null || viewType == null) continue;

                    var tabViewModel = (VmSurfContainerBase)Activator.CreateInstance(viewModelType);
                    if (Globals.Application != null)
                    {
                        tabViewModel.AppData = Globals.Application.AppData;
                        tabViewModel.AppCommon = Globals.Application.AppCommon;
                    }
                    tabViewModel.Settings = settings;

                    var view = (UserControl)Activator.CreateInstance(viewType);
                    view.DataContext = tabViewModel;

                    if (settingsType != null && settings.GetType() == settingsType)
                        viewModel.SettingsTabIndex = viewModel.VmSettingsCollection.Count;

                    viewModel.VmSettingsCollection.Add(tabViewModel);
                    tabs.Items.Add(new TabItem { Header = settings.CommandName, Content = view });
                }
            }

            // Set again now that the tabs exist, so the next/previous buttons fit the tab count.
            viewModel.SettingsTabIndex = Math.Min(Math.Max(viewModel.SettingsTabIndex, 0), Math.Max(tabs.Items.Count - 1, 0));
            tabs.SetBinding(Selector.SelectedIndexProperty, Bind("SettingsTabIndex"));
        }
    }
}
