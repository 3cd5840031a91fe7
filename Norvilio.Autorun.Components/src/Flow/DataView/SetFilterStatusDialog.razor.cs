/*
 * Code-behind for a dialog that moves a flow's contacts in one role from the options' filter
 * status to a status the user picks. Confirm applies the options' contact filter to the query,
 * then closes the dialog with the picked status.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.Extensions.Localization;
using MX=Norvilio.MatrixFramework;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.AspNetCore.Components;
using Norvilio.MatrixFramework;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;

namespace Norvilio.Autorun.Components.Flow.DataView
{
    public partial class SetFilterStatusDialog
    {
        /// <summary>
        /// 对话框实例，可从里面获取一个弹窗参数
        /// </summary>
        [CascadingParameter]
        public IDialogInstance? DialogInstance { get; set; }

        /// <summary>
        /// 传递的消息
        /// </summary>
        [Parameter]
        public SetFilterStatusDialogOptions Content { get; set; } = null!;

        /// <summary>
        /// 语言本地化
        /// </summary>
        [Inject]
        IStringLocalizer Localizer { get; set; } = null!;

        
        /// <summary>
        /// Picked target status, null until chosen; Confirm reads its Value, so it must be set
        /// before Confirm runs.
        /// </summary>
        FilterStatus? Status;

        async Task Confirm()
        {
            // Running stays true only while the status update is awaited.
            Running = true;
            await Content.Flow.SetContactFilterStatus(Content.Role, Content.FilterStatus, Status!.Value, 
                queryable => Content.FilterOptions.Apply(queryable));
            Running = false;
            // The picked status becomes the dialog's result for the caller.
            await DialogInstance!.CloseAsync(Status);
        }

        bool TwoStepConfirm;

        bool Running;

        /// <summary>
        /// 选项
        /// </summary>
        public sealed class SetFilterStatusDialogOptions 
        {
            public required Norvilio.MatrixFramework.Flow.Autoflow Flow {get;init;}

            public required FilterStatus FilterStatus {get;init;}

            public required ContactFilterOptions FilterOptions {get;init;}

            public required TargetRole Role {get;init;}

            public required int Count {get;init;}
        }
    }
}
