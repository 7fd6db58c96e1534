/*
 * Returns new database settings that keep the server but swap the database name.
 */
using VELVAVIK.Server.Configurator.Models;

namespace VELVAVIK;

public static class DbSettingsExtensions
{
    public static DbSettings WithDatabase(this DbSettings dbSettings, string database) =>
        new DbSettings(dbSettings.Server, database);
}
