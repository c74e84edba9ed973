/*
 * Lets the user pick one of two tariff sectors for the working base, shown as a pair of exclusive
 * radio buttons. Load must be given the model before Enregistrer is clicked, since onSave compares
 * against and saves through it. A save happens only when the choice changed, and is followed by a
 * reload of the main view.
 */
using System;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR.Views
{
    public class OptionBaseView : Dialog
    {
        private RadioButton radioButton1;
        private RadioButton radioButton2;

        private OptionBaseModel model;

        public OptionBaseView()
        {
            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Option de la base de travail";
            Resizable = false;
            BackgroundColor = Colors.WhiteSmoke;

            Initialize();
        }

        private void Initialize()
        {
            radioButton1 = new RadioButton("Secteur privé (OQN)");
            radioButton2 = new RadioButton("Secteur public (DAF)");
            radioButton1.Margin = radioButton2.Margin = 2;
            // Sharing one group makes the two buttons mutually exclusive.
            radioButton1.Group = radioButton2.Group;

            VBox vBox1 = new VBox();
            Frame frame = new Frame(vBox1);
            frame.Label = "Tarifs GMT applicables";
            frame.Padding = 10;
            frame.MinWidth = 230;
            vBox1.PackStart(radioButton1);
            vBox1.PackStart(radioButton2);

            Button btn = new Button("Enregistrer");
            btn.Clicked += onSave;
            btn.Margin = 5;

            VBox vBox2 = new VBox();
            vBox2.PackStart(frame);
            vBox2.PackStart(btn);

            Content = vBox2;
        }

        public void Load(OptionBaseModel model)
        {
            this.model = model;
            // Exactly one button is active: the public one when model.IsPublic is true, the
            // private one otherwise.
            radioButton1.Active = !model.IsPublic;
            radioButton2.Active = model.IsPublic;
        }

        private void onSave(object sender, EventArgs e)
        {
            // Saving and reloading the main view are skipped when the choice matches the stored
            // value; the dialog closes either way.
            if (radioButton2.Active != model.IsPublic)
            {
                model.Save(radioButton2.Active);
                Controller.ReloadMainView();
            }
            
            Close();
        }
    }
}
