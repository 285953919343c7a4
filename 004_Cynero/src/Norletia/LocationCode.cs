/*
 * Looks up a province, district and township by code. The data comes from a comma-separated file
 * that is read once, on the first Find with a non-empty code.
 */
using System.Collections.Generic;
using System.Text;
using FenviNia;

namespace Norletia
{
	class LocationCode
	{

		internal string		Province, District, Township;

		internal static LocationCode Find(string code)
		{

			if (code == "") {
				return null;
			}

			LoadLocations();

			if (locations.ContainsKey(code)) {
				return locations[code];
			} else {
				return null;
			}

		}

		private static void LoadLocations() {

			// loaded is set before the file is read, so a read that throws is not retried. Later
			// lookups find only the entries added before the failure.
			if (loaded) {
				return;
			} else {
				loaded = true;
			}

			string[]	lines, fields;

			lines = System.IO.File.ReadAllLines(AppHelper.AppDirectory + @"\ubicaciones.dat", Encoding.GetEncoding("ISO-8859-1"));

			foreach (string line in lines) {
				fields = AppHelper.SplitNonEmpty(line, ",");
				new LocationCode(fields[0], fields[1], fields[2], fields[3]);
			}

		}

		internal LocationCode(string code, string _provin, string _distr, string _correg) {
			// Each instance registers itself; a duplicate code makes Dictionary.Add throw
			// ArgumentException.
			locations.Add(code, this);
			this.Province			= _provin;
			this.District			= _distr;
			this.Township			= _correg;
		}

		private static Dictionary<string, LocationCode>	locations	= new Dictionary<string, LocationCode>();
		private static bool								loaded	= false;

	}
}
