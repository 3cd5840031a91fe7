/*
 * Brings an existing SQLite database in line with the EF Core model without migration files.
 * MigrateAsync lets EnsureCreatedAsync build a fresh database; otherwise it reads the live schema
 * and compares each mapped table with its entity type. Missing tables get CREATE scripts. Tables
 * that differ get an AlterOperation that rebuilds them: copy rows aside, drop, recreate, then copy
 * the data back with per-column conversions. All creates run before any rebuild, and the first
 * failing command is logged and rethrown, so the rest are not run.
 */
using System.Globalization;
using System.Text;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Sqlite.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;

namespace Welrevel.Extensions.EntityFrameworkCore;

public class DbContextMigratior
{
    private DbContext _dbContext;
    private ILogger _logger;
    /// <summary>
    /// Unix seconds of the current UTC time minus 50 years, computed once per instance; it suffixes
    /// every temporary table name, so tables rebuilt by one instance share it and differ only by
    /// table name.
    /// </summary>
    private readonly long Timestamp;
    public DbContextMigratior(DbContext dbContext, ILogger logger)
    {
        _dbContext = dbContext;
        _logger = logger;

        DateTimeOffset now = DateTimeOffset.UtcNow;
        now = now.AddYears(-50);
        Timestamp = now.ToUnixTimeSeconds();
    }

    public async Task MigrateAsync(CancellationToken cancellationToken = default)
    {
        // True means the database was just created from the model, so there is nothing to compare.
        var result = await _dbContext.Database.EnsureCreatedAsync(cancellationToken).ConfigureAwait(false);
        if (result == true) return;

        IDiagnosticsLogger<DbLoggerCategory.Scaffolding> diagnosticsLogger = _dbContext.GetService<IDiagnosticsLogger<DbLoggerCategory.Scaffolding>>();
        IRelationalTypeMappingSource mappingSource = _dbContext.GetService<IRelationalTypeMappingSource>();
        SqliteDatabaseModelFactory factory = new(diagnosticsLogger, mappingSource);
        // Reads the schema that already exists, from the context's own connection string, as a
        // scaffolding DatabaseModel.
        DatabaseModel model = factory.Create(_dbContext.Database.GetDbConnection().ConnectionString, new DatabaseModelFactoryOptions());
        IEnumerable<IEntityType> entityTypes = _dbContext.GetService<IDesignTimeModel>().Model.GetEntityTypes();
        List<string> createScripts = [];
        List<AlterOperation> alters = [];
        foreach (IEntityType type in entityTypes)
        {
            string? tableName = type.GetTableName();
            // Table names are compared case-sensitively here, while column names elsewhere are
            // compared ignoring case.
            DatabaseTable? dbTable = model.Tables.FirstOrDefault(x => x.Name == tableName);
            if (dbTable == null)
            {
                createScripts.Add(GenerateCreateTableScript(type));
            }
            else if (!DiffTable(dbTable, type))
            {
                alters.Add(GenerateUpdateTableScript(dbTable, type));
            }
        }

        // Creates run first and in model order; a failure is logged and rethrown, which skips all
        // remaining creates and every alter.
        foreach (string command in createScripts)
        {
            try
            {
                await _dbContext.Database.ExecuteSqlRawAsync(command, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "创建表时发生异常");
                throw;
            }
        }

        foreach (AlterOperation command in alters)
        {
            try
            {
                await command.ExectueAsync(_dbContext.Database, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "更新表架构时发生异常");
                throw;
            }
        }
    }

