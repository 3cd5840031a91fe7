namespace Norvilio.Identity;

/// <summary>
/// 用户管理与操作权限
/// </summary>
public class UserPermissions
{
    /// <summary>
    /// 模板管理
    /// </summary>
    public const string OneSiteTemplateManagedPermission = "ones:template.managed";

}
