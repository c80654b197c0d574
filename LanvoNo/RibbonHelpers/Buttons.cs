using System;
using System.Windows.Input;
using System.Windows.Controls;

using ComponentMgr = Autodesk.Windows.ComponentManager;
using AppServices = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows;

namespace LanvoNo.RibbonHelpers
{
    /// <summary>
    /// Container class for generating and managing dynamic ribbon buttons
    /// </summary>
    public class Buttons
    {
        /// <summary>
        /// Creates a ribbon button dynamically
        /// </summary>
        /// <param name="btnText">The text to appear on the button</param>
        /// <param name="btnDesc">The tooltip text description of the button</param>
        /// <param name="btnCommand">The command name to be executed by the button</param>
        /// <param name="btnOrientation">Vertical or horizontal controls orientation</param>
        /// <param name="btnSize">The control display size (Large, Small, Standard)</param>
        /// <param name="btnLargeImage">The icon image displayed in a large control</param>
        /// <param name="btnSmallImage">The icon image displayed in a smaller control size</param>
        /// <param name="btnLargeHoverImage">An alternate icon image to display the first image on 'MouseEntered' event</param>
        /// <param name="btnSmallHoverImage">An alternate icon smaller size image to display onthe first image on 'Mouse Entered' event</param>
        /// <returns></returns>
        public static RibbonButton CreateRibbonButton(string btnText, string btnDesc, string btnCommand, 
            Orientation btnOrientation, RibbonItemSize btnSize, System.Windows.Media.ImageSource btnLargeImage, System.Windows.Media.ImageSource btnSmallImage,
            System.Windows.Media.ImageSource btnLargeHoverImage, System.Windows.Media.ImageSource btnSmallHoverImage, Uri helpSource = null, bool showText = true)
        {
            // Builds a ready-to-use command button. btnCommand supplies both the text that runs on
            // click and the button Id.
            RibbonButton cmdButton = new RibbonButton();
            // Every "{0}" in the text becomes a line break, so "Grade{0}Tools" shows on two lines.
            cmdButton.Text = CmdInclReturns(btnText);
            cmdButton.Description = btnDesc;
            // The trailing space acts as Enter on the AutoCAD command line, so "MYCMD" is sent as
            // "MYCMD " and needs no further key press. A command that already ends in a space gets
            // a second one.
            cmdButton.CommandParameter = btnCommand + " ";
            cmdButton.Orientation = btnOrientation;
            cmdButton.Size = btnSize;
            cmdButton.LargeImage = btnLargeImage;
            cmdButton.Image = btnSmallImage;
            cmdButton.ShowImage = true;
            cmdButton.ShowText = showText;
            if (helpSource != null) cmdButton.HelpSource = helpSource;

            // Each button gets its own handler. On click it runs the CommandParameter text in the
            // active drawing.
            cmdButton.CommandHandler = new CommandHandler();

            // The Id holds the command text without the added space, so lookups by Id must use the
            // bare command.
            cmdButton.Id = btnCommand;

            // The handlers capture the image arguments. Hovering swaps in the hover images, and
            // leaving always restores the images given here, replacing any later change to
            // LargeImage or Image.
            cmdButton.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            cmdButton.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);

            return cmdButton;
        }

        /// <summary>
        /// Creates a dynamic, standard size ribbon split button 
        /// </summary>
        /// <param name="btnInitialText">The initial display text for the button</param>
        /// <param name="btnIsSychronized">Whether the displayed text changes to match the user's selection</param>
        /// <param name="btnOrientation">Horizontal or vertical controls orientation</param>
        /// <param name="btnSize">The controls display size (Large, Small or Standard)</param>
        /// <param name="btnLargeImage">The large icon image</param>
        /// <param name="btnSmallImage">The smaller size icon image</param>
        /// <param name="btnLargeHoverImage">The large hover highlight state icon image for when the mouse is hovering over the main button</param>
        /// <param name="btnSmallHoverImage">The small hover highlight state icon image for when the mouse is hovering over the main button</param>
        /// <param name="btnSubItems">The ribbon (sub)items to display when the split button dropdown is opened</param>
        /// <returns></returns>
        public static RibbonSplitButton CreateRibbonSplitButton(string btnInitialText, bool btnIsSychronized, 
            Orientation btnOrientation, RibbonImageSize btnSize, System.Windows.Media.ImageSource btnLargeImage, System.Windows.Media.ImageSource btnSmallImage,
            System.Windows.Media.ImageSource btnLargeHoverImage, System.Windows.Media.ImageSource btnSmallHoverImage, System.Collections.ObjectModel.Collection<RibbonItem> btnSubItems,
            Uri helpSource = null)
        {
            RibbonSplitButton splitButton = new RibbonSplitButton();
            splitButton.ShowImage = true;
            splitButton.ShowText = true;
            
            // Same "{0}" to line-break rule as for single buttons.
            splitButton.Text = CmdInclReturns(btnInitialText);

            splitButton.IsSplit = true;
            splitButton.IsSynchronizedWithCurrentItem = btnIsSychronized;
            splitButton.Orientation = btnOrientation;
            splitButton.ListImageSize = btnSize;
            splitButton.LargeImage = btnLargeImage;
            splitButton.Image = btnSmallImage;
            if (helpSource != null) splitButton.HelpSource = helpSource;

            splitButton.Orientation = System.Windows.Controls.Orientation.Horizontal;
            splitButton.Size = RibbonItemSize.Standard;

            // Add the sub-items
            for (int i = 0; i < btnSubItems.Count; i++)
            {
                // Sub-items keep the order of btnSubItems. A null collection throws before any
                // event handler is attached.
                splitButton.Items.Add(btnSubItems[i]);
            }

            // This is the same hover swap as for single buttons, and the handlers cast the sender
            // to RibbonButton.
            splitButton.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            splitButton.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);
            splitButton.DropDownOpened += new EventHandler<EventArgs>(splitButton_DropDownOpen);
            splitButton.DropDownClosed += new EventHandler<EventArgs>(splitButton_DropDownClosed);

