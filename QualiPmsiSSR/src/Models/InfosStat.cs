/*
 * Groups integer counts and tariff totals as public fields, with no behaviour of its own.
 */
namespace QualiPmsiSSR.Models
{
	public class InfosStat
	{
		public int NbPatient; 
		public int NbSejour;
		public int TarifSejour;
		public int NbSejourFini;
		public int TarifSejourFini;
		public int NbRHS;
		public int NbJour;
	}
}
