/*
 * Hands out new integer keys for the one table named at construction by delegating to
 * SchluesselGeneratorBasis. A database access set through InitialisiereSchluesselGenerator is
 * passed on; without one, the basis gets its query executor from the factory.
 */
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
{
	public class SchluesselGenerator : ISchluesselGenerator
	{
		private readonly string _Tabelle;
		private IDbZugriff _DbZugriff;
		private ISchluesselGeneratorBasis _SchluesselGeneratorBasis;

		public SchluesselGenerator(string tabelle)
		{
			_Tabelle = tabelle;
		}

		public void InitialisiereSchluesselGenerator(IDbZugriff dbZugriff)
		{
			_DbZugriff = dbZugriff;
		}

		public int HoleSchluesselFuer(ServerParameter parameter)
		{
			_PruefeServerParameter(parameter);
			// A new basis is built on every call, so a database access set later is used by the
			// next key request.
			_ErstelleSchluesselGenerator();
			return _SchluesselGeneratorBasis.HoleSchluesselFuer(parameter, _Tabelle);
		}

		private void _ErstelleSchluesselGenerator()
		{
			if (_DbZugriff == null)
				_SchluesselGeneratorBasis = new SchluesselGeneratorBasis();
			else
				_SchluesselGeneratorBasis = new SchluesselGeneratorBasis(_DbZugriff);
		}

		private void _PruefeServerParameter(ServerParameter parameter)
		{
			if (parameter == null)
				throw new System.ArgumentNullException("parameter");
		}
	}
}
