using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Selvira.SSR;

namespace QualiPmsiSSR.Models
{
	/// <summary>
	/// Import d'un fichier RHS (M09, M19, M0A, M1A) dans la base de travail : une ligne par RHS,
	/// les lignes d'un même FINESS et numéro de séjour forment un séjour.
	/// </summary>
	public class ImportModel
	{
		#region Private

		private DataAccess dao;
		private int import;
		private DbCommand insertSejour;
		private DbCommand insertRHS;
		private DbCommand insertDiagnostic;
		private DbCommand insertActeCSARR;
		private DbCommand insertActeCCAM;
		private DbCommand insertImportRHS;

		#endregion

		#region Public fields

		public readonly string Filepath;

		public int LinesRead;

		/// <summary>
		/// Séjours lus, par FINESS et numéro de séjour.
		/// </summary>
		public readonly Dictionary<string, Séjour> Séjours = new Dictionary<string, Séjour>();

		#endregion

		#region Constructor

		public ImportModel(DataAccess dao, string path)
		{
			this.dao = dao;
			this.Filepath = path;
			insertSejour = dao.Prepare("insert into Sejour (FINESS,Numero,NumAdmin,GME,GMT,DateDebut,DateFin,DateNaissance,Sexe,CodePostal,TypeHospi,DateInterChir,ProjetTherapeutique,Tarif) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)");
			insertRHS = dao.Prepare("insert into RHS (FINESS,NumSejour,Semaine,Annee,GME,GMT,CodeRetour,DateEntree,ModeEntree,Provenance,DateSortie,ModeSortie,Destination,Presences,NbJourPresent,UM,Autorisation,FPP,MMP,AE,Dependances,LISP) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)");
			insertDiagnostic = dao.Prepare("insert into Diagnostic (RHS_ID,Code) values (?,?)");
			insertActeCSARR = dao.Prepare("insert into ActeCSARR (RHS_ID,Code,Appareillage,ModulateurLieu,ModulateurPatient1,ModulateurPatient2,Intervenant,NbRealisation,DateRealisation,NbPatient,NbIntervenant,ExtDoc) values (?,?,?,?,?,?,?,?,?,?,?,?)");
			insertActeCCAM = dao.Prepare("insert into ActeCCAM (RHS_ID,Code,Activite,Phase,DateRealisation,NbRealisation,ExtDoc) values (?,?,?,?,?,?,?)");
			insertImportRHS = dao.Prepare("insert into ImportRHS (Import,RHS_ID) values (?,?)");
		}

		#endregion

		#region Methods

