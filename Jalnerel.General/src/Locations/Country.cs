/*
 * Holds a fixed table of countries, each with a display name, a three-letter code and a two-letter
 * code, built once by the static constructor of Countries into a private list. Callers read it
 * through List, which exposes that same list in insertion order, or through Dictionary, which
 * builds a fresh lookup keyed by the three-letter code on every access. No member of Countries
 * changes the list after the static constructor finishes, so the table is fixed for the life of
 * the process.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalnerel.General.Locations {
	/// <summary>
	/// A value type, so copies are independent and default(Country) has all three properties null;
	/// the private setters mean only the constructor sets them.
	/// </summary>
	public struct Country {
		/// <summary>
		/// Display name; it may contain accented letters and non-breaking spaces, so text
		/// comparisons against it need care.
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Three-letter code and the key used by Countries.Dictionary, which requires it to be
		/// distinct across the whole table.
		/// </summary>
		public string Code { get; private set; }
		/// <summary>
		/// Two-letter code; it is not always a prefix of Code (Cayman Islands is CYM and KY), so it
		/// cannot be derived from Code and must be stored.
		/// </summary>
		public string Code2 { get; private set; }
		/// <summary>
		/// The : this() call zero-initialises the struct first, which lets the constructor assign
		/// the auto-properties through their setters under the C# definite-assignment rules for
		/// structs.
		/// </summary>
		public Country(string name, string code, string code2) : this() {
			Name = name;
			Code = code;
			Code2 = code2;
		}
	}

	/// <summary>
	/// Static holder of the table; the runtime runs the static constructor once, before the first
	/// access to List or Dictionary, and that type initialisation is thread-safe.
	/// </summary>
	public static class Countries {
		/// <summary>
		/// Backing list filled only by the static constructor; List hands out this same instance,
		/// typed as read-only.
		/// </summary>
		static List<Country> list;
		/// <summary>
		/// Adds every entry in one pass; the order of these calls is the order List returns, so
		/// moving lines changes what callers iterate.
		/// </summary>
		static Countries() {
			// Built in a local and published to the field only after the last entry is added.
			List<Country> tmp = new List<Country>();
			// Arguments are name, three-letter code, two-letter code, in that order; swapping the
			// two codes would make Dictionary key on the two-letter value without any error.
			tmp.Add(new Country("Afghanistan", "AFG", "AF"));
			tmp.Add(new Country("Aland Islands", "ALA", "AX"));
			tmp.Add(new Country("Albania", "ALB", "AL"));
			tmp.Add(new Country("Algeria", "DZA", "DZ"));
			tmp.Add(new Country("American Samoa", "ASM", "AS"));
			tmp.Add(new Country("Andorra", "AND", "AD"));
			tmp.Add(new Country("Angola", "AGO", "AO"));
			tmp.Add(new Country("Anguilla", "AIA", "AI"));
			// Entries include territories and regions as well as sovereign states, so the table
			// covers coded places rather than countries alone.
			tmp.Add(new Country("Antarctica", "ATA", "AQ"));
			tmp.Add(new Country("Antigua and Barbuda", "ATG", "AG"));
			tmp.Add(new Country("Argentina", "ARG", "AR"));
			tmp.Add(new Country("Armenia", "ARM", "AM"));
			tmp.Add(new Country("Aruba", "ABW", "AW"));
			tmp.Add(new Country("Australia", "AUS", "AU"));
			tmp.Add(new Country("Austria", "AUT", "AT"));
			tmp.Add(new Country("Azerbaijan", "AZE", "AZ"));
			tmp.Add(new Country("Bahamas", "BHS", "BS"));
			tmp.Add(new Country("Bahrain", "BHR", "BH"));
			tmp.Add(new Country("Bangladesh", "BGD", "BD"));
			tmp.Add(new Country("Barbados", "BRB", "BB"));
			tmp.Add(new Country("Belarus", "BLR", "BY"));
			tmp.Add(new Country("Belgium", "BEL", "BE"));
			tmp.Add(new Country("Belize", "BLZ", "BZ"));
			tmp.Add(new Country("Benin", "BEN", "BJ"));
			tmp.Add(new Country("Bermuda", "BMU", "BM"));
			tmp.Add(new Country("Bhutan", "BTN", "BT"));
			tmp.Add(new Country("Bolivia", "BOL", "BO"));
			tmp.Add(new Country("Bosnia and Herzegovina", "BIH", "BA"));
			tmp.Add(new Country("Botswana", "BWA", "BW"));
			tmp.Add(new Country("Bouvet Island", "BVT", "BV"));
			tmp.Add(new Country("Brazil", "BRA", "BR"));
			tmp.Add(new Country("British Virgin Islands", "VGB", "VG"));
			tmp.Add(new Country("British Indian Ocean Territory", "IOT", "IO"));
			tmp.Add(new Country("Brunei Darussalam", "BRN", "BN"));
			tmp.Add(new Country("Bulgaria", "BGR", "BG"));
			tmp.Add(new Country("Burkina Faso", "BFA", "BF"));
			tmp.Add(new Country("Burundi", "BDI", "BI"));
			tmp.Add(new Country("Cambodia", "KHM", "KH"));
			tmp.Add(new Country("Cameroon", "CMR", "CM"));
			tmp.Add(new Country("Canada", "CAN", "CA"));
			tmp.Add(new Country("Cape Verde", "CPV", "CV"));
			tmp.Add(new Country("Cayman Islands", "CYM", "KY"));
			tmp.Add(new Country("Central African Republic", "CAF", "CF"));
			tmp.Add(new Country("Chad", "TCD", "TD"));
			tmp.Add(new Country("Chile", "CHL", "CL"));
			tmp.Add(new Country("China", "CHN", "CN"));
			// Hong Kong and Macao are placed right after China rather than alphabetically, so List
			// order is not a strict alphabetical sort by Name.
			tmp.Add(new Country("Hong Kong, Special Administrative Region of China", "HKG", "HK"));
			tmp.Add(new Country("Macao, Special Administrative Region of China", "MAC", "MO"));
			tmp.Add(new Country("Christmas Island", "CXR", "CX"));
			tmp.Add(new Country("Cocos (Keeling) Islands", "CCK", "CC"));
			tmp.Add(new Country("Colombia", "COL", "CO"));
			tmp.Add(new Country("Comoros", "COM", "KM"));
			tmp.Add(new Country("Congo\u00A0(Brazzaville)", "COG", "CG"));
			tmp.Add(new Country("Congo, Democratic Republic of the", "COD", "CD"));
			tmp.Add(new Country("Cook Islands", "COK", "CK"));
			tmp.Add(new Country("Costa Rica", "CRI", "CR"));
			// The accented letters here and in Réunion and Saint-Barthélemy depend on the source
			// file being saved and compiled in an encoding that keeps them.
			tmp.Add(new Country("Côte d'Ivoire", "CIV", "CI"));
			tmp.Add(new Country("Croatia", "HRV", "HR"));
			tmp.Add(new Country("Cuba", "CUB", "CU"));
			tmp.Add(new Country("Cyprus", "CYP", "CY"));
			tmp.Add(new Country("Czech Republic", "CZE", "CZ"));
			tmp.Add(new Country("Denmark", "DNK", "DK"));
			tmp.Add(new Country("Djibouti", "DJI", "DJ"));
			tmp.Add(new Country("Dominica", "DMA", "DM"));
			tmp.Add(new Country("Dominican Republic", "DOM", "DO"));
			tmp.Add(new Country("Ecuador", "ECU", "EC"));
			tmp.Add(new Country("Egypt", "EGY", "EG"));
			tmp.Add(new Country("El Salvador", "SLV", "SV"));
			tmp.Add(new Country("Equatorial Guinea", "GNQ", "GQ"));
			tmp.Add(new Country("Eritrea", "ERI", "ER"));
			tmp.Add(new Country("Estonia", "EST", "EE"));
			tmp.Add(new Country("Ethiopia", "ETH", "ET"));
			tmp.Add(new Country("Falkland Islands (Malvinas)", "FLK", "FK"));
			tmp.Add(new Country("Faroe Islands", "FRO", "FO"));
			tmp.Add(new Country("Fiji", "FJI", "FJ"));
			tmp.Add(new Country("Finland", "FIN", "FI"));
			tmp.Add(new Country("France", "FRA", "FR"));
			tmp.Add(new Country("French Guiana", "GUF", "GF"));
			tmp.Add(new Country("French Polynesia", "PYF", "PF"));
			tmp.Add(new Country("French Southern Territories", "ATF", "TF"));
			tmp.Add(new Country("Gabon", "GAB", "GA"));
			tmp.Add(new Country("Gambia", "GMB", "GM"));
			tmp.Add(new Country("Georgia", "GEO", "GE"));
			tmp.Add(new Country("Germany", "DEU", "DE"));
			tmp.Add(new Country("Ghana", "GHA", "GH"));
			tmp.Add(new Country("Gibraltar", "GIB", "GI"));
			tmp.Add(new Country("Greece", "GRC", "GR"));
			tmp.Add(new Country("Greenland", "GRL", "GL"));
			tmp.Add(new Country("Grenada", "GRD", "GD"));
			tmp.Add(new Country("Guadeloupe", "GLP", "GP"));
			tmp.Add(new Country("Guam", "GUM", "GU"));
			tmp.Add(new Country("Guatemala", "GTM", "GT"));
			tmp.Add(new Country("Guernsey", "GGY", "GG"));
			tmp.Add(new Country("Guinea", "GIN", "GN"));
			tmp.Add(new Country("Guinea-Bissau", "GNB", "GW"));
			tmp.Add(new Country("Guyana", "GUY", "GY"));
			tmp.Add(new Country("Haiti", "HTI", "HT"));
			tmp.Add(new Country("Heard Island and Mcdonald Islands", "HMD", "HM"));
			// Another non-breaking space before the parenthesis, as in the Congo, Syrian and
			// Venezuela entries.
			tmp.Add(new Country("Holy See\u00A0(Vatican City State)", "VAT", "VA"));
			tmp.Add(new Country("Honduras", "HND", "HN"));
			tmp.Add(new Country("Hungary", "HUN", "HU"));
			tmp.Add(new Country("Iceland", "ISL", "IS"));
			tmp.Add(new Country("India", "IND", "IN"));
			tmp.Add(new Country("Indonesia", "IDN", "ID"));
			tmp.Add(new Country("Iran, Islamic Republic of", "IRN", "IR"));
			tmp.Add(new Country("Iraq", "IRQ", "IQ"));
			tmp.Add(new Country("Ireland", "IRL", "IE"));
			tmp.Add(new Country("Isle of Man", "IMN", "IM"));
			tmp.Add(new Country("Israel", "ISR", "IL"));
			tmp.Add(new Country("Italy", "ITA", "IT"));
			tmp.Add(new Country("Jamaica", "JAM", "JM"));
			tmp.Add(new Country("Japan", "JPN", "JP"));
			tmp.Add(new Country("Jersey", "JEY", "JE"));
			tmp.Add(new Country("Jordan", "JOR", "JO"));
			tmp.Add(new Country("Kazakhstan", "KAZ", "KZ"));
			tmp.Add(new Country("Kenya", "KEN", "KE"));
			tmp.Add(new Country("Kiribati", "KIR", "KI"));
			// Names mix styles, such as inverted forms like this one and short forms like Lao PDR,
			// so sorting or searching by Name gives uneven results.
			tmp.Add(new Country("Korea, Democratic People's Republic of", "PRK", "KP"));
			tmp.Add(new Country("Korea, Republic of", "KOR", "KR"));
			tmp.Add(new Country("Kuwait", "KWT", "KW"));
			tmp.Add(new Country("Kyrgyzstan", "KGZ", "KG"));
			tmp.Add(new Country("Lao PDR", "LAO", "LA"));
			tmp.Add(new Country("Latvia", "LVA", "LV"));
			tmp.Add(new Country("Lebanon", "LBN", "LB"));
			tmp.Add(new Country("Lesotho", "LSO", "LS"));
			tmp.Add(new Country("Liberia", "LBR", "LR"));
			tmp.Add(new Country("Libya", "LBY", "LY"));
			tmp.Add(new Country("Liechtenstein", "LIE", "LI"));
			tmp.Add(new Country("Lithuania", "LTU", "LT"));
			tmp.Add(new Country("Luxembourg", "LUX", "LU"));
			tmp.Add(new Country("Macedonia, Republic of", "MKD", "MK"));
			tmp.Add(new Country("Madagascar", "MDG", "MG"));
			tmp.Add(new Country("Malawi", "MWI", "MW"));
			tmp.Add(new Country("Malaysia", "MYS", "MY"));
			tmp.Add(new Country("Maldives", "MDV", "MV"));
			tmp.Add(new Country("Mali", "MLI", "ML"));
			tmp.Add(new Country("Malta", "MLT", "MT"));
			tmp.Add(new Country("Marshall Islands", "MHL", "MH"));
			tmp.Add(new Country("Martinique", "MTQ", "MQ"));
			tmp.Add(new Country("Mauritania", "MRT", "MR"));
			tmp.Add(new Country("Mauritius", "MUS", "MU"));
			tmp.Add(new Country("Mayotte", "MYT", "YT"));
			tmp.Add(new Country("Mexico", "MEX", "MX"));
			tmp.Add(new Country("Micronesia, Federated States of", "FSM", "FM"));
			tmp.Add(new Country("Moldova", "MDA", "MD"));
			tmp.Add(new Country("Monaco", "MCO", "MC"));
			tmp.Add(new Country("Mongolia", "MNG", "MN"));
			tmp.Add(new Country("Montenegro", "MNE", "ME"));
			tmp.Add(new Country("Montserrat", "MSR", "MS"));
			tmp.Add(new Country("Morocco", "MAR", "MA"));
			tmp.Add(new Country("Mozambique", "MOZ", "MZ"));
			tmp.Add(new Country("Myanmar", "MMR", "MM"));
			tmp.Add(new Country("Namibia", "NAM", "NA"));
			tmp.Add(new Country("Nauru", "NRU", "NR"));
			tmp.Add(new Country("Nepal", "NPL", "NP"));
			tmp.Add(new Country("Netherlands", "NLD", "NL"));
			tmp.Add(new Country("Netherlands Antilles", "ANT", "AN"));
			tmp.Add(new Country("New Caledonia", "NCL", "NC"));
			tmp.Add(new Country("New Zealand", "NZL", "NZ"));
			tmp.Add(new Country("Nicaragua", "NIC", "NI"));
			tmp.Add(new Country("Niger", "NER", "NE"));
			tmp.Add(new Country("Nigeria", "NGA", "NG"));
			tmp.Add(new Country("Niue", "NIU", "NU"));
			tmp.Add(new Country("Norfolk Island", "NFK", "NF"));
			tmp.Add(new Country("Northern Mariana Islands", "MNP", "MP"));
			tmp.Add(new Country("Norway", "NOR", "NO"));
			tmp.Add(new Country("Oman", "OMN", "OM"));
			tmp.Add(new Country("Pakistan", "PAK", "PK"));
			tmp.Add(new Country("Palau", "PLW", "PW"));
			tmp.Add(new Country("Palestinian Territory, Occupied", "PSE", "PS"));
			tmp.Add(new Country("Panama", "PAN", "PA"));
			tmp.Add(new Country("Papua New Guinea", "PNG", "PG"));
			tmp.Add(new Country("Paraguay", "PRY", "PY"));
			tmp.Add(new Country("Peru", "PER", "PE"));
			tmp.Add(new Country("Philippines", "PHL", "PH"));
			tmp.Add(new Country("Pitcairn", "PCN", "PN"));
			tmp.Add(new Country("Poland", "POL", "PL"));
			tmp.Add(new Country("Portugal", "PRT", "PT"));
			tmp.Add(new Country("Puerto Rico", "PRI", "PR"));
			tmp.Add(new Country("Qatar", "QAT", "QA"));
			tmp.Add(new Country("Réunion", "REU", "RE"));
			tmp.Add(new Country("Romania", "ROU", "RO"));
			tmp.Add(new Country("Russian Federation", "RUS", "RU"));
			tmp.Add(new Country("Rwanda", "RWA", "RW"));
			tmp.Add(new Country("Saint-Barthélemy", "BLM", "BL"));
			tmp.Add(new Country("Saint Helena", "SHN", "SH"));
			tmp.Add(new Country("Saint Kitts and Nevis", "KNA", "KN"));
			tmp.Add(new Country("Saint Lucia", "LCA", "LC"));
			tmp.Add(new Country("Saint-Martin (French part)", "MAF", "MF"));
			tmp.Add(new Country("Saint Pierre and Miquelon", "SPM", "PM"));
			tmp.Add(new Country("Saint Vincent and Grenadines", "VCT", "VC"));
			tmp.Add(new Country("Samoa", "WSM", "WS"));
			tmp.Add(new Country("San Marino", "SMR", "SM"));
			tmp.Add(new Country("Sao Tome and Principe", "STP", "ST"));
			tmp.Add(new Country("Saudi Arabia", "SAU", "SA"));
			tmp.Add(new Country("Senegal", "SEN", "SN"));
			// Another entry whose two-letter code is not taken from its three-letter code, as with
			// Chad and Ukraine.
			tmp.Add(new Country("Serbia", "SRB", "RS"));
			tmp.Add(new Country("Seychelles", "SYC", "SC"));
			tmp.Add(new Country("Sierra Leone", "SLE", "SL"));
			tmp.Add(new Country("Singapore", "SGP", "SG"));
			tmp.Add(new Country("Slovakia", "SVK", "SK"));
			tmp.Add(new Country("Slovenia", "SVN", "SI"));
			tmp.Add(new Country("Solomon Islands", "SLB", "SB"));
			tmp.Add(new Country("Somalia", "SOM", "SO"));
			tmp.Add(new Country("South Africa", "ZAF", "ZA"));
			tmp.Add(new Country("South Georgia and the South Sandwich Islands", "SGS", "GS"));
			tmp.Add(new Country("South Sudan", "SSD", "SS"));
			tmp.Add(new Country("Spain", "ESP", "ES"));
			tmp.Add(new Country("Sri Lanka", "LKA", "LK"));
			tmp.Add(new Country("Sudan", "SDN", "SD"));
			tmp.Add(new Country("Suriname", "SUR", "SR"));
			tmp.Add(new Country("Svalbard and Jan Mayen Islands", "SJM", "SJ"));
			tmp.Add(new Country("Swaziland", "SWZ", "SZ"));
			tmp.Add(new Country("Sweden", "SWE", "SE"));
			tmp.Add(new Country("Switzerland", "CHE", "CH"));
			tmp.Add(new Country("Syrian Arab Republic\u00A0(Syria)", "SYR", "SY"));
			tmp.Add(new Country("Taiwan, Republic of China", "TWN", "TW"));
			tmp.Add(new Country("Tajikistan", "TJK", "TJ"));
			tmp.Add(new Country("Tanzania, United Republic of", "TZA", "TZ"));
			tmp.Add(new Country("Thailand", "THA", "TH"));
			tmp.Add(new Country("Timor-Leste", "TLS", "TL"));
			tmp.Add(new Country("Togo", "TGO", "TG"));
			tmp.Add(new Country("Tokelau", "TKL", "TK"));
			tmp.Add(new Country("Tonga", "TON", "TO"));
			tmp.Add(new Country("Trinidad and Tobago", "TTO", "TT"));
			tmp.Add(new Country("Tunisia", "TUN", "TN"));
			tmp.Add(new Country("Turkey", "TUR", "TR"));
			tmp.Add(new Country("Turkmenistan", "TKM", "TM"));
			tmp.Add(new Country("Turks and Caicos Islands", "TCA", "TC"));
			tmp.Add(new Country("Tuvalu", "TUV", "TV"));
			tmp.Add(new Country("Uganda", "UGA", "UG"));
			tmp.Add(new Country("Ukraine", "UKR", "UA"));
			tmp.Add(new Country("United Arab Emirates", "ARE", "AE"));
			tmp.Add(new Country("United Kingdom", "GBR", "GB"));
			// Dictionary["USA"] returns this entry; finding it by "US" or by its name needs a scan
			// of List.
			tmp.Add(new Country("United States of America", "USA", "US"));
			tmp.Add(new Country("United States Minor Outlying Islands", "UMI", "UM"));
			tmp.Add(new Country("Uruguay", "URY", "UY"));
			tmp.Add(new Country("Uzbekistan", "UZB", "UZ"));
			tmp.Add(new Country("Vanuatu", "VUT", "VU"));
			tmp.Add(new Country("Venezuela\u00A0(Bolivarian Republic of)", "VEN", "VE"));
			tmp.Add(new Country("Viet Nam", "VNM", "VN"));
			tmp.Add(new Country("Virgin Islands, US", "VIR", "VI"));
			tmp.Add(new Country("Wallis and Futuna Islands", "WLF", "WF"));
			tmp.Add(new Country("Western Sahara", "ESH", "EH"));
			tmp.Add(new Country("Yemen", "YEM", "YE"));
			tmp.Add(new Country("Zambia", "ZMB", "ZM"));
			tmp.Add(new Country("Zimbabwe", "ZWE", "ZW"));
			// Until this assignment the field is null; since this runs inside the static
			// constructor, no caller can see it empty or half-filled.
			list = tmp;
		}

		/// <summary>
		/// Returns the shared list itself, not a copy, so repeated reads are cheap and all see the
		/// same order.
		/// </summary>
		public static IReadOnlyList<Country> List {
			get {
				return list;
			}
		}

		/// <summary>
		/// Builds a new dictionary on every get, walking the whole list each time; a caller doing
		/// many lookups should keep the returned instance.
		/// </summary>
		public static IReadOnlyDictionary<string, Country> Dictionary {
			get {
				// ToDictionary throws ArgumentException if two entries share a Code, so a new
				// entry needs an unused three-letter code; keys use the default case-sensitive
				// string comparison, so "usa" does not find "USA".
				return List.ToDictionary(x => x.Code);
			}
		}
	}
}
