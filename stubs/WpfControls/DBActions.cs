// Stand-in for WpfControls' database actions: connect to an existing (or, if allowed, new) database.
using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace WpfControls
{
    public abstract class CustomDBAction
    {
        public string ConnectionString { get; set; }
        public abstract void Execute();
    }

    public class ConnectToExisting : CustomDBAction
    {
        readonly DbMigrationsConfiguration configuration;

        public ConnectToExisting(string connectionString, DbMigrationsConfiguration configuration)
        {
            ConnectionString = connectionString;
            this.configuration = configuration;
        }

        public bool AllowUpdate { get; set; }

        public override void Execute()
        {
            DbContext context;
            try { context = (DbContext)Activator.CreateInstance(configuration.ContextType, ConnectionString); }
            catch (Exception e) { throw Fail("cannot create the database context", e); }
            using (context)
            {
                bool exists;
                try { exists = context.Database.Exists(); }
                catch (Exception e) { throw Fail("cannot reach the database", e); }
                if (!exists && !AllowUpdate)
                    throw new InvalidOperationException($"The database of connection \"{ConnectionString}\" does not exist.");
                try
                {
                    if (!exists) context.Database.Create();
                    else if (AllowUpdate) context.Database.Initialize(true);
                    var connection = context.Database.Connection;
                    connection.Open();
                    connection.Close();
                }
                catch (Exception e) { throw Fail("cannot open the database", e); }
            }
        }

        Exception Fail(string what, Exception e) =>
            new InvalidOperationException($"Connection \"{ConnectionString}\": {what}: {e.GetBaseException().Message}", e);
    }
}