            return splitButton;
        }

        /// <summary>
        /// Creates a dynamic, large size ribbon split button 
        /// </summary>
        /// <param name="btnInitialText">The initial display text for the button</param>
        /// <param name="btnIsSychronized">Whether the displayed text changes to match the user's selection</param>
        /// <param name="btnOrientation">Horizontal or vertical controls orientation</param>
        /// <param name="btnSize">The controls display size (Large, Small or Standard)</param>
        /// <param name="btnLargeImage">The large icon image</param>
        /// <param name="btnSmallImage">The smaller size icon image</param>
        /// <param name="btnLargeHoverImage">The large hover highlight state icon image for when the mouse is hovering over the main button</param>
        /// <param name="btnSmallHoverImage">The small hover highlight state icon image for when the mouse is hovering over the main button</param>
        /// <param name="btnSubItems">The ribbon (sub)items to display when the split button dropdown is opened</param>
        /// <returns></returns>
        public static RibbonSplitButton CreateLargeRibbonSplitButton(string btnInitialText, bool btnIsSychronized,
            Orientation btnOrientation, RibbonImageSize btnSize, System.Windows.Media.ImageSource btnLargeImage, System.Windows.Media.ImageSource btnSmallImage,
            System.Windows.Media.ImageSource btnLargeHoverImage, System.Windows.Media.ImageSource btnSmallHoverImage, System.Collections.ObjectModel.Collection<RibbonItem> btnSubItems,
            Uri helpSource)
        {
            RibbonSplitButton splitButton = new RibbonSplitButton();
            splitButton.ShowImage = true;
            splitButton.ShowText = true;
            
            splitButton.Text = CmdInclReturns(btnInitialText);

            splitButton.IsSplit = true;
            splitButton.IsSynchronizedWithCurrentItem = btnIsSychronized;
            splitButton.Orientation = btnOrientation;
            splitButton.ListImageSize = btnSize;
            splitButton.LargeImage = btnLargeImage;
            splitButton.Image = btnSmallImage;
            // Unlike the standard split button, the help source is assigned here even when it is
            // null.
            splitButton.HelpSource = helpSource;

            splitButton.Orientation = System.Windows.Controls.Orientation.Horizontal;
            // Only the item size differs from CreateRibbonSplitButton.
            splitButton.Size = RibbonItemSize.Large;

            // Add the sub-items
            for (int i = 0; i < btnSubItems.Count; i++)
            {
                splitButton.Items.Add(btnSubItems[i]);
            }

            splitButton.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            splitButton.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);
            splitButton.DropDownOpened += new EventHandler<EventArgs>(splitButton_DropDownOpen);
            splitButton.DropDownClosed += new EventHandler<EventArgs>(splitButton_DropDownClosed);

            return splitButton;
        }

        /// <summary>
        /// Replaces the '{0}' string within the text strings to include a return. 
        /// </summary>
        /// <param name="localString">The text string to be altered</param>
        private static string CmdInclReturns(string localString)
        {
            // A null text throws here. When "{0}" is present, the text goes through string.Format
            // with a single argument. Any other placeholder such as "{1}", or an unpaired brace,
            // then raises FormatException. Text without "{0}" comes back unchanged, even if it has
            // braces.
            string returnString = localString;
            if (localString.Contains("{0}"))
            {
                returnString = string.Format(localString, Environment.NewLine);
            }
            return returnString;
        }

        private static void button_MouseEntered(object sender, EventArgs e, System.Windows.Media.ImageSource btnLargeImage, System.Windows.Media.ImageSource btnSmallImage)
        {
            // Fires when the mouse enters the ribbon button
            // -- Used to change the button icon images between the 'Off' state and 'Onmouseover' state
            RibbonButton localButton = (RibbonButton)sender;
            localButton.LargeImage = btnLargeImage;
            localButton.Image = btnSmallImage;
        }

        private static void button_MouseLeft(object sender, EventArgs e, System.Windows.Media.ImageSource btnLargeImage, System.Windows.Media.ImageSource btnSmallImage)
        {
            // Fires when the mouse exists the left button
            // -- Used to toggle the button icon images between the 'Ononmouseleft' and 'Off' state
            RibbonButton localButton = (RibbonButton)sender;
            localButton.LargeImage = btnLargeImage; // this is reset to have changed images from left to right panel migrations
            localButton.Image = btnSmallImage;
        }

        private static void splitButton_DropDownOpen(object btnsender, EventArgs btne)
        {
            // do nothing in testing...
        }

        private static void splitButton_DropDownClosed(object sender, EventArgs e)
        {
            // do nothing in testing...
        }
    }
}
