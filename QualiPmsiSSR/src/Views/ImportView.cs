/*
 * Shows the import of the file at model.Filepath in a small dialog. Once the dialog is shown, a
 * BackgroundWorker has the ImportModel load the file, store each stay and then store the filter.
 * Progress reports use a sign code: 0 means loading is done, a positive value is the number of
 * stays stored so far, and a negative one carries a status message in UserState.
 */
using QualiPmsiSSR.Models;
using Xwt;

namespace QualiPmsiSSR.Views
{
	/// <summary>
	/// Vue d'import d'un fichier RHS.
	/// </summary>
	public class ImportView : Dialog
	{
		#region Private fields
		
		private Label[] labels;
		private ProgressBar progressBar;
		private System.ComponentModel.BackgroundWorker worker;
		private ImportModel model;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="model">Model.</param>
		public ImportView (ImportModel model)
		{
			// labels[0] first shows the file name and later the line and stay counts; labels[1]
			// shows the current step.
			labels = new Label[2];
			progressBar = new ProgressBar ();
			worker = new System.ComponentModel.BackgroundWorker ();
			this.model = model;

			// Parameters
			ShowInTaskbar = false;
			Icon = Program.Icon;
			Title = "Import de fichier RHS";
			Resizable = false;
			
			// GUI objects
			labels [0] = new Label (System.IO.Path.GetFileName (model.Filepath));
			labels [1] = new Label ("Chargement du fichier...");
			progressBar.Indeterminate = true;
			progressBar.MinHeight = 20;
			
			// Box
			VBox box = new VBox ();
			box.PackStart (labels [0]);
			box.PackStart (progressBar);
			box.PackStart (labels [1]);
			Content = box;
		
			// Worker
			worker.WorkerSupportsCancellation = false;
			// ReportProgress throws InvalidOperationException unless this flag is set.
			worker.WorkerReportsProgress = true;
			worker.ProgressChanged += worker_ProgressChanged;
			worker.DoWork += backgroundWork;
			// An exception of the worker ends it: its message is shown as the status.
			worker.RunWorkerCompleted += (sender, e) => { if (e.Error != null) worker_ProgressChanged (sender, new System.ComponentModel.ProgressChangedEventArgs (-1, e.Error.Message)); };

			// Run worker
			this.Shown += (sender, e) => worker.RunWorkerAsync ();
		}
		
		#endregion
		
		#region Events
		
		private void worker_ProgressChanged (object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Loading is finished, so the bar switches from indeterminate to a fraction starting
			// at zero.
			if (e.ProgressPercentage == 0) {
				progressBar.Indeterminate = false;
				progressBar.Fraction = 0;
				labels [0].Text = model.LinesRead + " lignes (" + model.Séjours.Count + " séjours)";
				labels [1].Text = "Ajout des RHS dans la base...";
				return;
			}
			// Any negative report, whether an error or the end, stops the indeterminate animation
			// and shows the message.
			if (e.ProgressPercentage < 0) {
				progressBar.Indeterminate = false;
				labels [1].Text = (string)e.UserState;
				return;
			}
			if (e.ProgressPercentage > 0) {
				// For example, 30 stays stored out of 120 gives a fraction of 0.25.
				progressBar.Fraction = (double)e.ProgressPercentage / model.Séjours.Count;
				return;
			}
		}

		private void backgroundWork (object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// A failed load or a file with no lines is reported as a bad format, and nothing is
			// stored.
			if (!model.LoadFile () || model.LinesRead == 0) {
			    worker.ReportProgress(-1, "Mauvais format de fichier !");
			    return;
		    }
			worker.ReportProgress (0);
			int i = 0;
			foreach (var sejour in model.Séjours.Values) {
				model.Store (sejour);
				worker.ReportProgress (++i);
			}
			// The filter is stored only after every stay has been stored.
			model.StoreFilter ();
			worker.ReportProgress (-1, "Terminé.");
		}
		
		#endregion
	}
}
