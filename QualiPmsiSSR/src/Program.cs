using System;
using System.IO;
using Xwt.Drawing;

namespace QualiPmsiSSR
{
    static class Program
    {
        //Fonctions utiles pour tout le code
        public static string Directory = AppDomain.CurrentDomain.BaseDirectory;
        public static Image Icon;

        [STAThread]
        static void Main(string[] args)
        {
            //Query existing database from the command line
            if (args != null && args.Length == 1)
            {
                // The base is loaded before Xwt is initialized, so this path must not create any
                // widget.
                Controller.LoadDatabase(args[0]);
            }

            //Lancement de l'application
            Xwt.Application.Initialize();
            Icon = Image.FromFile(Path.Combine(Directory, "icons", "LogoSelvira.ico"));
            Controller.Start();
            Xwt.Application.Run();
        }
    }
}
