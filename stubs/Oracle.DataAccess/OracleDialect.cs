// Part of the stand-in for Oracle.DataAccess.Client: rewrites the Oracle SQL the agent emits into
// PostgreSQL where PostgreSQL rejects it. Small and rule-based, for the statements the agent builds.
using System;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    internal static class OracleDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>begin &lt;statement&gt;; :out := sql%rowcount; end;</summary>
        private static readonly Regex RowCountBlock = new Regex(@"^\s*begin\s+(.*?);?\s*:(\w+)\s*:=\s*sql%rowcount\s*;\s*end\s*;\s*$", Options);

        /// <summary>&lt;insert&gt; returning key into :out</summary>
        private static readonly Regex ReturningInto = new Regex(@"^(.*\s+returning\s+\w+)\s+into\s+:(\w+)\s*$", Options);

        private static readonly Regex AlterSession = new Regex(@"^\s*alter\s+session\s+set\s+current_schema\s*=\s*(\w+)\s*$", Options);

        /// <summary>delete ... where &lt;condition&gt; and rownum &lt; n: at most n - 1 rows.</summary>
        private static readonly Regex RownumDelete = new Regex(@"^\s*delete\s+from\s+(\w+)\s+where\s+(.*?)\s+and\s+rownum\s*<\s*(\d+)\s*$", Options);

        /// <summary>MERGE's "when matched then update set ... where &lt;condition&gt;".</summary>
        private static readonly Regex MatchedWhere = new Regex(@"\bwhen\s+matched\s+then\s+update\s+set\s+((?:(?!\bwhen\s+not\s+matched\b).)*?)\s+where\s+((?:(?!\bwhen\s+not\s+matched\b).)*?)\s*(?=\bwhen\s+not\s+matched\b|$)", Options);

        private static readonly Regex MergeInsertList = new Regex(@"(\bwhen\s+not\s+matched\s+then\s+insert\s*\()([^)]*)", Options);

        private static readonly Tuple<Regex, string>[] Rules =
        {
            Rule(@"\b(\w+)\.nextval\b", "nextval('$1')"),
            Rule(@"\bsystimestamp\b", "localtimestamp"),
            Rule(@"\s+from\s+dual\b", string.Empty),
            Rule(@"\bnvl\s*\(", "coalesce("),
            Rule(@"\bbitand\s*\(\s*([\w.]+)\s*,\s*([\w.]+)\s*\)", "($1 & $2)"),
            // "rownum <= n" before the order by of an unnamed subquery: its first n rows, named.
            Rule(@"\(\s*select\s+([^()]*?)\s+and\s+rownum\s*<=\s*(\d+)\s+(order\s+by\s+[^()]*?)\s*\)", "(select $1 $3 limit $2) rownum_rows"),
            // A qualified column to the left of "=" in a SET list: PostgreSQL takes the bare name.
            Rule(@"(\bset\s+|,\s*)\w+\.(\w+\s*=)", "$1$2")
        };

        /// <summary>A statement for PostgreSQL, with the output parameters its Oracle form filled.</summary>
        internal sealed class Statement
        {
            internal Statement(string sql)
            {
                this.Sql = sql;
            }

            internal string Sql { get; set; }

            /// <summary>The output parameter that takes the rows affected.</summary>
            internal string RowCountInto { get; set; }

            /// <summary>The output parameter that takes the key RETURNING gives.</summary>
            internal string ReturningInto { get; set; }
        }

        internal static Statement Translate(string sql)
        {
            Statement statement = new Statement(sql);
            Match match = AlterSession.Match(sql);
            if (match.Success)
            {
                statement.Sql = "SET search_path TO " + match.Groups[1].Value;
                return statement;
            }
            match = RowCountBlock.Match(sql);
            if (match.Success)
            {
                sql = match.Groups[1].Value;
                statement.RowCountInto = match.Groups[2].Value;
            }
            match = ReturningInto.Match(sql);
            if (match.Success)
            {
                sql = match.Groups[1].Value;
                statement.ReturningInto = match.Groups[2].Value;
            }
            foreach (Tuple<Regex, string> rule in Rules)
            {
                sql = rule.Item1.Replace(sql, rule.Item2);
            }
            sql = RownumDelete.Replace(sql, m => string.Format("delete from {0} where ctid in (select ctid from {0} where {1} limit {2})",
                                                                m.Groups[1].Value, m.Groups[2].Value, int.Parse(m.Groups[3].Value) - 1));
            sql = MatchedWhere.Replace(sql, "when matched and ($2) then update set $1 ");
            sql = MergeInsertList.Replace(sql, m => m.Groups[1].Value + Regex.Replace(m.Groups[2].Value, @"\b\w+\.(\w+)", "$1"));
            statement.Sql = sql;
            return statement;
        }

        private static Tuple<Regex, string> Rule(string pattern, string replacement)
        {
            return Tuple.Create(new Regex(pattern, Options), replacement);
        }
    }
}
