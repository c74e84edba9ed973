// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// message boxes and file choosers.
using System.Collections.ObjectModel;

namespace Xwt
{
    public static class MessageDialog
    {
        public static void ShowMessage(WindowFrame parent, string text)
        {
            Show(parent, Gtk.MessageType.Info, text, null);
        }

        public static void ShowWarning(WindowFrame parent, string text)
        {
            Show(parent, Gtk.MessageType.Warning, text, null);
        }

        public static void ShowError(WindowFrame parent, string text)
        {
            Show(parent, Gtk.MessageType.Error, text, null);
        }

        /// <summary>Asks with Cancel and the message's own button; true only when the latter is clicked.</summary>
        public static bool Confirm(WindowFrame parent, ConfirmationMessage message)
        {
            return Show(parent, Gtk.MessageType.Question, message.Text, message.Button) == (int)Gtk.ResponseType.Ok;
        }

        static int Show(WindowFrame parent, Gtk.MessageType type, string text, Command confirm)
        {
            var dialog = new Gtk.MessageDialog(parent?.Native, Gtk.DialogFlags.Modal, type,
                confirm == null ? Gtk.ButtonsType.Ok : Gtk.ButtonsType.Cancel, false, "");
            // Set as a property, so the text is never read as a format string or markup.
            dialog.Text = text;
            if (confirm != null) dialog.AddButton(confirm.StockId, Gtk.ResponseType.Ok);
            int response = dialog.Run();
            dialog.Destroy();
            return response;
        }
    }

    public class ConfirmationMessage
    {
        internal readonly string Text;
        internal readonly Command Button;

        public ConfirmationMessage(string text, Command button)
        {
            Text = text;
            Button = button;
        }
    }

    public class FileDialogFilter
    {
        readonly string name;
        readonly string pattern;

        public FileDialogFilter(string name, string pattern)
        {
            this.name = name;
            this.pattern = pattern;
        }

        internal Gtk.FileFilter ToGtk()
        {
            var filter = new Gtk.FileFilter { Name = name };
            filter.AddPattern(pattern);
            return filter;
        }
    }

    public abstract class FileDialog
    {
        readonly string title;
        readonly Gtk.FileChooserAction action;

        internal FileDialog(string title, Gtk.FileChooserAction action)
        {
            this.title = title;
            this.action = action;
        }

        public Collection<FileDialogFilter> Filters { get; } = new Collection<FileDialogFilter>();
        public bool Multiselect { get; set; }
        public string FileName { get; private set; }

        /// <summary>Runs the chooser modally; true when a file was accepted, its path then in FileName.</summary>
        public bool Run()
        {
            var chooser = new Gtk.FileChooserDialog(title, null, action,
                Gtk.Stock.Cancel, Gtk.ResponseType.Cancel,
                action == Gtk.FileChooserAction.Save ? Gtk.Stock.Save : Gtk.Stock.Open, Gtk.ResponseType.Accept);
            chooser.SelectMultiple = Multiselect;
            foreach (var filter in Filters)
                chooser.AddFilter(filter.ToGtk());
            // GTK answers Accept to Enter even when no file is chosen: that is no answer.
            bool accepted = chooser.Run() == (int)Gtk.ResponseType.Accept && !string.IsNullOrEmpty(chooser.Filename);
            if (accepted) FileName = chooser.Filename;
            chooser.Destroy();
            return accepted;
        }
    }

    public class OpenFileDialog : FileDialog
    {
        public OpenFileDialog(string title) : base(title, Gtk.FileChooserAction.Open)
        {
        }
    }

    public class SaveFileDialog : FileDialog
    {
        public SaveFileDialog(string title) : base(title, Gtk.FileChooserAction.Save)
        {
        }
    }
}
