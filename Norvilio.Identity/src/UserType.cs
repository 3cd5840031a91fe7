/*
 * User kinds with Description labels; the values 6 and 7 are unassigned, and Admin is 8 inside the
 * AspNet.Identity role region.
 */
using System.ComponentModel;

namespace Norvilio.Identity;

public enum UserType
{
    [Description("用户")]
    Default = 0,
    [Description("销售")]
    Staff = 1,
    [Description("助理")]
    Assistant = 2,
    [Description("演示")]
    Demo = 3,
    [Description("测试")]
    Tester = 4,
    [Description("专家")]
    Expert = 5,

    #region AspNet.Identity role
    [Description("管理")]
    Admin = 8,
    #endregion
}