    /// <summary>
    /// Returns true only when the table and the entity have the same set of columns and each column
    /// matches in nullability and store type. The first mismatch returns false. ToDictionary throws
    /// if two properties map to the same column name.
    /// </summary>
    private static bool DiffTable(DatabaseTable table, IEntityType entityType)
    {
        var members = entityType.GetFlattenedProperties().ToDictionary(x => x.GetMappedColumnName(), x => x);
        bool DiffColumn(DatabaseTable table, string propertyName, IProperty property)
        {
            var column = table.Columns.FirstOrDefault(x => string.Equals(x.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (column == null) return false;
            if (column.IsNullable != property.IsNullable) return false;
            if (!string.Equals(column.StoreType, property.GetColumnType(), StringComparison.OrdinalIgnoreCase)) return false;
            return true;
        }

        foreach (var column in table.Columns)
        {
            // This lookup uses the dictionary's default case-sensitive comparer, so an extra
            // column or a column whose name differs only in case counts as a mismatch.
            if (!members.ContainsKey(column.Name)) return false;
        }

        foreach (var pair in members)
        {
            if (!DiffColumn(table, pair.Key, pair.Value)) return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the five statements that rebuild one table; the two member lists line up by position
    /// because both come from the same loop and skip rule.
    /// </summary>
    private AlterOperation GenerateUpdateTableScript(DatabaseTable table, IEntityType entityType)
    {
        List<string> GetMemberNames(DatabaseTable mapping, IEntityType type, bool selectValue)
        {
            var items = new List<string>();
            var members = type.GetFlattenedProperties();
            foreach (var member in members)
            {
                // An integer primary key generated on add, with no old column, is left out of both
                // lists, so SQLite assigns fresh key values to the copied rows.
                if (member.ValueGenerated == ValueGenerated.OnAdd && member.ClrType.IsIntegerType() && member.IsPrimaryKey()
                    && !mapping.Columns.Any(x => string.Equals(x.Name, member.GetMappedColumnName(), StringComparison.OrdinalIgnoreCase))) continue;
                var tgtMember = member.GetMappedColumnName();
                // With selectValue false the item is the target column name for the INSERT list;
                // with true it is the expression read from the temporary copy.
                if (selectValue)
                {
                    var column = mapping.Columns.FirstOrDefault(x => string.Equals(x.Name, tgtMember, StringComparison.OrdinalIgnoreCase));
                    if (column != null)
                    {
                        if (IsTypeCompatibled(column.StoreType, member.ClrType))
                        {
                            // Example: old "Age" is nullable INTEGER and the property is a
                            // non-null int with no default, giving CASE WHEN "Age" IS NULL THEN 0
                            // ELSE "Age" END.
                            if (column.IsNullable && !member.IsNullable)
                            {
                                var defaultValue = GetRequiredDefaultLiteralValue(member);
                                items.Add($"CASE WHEN \"{tgtMember}\" IS NULL THEN {defaultValue} ELSE \"{tgtMember}\" END");
                            }
                            else
                            {
                                items.Add($"\"{tgtMember}\"");
                            }
                        }
                        else
                        {
                            // An incompatible old column is not read; every row gets the
                            // property's default literal instead.
                            items.Add(GetRequiredDefaultLiteralValue(member));
                        }
                    }
                    else
                    {
                        items.Add(GetRequiredDefaultLiteralValue(member));
                    }
                }
                else
                {
                    items.Add($"\"{tgtMember}\"");
                }
            }

            return items;
        }

        var tableName = entityType.GetTableName() ?? entityType.Name;
        var temp = $"Temp_{tableName}_{Timestamp}";
        string sourceMembers = string.Join(", ", GetMemberNames(table, entityType, false));
        string targetMembers = string.Join(", ", GetMemberNames(table, entityType, true));
        return new AlterOperation(_logger)
        {
            CreateTemp = $"CREATE TABLE \"{temp}\" AS SELECT * FROM \"{tableName}\";",
            DropOldTable = $"DROP TABLE \"{tableName}\";",
            CreateNewTable = GenerateCreateTableScript(entityType),
            CopyData = $"INSERT INTO \"{tableName}\" ({sourceMembers}) SELECT {targetMembers} FROM \"{temp}\";",
            DropTemp = $"DROP TABLE \"{temp}\";",
        };
    }

    /// <summary>
    /// Holds one table rebuild; the five statements must run in the order ExectueAsync uses, since
    /// each depends on the previous one.
    /// </summary>
    private class AlterOperation(ILogger logger)
    {
        public required string CreateTemp;
        public required string DropOldTable;
        public required string CreateNewTable;
        public required string CopyData;
        public required string DropTemp;

        public async Task ExectueAsync(DatabaseFacade database, CancellationToken cancellationToken = default)
        {
            try
            {
                await database.ExecuteSqlRawAsync($"PRAGMA foreign_keys = 0;", cancellationToken).ConfigureAwait(false);
                // If any statement throws before CommitAsync, disposing the uncommitted
                // transaction rolls back every step, including the drop of the old table.
                await using var transaction = await database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false);
                await database.ExecuteSqlRawAsync(CreateTemp, cancellationToken).ConfigureAwait(false);
                await database.ExecuteSqlRawAsync(DropOldTable, cancellationToken).ConfigureAwait(false);
                await database.ExecuteSqlRawAsync(CreateNewTable, cancellationToken).ConfigureAwait(false);
                try
                {
                    await database.ExecuteSqlRawAsync(CopyData, cancellationToken).ConfigureAwait(false);
                    await database.ExecuteSqlRawAsync(DropTemp, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "迁移数据时发生异常");
                    throw;
                }
                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success and on failure, so foreign key enforcement is restored whatever
                // happens.
                await database.ExecuteSqlRawAsync($"PRAGMA foreign_keys = 1;", cancellationToken).ConfigureAwait(false);
            }
        }

    }

    /// <summary>
    /// Returns false only for two cases: a string, date/time or Guid property whose column is not
    /// TEXT, or a number property whose column is TEXT or BLOB. Any other pairing is treated as
    /// compatible.
    /// </summary>
    private static bool IsTypeCompatibled(string storeType, Type propertyType)
    {
        if (propertyType == typeof(string)
            || propertyType == typeof(DateTime)
            || propertyType == typeof(DateTimeOffset)
            || propertyType == typeof(Guid)
            || propertyType == typeof(DateOnly))
        {
            if (!string.Equals(storeType, "TEXT", StringComparison.OrdinalIgnoreCase)) return false;
        }

        if (propertyType.IsNumberType())
        {
            if (string.Equals(storeType, "TEXT", StringComparison.OrdinalIgnoreCase)
                || string.Equals(storeType, "BLOB", StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }

    #region scripts

    /// <summary>
    /// Emits the column definitions, then a table-level PRIMARY KEY clause right after the last
    /// column, then one statement per index on its own line. The whole string is later run as a
    /// single raw command. An entity with no properties gets no PRIMARY KEY clause.
    /// </summary>
    protected string GenerateCreateTableScript(IEntityType entityType)
    {
        StringBuilder builder = new();
        builder.Append($"CREATE TABLE \"{entityType.GetTableName() ?? entityType.Name}\"(");
        IKey? primaryKey = entityType.FindPrimaryKey();
        List<IProperty> columns = [.. entityType.GetFlattenedProperties()];
        for (int i = 0; i < columns.Count; i++)
        {
            var property = columns[i];
            GenerateColumnScript(builder, property);
            if (i < columns.Count - 1)
            {
                builder.Append(',');
            }
            else
            {
                // The key clause is added only after the last column, so it stays inside the
                // parentheses after all column definitions.
                if (primaryKey is not null)
                {
                    builder.Append(", PRIMARY KEY (");
                    for (int j = 0; j < primaryKey.Properties.Count; j++)
                    {
                        IProperty key = primaryKey.Properties[j];
                        builder.Append($"\"{key.GetMappedColumnName()}\"");
                        if (j < primaryKey.Properties.Count - 1) builder.Append(',');
                    }
                    builder.Append(')');
                }
            }
        }

        builder.AppendLine(");");
        foreach (var index in entityType.GetIndexes())
        {
            GenerateCreateIndexScript(builder, entityType, index);
        }

        return builder.ToString();
    }

    protected virtual void GenerateCreateIndexScript(StringBuilder builder, IEntityType table, IIndex index)
    {
        string tableName = table.GetTableName() ?? table.Name;
        // Without a configured name the index is named from property names, not column names, e.g.
        // IX_Users_Email_Tenant.
        string indexName = index.Name ?? $"IX_{tableName}_{string.Join('_', index.Properties.Select(x => x.Name))}";
        if (index.IsUnique)
        {
            builder
                .Append("CREATE UNIQUE INDEX ");
        }
        else
        {
            builder
            .Append("CREATE INDEX ");
        }
        builder
        .Append($"\"{indexName}\" ON \"{tableName}\" (");
        for (int i = 0; i < index.Properties.Count; i++)
        {
            builder.Append($"\"{index.Properties[i].GetColumnName()}\"");
            // A null IsDescending means every column is ascending; otherwise each flag applies to
            // the column at the same position.
            if (index.IsDescending?[i] == true) builder.Append(" DESC");
            if (i < index.Properties.Count - 1)
            {
                builder.Append(',');
            }
        }
        builder.AppendLine(");");
    }

    protected virtual void GenerateColumnScript(StringBuilder builder, IProperty property)
    {
        // Uses only the first table mapping; a property with no column mapping writes nothing.
        var tableColumnMapping = property.GetTableColumnMappings().FirstOrDefault();
        if (tableColumnMapping == null) return;
        builder
        .Append($"\"{tableColumnMapping.Column.Name}\" ");

        builder
        .Append(tableColumnMapping.Column.StoreType);

        if (property.TryGetDefaultValue(out var value))
        {
            // A configured default of null adds no DEFAULT clause, which for a column is the same
            // as no default.
            if (value != null) builder
                .Append($" DEFAULT {GetLiteralValue(value)}");
        }
        if (property.IsNullable == false)
        {
            builder.Append(" NOT NULL");
        }
    }

    /// <summary>
    /// Picks the value used when a non-null column has no data to copy: the configured default
    /// first, then NULL for nullable properties, then a zero-like literal by CLR type, and "0" for
    /// anything else.
    /// </summary>
    private static string GetRequiredDefaultLiteralValue(IProperty property)
    {
        if (property.TryGetDefaultValue(out var value) && value != null) return GetLiteralValue(value);
        if (property.IsNullable) return "NULL";

        if (property.ClrType == typeof(string)) return "''";
        if (property.ClrType == typeof(Guid)) return $"'{Guid.Empty}'";
        if (property.ClrType == typeof(DateTimeOffset)) return "'0001-01-01 00:00:00+00:00'";
        if (property.ClrType == typeof(DateTime) || property.ClrType == typeof(DateOnly)) return "'0001-01-01'";
        if (property.ClrType == typeof(TimeOnly)) return "'00:00:00'";
        return "0";
    }
    /// <summary>
    /// Turns a CLR value into a SQLite literal. Strings have embedded quotes doubled, e.g. O'Brien
    /// becomes 'O''Brien'. Booleans become 1 or 0.
    /// </summary>
    private static string GetLiteralValue(object? defaultValue)
    {
        if (defaultValue == null) return "NULL";
        if (defaultValue is bool boolValue)
        {
            return boolValue ? "1" : "0";
        }
        if (defaultValue is string strValue)
        {
            return "'" + strValue.Replace("'", "''") + "'";
        }
        if (defaultValue is Guid guidValue)
        {
            return $"'{guidValue}'";
        }
        if (defaultValue is DateTime dateTime)
        {
            return $"'{dateTime:yyyy-MM-dd HH:mm:ss.fff}'";
        }
        if (defaultValue is DateTimeOffset dateTimeOffset)
        {
            // This format has no offset part, so only the date and time as stored in the value are
            // written.
            return $"'{dateTimeOffset:yyyy-MM-dd HH:mm:ss.fff}'";
        }
        if (defaultValue is DateOnly dateOnly)
        {
            return $"'{dateOnly:yyyy-MM-dd}'";
        }
        if (defaultValue is TimeOnly timeOnly)
        {
            return $"'{timeOnly:HH:mm:ss}'";
        }

        if (defaultValue is Enum enumValue)
        {
            // Enums are written as their underlying integer, e.g. a value whose underlying number
            // is 2 gives 2, never its name.
            return Convert.ToString(Convert.ChangeType(enumValue, Enum.GetUnderlyingType(enumValue.GetType()), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)!;
        }

        // Invariant culture keeps numbers in a form SQL accepts, e.g. 1.5 stays 1.5 and never
        // becomes 1,5.
        return Convert.ToString(defaultValue, CultureInfo.InvariantCulture)!;
    }

    #endregion
}
