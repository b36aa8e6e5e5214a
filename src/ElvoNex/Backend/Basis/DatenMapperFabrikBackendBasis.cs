/*
 * Hands out instances of four data-access interfaces through static factory delegates that callers
 * can replace. Erzeuge<T> picks the delegate by the requested interface, and Reset puts back the
 * default constructors. The delegates are shared static state, so a replacement affects every
 * later Erzeuge call in the process until Reset runs.
 */
using ElvoNex.Datenzugriff;

using System;

// ReSharper disable once CheckNamespace

namespace ElvoNex.Backend.Basis
{
    public static class DatenMapperFabrikBackendBasis
    {
        public static Func<ISchluesselGeneratorBasis> SchluesselGenerator =
            () => new SchluesselGeneratorBasis();

        internal static Func<IAbfragenAusfuehrer> _AbfragenAusfuehrer =
            () => new AbfragenAusfuehrer();

        internal static Func<IOptiMapper> _OptiMapper =
            () => new OptiMapper();

        internal static Func<IReqlMapper> _ReqlMapper =
            () => new ReqlMapper();

        public static void Reset()
        {
            SchluesselGenerator = () => new SchluesselGeneratorBasis();
            _AbfragenAusfuehrer = () => new AbfragenAusfuehrer();
            _OptiMapper = () => new OptiMapper();
            _ReqlMapper = () => new ReqlMapper();
        }

        /// <summary>
        /// T must be exactly one of the four interfaces; any other type, including a concrete class
        /// such as OptiMapper, throws NotSupportedException naming that type.
        /// </summary>
        public static T Erzeuge<T>()
        {
            if (typeof(T) == typeof(ISchluesselGeneratorBasis))
            {
                return (T)SchluesselGenerator();
            }

            if (typeof(T) == typeof(IAbfragenAusfuehrer))
            {
                return (T)_AbfragenAusfuehrer();
            }

            if (typeof(T) == typeof(IOptiMapper))
            {
                return (T)_OptiMapper();
            }

            if (typeof(T) == typeof(IReqlMapper))
            {
                return (T)_ReqlMapper();
            }

            throw new NotSupportedException(typeof(T).ToString());
        }
    }
}
