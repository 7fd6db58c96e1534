/*
 * Runs single queries and commands against SQL Server, each on its own connection built from
 * DbSettings. Most reads go through ExecuteCommandScalarAsync, which catches any failure and
 * returns the type's default, so a false or zero result can also mean the server could not be
 * reached. Text placed inside quoted literals goes through EscapeSqlLiteral first.
 * EnableFilestreamAsync and ChangeFullTextServicePropertyAsync, which change settings, let their
 * exceptions reach the caller.
 */
namespace VELVAVIK.Server.Configurator.Helpers;

using Microsoft.Data.SqlClient;
using VELVAVIK.Server.Configurator.Models;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

[ExcludeFromCodeCoverage]
public static class SqlHelper
{
    public static async Task<T?> ReadServerPropertyAsync<T>(DbSettings dbSettings, string property)
    {
        // The property name becomes a quoted literal, so ProductVersion gives SELECT
        // SERVERPROPERTY('ProductVersion'). Any failure yields default.
        return await ExecuteCommandScalarAsync<T>(dbSettings, $"SELECT SERVERPROPERTY('{EscapeSqlLiteral(property)}')");
    }

    public static async Task<T?> ReadConfigurationValueAsync<T>(DbSettings dbSettings, string configurationFunction)
    {
        // The name follows @@ and cannot be quoted, so only letters, digits and underscores are
        // accepted. Anything else, or null, returns default without running a query.
        if (configurationFunction is null || !Regex.IsMatch(configurationFunction, @"^\w+$"))
        {
            return default;
        }

        return await ExecuteCommandScalarAsync<T>(dbSettings, $"SELECT @@{configurationFunction}");
    }

    public static async Task EnableFilestreamAsync(DbSettings dbSettings, FilestreamAccessLevel filestreamAccessLevel)
    {
        using (var connection = new SqlConnection(dbSettings.GetConnectionString()))
        {
            await connection.OpenAsync();
            var commandToEnableFilestream = connection.CreateCommand();
            // Levels above FullAccessEnabled are clamped to it by numeric value. The setting only
            // takes effect after RECONFIGURE, which runs next on the same connection.
            commandToEnableFilestream.CommandText = $"EXEC sp_configure filestream_access_level, {Math.Min((int)filestreamAccessLevel, (int)FilestreamAccessLevel.FullAccessEnabled)}";
            await commandToEnableFilestream.ExecuteNonQueryAsync();
            var commandToSaveChanges = connection.CreateCommand();
            commandToSaveChanges.CommandText = "RECONFIGURE";
            await commandToSaveChanges.ExecuteNonQueryAsync();
            await connection.CloseAsync();
        }
    }

