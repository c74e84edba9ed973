/*
 * Represents one act as a fixed-width text record and computes a weighting for it. An instance
 * comes either from a line, which the second constructor slices and parses column by column, or
 * from the empty constructor with fields set by the caller. CodesAppareillageModulateursExtDoc can
 * then overwrite the equipment, location, patient and documentation fields from a list of short
 * codes. Ponderation reads Code together with ModulateurLieu or Appareillage to choose an integer.
 * ToString writes the fields back in the same column order the parser reads, and the date goes
 * through the Date helper in both directions.
 */
using System;

namespace Selvira.SSR
{
    public class ActeCSARR
    {
        /// <summary>
        /// Trimmed act code, at most 7 characters when parsed. It is the key that Ponderation
        /// switches on, and ToString needs it to hold at least 7 characters.
        /// </summary>
        public string Code;
        /// <summary>
        /// Equipment slot, three columns wide. Ponderation only ever compares it with "C", and
        /// CodesAppareillageModulateursExtDoc replaces it with any one-character code it meets.
        /// </summary>
        public string Appareillage;
        /// <summary>
        /// Location modifier, two columns, written right-aligned. Ponderation compares it with HW,
        /// LJ, QM and XH. Any other value, an empty string or null gets a code's base weighting.
        /// </summary>
        public string ModulateurLieu;
        /// <summary>
        /// First patient modifier slot. CodesAppareillageModulateursExtDoc fills it with BN or EZ
        /// only while it is null or empty, so it keeps the first such code it receives.
        /// </summary>
        public string ModulateurPatient1;
        /// <summary>
        /// Second patient modifier slot. It takes every later BN or EZ code, so it ends up holding
        /// the last one in the list.
        /// </summary>
        public string ModulateurPatient2;
        /// <summary>
        /// Written as at least two zero-padded digits, so 5 becomes "05". A value of 100 or more
        /// gives three characters and shifts every later column. -5 prints as "-5", which the
        /// parser reads back as -5.
        /// </summary>
        public int Intervenant;
        /// <summary>
        /// Realisation count. It is read from the two columns after a skipped one and written back
        /// zero-padded to two digits, with the same widening above 99.
        /// </summary>
        public int NbRealisation;
        /// <summary>
        /// Filled by Date.FromString from eight raw columns and written back with Date.ToString. A
        /// parse followed by a write keeps the columns aligned only if that helper returns eight
        /// characters.
        /// </summary>
        public DateTime DateRealisation;
        /// <summary>
        /// Patient count, two zero-padded digits in both directions.
        /// </summary>
        public int NbPatient;
        /// <summary>
        /// Intervenant count, the last numeric column, also two zero-padded digits.
        /// </summary>
        public int NbIntervenant;
        /// <summary>
        /// Documentation extension, two columns, written right-aligned as the line's final field.
        /// CodesAppareillageModulateursExtDoc sets it from a two-character code starting with A or
        /// P.
        /// </summary>
        public string ExtDoc;

        /// <summary>
        /// Fields stay at their defaults here, with null strings and zero numbers. Every string
        /// field must be set before calling ToString, or its Substring or Pad call throws.
        /// </summary>
        public ActeCSARR()
        {
        }

        /// <summary>
        /// A null ligne throws NullReferenceException at the first Substring. Characters past
        /// column 34 are never read, so a longer line parses without error and the extra content is
        /// dropped. Because each step can throw, a bad column means no object is returned at all.
        /// </summary>
        public ActeCSARR(string ligne)
        {
            // Columns are fixed. Code is 0-6, equipment 7-9, location 10-11, patient modifiers
            // 12-13 and 14-15, intervenant 16-17, count 19-20, date 21-28, patient count 29-30,
            // intervenant count 31-32 and documentation extension 33-34. Column 18 is never read.
            // A line shorter than 35 characters throws ArgumentOutOfRangeException at the last
            // Substring.
            Code = ligne.Substring(0, 7).Trim();
            // Three columns are trimmed, so "C  " gives "C", the exact value Ponderation tests for
            // equipment-dependent codes.
            Appareillage = ligne.Substring(7, 3).Trim();
            // Trimming turns an all-blank slot into an empty string. That matches none of the
            // modifiers Ponderation tests, so it selects each code's base value.
            ModulateurLieu = ligne.Substring(10, 2).Trim();
            // An empty result here lets a later BN or EZ from CodesAppareillageModulateursExtDoc
            // land in this first slot.
            ModulateurPatient1 = ligne.Substring(12, 2).Trim();
            ModulateurPatient2 = ligne.Substring(14, 2).Trim();
            // int.Parse throws FormatException on an all-blank or non-numeric slot, so the numeric
            // columns must always hold digits. A leading space or zero parses the same, so " 5"
            // and "05" both give 5.
            Intervenant = int.Parse(ligne.Substring(16, 2).Trim());
            // Parsing starts at 19, not 18, so the character at 18 is skipped. ToString writes a
            // space there to keep the same layout.
            NbRealisation = int.Parse(ligne.Substring(19, 2).Trim());
            // Unlike the other slots, these eight characters go to Date.FromString untrimmed, so
            // any handling of blanks or bad digits is up to that helper.
            DateRealisation = Date.FromString(ligne.Substring(21, 8));
            // int.Parse also accepts a leading sign, so "-1" parses to -1 and ToString writes it
            // back as "-1".
            NbPatient = int.Parse(ligne.Substring(29, 2).Trim());
            NbIntervenant = int.Parse(ligne.Substring(31, 2).Trim());
            // Text fields are trimmed, so a blank slot becomes an empty string, never null.
            // Ponderation and ToString can rely on that for parsed acts.
            ExtDoc = ligne.Substring(33, 2).Trim();
        }

