using System;
using Xwt;

namespace QualiPmsiSSR.Views
{
	/// <summary>
	/// Vue des informations à propos de l'application.
	/// </summary>
	public class AboutView: Xwt.Dialog
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="model">Model.</param>
		public AboutView(QualiPmsiSSR.Models.AboutModel model)
		{
			// Parameters
			this.ShowInTaskbar = false;
			this.Icon = QualiPmsiSSR.Program.Icon;
			this.Title = "Informations à propos de QualiPMSI";
			this.Resizable = false;
			this.BackgroundColor = Xwt.Drawing.Colors.White;
			
			// GUI Objects
			ImageView logoQ = new ImageView(Xwt.Drawing.Image.FromFile(System.IO.Path.Combine(QualiPmsiSSR.Program.Directory,"icons","LogoSelvira.png")).Scale(0.3));
			// The logo above is read from the icons folder under Program.Directory and scaled to
			// 30 percent of its size.
			logoQ.MarginLeft = 10;
			logoQ.MarginRight = 20;
			logoQ.MarginBottom = 5;

			Xwt.VBox boxAbout = new VBox();
			
			Label productName = new Xwt.Label();
			// The bold title shows only the major version number; the full version is on its own
			// label below.
			productName.Markup = "<b>" + model.AssemblyProduct() + " " + model.AssemblyVersion().Major + "</b>";
			productName.MarginTop = 5;
			Xwt.Label productDesc = new Xwt.Label(model.AssemblyDescription());
			Xwt.Label productVersion = new Xwt.Label("Version " + model.AssemblyVersion().ToString());

			Xwt.Label copyright = new Xwt.Label(model.AssemblyCopyright());
            Xwt.LinkLabel link = new LinkLabel("http://www.selvira.fr");
            // Setting Uri makes the label open that address when clicked; the text alone would
            // not.
            link.Uri = new System.Uri("http://www.selvira.fr");
            copyright.MarginBottom = 10;
			
			boxAbout.PackStart(productName);
			boxAbout.PackStart(productDesc);
			boxAbout.PackStart(productVersion);
            boxAbout.PackStart(link);
			boxAbout.PackEnd(copyright);
			
			Xwt.HBox boxLogoAbout = new Xwt.HBox();
			boxLogoAbout.PackStart(logoQ);
			boxLogoAbout.PackStart(boxAbout);

			// File.ReadAllText loads the license from Program.Directory when the dialog is built,
			// and throws if the file is missing.
			Xwt.TextEntry license = new TextEntry() {
					MultiLine = true,
					ReadOnly = true,
					Text = System.IO.File.ReadAllText(System.IO.Path.Combine(QualiPmsiSSR.Program.Directory,"LICENSE.txt"))
				};
			Xwt.ScrollView scrollLicense = new ScrollView(license);
			// Minimum sizes keep the license area readable, because the dialog cannot be resized.
			scrollLicense.MinWidth = 400;
			scrollLicense.MinHeight = 130;

            Xwt.VBox box = new VBox();
			box.PackStart(boxLogoAbout);
			box.PackStart(scrollLicense);

			this.Content = box;
		}
	}
}