		/// <summary>
		/// Lit le fichier ; faux dès qu'une ligne n'est dans aucun des quatre formats.
		/// </summary>
		public bool LoadFile()
		{
			try
			{
				foreach (var ligne in File.ReadLines(Filepath))
				{
					if (string.IsNullOrWhiteSpace(ligne))
						continue;
					if (!readLine(ligne))
						return false;
					LinesRead++;
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException)
			{
				return false;
			}
			return true;
		}

		private bool readLine(string ligne)
		{
			// Un RHS groupé (M19, M1A) commence par 10 blancs et sa version, puis le RHS non
			// groupé dont la zone réservée porte le résultat du groupage.
			string version = ligne.Substring(10, 3);
			bool groupé = version == "M19" || version == "M1A";
			string rhsLigne = groupé ? ligne.Substring(13) : ligne;
			string format = rhsLigne.Substring(9, 3);
			if (format != "M09" && format != "M0A" || groupé && format != (version == "M19" ? "M09" : "M0A"))
				return false;
			bool m0a = format == "M0A";

			int finess = int.Parse(rhsLigne.Substring(0, 9));
			int numero = int.Parse(rhsLigne.Substring(12, 7));
			Séjour séjour;
			if (!Séjours.TryGetValue(finess + "-" + numero, out séjour))
			{
				séjour = new Séjour { FinessEtab = finess, Numero = numero };
				Séjours.Add(finess + "-" + numero, séjour);
			}
			int numAdmin;
			int.TryParse(rhsLigne.Substring(19, 20).Trim(), out numAdmin);
			séjour.NumAdmin = numAdmin;
			séjour.DateDebut = Date.FromString(rhsLigne.Substring(51, 8));
			séjour.DateFin = Date.FromString(rhsLigne.Substring(59, 8));
			séjour.DateNaissance = Date.FromString(rhsLigne.Substring(67, 8));
			séjour.Sexe = (Sexe)int.Parse(rhsLigne.Substring(75, 1));
			séjour.CodePostal = int.Parse(rhsLigne.Substring(76, 5));
			séjour.TypeHospi = (TypeHospitalisation)int.Parse(rhsLigne.Substring(81, 1));
			// L'intervention chirurgicale et la poursuite du projet thérapeutique viennent de la
			// dernière semaine qui les renseigne.
			if (!string.IsNullOrWhiteSpace(rhsLigne.Substring(122, 8)))
				séjour.DateInterChir = Date.FromString(rhsLigne.Substring(122, 8));
			if (m0a && rhsLigne[167] != ' ')
				séjour.ProjetTherapeutique = rhsLigne[167] == '1';

			var rhs = new RHS();
			if (groupé)
			{
				rhs.Groupage.GME = ligne.Substring(54, 6).Trim();
				rhs.Groupage.CodeRetour = int.Parse(ligne.Substring(60, 3));
			}
			rhs.DateEntree = Date.FromString(rhsLigne.Substring(82, 8));
			rhs.ModeEntree = rhsLigne[90];
			rhs.Provenance = rhsLigne[91];
			rhs.DateSortie = Date.FromString(rhsLigne.Substring(92, 8));
			rhs.ModeSortie = rhsLigne[100];
			rhs.Destination = rhsLigne[101];
			rhs.Semaine = int.Parse(rhsLigne.Substring(102, 2));
			rhs.Annee = int.Parse(rhsLigne.Substring(104, 4));
			for (int i = 0; i < 7; i++)
				rhs.Presences[i] = rhsLigne[108 + i] == '1';
			rhs.UM = rhsLigne.Substring(115, 4).Trim();
			rhs.Autorisation = rhsLigne.Substring(119, 3).Trim();
			rhs.FPP = rhsLigne.Substring(130, 8).Trim();
			rhs.MMP = rhsLigne.Substring(138, 8).Trim();
			rhs.AE = rhsLigne.Substring(146, 8).Trim();
			rhs.DependanceHabillage = chiffre(rhsLigne[154]);
			rhs.DependanceDeplacement = chiffre(rhsLigne[155]);
			rhs.DependanceAlimentation = chiffre(rhsLigne[156]);
			rhs.DependanceContinence = chiffre(rhsLigne[157]);
			rhs.DependanceComportement = chiffre(rhsLigne[158]);
			rhs.DependanceRelation = chiffre(rhsLigne[159]);

			// Partie variable : n1 DAS, n2 actes CSARR, n3 actes CCAM
			int nbDAS = int.Parse(rhsLigne.Substring(160, 2));
			int nbCSARR = int.Parse(rhsLigne.Substring(162, 3));
			int nbCCAM = int.Parse(rhsLigne.Substring(165, 2));
			int pos = m0a ? 168 : 167;
			for (int i = 0; i < nbDAS; i++, pos += 8)
				rhs.Diagnostics.Add(rhsLigne.Substring(pos, 8).Trim());
			for (int i = 0; i < nbCSARR; i++, pos += 35)
				rhs.ActesCSARR.Add(new ActeCSARR(rhsLigne.Substring(pos, 35)));
			for (int i = 0; i < nbCCAM; i++, pos += m0a ? 23 : 20)
			{
				// Le M0A ajoute l'extension PMSI (3 caractères) après le code.
				string acte = m0a ? rhsLigne.Substring(pos, 23) : rhsLigne.Substring(pos, 15) + "   " + rhsLigne.Substring(pos + 15, 5);
				rhs.ActesCCAM.Add(new ActeCCAM
				{
					DateRealisation = Date.FromString(acte.Substring(0, 8)),
					Code = acte.Substring(8, 10).Trim(),
					Phase = chiffre(acte[18]),
					Activite = chiffre(acte[19]),
					ExtDoc = acte[20],
					NbRealisation = int.Parse(acte.Substring(21, 2))
				});
			}
			séjour.RHS.Add(rhs);
			return true;
		}

		private static byte chiffre(char c)
		{
			return c == ' ' ? (byte)0 : byte.Parse(c.ToString());
		}

		/// <summary>
		/// Enregistre le séjour, en remplaçant celui de même FINESS et numéro déjà en base.
		/// </summary>
		public void Store(Séjour séjour)
		{
			if (import == 0)
			{
				// La ligne d'import est écrite avec le premier séjour, pour qu'un fichier refusé
				// ne laisse rien en base.
				import = DataAccess.DateToUnixTimestamp(DateTime.Now);
				dao.Execute("insert into Import (Timestamp,Fichier,Taille) values (?,?,?)", import, Path.GetFileName(Filepath), (int)new FileInfo(Filepath).Length);
			}
			foreach (var table in new[] { "Diagnostic", "ActeCSARR", "ActeCCAM", "ImportRHS" })
				dao.Execute("delete from " + table + " where RHS_ID in (select ID from RHS where FINESS=? and NumSejour=?)", séjour.FinessEtab, séjour.Numero);
			dao.Execute("delete from RHS where FINESS=? and NumSejour=?", séjour.FinessEtab, séjour.Numero);
			dao.Execute("delete from Sejour where FINESS=? and Numero=?", séjour.FinessEtab, séjour.Numero);

			// Le GME du séjour est celui de sa dernière semaine, le tarif suit les zones de son GMT.
			string gme = séjour.RHS[séjour.RHS.Count - 1].Groupage.GME;
			InfosGMT gmt = SejourModel.GetInfosGMT(dao, gme);
			séjour.Tarif = tarif(gmt, séjour.NbJoursPresent());
			execute(insertSejour, séjour.FinessEtab, séjour.Numero, séjour.NumAdmin, gme, gmt.Code,
				DataAccess.DateToInteger(séjour.DateDebut), DataAccess.DateToInteger(séjour.DateFin), DataAccess.DateToInteger(séjour.DateNaissance),
				(int)séjour.Sexe, séjour.CodePostal, (int)séjour.TypeHospi, DataAccess.DateToInteger(séjour.DateInterChir),
				séjour.ProjetTherapeutique ? 1 : 0, séjour.Tarif);

			foreach (var rhs in séjour.RHS)
			{
				string presences = "";
				foreach (var present in rhs.Presences)
					presences += present ? "1" : "0";
				execute(insertRHS, séjour.FinessEtab, séjour.Numero, rhs.Semaine, rhs.Annee, rhs.Groupage.GME,
					SejourModel.GetInfosGMT(dao, rhs.Groupage.GME).Code, rhs.Groupage.CodeRetour,
					DataAccess.DateToInteger(rhs.DateEntree), rhs.ModeEntree.ToString().Trim(), rhs.Provenance.ToString().Trim(),
					DataAccess.DateToInteger(rhs.DateSortie), rhs.ModeSortie.ToString().Trim(), rhs.Destination.ToString().Trim(),
					presences, presences.Replace("0", "").Length, rhs.UM, rhs.Autorisation, rhs.FPP, rhs.MMP, rhs.AE,
					"" + rhs.DependanceHabillage + rhs.DependanceDeplacement + rhs.DependanceAlimentation
					+ rhs.DependanceContinence + rhs.DependanceComportement + rhs.DependanceRelation,
					rhs.LitSoinPalliatif ? 8 : 0);
				int id = Convert.ToInt32(dao.ExecuteScalar("select last_insert_rowid()"));
				execute(insertImportRHS, import, id);
				foreach (var das in rhs.Diagnostics)
					execute(insertDiagnostic, id, das);
				foreach (var acte in rhs.ActesCSARR)
					execute(insertActeCSARR, id, acte.Code, acte.Appareillage, acte.ModulateurLieu, acte.ModulateurPatient1,
						acte.ModulateurPatient2, acte.Intervenant, acte.NbRealisation, DataAccess.DateToInteger(acte.DateRealisation),
						acte.NbPatient, acte.NbIntervenant, acte.ExtDoc);
				foreach (var acte in rhs.ActesCCAM)
					execute(insertActeCCAM, id, acte.Code, acte.Activite, acte.Phase, DataAccess.DateToInteger(acte.DateRealisation),
						acte.NbRealisation, acte.ExtDoc.ToString());
			}
		}

		/// <summary>
		/// Tarif d'un séjour de n journées de présence : zone basse sous la DZF, forfait jusqu'à
		/// la FZF (ou sans FZF), supplément journalier au-delà ; 0 sans GMT.
		/// </summary>
		internal static double tarif(InfosGMT gmt, int n)
		{
			if (gmt.Code == 0)
				return 0;
			if (n < gmt.DébutZoneForfaitaire)
				return gmt.TarifZoneBasse + gmt.SupplémentZoneBasse * n;
			if (gmt.FinZoneForfaitaire == 0 || n <= gmt.FinZoneForfaitaire)
				return gmt.TarifZoneForfaitaire;
			return gmt.TarifZoneForfaitaire + gmt.SupplémentZoneHaute * (n - gmt.FinZoneForfaitaire);
		}

		private static void execute(DbCommand cmd, params object[] values)
		{
			for (int i = 0; i < values.Length; i++)
				cmd.Parameters[i].Value = values[i];
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Enregistre un filtre sur cet import et en fait le filtre courant.
		/// </summary>
		public void StoreFilter()
		{
			var filter = new Filter(dao);
			filter.Imports.Add(import);
			filter.Name = filter.GetName();
			filter.Save();
			Controller.InstanceFilter = filter;
		}

		#endregion
	}
}
