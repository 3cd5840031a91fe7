namespace Norvilio.Omni.Contracts;

/// <summary>
/// 数据变更状态
/// </summary>
public enum OmniDataChangeStatus : byte
{
    Added,
    Removed,
    Updated,
}
