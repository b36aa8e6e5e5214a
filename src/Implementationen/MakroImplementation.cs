/*
 * Macro service built on ImplementationenBasis with an IMakroMapper, by default a new MakroMapper.
 * Besides the inherited operations it reads, writes and deletes the controls text of one macro,
 * chosen by form, name and the caller's editor. AktualisiereMakroEintrag loads the current row,
 * returns without writing when the text is unchanged, and otherwise fills the key and data fields
 * and saves through the inherited Speichere. It sets the status to Neu or Geaendert so that
 * Speichere inserts or updates.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ElvoNex.Datenzugriff;
using GlobaleDefinitionen;

namespace Implementationen
{
	public class MakroImplementation : ImplementationenBasis<Makro, IMakroMapper>, IMakroService
	{
		public MakroImplementation()
			: this(new MakroMapper())
		{ }

		public MakroImplementation(IMakroMapper mapper)
			: base(mapper)
		{ }

		/// <summary>
		/// These operations call Mapper directly, without _ErstelleBenoetigtenMapper or the base's
		/// log-and-rethrow wrapper, so they depend on the constructor-supplied mapper.
		/// </summary>
		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public ObservableCollection<Makro> LadeOhneXML(ServerParameter serverParameter)
		{
			var makros = Mapper.HoleFuerDatenfilter(serverParameter);

			// Controls are cleared only in the returned objects, which are not saved, so stored
			// rows keep their controls.
			foreach (var makro in makros) { makro.makro_controls = String.Empty; }

			return makros;
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public void LoescheMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung)
		{
			Mapper.LoescheMakroEintrag(parameter, makroFormular, makroBezeichnung);
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public void AktualisiereMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung, string makroControls)
		{
			// Lookup is by form, name and editor within the caller's company (the mapper's select
			// binds @Mandant), so at most one row matches.
			var makro = _LadeEinMakro(parameter, makroFormular, makroBezeichnung);

			if (makro == null)
			{
				makro = new Makro
				{
					Status = ElementStatus.Neu
				};
			}

			// An unchanged controls text returns without a write, so makro_editdat keeps its old
			// value.
			if (makro.makro_controls == makroControls) { return; }

			_AktualisiereMakro(parameter, makroFormular, makroBezeichnung, makroControls, makro);

			Speichere(parameter, makro);
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public String LadeMakroEintrag(ServerParameter parameter, string makroFormular, string makroBezeichnung)
		{
			var makro = _LadeEinMakro(parameter, makroFormular, makroBezeichnung);

			return makro != null ? makro.makro_controls : String.Empty;
		}


		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public ObservableCollection<Makro> HoleBezeichungenFuerEinFormular(ServerParameter serverParameter, string formular)
		{
			return Mapper.HoleBezeichungenFuerEinFormular(serverParameter, formular);
		}

		private void _AktualisiereMakro(ServerParameter parameter, string makroFormular, string makroBezeichnung, string makroControls, Makro makro)
		{
			// A loaded row becomes Geaendert and a new one stays Neu, which decides between update
			// and insert when Speichere runs.
			makro.Status = makro.Status == ElementStatus.Unveraendert ? ElementStatus.Geaendert : makro.Status;
			makro.makro_bezeichnung = makroBezeichnung;
			makro.makro_formular = makroFormular;
			makro.makro_editor = parameter.Editor;
			makro.makro_editdat = DateTime.Now;
			makro.makro_mandant = parameter.Mandant;
			makro.makro_controls = makroControls;
			// Any stored caption is overwritten with an empty string on every update.
			makro.makro_formularcaption = String.Empty;
			
		}

		private Makro _LadeEinMakro(ServerParameter parameter, string makroFormular, string makroBezeichnung)
		{
			// SingleOrDefault returns null when no row matches, and callers treat null as "no
			// macro yet".
			return HoleAlleFuerFilter(parameter, _ErstelleFilterkriterien(parameter, makroFormular, makroBezeichnung)).SingleOrDefault();
		}

		/// <summary>
		/// All three criteria compare for equality on table columns, and the editor comes from the
		/// caller's ServerParameter, not from an argument.
		/// </summary>
		private static List<Filterkriterium> _ErstelleFilterkriterien(ServerParameter serverParameter, string makroFormular, string makroBezeichnung)
		{
			return new List<Filterkriterium>
			{
				Filterkriterium.FilterkriteriumFuer(Filtertyp.FuerTabelle, Operator.Gleich, "makro_formular", makroFormular),
				Filterkriterium.FilterkriteriumFuer(Filtertyp.FuerTabelle, Operator.Gleich, "makro_bezeichnung", makroBezeichnung),
				Filterkriterium.FilterkriteriumFuer(Filtertyp.FuerTabelle, Operator.Gleich, "makro_editor", serverParameter.Editor)
			};
		}
	}
}
