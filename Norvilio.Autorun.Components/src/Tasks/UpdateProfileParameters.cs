/*
 * Turns shared profile fields into one SocialBrowserUpdateProfileTask per account, visiting
 * accounts in PlatformInterleavedShuffle order. When NameSuffixBits is positive, each non-Facebook
 * account gets Name plus random digits from AppendUniqueSuffix instead of the bare Name. All
 * accounts in one CreateTask call share the usedNames set, so no two of them receive the same
 * suffixed name. CreateTask returns null when no field is set or there are no accounts. It returns
 * one task unwrapped and wraps two or more in a composite task.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Components.Tasks;

/// <summary>
/// 用于统一管理更新账号资料的任务编排器，支持批量处理不同平台的账号资料更新
/// </summary>
internal class UpdateProfileParameters
{
    /// <summary>
    /// 设置资料的账号集合
    /// </summary>
    public required HashSet<MatrixAccount> Accounts { get; init; }

    /// <summary>
    /// 账号昵称（Name 或 Fullname）
    /// </summary>
    public string? Name { get; init; }

    /// <summary>
    /// 账号个人简介
    /// </summary>
    public string? Bio { get; init; }

    /// <summary>
    /// 名字（仅 Facebook 等平台支持）
    /// </summary>
    public string? FirstName { get; init; }

    /// <summary>
    /// 姓氏（仅 Facebook 等平台支持）
    /// </summary>
    public string? LastName { get; init; }

    /// <summary>
    /// 随机后缀名称数字部分的位数（0 表示不添加后缀）
    /// </summary>
    public int NameSuffixBits { get; init; }

    /// <summary>
    /// 创建一个矩阵任务表示该任务平台无法进行该排程, 返回 null 如果新的参数无法创建新的任务
    /// </summary>
    /// <returns></returns>
    public MatrixTask? CreateTask()
    {
        // 只有当 Name、FirstName、LastName 和 Bio 都为 null 时才返回 null（表示不修改）
        if (Name == null && FirstName == null && LastName == null && Bio == null)
        {
            return null;
        }

        if (Accounts.Count == 0)
        {
            // 没有账号需要处理
            return null;
        }

        var tasks = new List<MatrixTask>(Accounts.Count);
        // 用于跟踪已使用的名称，确保唯一性
        var usedNames = new HashSet<string>(StringComparer.Ordinal);

        foreach (var account in Accounts.PlatformInterleavedShuffle())
        {
            // 为每个账号生成独立的名称（如果需要添加后缀）
            string? accountName = Name;
            
            // 如果账号不是 Facebook（Facebook 有 FirstName 和 LastName），且启用了名称后缀，则为每个账号生成唯一的随机名称
            if (accountName != null && account.Platform.Id != SocialPlatformId.Facebook && NameSuffixBits > 0)
            {
                accountName = AppendUniqueSuffix(accountName, usedNames);
            }

            tasks.Add(new SocialBrowserUpdateProfileTask(   
                account,                 
                fullname: accountName,
                firstName: FirstName,
                lastName: LastName,
                bio: Bio));
        }

        if (tasks.Count == 1)
        {
            return tasks[0];
        }

        return new MatrixCompositeTask("修改账号资料", tasks);
    }

    /// <summary>
    /// 为基础名称追加唯一的随机后缀
    /// </summary>
    /// <param name="fullname">基础名称</param>
    /// <param name="usedNames">已使用的名称集合，用于确保唯一性</param>
    /// <returns>带随机后缀的唯一名称</returns>
    /// <exception cref="InvalidOperationException">当无法生成唯一名称时抛出</exception>
    private string AppendUniqueSuffix(string fullname, HashSet<string> usedNames)
    {
        // 逐步增加位数直到找到唯一组合
        for (int extraBits = NameSuffixBits; extraBits <= NameSuffixBits + 4; extraBits++)
        {
            // 计算最大可能的数字范围
            var maxNumber = 1L;
            // maxNumber becomes 10^extraBits, the count of distinct suffixes of that width. With
            // NameSuffixBits 2, the five passes use widths 2 through 6: 100 values first, then up
            // to 1,000,000, though attempts are capped at 10000.
            for (int j = 0; j < extraBits; j++)
            {
                maxNumber *= 10;
            }
            // 限制最大尝试次数，避免全为重复数字时死循环
            var maxAttempts = (int)Math.Min(maxNumber, 10000);

            // Draws are random and may repeat, so 100 attempts at width 2 need not hit all 100
            // values. When a width fails, the outer loop moves on to one more digit.
            for (int j = 0; j < maxAttempts; j++)
            {
                var sb = new System.Text.StringBuilder(fullname);
                // 生成 extraBits 位随机数字
                for (int k = 0; k < extraBits; k++)
                {
                    // Each call appends a single digit from 0 to 9, so leading zeros survive. For
                    // example, "Ann" with 3 digits can become "Ann042".
                    sb.Append(System.Random.Shared.Next(0, 10));
                }
                var candidate = sb.ToString();
                // HashSet.Add both tests and reserves the candidate in one step; false means
                // another account already took it.
                if (usedNames.Add(candidate))
                {
                    return candidate;
                }
            }
        }
        // Reached only after all five widths used up their attempts without finding an unused
        // name.
        throw new InvalidOperationException("无法生成唯一的随机后缀名称（账号数量过多或位数不足）");
    }
}
