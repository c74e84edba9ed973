using System;
using System.Reflection;
using System.IO;

namespace QualiPmsiSSR.Models
{
	// Ecran d'à propos contient les méthodes nécessaires à la vue
	public class AboutModel
	{
		public String AssemblyProduct()
		{
			var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (attributes.Length > 0)
			{
				var titleAttribute = (AssemblyTitleAttribute)attributes[0];
				// An empty or missing title falls back to the assembly file's name without
				// extension, taken from CodeBase (for example ".../X.exe" gives "X").
				if (titleAttribute.Title != "")
				{
					return titleAttribute.Title;
				}
			}
			return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
		}

        public Version AssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

		public String AssemblyDescription()
		{
			var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
			if (attributes.Length == 0)
			{
				return "";
			}
			return ((AssemblyDescriptionAttribute)attributes[0]).Description;
		}

		public String AssemblyCopyright()
		{
			var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			if (attributes.Length == 0)
			{
				return "";
			}
			return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
		}

		public String AssemblyCompany()
		{
			var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			if (attributes.Length == 0)
			{
				return "";
			}
			return ((AssemblyCompanyAttribute)attributes[0]).Company;
		}
    }
}
