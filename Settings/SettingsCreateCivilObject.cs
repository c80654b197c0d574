using System;
using System.Xml.Serialization;

namespace Settings
{
   /// <summary>
   /// Contains the global settings for commands that create Autocad Civil objects.
   /// </summary>
   [Serializable]
   public class SettingsCreateCivilObject : SettingsBase
   {
      /// <summary>
      /// Default Constructor loads default settings.
      /// </summary>
      public SettingsCreateCivilObject()
      {
         // SetDefaults below hides the base method rather than overriding it. The base constructor
         // runs the base version, and this line runs the layer and style defaults.
         SetDefaults();
      }

      /// <summary>
      /// Determines if the Civil standard settings should be used for this command. 
      /// This will override the layer, style, site and label set, but will not override elevation mode.
      /// </summary>
      [XmlElement]
      public bool UseCivilSettings
      {
         // True overrides layer, style, site and label set from the Civil standards, but not the
         // elevation mode.
         get { return _useCivilSettings; }
         set { _useCivilSettings = value; }
      }
      private bool _useCivilSettings;

      /// <summary>
      /// Determines on which layer drawn objects are to be created utilizing this command. 
      /// If left blank the objects will be created on the current layer when the command is executed.
      /// </summary>
      [XmlElement]
      public string ObjectLayer
      {
         get { return _layer; }
         set { _layer = value; }
      }
      /// <summary>
      /// An empty layer means the current layer. The constructor replaces this with "0".
      /// </summary>
      private string _layer = "";

      /// <summary>
      /// Determines which Civil 3D label style is to be used for any objects that are to be created 
      /// or modified utilizing this command. If left blank the Standard label style will be used. 
      /// </summary>
      [XmlElement]
      public string ObjectStyle
      {
         get { return _style; }
         set { _style = value; }
      }
      /// <summary>
      /// The constructor replaces this empty default with "Standard".
      /// </summary>
      private string _style = "";

      /// <summary>
      /// Determines which civil 3d site the created objects should be placed in.
      /// </summary>
      [XmlElement]
      public string ObjectSite
      {
         get { return _site; }
         set { _site = value; }
      }
      private string _site = "";

      /// <summary>
      /// Determines which civil 3d label style object should be used for labeling.
      /// </summary>
      [XmlElement]
      public string LabelSet
      {
         get { return _labelSet; }
         set { _labelSet = value; }
      }
      private string _labelSet = "";

      /// <summary>
      /// Sets the default layer and style.
      /// </summary>
      public void SetDefaults()
      {
         // A call through a SettingsBase reference runs the base SetDefaults, not this one.
         _layer = "0";
         _style = "Standard";
      }
   }
}
