/*
 * Rewrites SQL Server style statement text into MySQL syntax using plain string and regex
 * replacements. Korrigiere removes every "dbo." and turns GETDATE() into NOW(). It then either
 * moves a leading SELECT TOP n into a trailing LIMIT n or, for a statement starting with EXEC or
 * EXECUTE, turns it into a CALL with its arguments in parentheses.
 */
using System.Text.RegularExpressions;

namespace ElvoNex.Datenzugriff
{
	internal class StatementKorrekturenMySql
	{
		public string Korrigiere(string selectCommand)
		{
			selectCommand = selectCommand.Replace("dbo.", "");

			if (_EnthaeltGetDate(selectCommand))
				selectCommand = _KorrigiereGetDate(selectCommand);

			if (_EnthaeltTopN(selectCommand))
				selectCommand = _KorrigiereTopN(selectCommand);
			else if (_EnthaeltSpAufruf(selectCommand))
				return _KorrigiereSpAufruf(selectCommand);

			return selectCommand;
		}

		private string _KorrigiereGetDate(string selectCommand)
		{
			selectCommand = selectCommand.Replace("GETDATE ()", "NOW()");
			selectCommand = selectCommand.Replace("GETDATE()", "NOW()");
			selectCommand = selectCommand.Replace("Getdate ()", "NOW()");
			selectCommand = selectCommand.Replace("Getdate()", "NOW()");
			selectCommand = selectCommand.Replace("getdate ()", "NOW()");
			selectCommand = selectCommand.Replace("getdate()", "NOW()");
			// Any other spelling, such as "GetDate()", which _EnthaeltGetDate also finds.
			selectCommand = Regex.Replace(selectCommand, @"GETDATE ?\(\)", "NOW()", RegexOptions.IgnoreCase);
			return selectCommand;
		}

		private bool _EnthaeltGetDate(string statement)
		{
			return statement.ToUpper().Contains("GETDATE ()")  ||  statement.ToUpper().Contains("GETDATE()");
		}

		private static bool _EnthaeltTopN(string statement)
		{
			// A statement counts only if it begins with SELECT TOP, optionally after one leading
			// CRLF; a TOP further into the text is left untouched.
			return statement.ToUpper().StartsWith("SELECT TOP") || statement.ToUpper().StartsWith("\r\nSELECT TOP");
		}

		private string _KorrigiereTopN(string statement)
		{
			// Splitting on single spaces keeps the rest of the text. For example, "SELECT TOP 10 *
			// FROM reql" becomes "SELECT * FROM reql  Limit 10", with two spaces because each kept
			// word adds a trailing space.
			var woerter = statement.Split(' ');
			var wert = string.Empty;
			var limit = string.Empty;

			for (var i = 0; i < woerter.Length; i++)
			{
				var wort = woerter[i];
				if (wort.ToUpper() == "TOP")
				{
					wort = woerter[++i];
					limit = wort;
				}
				else
					wert += wort + " ";
			}

			if (string.IsNullOrEmpty(limit))
				return wert;

			return wert + $" Limit {limit}";
		}

		private static bool _EnthaeltSpAufruf(string statement)
		{
			return statement.ToUpper().StartsWith("EXEC ") || statement.ToUpper().StartsWith("EXECUTE ");
		}

		private string _KorrigiereSpAufruf(string statement)
		{
			statement = _UmschliesseParameterlisteMitKlammern(statement);
			return _ErzeugeAufrufMitCallStattExec(statement);
		}

		/// <summary>
		/// For these four spellings Replace swaps every occurrence in the text, not just the first;
		/// any other spelling, such as "Exec", is replaced at the start only.
		/// </summary>
		private string _ErzeugeAufrufMitCallStattExec(string statement)
		{
			if (statement.StartsWith("exec "))
				return statement.Replace("exec ", "CALL ");
			if (statement.StartsWith("EXEC "))
				return statement.Replace("EXEC ", "CALL ");
			if (statement.StartsWith("execute "))
				return statement.Replace("execute ", "CALL ");
			if (statement.StartsWith("EXECUTE "))
				return statement.Replace("EXECUTE ", "CALL ");
			return Regex.Replace(statement, "^EXEC(UTE)? ", "CALL ", RegexOptions.IgnoreCase);
		}

		private string _UmschliesseParameterlisteMitKlammern(string statement)
		{
			// Wraps everything from the first @ to the end of the text. For example, "exec
			// dbo.sp_Ref_Key @Mandant, @Tabelle" becomes "exec sp_Ref_Key (@Mandant, @Tabelle)"
			// after the dbo removal, and then "CALL sp_Ref_Key (@Mandant, @Tabelle)". Without any
			// @, nothing is added.
			var position = statement.IndexOf("@", System.StringComparison.Ordinal);
			if (position > 0)
				statement = statement.Substring(0, position) + "(" + statement.Substring(position) + ")";
			return statement;
		}
	}
}
