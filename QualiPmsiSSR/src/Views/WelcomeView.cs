/*
 * Start-up window offering to create a new working database or open an existing one, each through
 * a file dialog filtered on *.qssr with an all-files fallback. The chosen path goes to
 * Controller.CreateDatabase or Controller.OpenDatabase. A true result closes the window; a false
 * one shows an error naming the file and leaves the window open for another try. Close requests
 * are passed to Controller.WelcomeView_CloseRequested, attached in the constructor.
 */
using System;
using Xwt;
using Xwt.Drawing;
using System.Reflection;

namespace QualiPmsiSSR.Views
{
    //Fenêtre de bienvenue qui s'affiche au premier lancement du programme ou quand aucune base de travail est chargée
    class WelcomeView : Window
    {
        //Fenêtre d'accueil
        public WelcomeView()
        {
            //la fenêtre est dimensionnée pour prendre de la place même si déplacée sur un grand écran
            this.Icon = Program.Icon;
            this.Title = "QualiPMSI SSR";
            // Fixed 420 by 230 size with resizing off, so the word-wrapped labels always reflow
            // within this width.
            this.Width = 420;
            this.Height = 230;
            this.Resizable = false;
            this.BackgroundColor = Colors.WhiteSmoke;
            initialize();
            // The handler lives in Controller, so the response to a close request is decided there
            // and not in this window.
            this.CloseRequested += Controller.WelcomeView_CloseRequested;
        }
        void initialize()
        {
            var vbox = new VBox();
            var labelWelcom = new Xwt.Label
            {
                TextAlignment = Alignment.Center,
                Markup = "<b>Bienvenue dans QualiPMSI version SSR " + Assembly.GetExecutingAssembly().GetName().Version.Major + "</b>",
                MarginBottom = 15
            };
            var labelcreate = new Xwt.Label("Pour commencer vous devez créer une nouvelle base de travail en nommant un nouveau fichier qui contiendra tous vos séjours et RHS.")
            {
                Wrap = WrapMode.Word,
                MarginBottom = 10
            };
            var buttonCreateBase = new Xwt.Button("Créer une nouvelle base de travail")
            {
                MinHeight = 30,
                MarginBottom = 15
            };
            buttonCreateBase.Clicked += buttonCreateBase_Clicked;
            var labelOpen = new Xwt.Label("Vous pouvez également ouvrir un fichier d'une base de travail déjà existante en cliquant sur le bouton ci-dessous.")
            {
                Wrap = WrapMode.Word,
                MarginBottom = 10
            };
            var buttonOpenBase = new Xwt.Button("Ouvrir une base de travail existante")
            {
                MinHeight = 30
            };
            buttonOpenBase.Clicked += buttonOpenBase_Clicked;
            vbox.PackStart(labelWelcom);
            vbox.PackStart(labelcreate);
            vbox.PackStart(buttonCreateBase);
            vbox.PackStart(labelOpen);
            vbox.PackStart(buttonOpenBase);
            Content = vbox;
        }

        /// <summary>
        /// sender and e default to null, so the method can also be called directly with no
        /// arguments.
        /// </summary>
        void buttonCreateBase_Clicked(object sender = null, EventArgs e = null)
        {
            var selector = new Xwt.SaveFileDialog("Créer une nouvelle base de travail QualiPMSI");
            selector.Filters.Add(new FileDialogFilter("Base QualiPMSI SSR", "*.qssr"));
            selector.Filters.Add(new FileDialogFilter("Tous les fichiers", "*.*"));
            selector.Multiselect = false;
            // Run returns false when the dialog is cancelled, and nothing else happens in that
            // case.
            if (selector.Run())
            {
                // Only a true result closes the window; false keeps it open so that another file
                // can be chosen after the error.
                if (Controller.CreateDatabase(selector.FileName))
                {
                    Close();
                }
                else
                {
                    // The file name goes on its own line below the message so that a long path
                    // stays readable.
                    MessageDialogXP.ShowError("Impossible de créer le fichier\n" + selector.FileName);
                }
            }
        }

        void buttonOpenBase_Clicked(object sender, EventArgs e)
        {
            var selector = new Xwt.OpenFileDialog("Ouvrir une base de travail QualiPMSI");
            selector.Filters.Add(new FileDialogFilter("Base QualiPMSI SSR", "*.qssr"));
            selector.Filters.Add(new FileDialogFilter("Tous les fichiers", "*.*"));
            selector.Multiselect = false;
            // As with creation, cancelling the dialog does nothing.
            if(selector.Run())
            {
                // The window closes only when the controller reports the file as opened; otherwise
                // the error below is shown and the window stays.
                if(Controller.OpenDatabase(selector.FileName))
                {
                    Close();
                }
                else
                {
                    MessageDialogXP.ShowError("Impossible d'ouvrir le fichier\n" + selector.FileName);
                }
            }
        }
    }
}
