/*
 * Writes the model's stays to a file as RHS lines on a background worker and shows the progress in
 * a small dialog. The constructor builds a file-name label, a progress bar and a status label,
 * then wires the worker. The worker loads the stays, reports 0, writes the lines of each stay and
 * reports the running count of stays. It ends with a negative report that carries "Terminé.". The
 * progress handler divides by the stay count, so the stays must be loaded before any positive
 * report.
 */
using System.ComponentModel;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR.Views
{
    public class ExportView : Dialog
    {
        Label[] labels = new Label[2];
        ProgressBar progressBar = new ProgressBar();
        BackgroundWorker worker = new BackgroundWorker();
        ExportModel model;
        
        public ExportView(ExportModel model)
        {
            this.model = model;
            this.ShowInTaskbar = false;
            this.Icon = Program.Icon;
            this.Title = "Exporter au format RHS";
            this.Resizable = false;

            labels[0] = new Label(System.IO.Path.GetFileName(model.Filepath));
            labels[1] = new Label("Création du fichier...");
            progressBar.Indeterminate = true;
            progressBar.MinHeight = 20;

            var vbox = new VBox();
            vbox.PackStart(labels[0]);
            vbox.PackStart(progressBar);
            vbox.PackStart(labels[1]);
            this.Content = vbox;

            // Without WorkerReportsProgress set to true, every ReportProgress call would throw
            // InvalidOperationException.
            worker.WorkerSupportsCancellation = false;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.DoWork += backgroundWork;
            // An exception of the worker ends it: its message is shown as the status.
            worker.RunWorkerCompleted += (sender, e) => { if (e.Error != null) worker_ProgressChanged(sender, new ProgressChangedEventArgs(-1, e.Error.Message)); };
            // The worker starts only once the dialog is shown, so progress updates reach widgets
            // that already exist.
            this.Shown += (sender, e) => { worker.RunWorkerAsync(); };
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress 0 switches from indeterminate to a measured bar; a negative value carries a
            // status text in UserState.
            if (e.ProgressPercentage == 0)
            {
                progressBar.Indeterminate = false;
                progressBar.Fraction = 0;
                labels[1].Text = "Ajout des RHS dans la base...";
            }
            else if (e.ProgressPercentage < 0)
            {
                progressBar.Indeterminate = false;
                labels[1].Text = (string)e.UserState;
            }
            else
            {
                // The percentage field carries a count of stays, not a percent; after 50 of 200
                // stays the fraction is 0.25.
                progressBar.Fraction = (double)e.ProgressPercentage / model.Séjours.Count;
            }
        }

        private void backgroundWork(object sender, DoWorkEventArgs e)
        {
            model.LoadSéjours();
            worker.ReportProgress(0);
            // An existing file is overwritten, and the writer is closed even when a line throws.
            using (var writer = new System.IO.StreamWriter(model.Filepath))
            {
                int i = 0;
                foreach (var séjour in model.Séjours)
                {
                    foreach (var ligne in model.Lignes(séjour))
                    {
                        writer.WriteLine(ligne);
                    }
                    // Progress moves once per stay, after all of that stay's lines are written.
                    worker.ReportProgress(++i);
                }
            }
            worker.ReportProgress(-1, "Terminé.");
        }
    }
}
