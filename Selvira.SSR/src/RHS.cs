using System;
using System.Collections.Generic;

namespace Selvira.SSR
{
    /// <summary>
    /// Résultat du groupage d'un RHS.
    /// </summary>
    public class Groupage
    {
        public string GME = "";
        public int GMT;
        public int CodeRetour;
    }

    public class ActeCCAM
    {
        public string Code;
        public byte Activite;
        public byte Phase;
        public DateTime DateRealisation;
        public int NbRealisation;
        public char ExtDoc;

        // La liste des actes CCAM pondérés du manuel des GME n'est pas disponible : un acte CCAM
        // vaut donc 0, la pondération d'un acte hors de cette liste.
        public int Ponderation()
        {
            return 0;
        }
    }

    /// <summary>
    /// Résumé hebdomadaire standardisé : une semaine d'un séjour.
    /// </summary>
    public class RHS
    {
        public List<string> Diagnostics = new List<string>();
        public List<ActeCSARR> ActesCSARR = new List<ActeCSARR>();
        public List<ActeCCAM> ActesCCAM = new List<ActeCCAM>();
        public int Semaine;
        public int Annee;
        // Une semaine sans résultat de groupage garde un GME vide.
        public Groupage Groupage = new Groupage();
        public DateTime DateEntree;
        public char ModeEntree;
        public char Provenance;
        public DateTime DateSortie;
        public char ModeSortie;
        public char Destination;
        // Du lundi au dimanche
        public bool[] Presences = new bool[7];
        public string UM;
        public string Autorisation;
        public string FPP;
        public string MMP;
        public string AE;
        public byte DependanceHabillage;
        public byte DependanceDeplacement;
        public byte DependanceAlimentation;
        public byte DependanceContinence;
        public byte DependanceComportement;
        public byte DependanceRelation;
        public bool LitSoinPalliatif;

        // De 4 à 16
        public int ScorePhysique()
        {
            return DependanceHabillage + DependanceDeplacement + DependanceAlimentation + DependanceContinence;
        }

        // De 2 à 8
        public int ScoreCognitif()
        {
            return DependanceComportement + DependanceRelation;
        }

        public int ScoreRR()
        {
            return ScoreRR(new[] { this });
        }

        // Mode '0' : transfert provisoire, par lequel une prestation inter-établissement est codée.
        public bool ContientPrestationInterEtablissement()
        {
            return ModeEntree == '0' || ModeSortie == '0';
        }

        // Points RR : somme des pondérations des actes sur les jours de présence du lundi au
        // vendredi, ou sur ceux du week-end quand aucun jour de semaine n'est coché.
        internal static int ScoreRR(IEnumerable<RHS> semaines)
        {
            int points = 0, joursSemaine = 0, joursWeekEnd = 0;
            foreach (var rhs in semaines)
            {
                foreach (var acte in rhs.ActesCSARR)
                    points += acte.Ponderation() * acte.NbRealisation;
                foreach (var acte in rhs.ActesCCAM)
                    points += acte.Ponderation() * acte.NbRealisation;
                for (int i = 0; i < 7; i++)
                {
                    if (rhs.Presences[i] && i < 5) joursSemaine++;
                    else if (rhs.Presences[i]) joursWeekEnd++;
                }
            }
            int jours = joursSemaine > 0 ? joursSemaine : joursWeekEnd;
            return jours == 0 ? 0 : points / jours;
        }
    }
}
