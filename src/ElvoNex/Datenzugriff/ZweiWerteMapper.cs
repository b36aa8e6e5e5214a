/*
 * Reads the results of caller-supplied queries that return a Text and a Wert column into
 * ZweiWerteAbbildung objects. ZweiWerteMapper defines no SQL of its own. HoleAlleFuer runs the
 * caller's statement and parameters through the base class, which builds one object per row with
 * ErzeugeDatenObjektAus.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public class ZweiWerteAbbildung : IAbbildung, INotifyPropertyChanged
	{
		/// <summary>
		/// Plain public fields rather than properties; ZweiWerteMapper fills them from the Text and
		/// Wert columns.
		/// </summary>
		public string Text;
		public int Wert;

		public event PropertyChangedEventHandler PropertyChanged;
		public IComparable Kennzeichen { get; private set; }
		public string Kennzeichentext { get; private set; }
		public object Schluessel { get; private set; }
		public string Bezeichnung { get; private set; }
		public string Anzeigetext { get; private set; }
		public void AktualisiereZuletztgeaendert(ServerParameter serverParameter)
		{
			throw new System.NotImplementedException();
		}

		public Dictionary<string, object> ID { get; private set; }
		public ElementStatus Status { get; set; }
		public byte Mandant { get; set; }
		public System.Func<Dictionary<string, object>, System.Type, IAbbildung> Suchen { get; set; }
		public bool Ausgewaehlt { get; set; }
		public bool NichtAusgewaehlt { get; set; }

		public void SetzeAusgewaehltOhnePropertyChanged(bool ausgewaehlt)
		{
			throw new System.NotImplementedException();
		}
	}

	public class ZweiWerteMapper : DatenMapper<ZweiWerteAbbildung>, IZweiWerteMapper
	{
		public IList<ZweiWerteAbbildung> HoleAlleFuer(ServerParameter serverParameter, IDataParameter[] parameters, string sqlSelect)
		{
			// The caller supplies the whole statement, so its result rows have to provide the Text
			// and Wert columns that ErzeugeDatenObjektAus reads.
			return _FuehreSqlStatementAus(serverParameter, parameters, sqlSelect);
		}

		public override ZweiWerteAbbildung ErzeugeDatenObjektAus(IDataRecord datensatz)
		{
			// Each object read starts with status Unveraendert.
			return new ZweiWerteAbbildung
			{
				Text = _ErmittleWert<string>(datensatz, "Text"),
				Wert = _ErmittleWert<int>(datensatz, "Wert"),
				Status = ElementStatus.Unveraendert
			};
		}

		protected override void _PruefeSchluesselFelder(ZweiWerteAbbildung element)
		{
		}

		protected override void _DefiniereGenerierteSqlStatements()
		{
		}

		protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(ZweiWerteAbbildung element)
		{
			throw new System.NotImplementedException();
		}

		protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(ZweiWerteAbbildung element)
		{
			throw new System.NotImplementedException();
		}
	}
}
