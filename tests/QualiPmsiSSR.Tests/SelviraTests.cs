/*
 * Checks the Selvira.SSR helpers on hand-built values, with no database: ISO week numbers and
 * blank-padded dates, the fixed-width CSARR act line with its weighting, and the RHS and séjour
 * scores. semaine and acte build minimal RHS and acts for the score test.
 */
using System;
using Selvira.SSR;
using Xunit;

namespace QualiPmsiSSR.Tests
{
    public class SelviraTests
    {
        [Fact]
        public void SemainesIsoEtDatesJJMMAAAA()
        {
            // Thursday 31 December 2015 and Sunday 3 January 2016 fall in week 53, Monday 4
            // January 2016 starts week 1, and Monday 29 December 2014 already starts week 1 of
            // 2015.
            Assert.Equal(53, Date.WeekNumber(new DateTime(2015, 12, 31)));
            Assert.Equal(53, Date.WeekNumber(new DateTime(2016, 1, 3)));
            Assert.Equal(1, Date.WeekNumber(new DateTime(2016, 1, 4)));
            Assert.Equal(1, Date.WeekNumber(new DateTime(2014, 12, 29)));
            Assert.Equal(new DateTime(2016, 1, 4), Date.FirstDayOfWeek(2016, 1));
            Assert.Equal(new DateTime(2014, 12, 29), Date.FirstDayOfWeek(2015, 1));
            Assert.Equal(new DateTime(2016, 2, 29), Date.FromString(Date.ToString(new DateTime(2016, 2, 29))));
            // An empty date is written as eight spaces and read back from them as
            // DateTime.MinValue.
            Assert.Equal("        ", Date.ToString(DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, Date.FromString("        "));
        }

        [Fact]
        public void ActeCSARRLuEcritEtPondere()
        {
            const string ligne = "ALQ+110   HW  BN22 03051220150201A1";
            // Parsing reads the lieu modulator HW, three realisations and the date 05122015 as
            // day, month, year; ToString rebuilds the exact line.
            var acte = new ActeCSARR(ligne);
            Assert.Equal("HW", acte.ModulateurLieu);
            Assert.Equal(3, acte.NbRealisation);
            Assert.Equal(new DateTime(2015, 12, 5), acte.DateRealisation);
            Assert.Equal(ligne, acte.ToString());
            Assert.Equal(81, acte.Ponderation());
            acte.ModulateurLieu = "";
            Assert.Equal(61, acte.Ponderation());
            // Codes à trois niveaux de lieu : la règle qui suit le switch s'applique
            Assert.Equal(170, new ActeCSARR { Code = "BLR+152", ModulateurLieu = "XH" }.Ponderation());
            Assert.Equal(12, new ActeCSARR { Code = "NKR+006", ModulateurLieu = "QM" }.Ponderation());

            // L'appareillage "C" n'est connu qu'après la liste de codes
            var appareille = new ActeCSARR("PEM+040         22 01050120160101  ");
            Assert.Equal(0, appareille.Ponderation());
            // The codes can come in any order: each lands in its own column of the rebuilt line, C
            // after the code, QM then EZ, and A1 at the end.
            appareille.CodesAppareillageModulateursExtDoc(new[] { "C", "EZ", "A1", "QM" });
            Assert.Equal(28, appareille.Ponderation());
            Assert.Equal("PEM+040C  QMEZ  22 01050120160101A1", appareille.ToString());
        }

        private static RHS semaine(string presences, params ActeCSARR[] actes)
        {
            // Presence i comes from character i, '1' meaning present, Monday first; the entry and
            // exit modes are changed later in the test.
            var rhs = new RHS { ModeEntree = '8', ModeSortie = ' ' };
            for (int i = 0; i < 7; i++)
                rhs.Presences[i] = presences[i] == '1';
            rhs.ActesCSARR.AddRange(actes);
            return rhs;
        }

        private static ActeCSARR acte(string code, int nb)
        {
            return new ActeCSARR { Code = code, ModulateurLieu = "", Appareillage = "", NbRealisation = nb };
        }

        [Fact]
        public void ScoresDuRHSEtDuSejour()
        {
            // 3 × 30 points sur 2 jours de semaine ; le week-end n'est compté que sans jour de semaine
            var rhs1 = semaine("1100011", acte("PEM+058", 3), acte("ZZR+018", 0));
            // The physical score equals the four dependences 1 + 2 + 3 + 4 = 10; the cognitive
            // score, the other two 2 + 3 = 5.
            rhs1.DependanceHabillage = 1; rhs1.DependanceDeplacement = 2; rhs1.DependanceAlimentation = 3; rhs1.DependanceContinence = 4;
            rhs1.DependanceComportement = 2; rhs1.DependanceRelation = 3;
            Assert.Equal(10, rhs1.ScorePhysique());
            Assert.Equal(5, rhs1.ScoreCognitif());
            // 90 points over Monday and Tuesday give 45; the ZZR+018 act with zero realisations
            // adds nothing.
            Assert.Equal(45, rhs1.ScoreRR());
            var rhs2 = semaine("0000011", acte("PEM+058", 1));
            rhs2.ModeSortie = '9';
            // Only weekend days: 30 points over 2 give 15.
            Assert.Equal(15, rhs2.ScoreRR());
            // A week with no presence scores 0.
            Assert.Equal(0, semaine("0000000", acte("PEM+058", 1)).ScoreRR());

            Assert.False(rhs1.ContientPrestationInterEtablissement());
            rhs2.ModeEntree = '0';
            // Changing only the entry mode from '8' to '0' makes rhs2 report an
            // inter-establishment service.
            Assert.True(rhs2.ContientPrestationInterEtablissement());

            var séjour = new Séjour { DateNaissance = new DateTime(1950, 6, 15), DateDebut = new DateTime(2016, 6, 14) };
            séjour.RHS.Add(rhs1);
            séjour.RHS.Add(rhs2);
            // Born 15 June 1950 and entering 14 June 2016, the day before the birthday, the
            // patient is 65, not 66.
            Assert.Equal(65, séjour.AgePatient());
            // '9' is the exit mode of rhs2, the last RHS; rhs1's is blank.
            Assert.Equal('9', séjour.ModeSortie());
            // Four presence days in rhs1 plus two in rhs2.
            Assert.Equal(6, séjour.NbJoursPresent());
            // (90 + 30) points sur les 2 jours de semaine du séjour
            Assert.Equal(60, séjour.ScoreRR());
            // Une semaine sans groupage s'ouvre avec un GME vide
            Assert.Equal("", rhs1.Groupage.GME);
        }
    }
}
