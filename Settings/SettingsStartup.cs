using System;
using System.Reflection;
using System.Xml.Serialization;

namespace Settings
{
   /// <summary>
   /// Contains the startup settings for the MELMEVEX_PipeNetworkTools and MELMEVEX_GeneralTools programs.
   /// </summary>
   public class SettingsStartup : SettingsBase
   {
      /// <summary>
      /// Weither to show the AutoCAD ribbon or the Civil 3D Ribbon for the AddIn
      /// </summary>
      [XmlElement]
      public bool ShowRibbon
      {
         get { return _showRibbon; }
         set { _showRibbon = value; }
      }
      bool _showRibbon = false;

      /// <summary>
      /// To store settings in a drawing file, or to xml in the Appdata folder.
      /// </summary>
      [XmlElement]
      public bool StoreInDrawing
      {
         get { return _storeIndrawing; }
         set { _storeIndrawing = value; }
      }
      /// <summary>
      /// SetDefaults never resets this, so it stays true for new instances until changed.
      /// </summary>
      bool _storeIndrawing = true;

      /// <summary>
      /// Whether command updates should be shown.
      /// </summary>
      [XmlElement]
      public bool ShowCommandUpdates { get; set; }

      /// <summary>
      /// The program version the ribbon was last saved with.
      /// </summary>
      [XmlElement]
      public string RibbonSavedVersion { get; set; }

      /// <summary>
      /// The date new updates were first seen.
      /// </summary>
      [XmlElement]
      public DateTime NewUpdatesFirstSeen { get; set; }

      /// <summary>
      /// Default Constructor.
      /// </summary>
      public SettingsStartup() : base()
      {
         // SetDefaults already ran from the base constructor; running it again applies the same
         // values.
         SetDefaults();
      }

      /// <summary>
      /// Sets Program command defaults
      /// </summary>
      public override void SetDefaults()
      {
         Description = "Ribbon Settings";
         _showRibbon = true;
         ShowCommandUpdates = true;
         // Records the version of the assembly holding this type, not the host application's
         // version.
         RibbonSavedVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
         // Records today's date when the object is created; a stored value replaces it on load.
         NewUpdatesFirstSeen = DateTime.Today;
      }
   }
}
