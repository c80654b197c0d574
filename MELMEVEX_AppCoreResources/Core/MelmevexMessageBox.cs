using System;
using System.Windows.Forms;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// The product's message box: a title, a main message, a secondary message, an image and up
    /// to two buttons, over an owner window when one is given; it returns the button the user
    /// pressed.
    /// </summary>
    public static class MelmevexMessageBox
    {
        public enum MelmevexMessageBoxResults
        {
            None,
            Ok,
            OK = Ok,
            Cancel,
            Yes,
            No
        }

        public enum MelmevexMessageBoxImages
        {
            None,
            Error,
            Information,
            Warning,
            Question
        }

        /// <summary>
        /// Shows the box with the buttons button1 and button2 (the same value twice gives one
        /// button). An empty secondary message is left out. The owner is used when it is a
        /// WinForms window.
        /// </summary>
        public static MelmevexMessageBoxResults Show(string title, string mainMessage, string subMessage,
            MelmevexMessageBoxImages image, object owner,
            MelmevexMessageBoxResults button1, MelmevexMessageBoxResults button2)
        {
            string text = mainMessage ?? "";
            if (!string.IsNullOrEmpty(subMessage))
            {
                text += Environment.NewLine + Environment.NewLine + subMessage;
            }

            DialogResult result = owner is IWin32Window window
                ? MessageBox.Show(window, text, title ?? "", Buttons(button1, button2), Icon(image))
                : MessageBox.Show(text, title ?? "", Buttons(button1, button2), Icon(image));

            switch (result)
            {
                case DialogResult.OK: return MelmevexMessageBoxResults.Ok;
                case DialogResult.Yes: return MelmevexMessageBoxResults.Yes;
                case DialogResult.No: return MelmevexMessageBoxResults.No;
                case DialogResult.Cancel: return MelmevexMessageBoxResults.Cancel;
                default: return MelmevexMessageBoxResults.None;
            }
        }

        private static MessageBoxButtons Buttons(MelmevexMessageBoxResults button1, MelmevexMessageBoxResults button2)
        {
            bool yes = button1 == MelmevexMessageBoxResults.Yes || button2 == MelmevexMessageBoxResults.Yes;
            bool no = button1 == MelmevexMessageBoxResults.No || button2 == MelmevexMessageBoxResults.No;
            bool cancel = button1 == MelmevexMessageBoxResults.Cancel || button2 == MelmevexMessageBoxResults.Cancel;

            if (yes && no) return MessageBoxButtons.YesNo;
            if (yes && cancel) return MessageBoxButtons.YesNoCancel;
            if (cancel) return MessageBoxButtons.OKCancel;
            return MessageBoxButtons.OK;
        }

        private static MessageBoxIcon Icon(MelmevexMessageBoxImages image)
        {
            switch (image)
            {
                case MelmevexMessageBoxImages.Error: return MessageBoxIcon.Error;
                case MelmevexMessageBoxImages.Information: return MessageBoxIcon.Information;
                case MelmevexMessageBoxImages.Warning: return MessageBoxIcon.Warning;
                case MelmevexMessageBoxImages.Question: return MessageBoxIcon.Question;
                default: return MessageBoxIcon.None;
            }
        }
    }
}
