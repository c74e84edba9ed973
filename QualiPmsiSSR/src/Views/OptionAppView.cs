/*
 * Lets the user choose between the built-in grouping function and an external grouping executable
 * picked with a file selector. The selector is enabled only while the second radio button is
 * active, which the group's ActiveRadioButtonChanged handler keeps in step. On save, a path that
 * does not exist resets the choice to the built-in option, a path not ending in grpssr.exe raises
 * a warning, and the dialog then closes in every case.
 */
using System;
using System.IO;
using Xwt;
using Xwt.Drawing;

namespace QualiPmsiSSR.Views
{
    //Fenêtre des options de l'application
    public class OptionAppView : Dialog
    {
        RadioButton radioButton1;
        RadioButton radioButton2;
        /// <summary>
        /// Holds the path of the external executable; its filter offers only *.exe files.
        /// </summary>
        FileSelector fileSelected = new FileSelector();

        public OptionAppView()
        {
            //Propriétés de la fenêtre
            this.ShowInTaskbar = false;
            this.Icon = Program.Icon;
            this.Title = "Option de l'application";
            this.Resizable = false;
            this.BackgroundColor = Colors.WhiteSmoke;
            Initialize();
        }

        void Initialize()
        {
            radioButton1 = new RadioButton("Groupeur Selvira intégré");
            radioButton2 = new RadioButton("Programme de groupage ATIH");
            fileSelected.Filters.Add(new FileDialogFilter("Groupeur", "*.exe"));
            fileSelected.MinWidth = 220;
            // The chained assignment gives all three controls the same top margin of 6.
            radioButton1.MarginTop = radioButton2.MarginTop = fileSelected.MarginTop = 6;

            // Sharing radioButton2's group makes the two buttons mutually exclusive, so one
            // handler on that group covers changes from either button.
            radioButton1.Group = radioButton2.Group;
            radioButton2.Group.ActiveRadioButtonChanged += Group_ActiveRadioButtonChanged;
            radioButton1.Active = true;

            var vbox = new VBox
            {
                Spacing = 0
            };
            var frame = new Frame(vbox)
            {
                Label = "Fonction de groupage",
                Padding = 10
            };
            vbox.PackStart(radioButton1);
            vbox.PackStart(radioButton2);
            vbox.PackStart(fileSelected);

            var save = new Button
            {
                Label = "Enregistrer",
                Margin = 5,
            };
            save.Clicked += onSave;

            var content = new VBox();
            content.PackStart(frame);
            content.PackStart(save);
            this.Content = content;
        }

        private void Group_ActiveRadioButtonChanged(object sender, EventArgs e)
        {
            // Greys out the selector unless the external option is chosen.
            fileSelected.Sensitive = radioButton2.Active;
        }

        private void onSave(object sender, EventArgs e)
        {
            if (radioButton2.Active)
            {
                //Vérifie que le chemin du fichier de groupage existe
                if (!File.Exists(fileSelected.FileName))
                {
                    // File.Exists is false for an empty or null name too, so an unset path also
                    // falls back to the built-in option.
                    fileSelected.FileName = "";
                    radioButton1.Active = true;
                }
                //A défaut de vérifier le hash ou la taille de chaque version du programme de groupage existant,
                //Nous vérifions au moins que le fichier exe se nomme correctement
                else if (!fileSelected.FileName.EndsWith("grpssr.exe"))
                {
                    // The check covers only the end of the name and is case-sensitive, so for
                    // example a path ending in GRPSSR.EXE triggers this warning; the selection is
                    // left as it is.
                    MessageDialogXP.ShowWarning("Le fichier sélectionné ne semble pas correspondre avec le programme de groupage fournit par l'ATIH (grpssr.exe)");
                }
            }
            // Reached by every branch, including after the warning.
            this.Close();
        }
    }
}
