using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvira.SSR
{
    // Codes du RHS
    public enum Sexe
    {
        Masculin = 1,
        Féminin = 2
    }

    public enum TypeHospitalisation
    {
        HospitalisationComplète = 1,
        HospitalisationPartielleDeJour = 2,
        HospitalisationPartielleDeNuit = 3,
        Séances = 4
    }

    /// <summary>
    /// Séjour SSR : ses RHS, un par semaine.
    /// </summary>
    public class Séjour
    {
        public int FinessEtab;
        public int Numero;
        public int NumAdmin;
        public DateTime DateDebut;
        public DateTime DateFin;
        public DateTime DateNaissance;
        public int CodePostal;
        public DateTime DateInterChir;
        public bool ProjetTherapeutique;
        public double Tarif;
        public Sexe Sexe;
        public TypeHospitalisation TypeHospi;
        public List<RHS> RHS = new List<RHS>();

        // Années révolues au début du séjour
        public int AgePatient()
        {
            int age = DateDebut.Year - DateNaissance.Year;
            if (DateNaissance > DateDebut.AddYears(-age))
                age--;
            return age;
        }

        // Mode de sortie du dernier RHS ('9' : décès)
        public char ModeSortie()
        {
            return RHS.Count == 0 ? ' ' : RHS[RHS.Count - 1].ModeSortie;
        }

        public int NbJoursPresent()
        {
            return RHS.Sum(rhs => rhs.Presences.Count(present => present));
        }

        // Même règle que celle du RHS, sur toutes les semaines du séjour
        public int ScoreRR()
        {
            return Selvira.SSR.RHS.ScoreRR(RHS);
        }
    }
}
