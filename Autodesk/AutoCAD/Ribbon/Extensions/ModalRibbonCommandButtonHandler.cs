using Autodesk.Windows.Extensions;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    /// <summary>
    /// Modal handler of a ribbon command button: while the active document is quiescent, a click
    /// sends the button's macro to that document's command line.
    /// </summary>
    public class ModalRibbonCommandButtonHandler : ModalCommandHandler
    {
        public ModalRibbonCommandButtonHandler()
        {
        }

        /// <summary>
        /// The button passes itself as the command parameter.
        /// </summary>
        public ModalRibbonCommandButtonHandler(RibbonCommandButton button)
        {
            SetAsHandler(button);
        }

        /// <summary>
        /// Makes this the button's handler, with the button as its parameter.
        /// </summary>
        public void SetAsHandler(RibbonCommandButton button)
        {
            button.CommandHandler = this;
            button.CommandParameter = button;
        }

        public override void Execute(object parameter)
        {
            var button = parameter as RibbonCommandButton;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (button == null || doc == null || string.IsNullOrEmpty(button.MenuMacro)) return;
            doc.SendStringToExecute(button.MenuMacro, true, false, true);
        }
    }
}
