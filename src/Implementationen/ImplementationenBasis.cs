/*
 * Base for the WCF service implementations, where each operation delegates to a data mapper of
 * type T2 for the entity type T1. Each public operation first ensures a mapper exists. It is
 * either passed to the constructor or built lazily by the _Erzeuge factory from the
 * ServerParameter and the stored IDbZugriff. Any exception is logged under the caller's UserId and
 * rethrown. Save and delete results come from the mapper's AktuelleFehlermeldungen, with an empty
 * FehlerObjekt when that is null. Subclasses hook in through _TrageSchluesselEinIn and
 * _FuehrePruefungenDerGeschaeftsregelnDurchFuer, and deletes in a list run before the list is
 * saved.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Activation;
using ElvoNex;
using ElvoNex.Datenzugriff;
using ElvoNex.Resourcen;
using GlobaleDefinitionen;
using GlobaleDefinitionen.Extensions;

namespace Implementationen
{
	/// <summary>
	/// IncludeExceptionDetailInFaults is off: the rethrown exceptions below reach WCF clients as a
	/// general fault, without their messages and stack traces; the details are in the log.
	/// </summary>
	[ServiceBehaviorAttribute(IncludeExceptionDetailInFaults = false), AspNetCompatibilityRequirementsAttribute(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public abstract class ImplementationenBasis<T1, T2> : BehandleErgebnisExceptionBasis,
														  IImplementation<T1>
														  where T1 : IAbbildung
														  where T2 : IDatenMapper<T1>
	{
		/// <summary>
		/// Stays null until the constructor or _ErstelleBenoetigtenMapper sets it. Once set, it is
		/// reused for every later call on this instance.
		/// </summary>
		protected internal T2 Mapper;
		protected IDbZugriff _DbZugriff;
		internal IDbSessionFactory _SessionFactory;
		private IDbSession _DbSession;
		private WinWaResourcenManager _Resourcen;

		internal Nachricht _Nachricht { get; set; }

		/// <summary>
		/// Factory used only when no mapper was passed in; it receives the caller's parameters and
		/// the database access stored by InitialisiereImplementation.
		/// </summary>
		protected Func<ServerParameter, IDbZugriff, object> _Erzeuge { get; set; }

		protected ImplementationenBasis(T2 mapper)
			: this(mapper, new DbSessionFactory())
		{
		}

		protected ImplementationenBasis(T2 mapper, IDbSessionFactory sessionFactory)
		{
			Mapper = mapper;
			_SessionFactory = sessionFactory;
		}

		/// <summary>
		/// The session is created from the factory on first read and kept afterwards; assigning a
		/// value replaces it, and assigning null makes the next read create a new one.
		/// </summary>
		protected IDbSession DbSession
		{
			get { return _DbSession ?? (_DbSession = _SessionFactory.CreateSession()); }
			set { _DbSession = value; }
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual ObservableCollection<T1> HoleAlle(ServerParameter parameter)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				return Mapper.HoleAlle(parameter);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public ObservableCollection<T1> HoleKurzliste(ServerParameter parameter)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				return Mapper.HoleKurzliste(parameter);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual FehlerObjekt Speichere(ServerParameter parameter, T1 element)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				// Subclasses fill key fields here before saving; the base version leaves the
				// element unchanged.
				_TrageSchluesselEinIn(parameter, element);
				Mapper.Speichere(parameter, element);
				// A null error list from the mapper becomes an empty FehlerObjekt, so callers
				// always get an object to call HatFehler on.
				return Mapper.AktuelleFehlermeldungen ?? new FehlerObjekt();
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		protected virtual void _TrageSchluesselEinIn(ServerParameter parameter, T1 element)
		{
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual FehlerObjekt SpeichereOderAktualisiere(ServerParameter parameter, T1 element, System.Collections.Generic.IList<Filterkriterium> filterkriterien)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				// Only the existence of a match is checked: with no match the element is forced to
				// Neu, otherwise to Geaendert, so the existing row is updated whatever the element's
				// own Status was.
				var vorhandenesElement = HoleAlleFuerFilter(parameter, filterkriterien).FirstOrDefault();
				if (vorhandenesElement == null)
				{
					element.Status = ElementStatus.Neu;
				}
				else
				{
					// An empty filter list falls back to HoleAlle, so any existing row for the
					// user's company counts as a match.
					element.Status = ElementStatus.Geaendert;
				}

				return Speichere(parameter, element);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual FehlerObjekt SpeichereListe(ServerParameter parameter, System.Collections.Generic.IList<T1> liste)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				// Deletions run first and stop at the first error, in which case nothing is saved.
				FehlerObjekt fehlerObjekt = _LoescheAusListe(parameter, liste);

				if (fehlerObjekt.HatFehler())
				{
					// abbrechen wenn Fehler beim Löschen aufgetreten sind
					return fehlerObjekt;
				}

				// The whole list is passed on, including elements already deleted above; what the
				// mapper does with those is decided inside it.
				Mapper.SpeichereListe(parameter, liste);
				return Mapper.AktuelleFehlermeldungen ?? new FehlerObjekt();
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		/// <summary>
		/// Elements are deleted one by one through Loesche, so each one passes the business rule
		/// checks. When one fails, deletions earlier in the list have already been passed to the
		/// mapper.
		/// </summary>
		protected FehlerObjekt _LoescheAusListe(ServerParameter parameter, System.Collections.Generic.IList<T1> liste)
		{
			foreach (T1 element in liste)
			{
				if (element.Status == ElementStatus.Geloescht)
				{
					FehlerObjekt fehlerObjekt = Loesche(parameter, element);

					if (fehlerObjekt.HatFehler())
					{
						return fehlerObjekt;
					}
				}
			}

			return new FehlerObjekt();
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual FehlerObjekt Loesche(ServerParameter parameter, T1 element)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				// The base check returns an empty FehlerObjekt, so unless a subclass overrides it,
				// nothing blocks the delete.
				FehlerObjekt fehlerObjekt = _FuehrePruefungenDerGeschaeftsregelnDurchFuer(parameter, element);

				if (fehlerObjekt.HatFehler())
				{
					// A rule violation is logged at Error level and returned instead of thrown,
					// and the mapper is not called.
					return _SchreibeLogEintragUndGebeFehlerObjektZurueck(parameter, fehlerObjekt);
				}

				Mapper.Loesche(parameter, element);
				return Mapper.AktuelleFehlermeldungen ?? new FehlerObjekt();
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual FehlerObjekt LoescheFuerFilter(ServerParameter parameter, System.Collections.Generic.IList<Filterkriterium> filterkriterien)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				Mapper.LoescheFuerFilter(parameter, filterkriterien);
				return Mapper.AktuelleFehlermeldungen ?? new FehlerObjekt();
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual ObservableCollection<T1> HoleAlleFuerFilter(ServerParameter parameter, System.Collections.Generic.IList<Filterkriterium> filterkriterien)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);

				// When there are no criteria, the result is the full HoleAlle list, which in
				// MakroMapper means all rows of the caller's company.
				if (filterkriterien.HatElemente())
				{
					return Mapper.HoleAlleFuerFilter(parameter, filterkriterien);
				}

				return Mapper.HoleAlle(parameter);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public virtual ObservableCollection<T1> HoleSuchergebnis(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				// An empty filter string is passed, so this behaves as HoleSuchergebnisMitFilter
				// with no extra filter.
				return Mapper.HoleSuchergebnis(parameter, suchText, maximaleAnzahlTreffer, "");
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		[OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
		public ObservableCollection<T1> HoleSuchergebnisMitFilter(ServerParameter parameter, string suchText, int maximaleAnzahlTreffer, string filter)
		{
			try
			{
				_ErstelleBenoetigtenMapper(parameter);
				return Mapper.HoleSuchergebnis(parameter, suchText, maximaleAnzahlTreffer, filter);
			}
			catch (Exception ex)
			{
				LogSchreiber.SchreibeException(ex, parameter.UserId, "IPOS");
				throw;
			}
		}

		/// <summary>
		/// The stored access is kept even when no mapper exists yet, so a mapper built later by
		/// _ErstelleBenoetigtenMapper can be initialized with it. A mapper passed to the
		/// constructor is initialized only here.
		/// </summary>
		public virtual void InitialisiereImplementation(IDbZugriff dbZugriff)
		{
			_DbZugriff = dbZugriff;

			if (_DbZugriff == null || Mapper == null)
				return;

			if (Mapper != null)
			{
				Mapper.InitialisiereMapper(dbZugriff);
			}

		}

		private FehlerObjekt _SchreibeLogEintragUndGebeFehlerObjektZurueck(ServerParameter parameter, FehlerObjekt fehlerObjekt)
		{
			LogSchreiber.SchreibeLogEintrag(LogLevel.Error, fehlerObjekt.ToString(), parameter.UserId, "IPOS");
			return fehlerObjekt;
		}

		/// <summary>
		/// Subclasses return errors here to veto a delete; any error makes Loesche skip the mapper.
		/// </summary>
		protected internal virtual FehlerObjekt _FuehrePruefungenDerGeschaeftsregelnDurchFuer(ServerParameter parameter, T1 element)
		{
			return new FehlerObjekt();
		}

		protected internal string GetPropertyName<T>(Expression<Func<T, object>> property)
		{
			return property.GetMemberInfo().Name;
		}

		/// <summary>
		/// The resource manager is created on the first call and kept. Later calls switch its
		/// culture to the given language before the key is looked up.
		/// </summary>
		protected string _Uebersetze(string sprache, string schluessel)
		{
			if (_Resourcen == null)
			{
				_Resourcen = WinWaResourcenManager.ErstelleResourcenManager(sprache);
			}
			else
			{
				_Resourcen.SetzeKulturAusSprache(sprache);
			}

			return _Resourcen[schluessel];
		}

		/// <summary>
		/// Returns at once when a mapper exists. Otherwise, without a factory it throws
		/// NoNullAllowedException.
		/// </summary>
		protected virtual void _ErstelleBenoetigtenMapper(ServerParameter serverparameter)
		{
			if (Mapper != null)
			{
				return;
			}

			if (_Erzeuge == null)
			{
				throw new NoNullAllowedException("Datenmapperfabrik");
			}

			// The cast throws InvalidCastException if the factory returns an object that is not a
			// T2.
			Mapper = (T2)_Erzeuge(serverparameter, _DbZugriff);

			// Without database access the new mapper is left uninitialized; a later
			// InitialisiereImplementation call initializes it.
			if (_DbZugriff != null)
			{
				Mapper.InitialisiereMapper(_DbZugriff);
			}
		}
	}
}
