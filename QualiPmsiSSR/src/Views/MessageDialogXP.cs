/*
 * Sends message, warning, error and confirmation dialogs either to Xwt's MessageDialog or, on
 * Windows NT major version 5, to a plain Dialog built here with a word-wrapped label and a fixed
 * width of 300. The three Show methods share ShowDialog for that fallback, which offers only an OK
 * button, so on that platform messages, warnings and errors look the same. Confirm builds its own
 * fallback with OK and Cancel, and returns true only when OK is chosen.
 */
using System;
using Xwt;

namespace QualiPmsiSSR.Views
{
    //Remplace la classe partagé avec QualiPMSI standard pour prendre
    //en compte les spécificités de XP par rapport aux dialogues de messages
    public static class MessageDialogXP
    {
        public static void ShowMessage(string text,  WindowFrame parent = null)
        {
            // Only Win32NT with major version exactly 5 takes the fallback; any other platform or
            // version goes to MessageDialog.
            if(Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
            {
                ShowDialog(text, parent);
                return;
            }
            MessageDialog.ShowMessage(parent,text);
        }

        public static void ShowWarning(string text, WindowFrame parent = null)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
            {
                ShowDialog(text, parent);
                return;
            }
            MessageDialog.ShowWarning(parent, text);
        }

        public static void ShowError(string text, WindowFrame parent = null)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
            {
                ShowDialog(text, parent);
                return;
            }
            MessageDialog.ShowError(parent, text);
        }

        /// <summary>
        /// Runs the dialog over parent, which may be null, and disposes it once Run returns; the
        /// returned command is ignored because only OK is offered.
        /// </summary>
        static void ShowDialog(string text, WindowFrame parent)
        {
            var label = new Label(text)
            {
                Wrap = WrapMode.Word,
                MarginBottom = 9
            };

            var dlg = new Dialog()
            {
                Width = 300,
                ShowInTaskbar = false,
                Resizable = false,
                Content = label
            };
            dlg.Buttons.Add(Command.Ok);
            dlg.Run(parent);
            dlg.Dispose();
        }

        public static bool Confirm(string text, WindowFrame parent = null)
        {
            // Unlike the Show methods, Win32NT versions below 5 also take the fallback here,
            // because only versions above 5 or other platforms use MessageDialog.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major > 5)
            {
                return MessageDialog.Confirm(parent, new ConfirmationMessage(text, Command.Ok));
            }
            var label = new Label(text)
            {
                Wrap = WrapMode.Word,
                MarginBottom = 9
            };

            var dlg = new Dialog()
            {
                Width = 300,
                ShowInTaskbar = false,
                Resizable = false,
                Content = label,
            };
            dlg.Buttons.Add(Command.Ok);
            dlg.Buttons.Add(Command.Cancel);
            // Any result other than Command.Ok, Cancel included, gives false.
            var ok = dlg.Run(parent) == Command.Ok;
            dlg.Dispose();
            return ok;
        }
    }
}