        // Exporter la ligne de l'acte
        public override string ToString()
        {
            // Only Code is cut, to exactly 7 characters, and it must already be at least that long
            // or Substring throws. Pad calls never shorten, so a longer value in any other field
            // widens the line and shifts every later column.
            return
                Code.Substring(0, 7).PadRight(7, ' ') +
                Appareillage.PadRight(3, ' ') +
                ModulateurLieu.PadLeft(2, ' ') +
                ModulateurPatient1.PadLeft(2, ' ') +
                ModulateurPatient2.PadLeft(2, ' ') +
                Intervenant.ToString().PadLeft(2, '0') + " " +
                NbRealisation.ToString().PadLeft(2, '0') +
                Date.ToString(DateRealisation) +
                NbPatient.ToString().PadLeft(2, '0') +
                NbIntervenant.ToString().PadLeft(2, '0') +
                ExtDoc.PadLeft(2, ' ')
                ;
        }

        /// <summary>
        /// Applies a list of short codes to the act in list order, so a later code for the same
        /// field overwrites an earlier one. For example, {"C", "BN", "EZ", "HW", "AB"} sets
        /// Appareillage to C, the patient slots to BN and EZ when slot 1 starts empty,
        /// ModulateurLieu to HW and ExtDoc to AB. A null array throws at the foreach, and a null
        /// entry throws when its Length is read.
        /// </summary>
        public void CodesAppareillageModulateursExtDoc(string[] codes)
        {
            // Nothing is reset before the loop, so fields not named in codes keep their parsed or
            // assigned values.
            foreach (var code in codes)
            {
                // Empty entries are skipped. Codes longer than two characters are also ignored,
                // since they cannot fit any of the two- or one-character fields.
                if (code == "")
                    continue;
                // This test runs only after the empty check, so code[0] below is reached only by
                // two-character codes. A seven-character act code in the list therefore changes no
                // field.
                if (code.Length > 2)
                    continue;
                // Every one-character code is taken as equipment, whatever the letter. This is
                // checked before the letter tests below, so a lone "A" or "P" sets Appareillage,
                // not ExtDoc.
                if (code.Length == 1)
                    Appareillage = code;
                else if (code == "BN" || code == "EZ")
                {
                    // The first patient modifier fills slot 1 only when that slot is empty. Every
                    // later one goes to slot 2, so with three of them the third replaces the
                    // second. A value already present in slot 1, from a parsed line, sends even
                    // the first new modifier to slot 2.
                    if (string.IsNullOrEmpty(ModulateurPatient1))
                        ModulateurPatient1 = code;
                    else
                        ModulateurPatient2 = code;
                }
                else if (code[0] == 'A' || code[0] == 'P')
                    ExtDoc = code;
                else
                    ModulateurLieu = code;
            }
        }

