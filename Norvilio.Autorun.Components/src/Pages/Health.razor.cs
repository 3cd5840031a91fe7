/*
 * Placeholder page at /health that needs an authorized user and shows only a fixed block of
 * centred descriptive text inside MainLayout.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/health")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Health : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Inserted as one raw markup frame with no bindings, so this page never changes between
		// renders. The text states that the feature is still in development.
		builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-3 text-lg text-muted w-full h-full items-center justify-center pb-10\"><div class=\"flex flex-col gap-3 items-center justify-center w-full max-w-3xl text-center\"><div>AI 养号，通过模拟真人行为进行 3-30天 甚至更久的持续性养号</div>\r\n        <div>AI 将赋予你所有账号单独的人设（如普通工人，律师，舞蹈老师等），从帖子浏览偏好，到头像，签名，个人发帖，关注，点赞完整的阶梯性养号计划</div>\r\n        <div>该功能尚在开发中，将在后续版本中发布</div></div></div>");
	}
}
