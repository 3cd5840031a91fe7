/*
 * Builds avatar-update work for a set of accounts, or returns null when there is nothing to do.
 * CreateTask walks the accounts in the order given by PlatformInterleavedShuffle and creates one
 * SocialBrowserUpdateAvatarTask per account. Each task gets a path taken round-robin from Files,
 * or a null path when RandomAvatar is set. A single task is returned bare; two or more are wrapped
 * in one composite task.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.Autorun.Components.Tasks;

/// <summary>
/// 用于统一管理更新头像的任务编排器，支持批量处理不同平台的账号头像更新
/// </summary>
internal class UpdateAvatarParameters
{
    /// <summary>
    /// 设置头像的账号集合
    /// </summary>
    public required HashSet<MatrixAccount> Accounts { get; init; }

    /// <summary>
    /// 设置头像的资源文件路径集合
    /// </summary>
    public IReadOnlyList<string>? Files { get; init; }

    /// <summary>
    /// 使用随机头像
    /// </summary>
    public bool RandomAvatar { get; init; }

    /// <summary>
    /// 操作标签（如"设置头像"）
    /// </summary>
    public HashSet<string>? Tags { get; init; }

    /// <summary>
    /// 创建一个矩阵任务表示该任务平台无法进行该排程, 返回 null 如果新的参数无法创建新的任务
    /// </summary>
    /// <returns></returns>
    public MatrixTask? CreateTask()
    {
        // With RandomAvatar on, Files is never read, so it may be null or empty.
        if (!RandomAvatar)
        {
            if (Files is null || Files.Count == 0)
            {
                return null;
            }
        }
        if (Accounts.Count == 0)
        {
            // 没有账号需要处理
            return null;
        }
        var tasks = new List<MatrixTask>(Accounts.Count);
        int fileIndex = 0; // 用于循环选择文件
        foreach (var account in Accounts.PlatformInterleavedShuffle())
        {
            string? path = null;
            if (!RandomAvatar)
            {
                // 循环使用文件列表
                if (fileIndex >= Files!.Count)
                {
                    fileIndex = 0;
                }
                path = Files[fileIndex];
                fileIndex++;
            }

            tasks.Add(new SocialBrowserUpdateAvatarTask(account, path, Tags));
        }
        // A lone task is returned without the composite wrapper.
        if (tasks.Count == 1)
        {
            return tasks[0];
        }
        return new MatrixCompositeTask("设置头像",tasks);
    }
}
