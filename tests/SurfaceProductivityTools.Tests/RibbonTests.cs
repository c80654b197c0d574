using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using LanvoNo.RibbonHelpers;
using Xunit;

namespace SurfaceProductivityTools.Tests
{
    // The ribbon's buttons are built with WPF images, so the button is made here as Buttons.CreateRibbonButton
    // leaves it: the command with a closing space as its parameter and a CommandHandler.
    public class RibbonTests
    {
        [Fact]
        public void ButtonHandlerSendsItsCommandToTheActiveDocument()
        {
            HostSession.Run(HostSession.CopyOfDrawing("Empty.xml"), new string[0]);
            var document = Application.DocumentManager.MdiActiveDocument;
            var command = string.Format(CalviVex.Localization.Commands.Btn_Updates_Command, "Spt");

            new CommandHandler().Execute(new RibbonButton { CommandParameter = command + " " });
            new CommandHandler().Execute(new RibbonButton { CommandParameter = "ID_Menu|" + command + " " });

            Assert.Equal(new[] { "MELMEVEX_SptUpdates ", "MELMEVEX_SptUpdates " }, document.PendingCommands.ToArray());
        }
    }
}
