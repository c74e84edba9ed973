using System;
using System.Globalization;

namespace Selvira.SSR
{
    /// <summary>
    /// Dates des fichiers RHS (JJMMAAAA) et semaines PMSI (ISO 8601).
    /// </summary>
    public static class Date
    {
        // Une zone blanche donne DateTime.MinValue, la date absente.
        public static DateTime FromString(string jjmmaaaa)
        {
            if (string.IsNullOrWhiteSpace(jjmmaaaa))
                return DateTime.MinValue;
            return DateTime.ParseExact(jjmmaaaa.Trim(), "ddMMyyyy", CultureInfo.InvariantCulture);
        }

        // Toujours 8 caractères : une date absente s'écrit en blanc pour garder les colonnes.
        public static string ToString(DateTime date)
        {
            if (date == DateTime.MinValue)
                return new string(' ', 8);
            return date.ToString("ddMMyyyy", CultureInfo.InvariantCulture);
        }

        // Semaine ISO 8601 : celle qui contient le jeudi, ainsi le 31/12/2015 est en semaine 53.
        public static int WeekNumber(DateTime date)
        {
            DateTime jeudi = date.Date.AddDays(3 - ((int)date.DayOfWeek + 6) % 7);
            return (jeudi.DayOfYear - 1) / 7 + 1;
        }

        // Lundi de la semaine ISO : la semaine 1 est celle qui contient le 4 janvier.
        public static DateTime FirstDayOfWeek(int year, int week)
        {
            DateTime quatreJanvier = new DateTime(year, 1, 4);
            return quatreJanvier.AddDays(-(((int)quatreJanvier.DayOfWeek + 6) % 7) + 7 * (week - 1));
        }
    }
}
