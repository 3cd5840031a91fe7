/*
 * Placeholder page at /model that needs an authorized user and shows only a fixed block of centred
 * descriptive text inside MainLayout.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/model")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Model : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// A single static markup frame with no bindings. Its last line states that the feature is
		// still in development, so there is nothing on this page to configure yet.
		builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-3 text-lg text-muted w-full h-full items-center justify-center pb-10\"><div class=\"flex flex-col gap-3 items-center justify-center w-full max-w-3xl text-center\"><div>大模型管理允许配置你的云端大模型账号，同时支持本地大模型部署</div>\r\n        <div>通过大模型可以帮助你更快的识别你的同行，供应商，渠道等上下游B端客户，同时能实现话术的自动化翻译，并根据目标用户画像实现千人千面的个性化话术</div>\r\n        <div>未来我们计划利用 AI 帮助你完成更多的工作并建立长期/永久记忆，建立本地知识库体系等，如果你有更好的想法或需求也请联系我们</div>\r\n        <div>该功能尚在开发中，将在后续版本中发布</div></div></div>");
	}
}
