/*
 * Holds one GMT row filled by SejourModel.GetInfosGMT: code, label, flat-rate zone bounds, zone
 * tariffs and supplements.
 */
namespace QualiPmsiSSR.Models
{
	/// <summary>
	/// Informations d'un GMT.
	/// </summary>
	public class InfosGMT
	{
		public int Code;
		public string Libellé;
		public int DébutZoneForfaitaire;
		public int FinZoneForfaitaire;
		public double TarifZoneBasse;
		public double TarifZoneForfaitaire;
		public double SupplémentZoneBasse;
		public double SupplémentZoneHaute;
	}
}
