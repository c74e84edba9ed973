/*
 * Loads one stay by FINESS and number into a Séjour, together with its RHS records and, for each
 * RHS, its diagnoses and its CSARR and CCAM acts. Code lists and code-to-label dictionaries are
 * static and shared by all instances. The first constructor fills them, partly from fixed arrays
 * and partly from the CIM10, CSARR and CCAM tables, and later instances reuse them. Loading runs
 * from the constructor through SelectRHS, which calls the three per-RHS selects for each row it
 * reads. GetInfosGMT also has a static form for looking up GMT data without a stay.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Selvira.SSR;

namespace QualiPmsiSSR.Models
{
	public class SejourModel
	{
		#region Private fields
		
		/// <summary>
		/// These static tables are shared by every SejourModel and are read back through the
		/// instance properties below.
		/// </summary>
		private static string[] autorisations = null;
		private static string[] modesEntree = null;
		private static string[] provenances = null;
		private static string[] modesSortie = null;
		private static string[] destinations = null;
		private static string[] diagTypes = null;
		private static string[] intervenants = null;
		/// <summary>
		/// Keyed by CIM10 code. A label gets " - CMA" appended when the CMA column is positive.
		/// </summary>
		private static Dictionary<string,string> cim10 = null;
		private static Dictionary<string,string> csarr = null;
		private static Dictionary<string,string> ccam = null;
		
		#endregion
		
		#region Private
		
		/// <summary>
		/// Used for every query, including the one-time loading of the static CIM10, CSARR and CCAM
		/// dictionaries.
		/// </summary>
		private DataAccess dao;
		
		#endregion

		#region Public fields
		
		/// <summary>
		/// Séjour 
		/// </summary>
		public Séjour Séjour;
		
		/// <summary>
		/// GME
		/// </summary>
		public readonly string GME;
		
		/// <summary>
		/// GMT
		/// </summary>
		public readonly int GMT;
		
		/// <summary>
		/// Liste des code autorisations.
		/// </summary>
		public string[] Autorisations
		{
			get{ return autorisations; }
		}
		
		/// <summary>
		/// Liste des code mode entrée.
		/// </summary>
		public string[] ModesEntree 
		{
			get { return modesEntree; }
		}
		
		/// <summary>
		/// Liste des code provenance.
		/// </summary>
		public string[] Provenances
		{
			get { return provenances; }
		}
		
		/// <summary>
		/// Liste des code mode sortie.
		/// </summary>
		public string[] ModesSortie
		{
			get{ return modesSortie; }
		}
		
		/// <summary>
		/// Liste des code destination.
		/// </summary>
		public string[] Destinations
		{
			get{ return destinations; }
		}
		
		/// <summary>
		/// Liste des types de diagnostics.
		/// </summary>
		public string[] DiagTypes
		{
			get{ return diagTypes; }
		}
		
		/// <summary>
		/// Liste des intervenants.
		/// </summary>
		public string[] Intervenants
		{
			get{ return intervenants; }
		}
		
		/// <summary>
		/// Correspondances d'un code CIM10.
		/// </summary>
		public Dictionary<string,string> Cim10
		{
			get{ return cim10; }
		}
		
		/// <summary>
		/// Correspondances d'un code CSARR.
		/// </summary>
		public Dictionary<string,string> Csarr
		{
			get{ return csarr; }
		}
		
		/// <summary>
		/// Correspondances d'un code CCAM.
		/// </summary>
		public Dictionary<string,string> Ccam
		{
			get{ return ccam; }
		}
		
		#endregion
		
		#region Contructor
		
		public SejourModel(DataAccess dao,int finess,int numero)
		{
			this.dao = dao;
			
			// diagTypes serves as the marker that the tables are loaded, so it is set last in the
			// block below: a table that failed to load is loaded again by the next model.
			if(diagTypes == null)
			{
				setAutorisations();
				setModesEntree();
				setProvenances();
				setModesSortie();
				setDestinations();
				// setCIM10 and getActes are instance methods because they query through this
				// model's dao, yet they fill the shared static fields.
				setCIM10();
				// The table names passed here are concatenated straight into the SQL by getActes.
				csarr = getActes("CSARR");
				ccam = getActes("CCAM");
				setIntervenants();
				setDiagTypes();
			}

			Séjour = new Séjour ();

			DbDataReader reader = dao.ExecuteReader("select NumAdmin,GME,GMT,DateDebut,"
              	                                  + "DateFin,DateNaissance,Sexe,CodePostal,"
                  	                              + "TypeHospi,DateInterChir,ProjetTherapeutique,"
                      	                          + "Tarif from Sejour where FINESS=? and Numero=?",
			                                        finess,numero);
			// Read's result is not checked. If no stay matches, the first Get call below throws
			// and the constructor fails.
			reader.Read ();
			Séjour.FinessEtab = finess;
			Séjour.Numero = numero;			
			// Column indexes follow the select list, from 0 for NumAdmin to 11 for Tarif. Sexe (6)
			// and TypeHospi (8) are decoded after the plain fields.
			Séjour.NumAdmin = reader.GetInt32 (0);
            GME = reader.GetString(1);
			GMT = reader.GetInt32(2);
			// Dates are stored as integers and turned into dates by DataAccess.DateFromInteger.
			Séjour.DateDebut = DataAccess.DateFromInteger(reader.GetInt32 (3));
			Séjour.DateFin = DataAccess.DateFromInteger (reader.GetInt32 (4));
			Séjour.DateNaissance = DataAccess.DateFromInteger (reader.GetInt32 (5));
			Séjour.CodePostal = reader.GetInt32 (7);
			Séjour.DateInterChir = DataAccess.DateFromInteger (reader.GetInt32 (9));
			// Only the value 1 counts as true; any other value gives false.
			Séjour.ProjetTherapeutique = (reader.GetInt32 (10) == 1) ? true : false;
			Séjour.Tarif = reader.GetDouble (11);			
			// A Sexe value other than 1 or 2 leaves Séjour.Sexe at its default.
			if (reader.GetInt32 (6) == 1)
			    Séjour.Sexe = Sexe.Masculin;
			if (reader.GetInt32 (6) == 2)
				Séjour.Sexe = Sexe.Féminin;			
			// A value outside 1 to 4 leaves TypeHospi at its default, which GetTypeHospitalisation
			// reports as unknown.
			switch (reader.GetInt32 (8)) {
			    case 1:
				    Séjour.TypeHospi = TypeHospitalisation.HospitalisationComplète;
				    break;
			    case 2:
				    Séjour.TypeHospi = TypeHospitalisation.HospitalisationPartielleDeJour;
				    break;
			    case 3:
				    Séjour.TypeHospi = TypeHospitalisation.HospitalisationPartielleDeNuit;
				    break;
			    case 4:
				    Séjour.TypeHospi = TypeHospitalisation.Séances;
				    break;
			}
			// The stay reader is closed before SelectRHS opens its own readers.
			reader.Close();
			Séjour.RHS = SelectRHS(finess,numero);	
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Rows come sorted by year, then week, and within one week by Presences in descending
		/// order. For each row, three more queries keyed by the RHS ID run while readerRHS is still
		/// open.
		/// </summary>
		private List<RHS> SelectRHS(int finess,int numSejour)
		{
			List<RHS> listerhs = new List<RHS>();
			DbDataReader readerRHS = dao.ExecuteReader("select ID,Semaine,Annee,GME,CodeRetour,DateEntree,"
			                                         + "ModeEntree,Provenance,DateSortie,ModeSortie,"
			                                         + "Destination,Presences,UM,Autorisation,FPP,MMP,AE,"
			                                         + "Dependances,LISP,GMT from RHS"
			                                         + " where FINESS=? and NumSejour=? order by Annee,Semaine,Presences desc",
			                                           finess,numSejour);
			while (readerRHS.Read ()) {
				RHS rhs = new RHS();
				int id = readerRHS.GetInt32(0);
				rhs.Diagnostics = SelectDiagnostics(id);
				rhs.ActesCSARR = SelectActesCSARR(id);
				rhs.ActesCCAM = SelectActesCCAM(id);
				rhs.Semaine = readerRHS.GetInt32 (1);
				rhs.Annee = readerRHS.GetInt32 (2);
				string gme = readerRHS.GetString (3);
				// The groupage is built only when the RHS has a GME. Otherwise Groupage keeps
				// whatever value RHS gives it.
				if (!string.IsNullOrEmpty (gme)) {
					rhs.Groupage = new Groupage ();
					rhs.Groupage.GME = readerRHS.GetString (3);
					// GMT is column 19, the last in the select list, not next to GME.
					rhs.Groupage.GMT = readerRHS.GetInt32(19);
					rhs.Groupage.CodeRetour = readerRHS.GetInt16 (4);
				}
				rhs.DateEntree = DataAccess.DateFromInteger (readerRHS.GetInt32 (5));
				// These code fields hold a single character. PadRight(1, ' ') turns an empty
				// string into a space so that [0] cannot fail, and a longer value keeps only its
				// first character.
				rhs.ModeEntree = readerRHS.GetString (6).PadRight (1, ' ') [0];
				rhs.Provenance = readerRHS.GetString (7).PadRight (1, ' ') [0];
				rhs.DateSortie = DataAccess.DateFromInteger (readerRHS.GetInt32 (8));
				rhs.ModeSortie = readerRHS.GetString (9).PadRight (1, ' ') [0];
				rhs.Destination = readerRHS.GetString (10).PadRight (1, ' ') [0];
				// Presences can arrive as a number that has lost its leading zeros, so it is read
				// through ToString and left-padded to seven digits. For example, 11111 becomes
				// 0011111, which marks days 0 and 1 absent and days 2 to 6 present. Only the first
				// seven characters are used.
				string presences = readerRHS[11].ToString().PadLeft(7,'0');
				for (int i = 0; i < 7; i++) {
					rhs.Presences [i] = (presences [i] == '1') ? true : false;
				}
				rhs.UM = readerRHS.GetString (12);
				rhs.Autorisation = readerRHS.GetString (13);
				rhs.FPP = readerRHS.GetString (14);
				rhs.MMP = readerRHS.GetString (15);
				rhs.AE = readerRHS.GetString (16);
				// Six dependence scores are packed one digit each. For example, 123 becomes
				// 000123, which gives habillage 0, déplacement 0, alimentation 0, continence 1,
				// comportement 2 and relation 3. Each digit goes through Convert.ToByte.
				string dependances = readerRHS[17].ToString().PadLeft(6,'0');
				rhs.DependanceHabillage = Convert.ToByte(dependances.Substring(0,1));
				rhs.DependanceDeplacement = Convert.ToByte(dependances.Substring(1,1));
				rhs.DependanceAlimentation = Convert.ToByte(dependances.Substring(2,1));
				rhs.DependanceContinence = Convert.ToByte(dependances.Substring(3,1));
				rhs.DependanceComportement = Convert.ToByte(dependances.Substring(4,1));
				rhs.DependanceRelation = Convert.ToByte(dependances.Substring(5,1));
				// The flag is true only when LISP equals 8.
				rhs.LitSoinPalliatif = (readerRHS.GetInt32 (18) == 8) ? true : false;
				listerhs.Add (rhs);
			}
			readerRHS.Close();
			return listerhs;
		}
		
		/// <summary>
		/// Obtenir infos GMT.
		/// </summary>
		/// <returns>Infos GMT.</returns>
		/// <param name="gme">Gme.</param>
		public InfosGMT GetInfosGMT(string gme)
		{
			// The instance form delegates to the static one using this model's dao.
			return GetInfosGMT(dao, gme);
		}

		public static InfosGMT GetInfosGMT(DataAccess dao, string gme)
		{
			InfosGMT infos = new InfosGMT();
			// The {0}.{1} placeholders in the table name are passed unfilled to dao.ExecuteReader,
			// as QualityControlModel.ExecQuery also does.
			DbDataReader reader = dao.ExecuteReader("select Code,Libelle,DZF,FZF,TZB,SZB,TZF,SZH from {0}.{1} where GME=?",gme);
			// An unknown GME returns an InfosGMT with every field at its default: 0, 0.0 and a
			// null Libellé.
			if (reader.Read())
			{
				infos.Code = reader.GetInt32(0);
				infos.Libellé = reader.GetString(1);
				infos.DébutZoneForfaitaire = reader.GetInt32(2);
				infos.FinZoneForfaitaire = reader.GetInt32(3);
				// Columns 4 to 7 are read in the select order TZB, SZB, TZF, SZH, which differs
				// from the field order of InfosGMT.
				infos.TarifZoneBasse = reader.GetDouble(4);
				infos.SupplémentZoneBasse = reader.GetDouble(5);
				infos.TarifZoneForfaitaire = reader.GetDouble(6);
				infos.SupplémentZoneHaute = reader.GetDouble(7);
			}
			return infos;
		}
		
		/// <summary>
		/// Returns the diagnosis codes of one RHS in the order the provider returns them; the list
		/// is empty when there are none.
		/// </summary>
		private List<string> SelectDiagnostics(int id)
		{
			List<string> liste = new List<string>();
			DbDataReader readerDiagnostics = dao.ExecuteReader("select Code from Diagnostic where RHS_ID=?",id);
			while (readerDiagnostics.Read()) {
				liste.Add (readerDiagnostics.GetString(0));
			}
			readerDiagnostics.Close();
			return liste;
		}

		/// <summary>
		/// Obtenir le libellé d'un code retour.
		/// </summary>
		/// <returns>Libellé.</returns>
		/// <param name="codeRetour">Code retour.</param>
		public string GetLibCodeRetour(int codeRetour)
		{
			// An unknown code gives an empty label.
			return Convert.ToString(dao.ExecuteScalar("select Libelle from CodeRetour where Code=?",codeRetour));
		}

		/// <summary>
		/// Builds one ActeCSARR per row of the RHS, converting the integer realisation date with
		/// DataAccess.DateFromInteger.
		/// </summary>
		private List<ActeCSARR> SelectActesCSARR (int id)
		{
			List<ActeCSARR> liste = new List<ActeCSARR>();
			DbDataReader readerActesCSARR = dao.ExecuteReader("select Code,Appareillage,ModulateurLieu,"
			                                                + "ModulateurPatient1,ModulateurPatient2,"
			                                                + "Intervenant,NbRealisation,DateRealisation,"
			                                                + "NbPatient,NbIntervenant,ExtDoc from ActeCSARR "
			                                                + "where RHS_ID=?",id);
			while (readerActesCSARR.Read()) {
				ActeCSARR acte = new ActeCSARR();
				acte.Code = readerActesCSARR.GetString(0);
				acte.Appareillage = readerActesCSARR.GetString(1);
				acte.ModulateurLieu = readerActesCSARR.GetString(2);
				acte.ModulateurPatient1 = readerActesCSARR.GetString(3);
				acte.ModulateurPatient2 = readerActesCSARR.GetString(4);
				acte.Intervenant = readerActesCSARR.GetInt32(5);
				acte.NbRealisation = readerActesCSARR.GetInt32(6);
				acte.DateRealisation = DataAccess.DateFromInteger(readerActesCSARR.GetInt32(7));
				acte.NbPatient = readerActesCSARR.GetInt32(8);
				acte.NbIntervenant = readerActesCSARR.GetInt32(9);
                acte.ExtDoc = readerActesCSARR.GetString(10);
                liste.Add(acte);
			}
			readerActesCSARR.Close();
			return liste;
		}
		
		/// <summary>
		/// Builds one ActeCCAM per row of the RHS. Activité and phase are read as bytes.
		/// </summary>
		private List<ActeCCAM> SelectActesCCAM (int id)
		{
			List<ActeCCAM> liste = new List<ActeCCAM>();
			DbDataReader readerActesCCAM = dao.ExecuteReader("select Code,Activite,Phase,DateRealisation,"
			                                                + "NbRealisation,ExtDoc from ActeCCAM "
			                                                + "where RHS_ID=?",id);
			while (readerActesCCAM.Read()) {
				ActeCCAM acte = new ActeCCAM();
				acte.Code = readerActesCCAM.GetString(0);
				acte.Activite = readerActesCCAM.GetByte(1);
				acte.Phase = readerActesCCAM.GetByte(2);
				acte.DateRealisation = DataAccess.DateFromInteger(readerActesCCAM.GetInt32(3));
				acte.NbRealisation = readerActesCCAM.GetInt32(4);
				// Only the first character of ExtDoc is kept; padding turns an empty one into a space.
				acte.ExtDoc = readerActesCCAM.GetString(5).PadRight (1, ' ') [0];
				liste.Add (acte);
			}
			readerActesCCAM.Close();
			return liste;			
		}

		/// <summary>
		/// Permet d'obtenir l'intitulé du type
		/// d'hospitalisation du séjour.
		/// </summary>
		/// <returns>Intitulé.</returns>
		public string GetTypeHospitalisation()
		{
			// Maps the decoded type to its French label. The default branch also covers a stay
			// whose stored type code was not 1 to 4.
			switch (Séjour.TypeHospi) {
			case TypeHospitalisation.HospitalisationComplète:
				return "Hospitalisation complète";
			case TypeHospitalisation.HospitalisationPartielleDeJour:
				return "Hospitalisation partielle de jour";
			case TypeHospitalisation.HospitalisationPartielleDeNuit:
				return "Hospitalisation partielle de nuit";
			case TypeHospitalisation.Séances:
				return "Séances";
			default:
				return "Type d'hospitalisation inconnu";
			}
		}
		 
		/// <summary>
		/// Each entry reads as "code - label", which is the form the views split on " - ".
		/// </summary>
		private static void setAutorisations ()
		{
			autorisations = new [] {
					"50A - Soins polyvalents (Adulte)", "50J - Soins polyvalents (Juvénile)" ,"50E - Soins polyvalents (Enfant)",
					"50P - Soins polyvalents (Pédiatrie indifférenciée)" , "51A - Aff. appareil locomoteur (Adulte)",
					"51J - Aff. appareil locomoteur (Juvénile)" , "51E - Aff. appareil locomoteur (Enfant)",
					"51P - Aff. appareil locomoteur (Pédiatrie indifférenciée)" , "52A - Aff. système nerveux (Adulte)",
					"52J - Aff. système nerveux (Juvénile)" , "52E - Aff. système nerveux (Enfant)",
					"52P - Aff. système nerveux (Pédiatrie indifférenciée)" , "53A - Aff. cardio-vasculaires (Adulte)",
					"53J - Aff. cardio-vasculaires (Juvénile)" , "53E - Aff. cardio-vasculaires (Enfant)",
					"53P - Aff. cardio-vasculaires (Pédiatrie indifférenciée)" , "54A - Aff. respiratoires (Adulte)",
					"54J - Aff. respiratoires (Juvénile)" , "54E - Aff. respiratoires (Enfant)",
					"54P - Aff. respiratoires (Pédiatrie Indifférenciée)" , "55A - Aff. digestive, métabolique et endocrinien (Adulte)",
					"55J - Aff. digestive, métabolique et endocrinien (Juvénile)" , "55E - Aff. digestive, métabolique et endocrinien (Enfant)",
					"55P - Aff. digestive, métabolique et endocrinien (Pédiatrie indifférenciée)" , "56A - Aff. onco-hématologiques (Adulte)" ,
					"56J - Aff. onco-hématologiques (Juvénile)" , "56E - Aff. onco-hématologiques (Enfant)",
					"56P - Aff. onco-hématologiques (Pédiatrie indifférenciée)" , "57A - Aff. des brûlés (Adulte)",
					"57J - Aff. des brûlés (Juvénile)" , "57E - Aff. des brûlés (Enfant)" , "57P - Aff. des brûlés (Pédiatrie indifférenciée)",
					"58A - Aff. liées aux conduites addictives (Adulte)", "58J - Aff. liées aux conduites addictives (Juvénile)",
					"58E - Aff. liées aux conduites addictives (Enfant)", "58P - Aff. liées aux conduites addictives (Pédiatrie indifférenciée)",
					"59A - Aff. personne âgée polypathologique, dépendante ou à risque de dépendance"
				};
		}
		
		/// <summary>
		/// Unlike the provenance, exit mode and destination lists, this list has no leading blank
		/// entry.
		/// </summary>
		private static void setModesEntree ()
		{
			modesEntree = new [] {
					"0 - Transfert","6 - Mutation","7 - Transfert","8 - Domicile"
				};
		}
		
		private static void setProvenances ()
		{
			// The leading " " entry stands for an empty value, matching the space that SelectRHS
			// gives an empty code.
			provenances = new [] {
					" ", "1 - MCO","2 - SSR","3 - Soins long","4 - Psy", "5 - Urgences","6 - HAD","7 - Structure"
				};
		}
		
		private static void setModesSortie ()
		{
			modesSortie = new [] {
					" ", "0 - Transfert", "6 - Mutation", "7 - Transfert", "8 - Domicile", "9 - Décès"
				};
		}
		
		private static void setDestinations ()
		{
			destinations = new [] {
					" ", "1 - MCO", "2 - SSR","3 - Soins long", "4 - Psy", "5 - HAD", "6 - Structure"
				};
		}
		
		private static void setDiagTypes ()
		{
			// Setting this array last marks the static tables as loaded for the constructor's
			// check.
			diagTypes = new [] {"FPP","MMP","AE","DAS"};
		}

		private static void setIntervenants ()
		{
			// Entries here read as "label - code", the reverse of the other lists.
			intervenants = new [] {
					"MEDECIN - 10", "INFIRMIER - 21", "MASSEUR KINÉSITHERAPEUTHE - 22", "PÉDICURE–PODOLOGUE - 23",
					"ORTHOPHONISTE - 24", "ORTHOPTISTE - 25", "DIÉTÉTICIEN - 26", "ERGOTHÉRAPEUTE - 27",
					"PSYCHOMOTRICIEN - 28", "(NEURO)PSYCHORÉÉDUCATEUR - 29", "PSYCHOLOGUE - 30", "ORTHOPROTHÉSISTE - 31",
					"PODOORTHÉSISTE - 32", "MANIPULATEUR EN ÉLECTRORADIOLOGIE - 41", "ÉDUCATEUR SPÉCIALISÉ - 61",
					"ASSISTANT DE SERVICE SOCIAL - 62", "ÉDUCATEUR JEUNES ENFANTS - 63", "ANIMATEUR - 64",
					"MONITEUR D’ATELIER - 65", "MONITEUR ÉDUCATEUR - 66", "ENSEIGNANT GÉNÉRAL - 67", "INSTITUTEUR SPÉCIALISÉ - 68",
					"ÉDUCATEUR SPORTIF - 69", "ENSEIGNANT EN ACTIVITÉ PHYSIQUE ADAPTÉE - 70", "ERGONOME - 71",
					"PSYCHOTECHNICIEN - 72", "CONSEILLER EN ÉCONOMIE SOCIALE ET FAMILIALE - 73", "DOCUMENTALISTE - 74",
					"MONITEUR D’AUTOÉCOLE - 75", "CHIROPRACTEUR OSTEOPATHE - 76", "SOCIO-ESTHETICIEN - 77", "AUTRE INTERVENANT - 88"
				};
		}
		
		private void setCIM10()
		{
			// The count(*) query pre-sizes the dictionary. A code that appears twice in the table
			// makes Add throw.
			cim10 = new Dictionary<string, string>(Convert.ToInt32(dao.ExecuteScalar("select count(*) from CIM10")));
			DbDataReader reader = dao.ExecuteReader ("select Code,Libelle,CMA from CIM10");
			while (reader.Read ()) {
				if(reader.GetInt32(2) > 0) cim10.Add(reader.GetString(0),reader.GetString(1) + " - CMA");
				else cim10.Add(reader.GetString(0),reader.GetString(1));
			}
			reader.Close();
		}
		
		private Dictionary<string,string> getActes(string typeActe)
		{
			// Capacity comes from a count on the same table. A duplicate code makes Add throw and
			// stops the load.
			Dictionary<string, string> liste = new Dictionary<string, string>(Convert.ToInt32(dao.ExecuteScalar("select count(*) from "+typeActe)));
			DbDataReader reader = dao.ExecuteReader ("select Code,Libelle from "+typeActe);
			while (reader.Read ()) {
				liste.Add (reader.GetString(0),reader.GetString(1));
			}
			reader.Close();
			return liste;
		}

		#endregion
	}
}
