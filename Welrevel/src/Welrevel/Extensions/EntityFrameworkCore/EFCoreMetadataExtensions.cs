using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Welrevel.Extensions.EntityFrameworkCore;

public static class EFCoreMetadataExtensions
{
    public static bool IsIntegerType(this Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort)
            || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong);
    }

    public static bool IsNumberType(this Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsIntegerType() || type == typeof(float) || type == typeof(double) || type == typeof(decimal);
    }

    /// <summary>
    /// 属性在表中的列名
    /// </summary>
    public static string GetMappedColumnName(this IProperty property) => property.GetColumnName() ?? property.Name;
}
