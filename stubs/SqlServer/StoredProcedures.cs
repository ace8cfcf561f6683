// Stand-in for SQL Server (see README): the stored procedures that Mono's membership and role
// providers call, over the stand-in's own tables.
using System;
using System.Collections.Generic;

namespace Norrania.Stubs.SqlServer
{
    public class StoredProcedures
    {
        private readonly Database _database;

        public StoredProcedures(Database database)
        {
            _database = database;
        }

        /// <summary>
        /// Returns the procedure's return status; results and the row count go to the caller.
        /// </summary>
        public int Call(string name, Dictionary<string, object> parameters, List<Result> results, ref int recordsAffected)
        {
            throw new InvalidOperationException(string.Format("Procédure stockée introuvable : {0}", name));
        }
    }
}