        /// <summary>
        /// Matching is exact and case sensitive on the trimmed fields. The code must keep its "+"
        /// form, as in "ALQ+110", and a lowercase modifier never triggers the higher value.
        /// </summary>
        public int Ponderation()
        {
            // Each case compares Code by exact ordinal equality and returns at once. A code placed
            // both here and in the checks after the switch would always take its switch value,
            // since the switch returns first.
            switch (Code)
            {
                // Most cases return a fixed weighting whatever the modifiers or equipment, so
                // AGR+047 gives 30 with HW, QM, C or nothing at all.
                case "AGR+047": return 30;
                case "AGR+102": return 40;
                case "AGR+298": return 30;
                case "AKQ+124": return 55;
                case "AKQ+172": return 38;
                case "AKQ+219": return 61;
                case "AKR+074": return 20;
                case "AKR+229": return 31;
                case "ALM+024": return 31;
                // This case tests "not HW" rather than "HW", but the result has the same shape as
                // the others. HW gives 57 and any other location gives 37.
                case "ALM+050": return ModulateurLieu != "HW" ? 37 : 57;
                // ALM+126, ALM+139, ALM+167 and ALM+172 all return 37, the same value ALM+050
                // gives when the location is not HW.
                case "ALM+126": return 37;
                case "ALM+139": return 37;
                case "ALM+167": return 37;
                case "ALM+172": return 37;
                // ALQ+001, ALQ+176 and ALQ+285 share the value 99, with no modifier test.
                case "ALQ+001": return 99;
                case "ALQ+011": return 132;
                case "ALQ+065": return 38;
                case "ALQ+105": return 104;
                // Location-dependent codes return a higher weighting for one specific modifier and
                // the base value otherwise. Here HW gives 81, while an empty or other location
                // gives 61.
                case "ALQ+110": return ModulateurLieu == "HW" ? 81 : 61;
                case "ALQ+111": return 66;
                case "ALQ+114": return 50;
                // Same HW step of 20 as ALQ+110. 38 rises to 58 for HW only, and LJ, QM or XH
                // leave it at 38.
                case "ALQ+137": return ModulateurLieu == "HW" ? 58 : 38;
                case "ALQ+176": return 99;
                case "ALQ+183": return 55;
                case "ALQ+247": return 55;
                // Returns exactly what ALQ+110 returns, 81 for HW and 61 otherwise.
                case "ALQ+250": return ModulateurLieu == "HW" ? 81 : 61;
                case "ALQ+285": return 99;
                case "ALR+004": return 31;
                case "ALR+073": return 37;
                case "ALR+201": return 31;
                case "ALR+044": return 15;
                case "ALR+074": return 19;
                case "ALR+085": return 15;
                case "ALR+097": return 36;
                case "ALR+145": return 31;
                case "ALR+151": return 20;
                case "ALR+220": return 19;
                case "ALR+236": return 30;
                case "ALR+263": return 20;
                // The ALT codes repeat the ALR numbers. 044 and 085 give 15, 074 and 220 give 19,
                // 097 gives 36, 145 gives 31, 151 and 263 give 20, and 236 gives 30.
                case "ALT+044": return 15;
                case "ALT+074": return 19;
                case "ALT+085": return 15;
                case "ALT+097": return 36;
                case "ALT+145": return 31;
                case "ALT+151": return 20;
                case "ALT+220": return 19;
                case "ALT+236": return 30;
                case "ALT+263": return 20;
                case "ANM+009": return 32;
                case "ANM+048": return 23;
                case "ANM+069": return 28;
                case "ANM+093": return 32;
                case "ANM+201": return 28;
                case "ANQ+012": return 53;
                case "ANQ+067": return 60;
                case "ANQ+095": return 64;
                case "ANQ+105": return 41;
                case "ANQ+111": return 41;
                case "ANQ+126": return 31;
                case "ANQ+134": return 30;
                case "ANQ+171": return 41;
                // ANQ+173 and ANQ+179 are the lowest ANQ values, 13 and 12, and neither tests a
                // modifier.
                case "ANQ+173": return 13;
                case "ANQ+179": return 12;
                case "ANQ+183": return 41;
                case "ANQ+217": return 30;
                case "ANQ+218": return 53;
                case "ANQ+234": return 30;
                case "ANQ+282": return 53;
                case "ANR+032": return 36;
                case "ANR+036": return 19;
                case "ANR+089": return 36;
                case "ANR+128": return 36;
                case "ANR+216": return 36;
                case "ANR+219": return 36;
                case "ANR+237": return 36;
                case "ANR+259": return 36;
                case "ANR+265": return 27;
                // A QM location raises the weighting, here from 20 to 28. Other modifiers, HW
                // included, keep the base value for this code.
                case "ANR+283": return ModulateurLieu == "QM" ? 28 : 20;
                case "APR+014": return 30;
                case "APR+036": return 30;
                case "APR+187": return 40;
                case "AZQ+131": return 49;
                case "AZQ+144": return 34;
                case "AZQ+164": return 57;
                case "AZR+199": return 30;
                case "BLQ+012": return 67;
                case "BLQ+018": return 78;
                case "BLQ+028": return 44;
                case "BLQ+037": return 44;
                case "BLQ+137": return 54;
                case "BLQ+155": return 44;
                case "BLQ+272": return 77;
                case "BLQ+273": return 64;
                case "BLR+077": return 22;
                case "BLR+131": return 31;
                case "BLR+156": return 27;
                case "BLR+257": return 31;
                case "CDQ+111": return 67;
                case "CDQ+136": return 67;
                case "CDQ+139": return 44;
                case "CDQ+147": return 64;
                case "CDQ+273": return 44;
                case "CDQ+279": return 64;
                case "CDR+018": return 27;
                case "CDR+063": return 27;
                case "CEQ+009": return 64;
                case "CEQ+151": return 67;
                case "CEQ+180": return 29;
                case "CEQ+219": return 44;
                case "CEQ+239": return 6;
                case "CEQ+275": return 9;
                case "CER+030": return 24;
                case "CER+223": return 12;
                case "DKQ+008": return 13;
                case "DKR+013": return 17;
                case "DKR+016": return 38;
                case "DKR+061": return 30;
                case "DKR+118": return 45;
                case "DKR+194": return 23;
                case "DKR+200": return 14;
                case "DKR+247": return 30;
                case "DKR+291": return 14;
                case "EQQ+206": return 30;
                case "EQR+175": return 30;
                case "EQR+275": return 24;
                case "FCJ+089": return 28;
                case "FCJ+164": return 23;
                case "GKQ+042": return 55;
                case "GKQ+053": return 61;
                case "GKQ+054": return 55;
                case "GKQ+063": return 61;
                case "GKQ+102": return 38;
                case "GKQ+136": return 55;
                case "GKQ+139": return 55;
                case "GKQ+162": return 38;
                case "GKQ+177": return 38;
                case "GKQ+186": return 61;
                case "GKQ+190": return 55;
                case "GKQ+197": return 38;
                case "GKQ+207": return 38;
                case "GKQ+248": return 61;
                case "GKQ+262": return 61;
                case "GKQ+273": return 38;
                case "GKQ+274": return 61;
                case "GKQ+282": return 55;
                case "GKR+091": return 44;
                case "GKR+096": return 27;
                case "GKR+156": return 27;
                case "GKR+181": return 44;
                case "GKR+200": return 20;
                case "GKR+213": return 20;
                case "GKR+255": return 44;
                case "GKR+256": return 27;
                case "GLJ+050": return 13;
                case "GLJ+199": return 16;
                case "GLJ+255": return 13;
                case "GLQ+043": return 13;
                case "GLQ+175": return 13;
                case "GLR+074": return 12;
                case "GLR+077": return 12;
                case "GLR+093": return 14;
                case "GLR+118": return 26;
                case "GLR+131": return 14;
                case "GLR+139": return 14;
                case "GLR+167": return 14;
                case "GLR+169": return 15;
                case "GLR+170": return 14;
                case "GLR+186": return 14;
                case "GLR+206": return 7;
                case "GLR+224": return 14;
                case "GLR+226": return 14;
                case "GLR+236": return 15;
                case "GLR+274": return 26;
                case "GLR+285": return 14;
                case "HQQ+106": return 21;
                case "HQQ+136": return 30;
                case "HQQ+257": return 23;
                case "HQR+062": return 23;
                case "HQR+293": return 23;
                case "HSM+297": return 8;
                case "HSQ+002": return 56;
                case "HSQ+010": return 54;
                case "HSQ+014": return 20;
                case "HSQ+043": return 34;
                case "HSQ+107": return 21;
                case "HSQ+145": return 32;
                case "HSQ+158": return 51;
                case "HSQ+197": return 29;
                case "HSQ+208": return 42;
                case "HSQ+222": return 29;
                case "HSQ+237": return 26;
                case "HSQ+289": return 15;
                case "HSR+114": return 26;
                case "HSR+122": return 20;
                case "HSR+155": return 35;
                case "HSR+284": return 26;
                case "HTQ+046": return 13;
                case "HTQ+058": return 18;
                case "HTQ+151": return 36;
                case "HTR+037": return 17;
                case "HTR+079": return 30;
                case "HTR+088": return 30;
                case "HTR+233": return 23;
                case "HTR+248": return 30;
                case "JRR+029": return 26;
                case "JRR+081": return 22;
                case "JRR+148": return 26;
                case "JRR+167": return 22;
                case "JRR+215": return 26;
                case "LBQ+079": return 7;
                case "LBQ+211": return 12;
                case "LBQ+257": return 30;
                case "LBR+138": return 22;
                case "LHQ+048": return 34;
                case "LHQ+063": return 23;
                case "LHQ+244": return 46;
                case "LHR+050": return 30;
                case "LHR+113": return 30;
                case "LHR+146": return 30;
                case "LHR+189": return 30;
                case "MKM+166": return 43;
                case "MKQ+001": return 36;
                case "MKQ+152": return 25;
                case "MKQ+272": return 48;
                case "MKR+003": return 49;
                case "MKR+023": return 30;
                case "MKR+074": return 20;
                case "MKR+126": return 30;
                case "MKR+226": return 20;
                case "MKR+248": return 30;
                case "MKR+287": return 30;
                case "NKQ+021": return 11;
                case "NKQ+069": return 13;
                case "NKQ+222": return 46;
                case "NKQ+284": return 34;
                case "NKQ+295": return 23;
                case "NKR+074": return 29;
                case "NKR+103": return 29;
                case "NKR+130": return 40;
                case "NKR+177": return 40;
                case "NKR+179": return 29;
                case "NKR+189": return 11;
                case "NKR+204": return 40;
                case "NKR+278": return 12;
                case "NKR+280": return 40;
                case "PBR+256": return 11;
                // Each of these PCM codes has its own QM increase. 064 goes from 26 to 34, while
                // 253 and 262 only go up by 1.
                case "PCM+064": return ModulateurLieu == "QM" ? 34 : 26;
                case "PCM+253": return ModulateurLieu == "QM" ? 18 : 17;
                case "PCM+262": return ModulateurLieu == "QM" ? 15 : 14;
                // The largest of the PCM increases, from 15 to 23 for QM.
                case "PCM+283": return ModulateurLieu == "QM" ? 23 : 15;
                case "PCQ+163": return 21;
                case "PCQ+179": return 21;
                case "PCR+025": return 20;
                case "PCR+088": return 30;
                case "PCR+125": return 10;
                case "PCR+143": return 21;
                case "PCR+285": return 24;
                case "PEB+196": return 11;
                case "PEE+041": return 12;
                case "PEE+175": return 14;
                case "PEM+025": return 14;
                // These acts count only with equipment letter "C". Any other letter, or no
                // equipment at all, gives 0, so CodesAppareillageModulateursExtDoc must run before
                // this when equipment comes from a code list.
                case "PEM+040": return Appareillage == "C" ? 28 : 0;
                case "PEM+049": return Appareillage == "C" ? 22 : 0;
                case "PEM+155": return Appareillage == "C" ? 28 : 0;
                // Unlike PEM+040, PEM+049 and PEM+155 just above, this and the remaining PEM codes
                // ignore Appareillage and return their value unconditionally.
                case "PEM+058": return 30;
                case "PEM+112": return 7;
                case "PEM+114": return 14;
                case "PEM+132": return 30;
                case "PEM+143": return 14;
                case "PEM+226": return 14;
                case "PEM+241": return 8;
                case "PEM+264": return 14;
                case "PEM+286": return 30;
                // An XH location adds 120 here, 23 becoming 143. The same +120 step recurs on the
                // other XH cases below, for example 28 to 148.
                case "PEQ+004": return ModulateurLieu == "XH" ? 143 : 23;
                case "PEQ+017": return 9;
                case "PEQ+038": return 6;
                case "PEQ+059": return 30;
                case "PEQ+086": return ModulateurLieu == "XH" ? 148 : 28;
                case "PEQ+185": return 23;
                case "PEQ+223": return ModulateurLieu == "XH" ? 148 : 28;
                case "PEQ+238": return 29;
                case "PEQ+266": return 21;
                case "PER+096": return 9;
                case "PER+103": return 9;
                case "PER+154": return 14;
                case "PER+223": return 30;
                case "PER+250": return 19;
                case "PER+253": return 9;
                case "PER+269": return 22;
                case "PZE+057": return 11;
                case "PZL+208": return 17;
                case "PZL+212": return 7;
                // The QM-dependent Q and Z codes use two pairs. 29 rises to 55 here and for
                // QCE+268, QDE+094 and ZDE+297, while QBE+119, QCE+001, QDE+038 and ZBE+110 go
                // from 24 to 46.
                case "QAE+213": return ModulateurLieu == "QM" ? 55 : 29;
                case "QAQ+067": return 39;
                case "QAQ+093": return 16;
                case "QAQ+198": return 23;
                case "QAR+001": return 18;
                // QAR+018 returns 5, the smallest non-zero fixed value in the switch.
                case "QAR+018": return 5;
                case "QAR+274": return 14;
                case "QBE+119": return ModulateurLieu == "QM" ? 46 : 24;
                case "QCE+001": return ModulateurLieu == "QM" ? 46 : 24;
                case "QCE+268": return ModulateurLieu == "QM" ? 55 : 29;
                case "QDE+038": return ModulateurLieu == "QM" ? 46 : 24;
                case "QDE+094": return ModulateurLieu == "QM" ? 55 : 29;
                case "QZL+088": return 16;
                case "QZQ+104": return 16;
                case "QZQ+186": return 39;
                case "QZQ+255": return 23;
                case "QZR+170": return 20;
                case "QZR+245": return 20;
                case "QZR+281": return 15;
                // A ZAM code without equipment "C" contributes nothing. 0 here is a real result,
                // not an unknown-code marker.
                case "ZAM+030": return Appareillage == "C" ? 71 : 0;
                case "ZAM+043": return Appareillage == "C" ? 77 : 0;
                case "ZAM+045": return Appareillage == "C" ? 11 : 0;
                case "ZAM+064": return Appareillage == "C" ? 14 : 0;
                case "ZAM+071": return Appareillage == "C" ? 71 : 0;
                case "ZAM+078": return Appareillage == "C" ? 71 : 0;
                case "ZAM+081": return Appareillage == "C" ? 13 : 0;
                case "ZAM+108": return Appareillage == "C" ? 15 : 0;
                case "ZAM+129": return Appareillage == "C" ? 71 : 0;
                case "ZAM+132": return Appareillage == "C" ? 14 : 0;
                case "ZAM+146": return Appareillage == "C" ? 74 : 0;
                // With equipment C this gives 109, the highest ZAM value. ZBM+055 uses the same
                // 109.
                case "ZAM+152": return Appareillage == "C" ? 109 : 0;
                case "ZAM+153": return Appareillage == "C" ? 74 : 0;
                case "ZAM+209": return Appareillage == "C" ? 14 : 0;
                case "ZAM+221": return Appareillage == "C" ? 94 : 0;
                case "ZAM+227": return Appareillage == "C" ? 89 : 0;
                case "ZAM+230": return Appareillage == "C" ? 77 : 0;
                case "ZAM+240": return Appareillage == "C" ? 14 : 0;
                case "ZAM+256": return Appareillage == "C" ? 86 : 0;
                case "ZAM+279": return Appareillage == "C" ? 83 : 0;
                case "ZAM+290": return Appareillage == "C" ? 18 : 0;
                case "ZBE+110": return ModulateurLieu == "QM" ? 46 : 24;
                case "ZBM+009": return Appareillage == "C" ? 34 : 0;
                case "ZBM+011": return Appareillage == "C" ? 36 : 0;
                case "ZBM+045": return Appareillage == "C" ? 86 : 0;
                case "ZBM+055": return Appareillage == "C" ? 109 : 0;
                case "ZBM+068": return Appareillage == "C" ? 28 : 0;
                case "ZBM+096": return Appareillage == "C" ? 34 : 0;
                case "ZBM+099": return Appareillage == "C" ? 14 : 0;
                case "ZBM+129": return Appareillage == "C" ? 34 : 0;
                // ZBM+131 and ZBM+209 are flat values among equipment-dependent neighbours, so
                // they count even without equipment.
                case "ZBM+131": return 20;
                case "ZBM+146": return Appareillage == "C" ? 28 : 0;
                case "ZBM+153": return Appareillage == "C" ? 34 : 0;
                case "ZBM+166": return Appareillage == "C" ? 31 : 0;
                case "ZBM+181": return Appareillage == "C" ? 34 : 0;
                case "ZBM+183": return Appareillage == "C" ? 31 : 0;
                case "ZBM+209": return 16;
                case "ZBM+212": return Appareillage == "C" ? 17 : 0;
                case "ZBM+249": return Appareillage == "C" ? 14 : 0;
                case "ZBM+293": return Appareillage == "C" ? 38 : 0;
                // ZCM+158 has no equipment test and returns 28 for every act with this code.
                case "ZCM+158": return 28;
                case "ZDE+297": return ModulateurLieu == "QM" ? 55 : 29;
                case "ZDK+032": return 18;
                // Inside the ZDM group the equipment test is not universal. 003, 013, 022, 075,
                // 099, 108, 139, 232 and 288 return fixed values, so they count even when
                // Appareillage is empty or null.
                case "ZDM+003": return 35;
                case "ZDM+005": return Appareillage == "C" ? 15 : 0;
                case "ZDM+011": return Appareillage == "C" ? 14 : 0;
                case "ZDM+013": return 35;
                case "ZDM+020": return Appareillage == "C" ? 14 : 0;
                case "ZDM+022": return 40;
                case "ZDM+023": return Appareillage == "C" ? 13 : 0;
                case "ZDM+033": return Appareillage == "C" ? 74 : 0;
                case "ZDM+035": return Appareillage == "C" ? 14 : 0;
                case "ZDM+046": return Appareillage == "C" ? 14 : 0;
                case "ZDM+049": return Appareillage == "C" ? 18 : 0;
                case "ZDM+062": return Appareillage == "C" ? 15 : 0;
                case "ZDM+063": return Appareillage == "C" ? 13 : 0;
                case "ZDM+066": return Appareillage == "C" ? 17 : 0;
                case "ZDM+068": return Appareillage == "C" ? 13 : 0;
                case "ZDM+073": return Appareillage == "C" ? 13 : 0;
                case "ZDM+074": return Appareillage == "C" ? 14 : 0;
                case "ZDM+075": return 28;
                case "ZDM+078": return Appareillage == "C" ? 13 : 0;
                case "ZDM+079": return Appareillage == "C" ? 15 : 0;
                case "ZDM+087": return Appareillage == "C" ? 17 : 0;
                case "ZDM+096": return Appareillage == "C" ? 14 : 0;
                case "ZDM+099": return 14;
                case "ZDM+108": return 28;
                case "ZDM+117": return Appareillage == "C" ? 13 : 0;
                case "ZDM+119": return Appareillage == "C" ? 15 : 0;
                case "ZDM+128": return Appareillage == "C" ? 42 : 0;
                case "ZDM+131": return Appareillage == "C" ? 17 : 0;
                case "ZDM+134": return Appareillage == "C" ? 11 : 0;
                case "ZDM+137": return Appareillage == "C" ? 11 : 0;
                case "ZDM+139": return 12;
                case "ZDM+144": return Appareillage == "C" ? 14 : 0;
                case "ZDM+164": return Appareillage == "C" ? 14 : 0;
                case "ZDM+165": return Appareillage == "C" ? 11 : 0;
                case "ZDM+166": return Appareillage == "C" ? 11 : 0;
                case "ZDM+178": return Appareillage == "C" ? 14 : 0;
                case "ZDM+179": return Appareillage == "C" ? 86 : 0;
                case "ZDM+202": return Appareillage == "C" ? 14 : 0;
                case "ZDM+215": return Appareillage == "C" ? 15 : 0;
                case "ZDM+225": return Appareillage == "C" ? 17 : 0;
                case "ZDM+228": return Appareillage == "C" ? 17 : 0;
                case "ZDM+230": return Appareillage == "C" ? 17 : 0;
                case "ZDM+231": return Appareillage == "C" ? 17 : 0;
                case "ZDM+232": return 18;
                case "ZDM+233": return Appareillage == "C" ? 17 : 0;
                case "ZDM+278": return Appareillage == "C" ? 15 : 0;
                case "ZDM+281": return Appareillage == "C" ? 14 : 0;
                case "ZDM+283": return Appareillage == "C" ? 17 : 0;
                case "ZDM+286": return Appareillage == "C" ? 14 : 0;
                case "ZDM+288": return 26;
                case "ZDM+290": return Appareillage == "C" ? 13 : 0;
                case "ZDQ+016": return 23;
                case "ZDQ+041": return 13;
                case "ZDQ+159": return 23;
                case "ZDQ+262": return 28;
                case "ZDR+067": return 14;
                case "ZEK+221": return 14;
                // In the ZEM group, 008, 013, 040, 047, 089, 128, 129, 133, 168 and 258 also skip
                // the equipment test. The others need C or return 0.
                case "ZEM+008": return 26;
                case "ZEM+012": return Appareillage == "C" ? 14 : 0;
                case "ZEM+013": return 26;
                case "ZEM+040": return 12;
                case "ZEM+047": return 31;
                case "ZEM+059": return Appareillage == "C" ? 74 : 0;
                case "ZEM+079": return Appareillage == "C" ? 15 : 0;
                case "ZEM+089": return 29;
                case "ZEM+098": return Appareillage == "C" ? 14 : 0;
                case "ZEM+111": return Appareillage == "C" ? 86 : 0;
                case "ZEM+116": return Appareillage == "C" ? 13 : 0;
                case "ZEM+128": return 14;
                case "ZEM+129": return 29;
                case "ZEM+133": return 26;
                case "ZEM+143": return Appareillage == "C" ? 14 : 0;
                case "ZEM+150": return Appareillage == "C" ? 11 : 0;
                case "ZEM+158": return Appareillage == "C" ? 13 : 0;
                case "ZEM+168": return 18;
                case "ZEM+173": return Appareillage == "C" ? 11 : 0;
                case "ZEM+188": return Appareillage == "C" ? 14 : 0;
                case "ZEM+211": return Appareillage == "C" ? 17 : 0;
                case "ZEM+217": return Appareillage == "C" ? 14 : 0;
                case "ZEM+218": return Appareillage == "C" ? 21 : 0;
                case "ZEM+241": return Appareillage == "C" ? 14 : 0;
                case "ZEM+258": return 26;
                case "ZEM+269": return Appareillage == "C" ? 14 : 0;
                case "ZEM+287": return Appareillage == "C" ? 14 : 0;
                case "ZEQ+046": return 21;
                case "ZEQ+055": return 25;
                case "ZEQ+120": return 9;
                case "ZEQ+198": return 21;
                case "ZEQ+203": return 9;
                case "ZFQ+112": return 25;
                case "ZFQ+129": return 177;
                case "ZFR+111": return 30;
                case "ZFR+213": return 41;
                case "ZFT+114": return 11;
                case "ZGM+105": return 28;
                case "ZGM+247": return 46;
                // XH again adds 120 to the base value, here 70 becoming 190 and 26 becoming 146.
                case "ZGQ+015": return ModulateurLieu == "XH" ? 190 : 70;
                case "ZGQ+046": return ModulateurLieu == "XH" ? 146 : 26;
                // On ZGQ and ZGR codes, HW adds 20 instead: 68 becomes 88 and 90 becomes 110.
                case "ZGQ+099": return ModulateurLieu == "HW" ? 88 : 68;
                case "ZGQ+137": return 38;
                case "ZGQ+185": return 25;
                case "ZGQ+217": return 30;
                case "ZGQ+248": return ModulateurLieu == "HW" ? 110 : 90;
                // ZGQ+249, ZGQ+279 and ZGQ+286 keep the +120 XH step: 34 to 154, 49 to 169 and 47
                // to 167.
                case "ZGQ+249": return ModulateurLieu == "XH" ? 154 : 34;
                case "ZGQ+279": return ModulateurLieu == "XH" ? 169 : 49;
                case "ZGQ+286": return ModulateurLieu == "XH" ? 167 : 47;
                case "ZGQ+287": return 50;
                case "ZGR+043": return 31;
                // Only HW raises this case, from 31 to 51. LJ, which the checks after the switch
                // treat like HW, gets 31 here.
                case "ZGR+044": return ModulateurLieu == "HW" ? 51 : 31;
                case "ZGR+054": return 17;
                case "ZGR+068": return 30;
                case "ZGT+017": return 13;
                case "ZGT+031": return 23;
                case "ZGT+044": return 13;
                case "ZGT+069": return 34;
                case "ZGT+094": return 23;
                case "ZGT+100": return 34;
                case "ZGT+136": return 23;
                case "ZGT+145": return 10;
                case "ZGT+162": return 34;
                // XH turns 11 into 131, the same +120 step.
                case "ZGT+251": return ModulateurLieu == "XH" ? 131 : 11;
                case "ZGT+259": return 25;
                case "ZGT+295": return 15;
                case "ZZB+066": return 24;
                case "ZZC+028": return 105;
                case "ZZC+207": return 16;
                case "ZZC+221": return 12;
                case "ZZC+255": return 92;
                case "ZZE+026": return 120;
                case "ZZG+250": return 6;
                case "ZZM+013": return 18;
                case "ZZM+051": return 14;
                case "ZZM+058": return 24;
                case "ZZM+066": return 32;
                case "ZZM+080": return 18;
                case "ZZM+092": return 23;
                case "ZZM+096": return 14;
                case "ZZM+117": return 14;
                case "ZZM+133": return 34;
                case "ZZM+140": return 14;
                case "ZZM+142": return 34;
                case "ZZM+143": return 45;
                case "ZZM+159": return 48;
                case "ZZM+161": return 48;
                case "ZZM+175": return 14;
                case "ZZM+193": return 14;
                case "ZZM+216": return 12;
                case "ZZM+264": return 9;
                case "ZZM+291": return 14;
                case "ZZQ+027": return 82;
                case "ZZQ+032": return 11;
                case "ZZQ+042": return 20;
                case "ZZQ+044": return 13;
                case "ZZQ+062": return 20;
                case "ZZQ+085": return 165;
                case "ZZQ+090": return 34;
                // The ZZQ XH cases follow the same step: 29 to 149 here, 32 to 152 for ZZQ+140 and
                // 64 to 184 for ZZQ+186.
                case "ZZQ+106": return ModulateurLieu == "XH" ? 149 : 29;
                case "ZZQ+112": return 85;
                case "ZZQ+140": return ModulateurLieu == "XH" ? 152 : 32;
                case "ZZQ+184": return 63;
                case "ZZQ+186": return ModulateurLieu == "XH" ? 184 : 64;
                case "ZZQ+192": return 84;
                case "ZZQ+200": return 64;
                case "ZZQ+242": return 10;
                case "ZZQ+243": return 66;
                case "ZZQ+261": return 106;
                case "ZZQ+286": return 51;
                // At 240 this is the largest value any switch case returns, above even the
                // XH-raised ones such as 190 for ZGQ+015.
                case "ZZQ+291": return 240;
                case "ZZR+018": return 13;
                case "ZZR+020": return 25;
                case "ZZR+026": return 10;
                case "ZZR+038": return 27;
                case "ZZR+053": return 23;
                case "ZZR+063": return 11;
                case "ZZR+079": return 13;
                case "ZZR+145": return 27;
                case "ZZR+227": return 31;
                case "ZZR+238": return 25;
                case "ZZR+287": return 10;
                // Last case. ZZR codes not listed here, such as ZZR+028, are handled after the
                // switch.
                case "ZZR+293": return 20;

                // An unmatched code leaves the switch without returning, so the code checks below
                // are tried next.
                default:
                    break;
            }
            // For these codes HW and LJ share one raised value. It is tested first, so a nested XH
            // or QM branch is reached only when the location is neither HW nor LJ. For example,
            // ALR+298 gives 42 for HW or LJ, 30 for QM and 22 otherwise.
            if (Code == "ALR+146")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // Each check below compares Code and returns, so their order matters only if a code
            // repeats. A null ModulateurLieu makes every == test false and yields the final, base
            // value. ALR+245 gives 51 for HW or LJ and 31 otherwise.
            if (Code == "ALR+245")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 51 : 31;
            if (Code == "ALR+298")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 42 : ModulateurLieu == "QM" ? 30 : 22;
            // ANR+094 and ANR+153 share one rule, 19 for HW or LJ and 14 otherwise. ALR+146,
            // DKR+181, PCR+272, PER+285 and the four ZFR codes further down use the same rule.
            if (Code == "ANR+094")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            if (Code == "ANR+153")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // ANR+270 and ANR+200 both give 45 for HW or LJ and 25 otherwise, the same pair as
            // DKR+254 and PER+112.
            if (Code == "ANR+270")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 45 : 25;
            if (Code == "ANR+200")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 45 : 25;
            // This one has three levels: HW or LJ gives 56, XH gives 156 and every other location
            // gives 36.
            if (Code == "BLR+107")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 56 : ModulateurLieu == "XH" ? 156 : 36;
            // Three levels again: 70 for HW or LJ, 170 for XH and 50 for any other location, a +20
            // and a +120 step over the base.
            if (Code == "BLR+152")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 70 : ModulateurLieu == "XH" ? 170 : 50;
            if (Code == "DKR+181")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // DKR+182, PER+056 and PER+118 use a smaller step, 15 rising to 20.
            if (Code == "DKR+182")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 20 : 15;
            if (Code == "DKR+195")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 32 : 12;
            if (Code == "DKR+254")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 45 : 25;
            // HW or LJ gives 31. QM alone gives 12, one more than the 11 every other location
            // gets.
            if (Code == "NKR+006")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 31 : ModulateurLieu == "QM" ? 12 : 11;
            // NKR+012 and NKR+174 give 31 for HW or LJ and 11 otherwise. Unlike NKR+006, they have
            // no QM case.
            if (Code == "NKR+012")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 31 : 11;
            // Both inner branches return 10, so only HW or LJ changes the result, to 15.
            if (Code == "NKR+059")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 15 : ModulateurLieu == "QM" ? 10 : 10;
            if (Code == "NKR+085")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 15 : ModulateurLieu == "QM" ? 10 : 10;
            // QM and the fallback both return 12, so the result is 32 for HW or LJ and 12 for
            // anything else.
            if (Code == "NKR+117")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 32 : ModulateurLieu == "QM" ? 12 : 12;
            if (Code == "NKR+174")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 31 : 11;
            // Same effective result as NKR+059 and NKR+085: 15 for HW or LJ, 10 otherwise.
            if (Code == "NKR+260")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 15 : 10;
            // PCR+004 jumps 20, from 15 to 35, for HW or LJ.
            if (Code == "PCR+004")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 35 : 15;
            if (Code == "PCR+272")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // HW or LJ gives 29, XH gives 129 and anything else, empty included, gives 9.
            if (Code == "PEQ+064")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 29 : ModulateurLieu == "XH" ? 129 : 9;
            // Same 9 to 29 step as PEQ+064 but without the XH branch, so XH gets 9 here.
            if (Code == "PER+043")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 29 : 9;
            if (Code == "PER+056")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 20 : 15;
            if (Code == "PER+112")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 45 : 25;
            // PER+113 and PER+132, like DKR+195, go from 12 to 32 for HW or LJ.
            if (Code == "PER+113")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 32 : 12;
            if (Code == "PER+118")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 20 : 15;
            if (Code == "PER+132")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 32 : 12;
            // PER+163 goes from 17 to 37, PER+207 from 13 to 18 and PER+233 from 10 to 15, each
            // raised by HW or LJ only.
            if (Code == "PER+163")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 37 : 17;
            if (Code == "PER+207")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 18 : 13;
            if (Code == "PER+233")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 15 : 10;
            if (Code == "PER+285")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // A 5-point step, from 20 to 25. ZGR+255 uses the same step, starting from 30.
            if (Code == "ZFM+242")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 25 : 20;
            // ZFM+298 and ZFR+002 have the three-level shape: 51 or 43 for HW or LJ, 151 or 143
            // for XH, and 31 or 23 otherwise.
            if (Code == "ZFM+298")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 51 : ModulateurLieu == "XH" ? 151 : 31;
            if (Code == "ZFR+002")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 43 : ModulateurLieu == "XH" ? 143 : 23;
            if (Code == "ZFR+014")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            if (Code == "ZFR+073")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            if (Code == "ZFR+137")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            if (Code == "ZFR+175")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 19 : 14;
            // Unlike the checks above, only HW raises these two codes, so LJ gets the base value.
            // ZGQ+180 gives 73 for HW, 173 for XH and 53 otherwise.
            if (Code == "ZGQ+180")
                return ModulateurLieu == "HW" ? 73 : ModulateurLieu == "XH" ? 173 : 53;
            // For ZGQ+294, HW gives 50 and XH gives 150, while LJ or any other location gives 30.
            if (Code == "ZGQ+294")
                return ModulateurLieu == "HW" ? 50 : ModulateurLieu == "XH" ? 150 : 30;
            if (Code == "ZGR+255")
                return ModulateurLieu == "HW" || ModulateurLieu == "LJ" ? 35 : 30;
            // Here LJ alone gives 19, and HW falls to the base value of 14. QM gives 15.
            if (Code == "ZZR+028")
                return ModulateurLieu == "LJ" ? 19 : ModulateurLieu == "QM" ? 15 : 14;

            // Reached for any code not listed, including an empty or null Code, which a switch on
            // string sends to default without throwing.
            return 0;
        }
    }
}
