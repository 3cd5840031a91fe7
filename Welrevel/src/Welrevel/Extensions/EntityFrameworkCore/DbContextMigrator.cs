/*
 * Compares an Entity Framework model with a scaffolded DatabaseTable and writes SQL text to bring
 * the table in line with it, using TEXT, INTEGER and BLOB store types. DiffTableColumn decides
 * whether the columns differ. GenerateUpdateTableColumnScript then builds a rebuild plan: copy the
 * table to a temp table, drop it, create it again from the model, copy the rows back, and drop the
 * temp table. GenerateUpdateTableIndexScript creates or drops only indexes.
 * GetRequiredDefaultLiteralValue and GetLiteralValue turn default values into SQL literals for
 * column definitions and for rows being copied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace Welrevel.Extensions.EntityFrameworkCore;

public class DbContextMigrator
{
    /// <summary>
    /// Unix seconds of the moment fifty years before construction. It is read only to form the temp
    /// table name, such as Temp_Users_&lt;Timestamp&gt;.
    /// </summary>
    private readonly long Timestamp;
    private readonly DbContext _dbContext;
    private readonly ILogger _logger;

    private DbContextMigrator(DbContext dbContext, ILogger logger)
    {
        var now = DateTimeOffset.UtcNow;
        now = now.AddYears(-50);
        Timestamp = now.ToUnixTimeSeconds();
        _dbContext = dbContext;
        _logger = logger;
    }

    /// <summary>
    /// The scripts only work in this order: CreateTemp, DropOldTable, CreateNewTable, CopyData,
    /// DropTemp. CopyData reads from the temp table and writes into the recreated table, so both of
    /// them must exist by then.
    /// </summary>
    private class AlterOperation(ILogger logger)
    {
        private readonly ILogger _logger = logger;

        public required string CreateTemp;
        public required string DropOldTable;
        public required string CreateNewTable;
        public required string CopyData;
        public required string DropTemp;
    }

    /// <summary>
    /// Yields the type's own flattened properties first, then recurses depth-first into each
    /// directly derived type, so one list covers a whole hierarchy that maps to one table.
    /// </summary>
    private static IEnumerable<IProperty> GetAllProperties(IEntityType entityType)
    {
        foreach (var property in entityType.GetFlattenedDeclaredProperties())
        {
            yield return property;
        }

        foreach (var derivedType in entityType.GetDirectlyDerivedTypes())
        {
            foreach (var derivedProperty in GetAllProperties(derivedType))
            {
                yield return derivedProperty;
            }
        }
    }

    /// <summary>
    /// 检查表列定义是否发生改变
    /// </summary>
    private static bool DiffTableColumn(DatabaseTable table, List<IProperty> properties)
    {
        // Mapped column names must be distinct ignoring case, because ToDictionary throws on a
        // duplicate key.
        var dictionary = properties.ToDictionary(x => x.GetMappedColumnName(), x => x, StringComparer.OrdinalIgnoreCase);

        // Returns true when the column matches, meaning it exists, has the same nullability and
        // has the same store type ignoring case. False marks a difference.
        static bool DiffColumn(DatabaseTable table, string propertyName, IProperty property)
        {
            var column = table.Columns.FirstOrDefault(x => string.Equals(x.Name, propertyName, StringComparison.OrdinalIgnoreCase));

            if (column == null)
            {
                return false;
            }

            if (column.IsNullable != property.IsNullable)
            {
                return false;
            }

            if (!string.Equals(column.StoreType, property.GetColumnType(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        // The first loop catches database columns that the model no longer has. The second catches
        // model columns that are missing or changed. For example, an old Name TEXT NULL column
        // against a non-nullable string property fails the nullability check, so the method
        // returns true.
        foreach (var item in table.Columns)
        {
            if (!dictionary.ContainsKey(item.Name))
            {
                return true;
            }
        }

        foreach (var item in dictionary)
        {
            if (!DiffColumn(table, item.Key, item.Value))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 检查是否需要更新表列定义
    /// </summary>
    private AlterOperation? GenerateUpdateTableColumnScript(DatabaseTable table, IEntityType entityType, List<IProperty> properties)
    {
        var targetTableName = entityType.GetTableName() ?? entityType.Name;
        var tempTableName = $"Temp_{targetTableName}_{Timestamp}";

        static List<string> GetMemberNames(DatabaseTable table, IEntityType entityType, List<IProperty> properties, bool selectValue)
        {
            List<string> memberNames = [];

            foreach (var property in properties)
            {
                // An auto-increment integer key that the old table lacks is left out of both
                // lists, so the new table generates its values instead of receiving copied ones.
                if (property.ValueGenerated == ValueGenerated.OnAdd && property.ClrType.IsIntegerType() && property.IsPrimaryKey()
                    && table.Columns.All(x => !string.Equals(x.Name, property.GetMappedColumnName(), StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var columnName = property.GetMappedColumnName();
                // Both calls apply the same skip rule and the same property order, so the INSERT
                // column list and the SELECT expressions line up one to one.
                if (!selectValue)
                {
                    memberNames.Add($"\"{columnName}\"");
                    continue;
                }

                // 同类型不存在数据损害风险，可直接返回原列，但如果原表的列存在默认值且新列值为null导致非空约束失败，需要调整SQL语句
                var oldColumn = table.Columns.FirstOrDefault(x => string.Equals(x.Name, columnName, StringComparison.OrdinalIgnoreCase));
                // When the old column is missing or fails IsTypeCompatible, its data is not copied
                // and a literal default is selected instead. For example, an int property against
                // an old TEXT column gets 0.
                if (oldColumn != null && IsTypeCompatible(oldColumn.StoreType, property.ClrType))
                {
                    if (oldColumn.IsNullable && !property.IsNullable)
                    {
                        var defaultValue = GetRequiredDefaultLiteralValue(property);
                        // For example, an old nullable Count column becoming NOT NULL with default
                        // 5 gives CASE WHEN "Count" IS NULL THEN 5 ELSE "Count" END, so copying
                        // does not break the new constraint.
                        memberNames.Add($"CASE WHEN \"{columnName}\" IS NULL THEN {defaultValue} ELSE \"{columnName}\" END");
                    }
                    else
                    {
                        memberNames.Add($"\"{columnName}\"");
                    }
                }
                else
                {
                    memberNames.Add(GetRequiredDefaultLiteralValue(property));
                }
            }

            return memberNames;
        }

        // 创建临时表
        var createTempTableScript = $"CREATE TABLE \"{tempTableName}\" AS SELECT * FROM \"{targetTableName}\";";
        // 删除旧表
        var dropOldTableScript = "DROP TABLE \"" + targetTableName + "\";";
        // 创建新表
        var createNewTableScript = GenerateCreateTableScript(entityType, properties);
        // 复制数据
        var copyDataScript = $"INSERT INTO \"{targetTableName}\" ({string.Join(", ", GetMemberNames(table, entityType, properties, false))}) SELECT {string.Join(", ", GetMemberNames(table, entityType, properties, true))} FROM \"{tempTableName}\";";
        // 删除临时表
        var dropTempTableScript = "DROP TABLE \"" + tempTableName + "\";";

        return new AlterOperation(_logger)
        {
            CreateTemp = createTempTableScript,
            DropOldTable = dropOldTableScript,
            CreateNewTable = createNewTableScript,
            CopyData = copyDataScript,
            DropTemp = dropTempTableScript,
        };
    }

    private static bool IsTypeCompatible(string storeType, Type propertyType)
    {
        // Only the mismatches listed here are rejected; any pairing that none of these checks
        // rules out returns true. A string property needs TEXT, a bool needs INTEGER, and a byte
        // array needs BLOB.
        if (propertyType == typeof(string)
            || propertyType == typeof(DateTime)
            || propertyType == typeof(DateTimeOffset)
            || propertyType == typeof(Guid)
            || propertyType == typeof(DateOnly))
        {
            if (!string.Equals(storeType, "TEXT", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        if (propertyType == typeof(bool) && !string.Equals(storeType, "INTEGER", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (propertyType.IsNumberType())
        {
            if (string.Equals(storeType, "TEXT", StringComparison.OrdinalIgnoreCase)
                || string.Equals(storeType, "BLOB", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        if (propertyType == typeof(byte[])
            && !string.Equals(storeType, "BLOB", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 生成新建表语句
    /// </summary>
    private static string GenerateCreateTableScript(IEntityType entityType, List<IProperty> properties)
    {
        var sb = new System.Text.StringBuilder();

        // The PRIMARY KEY clause is added only after the last property. With properties Id and
        // Name keyed on Id, the output is CREATE TABLE "T"("Id" INTEGER NOT NULL,"Name" TEXT,
        // PRIMARY KEY ("Id")); and composite keys list their columns separated by commas.
        sb.Append($"CREATE TABLE \"{entityType.GetTableName() ?? entityType.Name}\"(");

        var primaryKey = entityType.FindPrimaryKey();

        for (var i = 0; i < properties.Count; i++)
        {
            var property = properties[i];

            GenerateColumnScript(sb, property);

            if (i < properties.Count - 1)
            {
                sb.Append(',');
            }
            else if (primaryKey != null)
            {
                sb.Append(", PRIMARY KEY (");

                for (var j = 0; j < primaryKey.Properties.Count; j++)
                {
                    var columnName = primaryKey.Properties[j].GetMappedColumnName();
                    sb.Append($"\"{columnName}\"");
                    if (j < primaryKey.Properties.Count - 1)
                    {
                        sb.Append(',');
                    }
                }

                sb.Append(')');
            }
        }

        sb.AppendLine(");");

        foreach (var index in entityType.GetIndexes())
        {
            sb.AppendLine(GenerateCreateIndexScript(entityType, index));
        }

        return sb.ToString();
    }

    private static List<string> GenerateUpdateTableIndexScript(DatabaseTable table, IEntityType entityType)
    {
        var tableName = entityType.GetTableName() ?? table.Name;
        var scripts = new List<string>();
        // An unnamed index gets IX_{table}_{property names joined by _}, built from property names
        // rather than column names, for example IX_Users_Email. GenerateCreateIndexScript uses the
        // same rule, so the names stay in step.
        var definedIndexes = entityType.GetIndexes().ToDictionary(index => index.Name ?? $"IX_{tableName}_{string.Join('_', index.Properties.Select(x => x.Name))}", index => index);

        foreach (var (indexName, index) in definedIndexes)
        {
            // Index names are compared exactly and are case-sensitive, unlike the column
            // comparison.
            if (!table.Indexes.Any(x => x.Name == indexName))
            {
                scripts.Add(GenerateCreateIndexScript(entityType, index, indexName));
            }
        }

        foreach (var index in table.Indexes)
        {
            var name = index.Name;

            // Database indexes without a name are never dropped.
            if (name != null && !definedIndexes.ContainsKey(name))
            {
                scripts.Add("DROP INDEX \"" + name + "\";");
            }
        }

        return scripts;
    }

    private static string GenerateCreateIndexScript(IEntityType table, IIndex index, string? indexName = null)
    {
        var tableName = table.GetTableName() ?? table.Name;
        indexName ??= index.Name ?? $"IX_{tableName}_{string.Join('_', index.Properties.Select(x => x.Name))}";
        var sb = new System.Text.StringBuilder();

        if (index.IsUnique)
        {
            sb.Append("CREATE UNIQUE INDEX ");
        }
        else
        {
            sb.Append("CREATE INDEX ");
        }

        sb.Append($"\"{indexName}\" ON \"{tableName}\" (");

        for (var i = 0; i < index.Properties.Count; i++)
        {
            sb.Append($"\"{index.Properties[i].GetMappedColumnName()}\"");

            // A null or shorter IsDescending list leaves the remaining columns ascending.
            if (index.IsDescending != null && index.IsDescending.Count > i && index.IsDescending[i])
            {
                sb.Append(" DESC");
            }

            if (i < index.Properties.Count - 1)
            {
                sb.Append(',');
            }
        }

        sb.AppendLine(");");
        return sb.ToString();
    }

    private static void GenerateColumnScript(System.Text.StringBuilder builder, IProperty property)
    {
        // Only the first table column mapping is used. A property with no mapping adds no text at
        // all.
        var columnMapping = property.GetTableColumnMappings().FirstOrDefault();

        if (columnMapping == null)
        {
            return;
        }

        builder.Append($"\"{columnMapping.Column.Name}\" ");
        builder.Append(columnMapping.Column.StoreType);

        // A configured default of null adds no DEFAULT clause.
        if (property.TryGetDefaultValue(out var defaultValue) && defaultValue != null)
        {
            builder.Append($" DEFAULT {GetLiteralValue(property, defaultValue)}");
        }

        if (!property.IsNullable)
        {
            builder.Append(" NOT NULL");
        }
    }

    private static string GetRequiredDefaultLiteralValue(IProperty property)
    {
        // Tries, in order: the configured default, NULL for a nullable property, a zero-like
        // literal for known types, and finally "0". This lets copied rows satisfy NOT NULL.
        if (property.TryGetDefaultValue(out var defaultValue) && defaultValue != null)
        {
            return GetLiteralValue(property, defaultValue);
        }

        if (property.IsNullable)
        {
            return "NULL";
        }

        if (property.ClrType == typeof(string))
        {
            return "''";
        }

        if (property.ClrType == typeof(bool) || property.ClrType.IsNumberType())
        {
            return "0";
        }

        if (property.ClrType == typeof(Guid))
        {
            return $"'{Guid.Empty}'";
        }

        if (property.ClrType == typeof(DateOnly))
        {
            return "'0001-01-01'";
        }

        if (property.ClrType == typeof(DateTimeOffset))
        {
            return "'0001-01-01 00:00:00+00:00'";
        }

        if (property.ClrType == typeof(DateTime))
        {
            return "'0001-01-01 00:00:00'";
        }

        if (property.ClrType == typeof(TimeOnly))
        {
            return "'00:00:00'";
        }

        return "0";
    }

    private static string GetLiteralValue(IProperty property, object defaultValue)
    {
        // Bool, string and Guid are matched before the enum check, and enums are written as their
        // Int64 value. Strings double their quotes, so O'Brien becomes 'O''Brien'.
        if (defaultValue is bool defaultValueBool)
        {
            return defaultValueBool ? "1" : "0";
        }

        if (defaultValue is string defaultValueString)
        {
            return "'" + defaultValueString.Replace("'", "''") + "'";
        }

        if (defaultValue is Guid defaultValueGuid)
        {
            return $"'{defaultValueGuid}'";
        }

        if (property.ClrType.IsEnum)
        {
            return System.Convert.ToInt64(defaultValue).ToString();
        }

        if (defaultValue is DateTime defaultValueDateTime)
        {
            return $"'{defaultValueDateTime:yyyy-MM-dd HH:mm:ss.fff}'";
        }

        if (defaultValue is DateTimeOffset defaultValueDateTimeOffset)
        {
            return $"'{defaultValueDateTimeOffset:yyyy-MM-dd HH:mm:ss.fff}'";
        }

        if (defaultValue is DateOnly defaultValueDateOnly)
        {
            return $"'{defaultValueDateOnly:yyyy-MM-dd}'";
        }

        if (defaultValue is TimeOnly defaultValueTimeOnly)
        {
            return $"'{defaultValueTimeOnly:HH:mm:ss}'";
        }
        // Invariant culture keeps the decimal point fixed, so 1.5m becomes 1.5 whatever the
        // current culture.
        return System.Convert.ToString(defaultValue, System.Globalization.CultureInfo.InvariantCulture)!;
    }
}
