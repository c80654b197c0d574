/*
 * Gives ribbon command buttons a modal command handler by default. Each ModalRibbonCommandButton
 * constructor either lets a supplied handler attach itself through SetAsHandler or creates a new
 * ModalRibbonCommandButtonHandler bound to the button. SetDefaultCommandButtonHandler does the
 * same later for buttons already in a collection that still have no handler.
 */
using Autodesk.Windows;
using Autodesk.Windows.Extensions;

using System.Diagnostics.Extensions;
using System.Linq;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    public class ModalRibbonCommandButton : RibbonCommandButton
    {
        ModalRibbonCommandButtonHandler commandHandler;

        public ModalRibbonCommandButton() : base()
        {
            CommandHandler = new ModalRibbonCommandButtonHandler(this);
        }

        /// <summary>
        /// When no macro id is given, it is derived from the macro, so a macro of LINE gets the id
        /// ID_LINE.
        /// </summary>
        public ModalRibbonCommandButton(string sMenuMacro, string sMenuMacroId = null, ModalRibbonCommandButtonHandler handler = null) 
            : base(sMenuMacro, sMenuMacroId ?? (@"ID_" + sMenuMacro))
        {
            if (handler != null)
                handler.SetAsHandler(this);
            else
                CommandHandler = new ModalRibbonCommandButtonHandler(this);
        }

        public ModalRibbonCommandButton(object value, ModalRibbonCommandButtonHandler handler = null) : base(value)
        {
            if (handler != null)
                handler.SetAsHandler(this);
            else
                CommandHandler = new ModalRibbonCommandButtonHandler(this);
        }
    }


    public static class ModalRibbonCommandButtonExtensions
    {
        /// <summary>
        /// Processes all command buttons in the list and assigns modal command handling to them
        /// if they had not been explicitly assigned handlers.
        /// </summary>
        /// <param name="handler"></param>
        public static void SetDefaultCommandButtonHandler(this RibbonItemCollection items, ModalRibbonCommandButtonHandler handler)
        {
            Assert.IsNotNull(items, nameof(items));
            Assert.IsNotNull(handler, nameof(handler));

            // OfType skips any item that is not a RibbonCommandButton, and only the collection's
            // direct items are visited, not items nested inside them.
            foreach (var button in items.OfType<RibbonCommandButton>())
            {
                // Buttons that already have a handler keep it, and the one handler instance is
                // shared by every button assigned here.
                if (button.CommandHandler is null)
                {
                    button.CommandHandler = handler;
                    // The button itself becomes the command parameter, so the shared handler
                    // receives the button that was clicked.
                    button.CommandParameter = button;
                }
            }
        }
    }

}
