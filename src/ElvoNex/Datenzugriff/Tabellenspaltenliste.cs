/*
 * Collects the column names of a reader or record once, so callers can ask whether a named column
 * exists. Lookups use the default HashSet comparer and are therefore case-sensitive, and a name
 * that appears twice is stored only once.
 */
using System.Collections.Generic;
using System.Data;

namespace ElvoNex.Datenzugriff
{
	public class Tabellenspaltenliste
	{
		private HashSet<string> _Tabellenspalten;

		public Tabellenspaltenliste(IDataReader reader)
		{
			_ErstelleSpaltenliste(reader);
		}

		public Tabellenspaltenliste(IDataRecord reader)
		{
			_ErstelleSpaltenliste(reader);
		}

		private void _ErstelleSpaltenliste(IDataReader reader)
		{
			_Tabellenspalten = new HashSet<string>();
			for (var i = 0; i < reader.FieldCount; i++)
			{
				_Tabellenspalten.Add(reader.GetName(i));
			}
		}

		private void _ErstelleSpaltenliste(IDataRecord reader)
		{
			_Tabellenspalten = new HashSet<string>();
			for (var i = 0; i < reader.FieldCount; i++)
			{
				_Tabellenspalten.Add(reader.GetName(i));
			}
		}

		public bool IstDieSpalteEnthalten(string feldname)
		{
			return _Tabellenspalten.Contains(feldname);
		}
	}
}