    public static async Task<string> ReadFullTextServicePropertyAsync(DbSettings dbSettings, string property)
    {
        string value = string.Empty;
        try
        {
            using (var connection = new SqlConnection(dbSettings.GetConnectionString()))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = $"EXEC sp_fulltext_service '{EscapeSqlLiteral(property)}'";
                var reader = await command.ExecuteReaderAsync();
                // If several rows come back, the last row's Configuration Value is kept. No rows,
                // or any error, leave the empty string.
                while (await reader.ReadAsync())
                {
                    value = reader["Configuration Value"].ToString()!;
                }
                await connection.CloseAsync();
            }

        }
        catch { }
        return value;
    }

    public static async Task ChangeFullTextServicePropertyAsync(DbSettings dbSettings, string property, string value)
    {
        using (var connection = new SqlConnection(dbSettings.GetConnectionString()))
        {
            await connection.OpenAsync();
            var command = connection.CreateCommand();
            command.CommandText = $"EXEC sp_fulltext_service '{EscapeSqlLiteral(property)}', '{EscapeSqlLiteral(value)}'";
            await command.ExecuteNonQueryAsync();
            await connection.CloseAsync();
        }
    }

    public static async Task<bool> IsFullTextDocumentTypeRegisteredAsync(DbSettings dbSettings, string documentType)
    {
        // A leading dot is added, so pass the extension without it: pdf is looked up as .pdf. A
        // failed query counts as not registered.
        return await ExecuteCommandScalarAsync<int>(dbSettings, $"SELECT COUNT(*) FROM sys.fulltext_document_types WHERE document_type = '.{EscapeSqlLiteral(documentType)}'") == 1;
    }

    public static async Task<bool> IsCurrentUserSysadminAsync(DbSettings dbSettings)
    {
        // IS_SRVROLEMEMBER gives 1 only for members, and an error yields 0, so both non-members
        // and failures give false.
        return await ExecuteCommandScalarAsync<int>(dbSettings, "SELECT IS_SRVROLEMEMBER('sysadmin')") == 1;
    }

    public static async Task<bool> DatabaseContainsFilestreamColumnAsync(DbSettings dbSettings)
    {
        // Checks sys.columns of the database the connection opens in.
        return await ExecuteCommandScalarAsync<int>(dbSettings, "SELECT COUNT(*) FROM sys.columns WHERE is_filestream = 1") > 0;
    }

    public static async Task<string?> FindVELVAVIKDatabaseOnInstanceAsync(DbSettings dbSettings)
    {
        string? database = null;
        try
        {
            using (var connection = new SqlConnection(dbSettings.GetConnectionString()))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT name FROM sys.databases";
                var reader = await command.ExecuteReaderAsync();
                // Each candidate is checked on its own connection, built through WithDatabase,
                // while this reader stays open. The first match wins and ends the loop. A database
                // that cannot be opened or queried is skipped, and a failure to list the databases
                // returns null.
                while (await reader.ReadAsync())
                {
                    string? db = reader["name"] as string;
                    try
                    {
                        if (await IsVELVAVIKDatabaseAsync(dbSettings.WithDatabase(db)))
                        {
                            database = db;
                            break;
                        }
                    }
                    catch { }
                }
                await connection.CloseAsync();
            }

        }
        catch { }
        return database;
    }

    public static async Task<bool> IsLoginEnabledAsync(DbSettings dbSettings)
    {
        // True only if a connection can be opened and logged in with these settings, because any
        // failure yields 0.
        return await ExecuteCommandScalarAsync<int>(dbSettings, "SELECT 1") == 1;
    }

    private static async Task<bool> IsVELVAVIKDatabaseAsync(DbSettings dbSettings)
    {
        // In LIKE, [_] matches a literal underscore, so this looks for a table whose name begins
        // with __DT_ and not for any two characters followed by DT.
        string command = @"
IF EXISTS (SELECT 1 FROM sys.tables WHERE name LIKE '[_][_]DT[_]%')
	SELECT 1
ELSE
	SELECT 0";

        return await ExecuteCommandScalarAsync<int>(dbSettings, command) == 1;
    }

    private static async Task<T?> ExecuteCommandScalarAsync<T>(DbSettings dbSettings, string commandText)
    {
        try
        {
            using (var connection = new SqlConnection(dbSettings.GetConnectionString()))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = commandText;
                var result = await command.ExecuteScalarAsync();
                await connection.CloseAsync();
                // Enums are parsed from the result's text, which accepts either a member name or a
                // numeric value.
                if(typeof(T).IsEnum)
                {
                    return (T)Enum.Parse(typeof(T), result!.ToString()!);
                }
                // Any exception while connecting, executing or converting falls through to return
                // default. This includes a NULL result when T is a value type.
                return (T)Convert.ChangeType(result, typeof(T));
            }

        }
        catch
        {
        }
        return default;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a '...' literal: O'Neil becomes O''Neil.
    /// Null stays null.
    /// </summary>
    private static string? EscapeSqlLiteral(string? value)
    {
        return value?.Replace("'", "''");
    }
}
