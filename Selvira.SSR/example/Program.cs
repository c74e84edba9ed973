using System;
using System.Linq;
using Selvira.SSR;

// Exemple : lit un acte CSARR (35 caractères), applique une liste de codes et affiche sa
// pondération et sa ligne exportée.
// mono Exemple.exe "PEM+040         22 01050120160101  " C A1
static class Exemple
{
    static void Main(string[] args)
    {
        var acte = new ActeCSARR(args[0]);
        acte.CodesAppareillageModulateursExtDoc(args.Skip(1).ToArray());
        Console.WriteLine("Pondération : " + acte.Ponderation());
        Console.WriteLine("Ligne : [" + acte + "]");
    }
}
