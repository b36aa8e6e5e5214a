/*
 * Maps rows of dbo.makro to Makro objects and back. The DatenMapper<Makro> base drives loading,
 * saving and deleting, and calls the overrides here for SQL text, key checks, record conversion,
 * parameter lists and validation. A row is identified by four columns: name, form, editor and
 * company. Every select, update and delete here is limited to one company through makro_Mandant.
 * The public methods add lookups for macros of the fixed form "NET.Filter" and for the names
 * stored for one form, plus a delete whose key comes from plain strings and the ServerParameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public class MakroMapper : DatenMapper<Makro>, IMakroMapper
	{
		/// <summary>
		/// Deletes by the same four key columns as _SqlDelete, but its parameters are built from
		/// strings and the caller's ServerParameter rather than from a Makro.
		/// </summary>
		private string _SqlLoescheMakros;
		private string _SqlSelectFormular;

		protected override void _DefiniereZusaetzlicheSqlStatements()
		{
			// Only the company column is selected, so the short list yields one row per macro of
			// the company without its other values.
			_SqlSelectKurzliste = "SELECT makro_Mandant FROM dbo.makro WHERE makro_Mandant = @Mandant";
			_SqlLoescheMakros = "DELETE FROM dbo.makro WHERE makro_formular = @MakroFormular AND makro_bezeichnung = @MakroBezeichnung AND makro_mandant = @Mandant AND makro_editor = @Editor";
			// Only the name column is selected; objects built from this query carry the macro
			// names for the form, editor and company.
			_SqlSelectFormular = "SELECT makro_Bezeichnung FROM dbo.makro WHERE makro_Mandant = @Mandant AND makro_formular = @MakroFormular AND makro_editor = @Editor";
		}

		/// <summary>
		/// Returns every macro of the company whose form is the fixed value "NET.Filter"; the form
		/// name is bound as a parameter like the company.
		/// </summary>
		public ObservableCollection<Makro> HoleFuerDatenfilter(ServerParameter serverParameter)
		{
			var parameter = new[]
			{
				Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
				Abfragen.ErzeugeParameter("@NetFilter", "NET.Filter")
			};

			var makros = _HoleElementeFuer(serverParameter, "SELECT * FROM dbo.makro WHERE makro_mandant = @Mandant AND makro_formular = @NetFilter", parameter);

			return new ObservableCollection<Makro>(makros);
		}


		/// <summary>
		/// Unlike the key select, this query does not filter by editor, so rows of several editors
		/// can share a name.
		/// </summary>
		public Makro HoleEinenFilter(ServerParameter serverParameter, string makroBezeichnung)
		{
			var parameter = new[]
			{
				Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
				Abfragen.ErzeugeParameter("@NetFilter", "NET.Filter"),
				Abfragen.ErzeugeParameter("@Bezeichnung", makroBezeichnung)
			};

			var makros = _HoleElementeFuer(serverParameter, "SELECT * FROM dbo.makro WHERE makro_mandant = @Mandant AND makro_formular = @NetFilter and makro_bezeichnung = @Bezeichnung", parameter);

			// With no match a new empty Makro is returned instead of null, so callers cannot test
			// for null. With several matches the first row wins, and without ORDER BY SQL Server
			// gives no fixed row order.
			return (makros == null || makros.Count <= 0) ? new Makro() : makros[0];
		}

		/// <summary>
		/// No Makro is built and _PruefeSchluesselFelder is not applied, so blank form or name
		/// strings reach the DELETE unchecked.
		/// </summary>
		public void LoescheMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung)
		{
			var sqlParameterArray = new IDataParameter[]
			{
				Abfragen.ErzeugeParameter("@MakroFormular", makroFormular),
				Abfragen.ErzeugeParameter("@MakroBezeichnung", makroBezeichnung),
				Abfragen.ErzeugeParameter("@Mandant", parameter.Mandant),
				Abfragen.ErzeugeParameter("@Editor", parameter.Editor)
			};

			_FuehreSqlStatementAus(parameter, sqlParameterArray, _SqlLoescheMakros);
		}

		/// <summary>
		/// Editor and company come from the ServerParameter, so a caller only sees its own names
		/// for the given form.
		/// </summary>
		public ObservableCollection<Makro> HoleBezeichungenFuerEinFormular(ServerParameter serverParameter, string makroFormular)
		{
			var sqlParameterArray = new IDataParameter[]
			{
				Abfragen.ErzeugeParameter("@Mandant", serverParameter.Mandant),
				Abfragen.ErzeugeParameter("@MakroFormular", makroFormular),
				Abfragen.ErzeugeParameter("@Editor", serverParameter.Editor)
			};
			var makros = _HoleElementeFuer(serverParameter, _SqlSelectFormular, sqlParameterArray);

			return new ObservableCollection<Makro>(makros);
		}

		/// <summary>
		/// The UPDATE changes only the five non-key columns and finds the row by the four key
		/// columns. Renaming a macro or moving it to another form therefore needs a delete and an
		/// insert, not an update.
		/// </summary>
		protected override void _DefiniereGenerierteSqlStatements()
		{
			_SqlSelectAlle = "SELECT * FROM dbo.makro WHERE makro_Mandant = @Mandant";
			_SqlSelectEinen = "SELECT * FROM dbo.makro WHERE makro_Bezeichnung = @MakroBezeichnung " +
				"  AND makro_Formular = @MakroFormular " +
				"  AND makro_Editor = @MakroEditor " +
				"  AND makro_Mandant = @MakroMandant";
			_SqlDelete = "DELETE FROM dbo.makro WHERE makro_Bezeichnung = @MakroBezeichnung " +
				"  AND makro_Formular = @MakroFormular " +
				"  AND makro_Editor = @MakroEditor " +
				"  AND makro_Mandant = @MakroMandant";
			_SqlUpdate = " UPDATE dbo.makro" +
				"    SET makro_Formularcaption = @MakroFormularcaption, " +
				"       makro_Controls = @MakroControls, " +
				"       makro_Includes = @MakroIncludes, " +
				"       makro_Excludes = @MakroExcludes, " +
				"       makro_EditDat = @MakroEditDat" +
				" WHERE makro_Bezeichnung = @MakroBezeichnung " +
				"   AND makro_Formular = @MakroFormular " +
				"   AND makro_Editor = @MakroEditor " +
				"   AND makro_Mandant = @MakroMandant";
			_SqlInsert = "INSERT dbo.makro (makro_Bezeichnung, makro_Formular, makro_Editor, makro_Mandant, " +
				"  makro_Formularcaption, makro_Controls, makro_Includes, makro_Excludes, " +
				"  makro_EditDat)" +
				" VALUES (@MakroBezeichnung, @MakroFormular, @MakroEditor, @MakroMandant, " +
				"  @MakroFormularcaption, @MakroControls, @MakroIncludes, @MakroExcludes, " +
				"  @MakroEditDat)";
		}

		/// <summary>
		/// Editor 0 passes because only negative values are rejected, while company 0 fails. For
		/// example, editor 0 with company 1 is accepted, but company 0 throws an ArgumentException
		/// that carries no message.
		/// </summary>
		protected override void _PruefeSchluesselFelder(Makro element)
		{
			if (String.IsNullOrWhiteSpace(element.makro_bezeichnung) ||
				String.IsNullOrWhiteSpace(element.makro_formular) ||
				element.makro_editor < 0 || element.makro_mandant <= 0)
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// The generic types must match the column types, Int16 for the editor and Byte for the
		/// company. Status is set to Unveraendert so that a freshly loaded object does not count as
		/// a pending change.
		/// </summary>
		public override Makro ErzeugeDatenObjektAus(IDataRecord datensatz)
		{
			return new Makro
			{
				makro_bezeichnung = _ErmittleWert<String>(datensatz, "makro_Bezeichnung"),
				makro_formular = _ErmittleWert<String>(datensatz, "makro_Formular"),
				makro_editor = _ErmittleWert<Int16>(datensatz, "makro_Editor"),
				makro_mandant = _ErmittleWert<Byte>(datensatz, "makro_Mandant"),
				makro_formularcaption = _ErmittleWert<String>(datensatz, "makro_Formularcaption"),
				makro_controls = _ErmittleWert<String>(datensatz, "makro_Controls"),
				makro_includes = _ErmittleWert<String>(datensatz, "makro_Includes"),
				makro_excludes = _ErmittleWert<String>(datensatz, "makro_Excludes"),
				makro_editdat = _ErmittleWert<DateTime>(datensatz, "makro_EditDat"),
				Status = ElementStatus.Unveraendert
			};
		}

		/// <summary>
		/// The same list serves _SqlInsert and _SqlUpdate, so each name here must match a
		/// placeholder used in both statements.
		/// </summary>
		protected override IDataParameter[] _ErstelleParameterListeFuerSpeicherung(Makro element)
		{
			return new IDataParameter[]
			{
				Abfragen.ErzeugeParameter("@MakroBezeichnung", element.makro_bezeichnung),
				Abfragen.ErzeugeParameter("@MakroFormular", element.makro_formular),
				Abfragen.ErzeugeParameter("@MakroEditor", element.makro_editor),
				Abfragen.ErzeugeParameter("@MakroMandant", element.makro_mandant),
				Abfragen.ErzeugeParameter("@MakroFormularcaption", element.makro_formularcaption),
				Abfragen.ErzeugeParameter("@MakroControls", element.makro_controls),
				Abfragen.ErzeugeParameter("@MakroIncludes", element.makro_includes),
				Abfragen.ErzeugeParameter("@MakroExcludes", element.makro_excludes),
				Abfragen.ErzeugeParameter("@MakroEditDat", element.makro_editdat)
			};
		}

		/// <summary>
		/// Only the four key parameters are needed, matching the placeholders of _SqlDelete.
		/// </summary>
		protected override IDataParameter[] _ErstelleParameterListeFuerLoeschung(Makro element)
		{
			return new IDataParameter[]
			{
				Abfragen.ErzeugeParameter("@MakroBezeichnung", element.makro_bezeichnung),
				Abfragen.ErzeugeParameter("@MakroFormular", element.makro_formular),
				Abfragen.ErzeugeParameter("@MakroEditor", element.makro_editor),
				Abfragen.ErzeugeParameter("@MakroMandant", element.makro_mandant)
			};
		}

		/// <summary>
		/// The MakroPruefung result stored here is what ImplementationenBasis hands back to clients
		/// through Mapper.AktuelleFehlermeldungen.
		/// </summary>
		protected override void _SetzeAktuelleFehlermeldungenFuer(Makro element)
		{
			AktuelleFehlermeldungen = new MakroPruefung().Pruefe(element);
		}
	}
}
