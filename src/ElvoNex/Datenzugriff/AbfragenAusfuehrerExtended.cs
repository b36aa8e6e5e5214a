/*
 * Extends the base query executor so that a generic reader also works out which columns to read
 * for the target type T, and data objects are built from a record by the matching helper. The
 * dictionary overload converts its entries to parameters and then delegates to the array overload.
 * The non-generic ErstelleReader overloads are hidden by versions that throw, so callers holding
 * this type have to use the generic forms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GlobaleDefinitionen;

namespace ElvoNex.Datenzugriff
    {
    public class AbfragenAusfuehrerExtended : AbfragenAusfuehrer , IAbfragenAusfuehrerExtended
        {
        public override T ErzeugeDatenObjektAus<T>(IDataRecord reader)
            {
            return _ErstelleNeuesElementAusReader<T>(reader);
            }

        public IDataReader ErstelleReader<T>
            (
            ServerParameter serverParameter, string selectStatement,
            Dictionary<String, Object> parameter, CommandType commandTyp = CommandType.Text
            )
            {
            return ErstelleReader<T>(serverParameter, selectStatement, ErzeugeParameterAus(parameter), commandTyp);
            }

        public IDataReader ErstelleReader<T>
            (
            ServerParameter serverParameter, string selectStatement
            , IDataParameter[] parameters, CommandType commandTyp = CommandType.Text)
            {
            // The base method is called explicitly, because the non-generic overloads declared in
            // this class throw.
            var reader = base.ErstelleReader(serverParameter, selectStatement, parameters, commandTyp);
            // The columns for T are determined from the reader before it is handed to the caller,
            // so they are known before any row is read.
            _ErmittleAuszuleseneSpalten<T>(reader);

            return reader;
            }

        /// <summary>
        /// The new modifier only hides the base method. A call through a reference typed as this
        /// class throws, but a call through the base type still reaches the base implementation.
        /// </summary>
        public new IDataReader ErstelleReader
           (
            ServerParameter serverParameter, string selectStatement,
            Dictionary<String, Object> parameter, CommandType commandTyp = CommandType.Text
            )
            {
            throw new InvalidExpressionException("Nicht aus dem AbfragenAusfuehrerExtended ausführen!");
            }

        public new IDataReader ErstelleReader
            (ServerParameter serverParameter, string selectStatement
            , IDataParameter[] parameters, CommandType commandTyp = CommandType.Text)
            {
            throw new InvalidExpressionException("Nicht aus dem AbfragenAusfuehrerExtended ausführen!");
            }
        }
    }
