/*
 * A Blazor dialog, built in code rather than markup, that lets the user pick accounts and a
 * publish mode per platform for one business, then either starts a publishing task or returns the
 * chosen parameters. OnInitialized seeds the state from the dialog options. It also scans the
 * business's media folders and post templates, and derives flags that disable modes, platforms and
 * a text source when the business lacks the content they need. BuildRenderTree and its render
 * helpers read that state and wire button, menu, radio and checkbox callbacks back into the
 * fields, so each change re-renders the dialog. Publish turns the final state into
 * PostPublishParameters and closes the dialog with them.
 */
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using System.Linq.Expressions;
using RegularIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

namespace Norvilio.Autorun.Components.Publish;

public partial class BusinessPublishDialog : ComponentBase
{
    [Inject]
    NavigationManager Navigation { get; set; }
    /// <summary>
    /// Supplies the account list that saved account ids are resolved against, and the task state
    /// that runs a new publish task.
    /// </summary>
    [Inject]
    MatrixState Matrix { get; set; }
    /// <summary>
    /// Provides the user and app id whose subscribed platforms decide which platforms this dialog
    /// offers.
    /// </summary>
    [Inject]
    AuthState Auth { get; set; }
    [Inject]
    ILanternApp App { get; set; }
    [Inject]
    IDialogService DialogService { get; set; }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    private BusinessScope Business;
    /// <summary>
    /// Image and video counts from the one scan done in OnInitialized; they feed the include flags
    /// and the summary line and are not refreshed while the dialog is open.
    /// </summary>
    private MediaCount CurrentMediaCount;
    /// <summary>
    /// Number of Post-type text templates; zero disables the template text source and the text
    /// modes of the Facebook menu.
    /// </summary>
    private int CurrentTextCount;
    /// <summary>
    /// A set, so an account that the selection dialog returns again is not added twice. It is
    /// resolved from saved ids in OnInitialized and reduced back to ids in Publish.
    /// </summary>
    private HashSet<MatrixAccount> SelectedAccounts = new();
    /// <summary>
    /// True takes post text from the media file name, false from the business's post templates;
    /// bound to the radio group whose options RenderTextSourceOptions draws.
    /// </summary>
    private bool UseFileNameForText;

    /// <summary>
    /// Bound to a checkbox that is shown only when Instagram is subscribed; Publish stores it on
    /// the parameters as a whole, not per platform.
    /// </summary>
    private bool DisableComment;

    /// <summary>
    /// The menus edit PublishMode on these objects in place; Publish puts only the subscribed
    /// platforms' objects into the parameters.
    /// </summary>
    private PlatformPostPublishOptions FacebookPublishOptions;
    private PlatformPostPublishOptions InstagramPublishOptions;
    private PlatformPostPublishOptions TikTokPublishOptions;
    /// <summary>
    /// Set when the business has no post templates, no images or no videos respectively; passed to
    /// the menus so they disable modes that need that content.
    /// </summary>
    private bool DisableIncludeText;
    private bool DisableIncludeImage;
    private bool DisableIncludeVideo;

    /// <summary>
    /// Each is set only for a subscribed platform whose content requirement fails, always together
    /// with an error message; it disables that platform's whole menu.
    /// </summary>
    private bool DisableFacebook;
    private bool DisableInstagram;
    private bool DisableTikTok;

    /// <summary>
    /// Cascaded by the dialog host; used either to close with the parameters as the result or to
    /// cancel.
    /// </summary>
    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; } = default!;

    /// <summary>
    /// Carries the business, any saved publish parameters being edited and the edit-mode flag; the
    /// business must be non-null because OnInitialized and RenderTitle read it directly.
    /// </summary>
    [Parameter]
    public BusinessPublishDialogOptions Content { get; set; } = default!;


    /// <summary>
    /// Ids of the platforms the current user subscribes to for this app; they gate which menus
    /// render, which options Publish saves and which content errors are raised.
    /// </summary>
    HashSet<SocialPlatformId> Subscriptions;

    protected override void OnInitialized()
    {
        // Filled first because the error checks below and every render consult it.
        Subscriptions = Auth.User.GetSubscribedPlatforms(Auth.AppId).Select(x => x.Id).ToHashSet();

        Business = Content.Business;

        // Saved account ids are mapped to the current account objects, and ids with no matching
        // account are dropped by the null filter. With no saved parameters, the null-conditional
        // yields null, which is handled just below.
        SelectedAccounts = Content.PublishParameters?.Accounts.Select(x => Matrix.Accounts.FirstOrDefault(y => y.Id == x)).Where(x => x != null).ToHashSet();
        if (SelectedAccounts == null)
        {
            SelectedAccounts = new HashSet<MatrixAccount>();
        }

        if (Content.PublishParameters != null)
        {
            // Editing reuses the saved options; a platform with none saved gets a fresh options
            // object with that type's default mode.
            FacebookPublishOptions = Content.PublishParameters.GetOptions(SocialPlatformId.Facebook) ?? new PlatformPostPublishOptions();
            InstagramPublishOptions = Content.PublishParameters.GetOptions(SocialPlatformId.Instagram) ?? new PlatformPostPublishOptions();
            TikTokPublishOptions = Content.PublishParameters.GetOptions(SocialPlatformId.TikTok) ?? new PlatformPostPublishOptions();
        }
        else
        {
            // For a new publish, Facebook and Instagram start on random local media and TikTok on
            // random local video.
            FacebookPublishOptions = new PlatformPostPublishOptions
            {
                PublishMode = PostPublishMode.RandomLocalMedia,
            };

            InstagramPublishOptions = new PlatformPostPublishOptions
            {
                PublishMode = PostPublishMode.RandomLocalMedia,
            };

            TikTokPublishOptions = new PlatformPostPublishOptions
            {
                PublishMode = PostPublishMode.RandomLocalVideo,
            };
        }

        UseFileNameForText = Content.PublishParameters?.UseFileNameForText ?? false;
        
        CurrentMediaCount = Business.ScanAllMediaFolder();
        CurrentTextCount = Business.TextTemplates.Count(x => x.Type == TextTemplateType.Post);

        // Example: a business with 3 images, 0 videos and 0 post templates sets DisableIncludeText
        // and DisableIncludeVideo but not DisableIncludeImage. Facebook and Instagram then stay
        // usable, while a subscribed TikTok is disabled with an error.
        if (CurrentTextCount == 0)
        {
            DisableIncludeText = true;
        }
        if (CurrentMediaCount.ImageCount == 0)
        {
            DisableIncludeImage = true;
        }
        if (CurrentMediaCount.VideoCount == 0)
        {
            DisableIncludeVideo = true;
        }

        // Each platform is checked against the content it can post: Facebook needs any of text,
        // image or video, Instagram needs an image or video, and TikTok needs a video.
        // Unsubscribed platforms are skipped and raise no error. The messages are plain strings
        // that RenderBody lists in its warning banner.
        if (DisableIncludeImage && DisableIncludeVideo && DisableIncludeText && Subscriptions.Contains(SocialPlatformId.Facebook))
        {
            DisableFacebook = true;
            Errors.Add("无法发布到 Facebook：当前业务没有发现任何 话术、图片、视频");
        }
        if (DisableIncludeImage && DisableIncludeVideo && Subscriptions.Contains(SocialPlatformId.Instagram))
        {
            DisableInstagram = true;
            Errors.Add("无法发布到 Instagram：当前业务没有发现任何图片和视频");
        }
        if (DisableIncludeVideo && Subscriptions.Contains(SocialPlatformId.TikTok))
        {
            DisableTikTok = true;
            Errors.Add("无法发布到 TikTok：当前业务没有发现任何视频");
        }
    }

    /// <summary>
    /// Emptying the selection also disables the Publish button through Disable on the next render.
    /// </summary>
    private void ClearAccount()
    {
        SelectedAccounts.Clear();
    }

    private void RemoveAccount(MatrixAccount account)
    {
        SelectedAccounts.Remove(account);
    }

    /// <summary>
    /// Filled only during OnInitialized; a non-empty list switches RenderBody from the plain banner
    /// to the warning banner.
    /// </summary>
    List<string> Errors = new();

    private async Task SelectAccount()
    {
        // Only logged-in accounts are offered, and the user cannot change that filter. A null
        // result leaves the selection unchanged; otherwise the returned accounts are merged into
        // the current selection rather than replacing it.
        var accounts = await DialogService.SelectAccountsAsync("选择账号", new AccountSelectDialogOptions
        {
            LoginStatus = SocialLoginStatus.LoggedIn,
            DisableLoginStatusSelect = true,
        });
        if (accounts != null)
        {
            SelectedAccounts.UnionWith(accounts);
        }
    }

    /// <summary>
    /// The dialog's choices as parameters: the subscribed platforms' modes and the text source.
    /// In edit mode they are the dialog's result; otherwise the accounts start posting now.
    /// </summary>
    private async Task Publish()
    {
        var parameters = new PostPublishParameters
        {
            Accounts = SelectedAccounts.Select(x => x.Id).ToHashSet(),
            UseFileNameForText = UseFileNameForText,
            DisableComment = DisableComment,
        };
        // Options gets an entry only for subscribed platforms, so the mode of an unsubscribed
        // platform is not saved.
        foreach (var (platform, options) in new[] { (SocialPlatformId.Facebook, FacebookPublishOptions), (SocialPlatformId.Instagram, InstagramPublishOptions), (SocialPlatformId.TikTok, TikTokPublishOptions) })
        {
            if (Subscriptions.Contains(platform))
            {
                parameters.Options[platform] = options;
            }
        }

        // Only a new publish creates a task, and it runs only when CreateTask returns one; in edit
        // mode nothing runs here. In both cases the dialog closes with the parameters as its
        // result.
        if (!Content.IsEditMode && parameters.CreateTask(Business, SelectedAccounts) is { } task)
        {
            Matrix.TaskState.Execute(task);
        }
        await DialogInstance.CloseAsync(parameters);
    }

    /// <summary>
    /// True disables the Publish button. It is evaluated on every render, so changes to accounts or
    /// modes take effect at once.
    /// </summary>
    private bool Disable
    {
        get
        {
            if (Business == null) return true;
            if (SelectedAccounts.Count == 0) return true;
            // All three modes are checked here whether or not their platform is subscribed.
            if (FacebookPublishOptions.PublishMode == PostPublishMode.None && InstagramPublishOptions.PublishMode == PostPublishMode.None && TikTokPublishOptions.PublishMode == PostPublishMode.None)
                return true;

            if (DisableIncludeText && DisableIncludeImage && DisableIncludeVideo)
                return true;

            // Counts the platforms that have both a non-None mode and at least one selected
            // account; publishing needs a count of at least one. Example: Facebook on random
            // media, TikTok on None, and only TikTok accounts selected gives 0, so the button
            // stays disabled.
            int PlatformCount = 0;

            if(FacebookPublishOptions.PublishMode != PostPublishMode.None)
            {
                if(SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.Facebook))
                {
                    PlatformCount++;
                }
            }
            if(InstagramPublishOptions.PublishMode != PostPublishMode.None)
            {
                if(SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.Instagram))
                {
                    PlatformCount++;
                }
            }
            if(TikTokPublishOptions.PublishMode != PostPublishMode.None)
            {
                if(SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.TikTok))
                {
                    PlatformCount++;
                }
            }

            // An account of the virtual platform counts as a target even though it has no publish
            // options menu and no mode check. It adds one to the count however many such
            // accounts are selected.
            if(SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.Virtual))
            {
                PlatformCount++;
            }
            return PlatformCount == 0;
        }
    }

    /// <summary>
    /// Opens the business's page and cancels the dialog, so the caller receives no parameters.
    /// </summary>
    private Task NavigateBusiness()
    {
        Navigation.NavigateTo($"/business/{Content.Business.Id}");
        return DialogInstance.CancelAsync();
    }

    /// <summary>
    /// Wraps a plain string as a RenderFragment, for the ChildContent of buttons, radios and the
    /// checkbox.
    /// </summary>
    private static RenderFragment TextFragment(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// Each render method starts its sequence numbers at 0 because each RenderFragment has its own
    /// frame sequence. The numbers must stay fixed per call site so the diff can match frames
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "TitleTemplate", new RenderFragment(RenderTitle));
        builder.AddAttribute(2, "ChildContent", new RenderFragment(RenderBody));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the business name and its BusinessType as a pill.
    /// </summary>
    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-3");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "text-2xl");
        builder.AddContent(4, "业务内容发布 ");
        builder.AddContent(5, Business.Name);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "text-xs rounded-full px-2 py-[2px] border-1 border-slate-300 bg-slate-200");
        builder.AddContent(8, Business.BusinessType.ToString());
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Lists the post template, image and video counts. It is called from both banners inside a
    /// region, so its own sequence numbers cannot clash with RenderBody's.
    /// </summary>
    private void RenderMediaSummary(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddContent(1, "从当前业务库中随机提取 ");

        builder.OpenElement(2, "strong");
        builder.AddContent(3, "发帖话术*");
        builder.AddContent(4, CurrentTextCount);
        builder.CloseElement();

        builder.AddContent(5, "、");

        builder.OpenElement(6, "strong");
        builder.AddContent(7, "图片*");
        builder.AddContent(8, CurrentMediaCount.ImageCount);
        builder.CloseElement();

        builder.AddContent(9, "、");

        builder.OpenElement(10, "strong");
        builder.AddContent(11, "视频*");
        builder.AddContent(12, CurrentMediaCount.VideoCount);
        builder.CloseElement();

        builder.AddContent(13, " 发布");
        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col w-full h-full gap-6");

        // The two branches use different sequence numbers, so switching between the warning banner
        // and the plain banner replaces frames instead of patching one into the other.
        if (Errors.Count > 0)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex items-center justify-between text-text text-sm px-4 py-3 rounded");
            builder.AddAttribute(4, "style", "background-color:#FDF3F4;border:1px solid #f1bbbc");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex flex-col gap-[6px]");
            builder.OpenRegion(7);
            RenderMediaSummary(builder);
            builder.CloseRegion();

            builder.OpenElement(8, "ul");
            builder.AddAttribute(9, "class", "flex flex-col gap-[6px]");
            builder.AddAttribute(10, "style", "list-style:disc;padding-left:20px;");
            foreach (var error in Errors)
            {
                builder.OpenElement(11, "li");
                builder.AddContent(12, error);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<FluentButton>(13);
            builder.AddComponentParameter(14, "Appearance", ButtonAppearance.Transparent);
            builder.AddComponentParameter(15, "Color", "var(--color-accent)");
            // Lets the user leave for the business settings to add the missing content.
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateBusiness));
            builder.AddAttribute(17, "ChildContent", TextFragment("转到业务设置"));
            builder.CloseComponent();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex items-center justify-between text-text text-sm px-4 py-2 rounded");
            builder.AddAttribute(20, "style", "background-color:#f1faf1;border:1px solid #9fd89f");
            builder.OpenRegion(21);
            RenderMediaSummary(builder);
            builder.CloseRegion();

            builder.OpenComponent<FluentButton>(22);
            builder.AddComponentParameter(23, "BackgroundColor", "transparent");
            builder.AddComponentParameter(24, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateBusiness));
            builder.AddAttribute(26, "ChildContent", TextFragment("转到业务设置"));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "flex w-full h-full gap-8");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "flex flex-col gap-3 flex-1");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex items-center gap-3");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "text-base font-semibold");
        builder.AddContent(35, "选择账号 ");
        // A null adds no text, so the count shows only when accounts are selected.
        builder.AddContent(36, SelectedAccounts.Count > 0 ? $"({SelectedAccounts.Count})" : null);
        builder.CloseElement();

        builder.OpenComponent<FluentSpacer>(37);
        builder.CloseComponent();

        if (SelectedAccounts.Count > 0)
        {
            builder.OpenComponent<FluentButton>(38);
            builder.AddComponentParameter(39, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAccount));
            builder.AddAttribute(41, "ChildContent", TextFragment("全部清除"));
            builder.CloseComponent();
        }

        builder.OpenComponent<FluentButton>(42);
        builder.AddComponentParameter(43, "IconStart", new RegularIcons.Size16.Add());
        builder.AddComponentParameter(44, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAccount));
        builder.AddAttribute(46, "ChildContent", TextFragment("添加"));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(47, "<div class=\"border-t-1 border-gray-200\"></div>");

        if (SelectedAccounts.Count == 0)
        {
            // The placeholder keeps the same fixed height as the account list, so the layout does
            // not jump when accounts are added.
            builder.AddMarkupContent(48, "<div class=\"mt-1 flex items-center justify-center text-sm text-muted w-full\" style=\"height:360px;max-height:360px\">请选择账号</div>");
        }
        else
        {
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "mt-1 flex content-start flex-wrap gap-2 text-sm scroll-container");
            builder.AddAttribute(51, "style", "height:360px;max-height:360px");

            // Each account renders as a chip with its platform icon, avatar, display name and a
            // dismiss icon.
            foreach (var account in SelectedAccounts)
            {
                var avatarUrl = account.GetAvatarUrl();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "flex items-center gap-1 px-2 rounded-full text-sm bg-slate-200 border-1 border-slate-300");
                builder.AddAttribute(54, "style", "height:28px");

                builder.OpenComponent<FluentIcon<Icon>>(55);
                builder.AddComponentParameter(56, "Style", "display:flex;height:20px");
                builder.AddComponentParameter(57, "Value", SocialPlatformIcons.Colored.GetIcon(account.Platform.Id));
                builder.AddComponentParameter(58, "Color", Color.Neutral);
                builder.CloseComponent();

                // A null avatar URL uses the local placeholder image directly.
                if (avatarUrl != null)
                {
                    builder.OpenElement(59, "img");
                    builder.AddAttribute(60, "style", "height:20px");
                    builder.AddAttribute(61, "class", "rounded-full bg-gray-300");
                    builder.AddAttribute(62, "crossorigin", "anonymous");
                    builder.AddAttribute(63, "src", avatarUrl);
                    // On a load failure the image switches to the local placeholder and clears its
                    // own handler, so a failing placeholder cannot fire the handler again.
                    builder.AddAttribute(64, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(65, "<img style=\"height:20px\" class=\"rounded-full bg-gray-300 border-1 border-gray-300\" src=\"avatar.svg\">");
                }

                builder.OpenElement(66, "span");
                builder.AddAttribute(67, "class", "text-text");
                builder.AddAttribute(68, "style", "font-size:13.5px");
                builder.AddContent(69, account.ToDisplayName());
                builder.CloseElement();

                builder.OpenComponent<FluentIcon<RegularIcons.Size12.Dismiss>>(70);
                builder.AddComponentParameter(71, "Value", new RegularIcons.Size12.Dismiss());
                builder.AddComponentParameter(72, "Class", "ml-1 cursor-pointer");
                // foreach gives each iteration its own account variable, so each dismiss icon
                // removes only its own chip's account.
                builder.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveAccount(account)));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.AddMarkupContent(74, "<div class=\"border-l-1 border-gray-200 h-full\"></div>");

        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "flex flex-col gap-3 text-sm text-text");
        builder.AddAttribute(77, "style", "width:280px");
        builder.AddMarkupContent(78, "<div class=\"text-base flex items-center font-semibold h-8\">发布参数</div>\r\n<div class=\"border-t-1 border-gray-200\"></div>");

        // Menus render only for subscribed platforms. Facebook's menu may offer text, image and
        // video modes, Instagram's hides text, and TikTok's hides text and receives only the video
        // flag.
        if (Subscriptions.Contains(SocialPlatformId.Facebook))
        {
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "flex gap-2 items-center justify-between");
            builder.AddMarkupContent(81, "<div class=\"w-30\">发布到 Facebook</div>");
            builder.OpenComponent<PlatformPublishOptionsMenu>(82);
            builder.AddComponentParameter(83, "Disabled", DisableFacebook);
            builder.AddComponentParameter(84, "DisableImage", DisableIncludeImage);
            builder.AddComponentParameter(85, "DisableText", DisableIncludeText);
            builder.AddComponentParameter(86, "DisableVideo", DisableIncludeVideo);
            builder.AddComponentParameter(87, "Value", FacebookPublishOptions.PublishMode);
            // Writes the chosen mode straight into the options object. The EventCallback created
            // with this as receiver re-renders the dialog, so Disable is recomputed.
            builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<PostPublishMode>(this, value => FacebookPublishOptions.PublishMode = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (Subscriptions.Contains(SocialPlatformId.Instagram))
        {
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "flex gap-2 items-center justify-between");
            builder.AddMarkupContent(91, "<div class=\"w-30\">发布到 Instagram</div>");
            builder.OpenComponent<PlatformPublishOptionsMenu>(92);
            builder.AddComponentParameter(93, "HideText", true);
            builder.AddComponentParameter(94, "Disabled", DisableInstagram);
            builder.AddComponentParameter(95, "DisableImage", DisableIncludeImage);
            builder.AddComponentParameter(96, "DisableVideo", DisableIncludeVideo);
            builder.AddComponentParameter(97, "Value", InstagramPublishOptions.PublishMode);
            builder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<PostPublishMode>(this, value => InstagramPublishOptions.PublishMode = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (Subscriptions.Contains(SocialPlatformId.TikTok))
        {
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "flex gap-2 items-center justify-between");
            builder.AddMarkupContent(101, "<div class=\"w-30\">发布到 TikTok</div>");
            builder.OpenComponent<PlatformPublishOptionsMenu>(102);
            builder.AddComponentParameter(103, "HideText", true);
            builder.AddComponentParameter(104, "Disabled", DisableTikTok);
            builder.AddComponentParameter(105, "DisableVideo", DisableIncludeVideo);
            builder.AddComponentParameter(106, "Value", TikTokPublishOptions.PublishMode);
            builder.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<PostPublishMode>(this, value => TikTokPublishOptions.PublishMode = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.AddMarkupContent(108, "<div class=\"border-t-1 border-gray-200\"></div>");

        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "flex gap-2 items-center justify-between");
        builder.AddMarkupContent(111, "<div class=\"w-30\">文字内容选项</div>");

        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "flex gap-3 w-25");

        // The expression passed with Value and ValueChanged completes the two-way binding,
        // matching what @bind-Value would generate.
        Expression<Func<bool>> useFileNameExpression = () => UseFileNameForText;
        builder.OpenComponent<FluentRadioGroup<bool>>(114);
        builder.AddComponentParameter(115, "Orientation", Orientation.Vertical);
        builder.AddComponentParameter(116, "Value", UseFileNameForText);
        builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UseFileNameForText = value));
        builder.AddComponentParameter(118, "ValueExpression", useFileNameExpression);
        builder.AddAttribute(119, "ChildContent", new RenderFragment(RenderTextSourceOptions));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        // The comment switch appears only for Instagram subscribers, and its label limits its
        // effect to Instagram.
        if (Subscriptions.Contains(SocialPlatformId.Instagram))
        {
            Expression<Func<bool>> disableCommentExpression = () => DisableComment;
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "mt-1 flex gap-2 items-center justify-between");
            builder.OpenComponent<FluentCheckbox>(122);
            builder.AddComponentParameter(123, "Value", DisableComment);
            builder.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => DisableComment = value));
            builder.AddComponentParameter(125, "ValueExpression", disableCommentExpression);
            builder.AddAttribute(126, "ChildContent", TextFragment("禁止评论（仅 Instagram 有效）"));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<FluentSpacer>(127);
        builder.CloseComponent();

        builder.OpenElement(128, "div");
        builder.AddAttribute(129, "class", "flex w-full items-center gap-3");

        builder.OpenComponent<FluentSpacer>(130);
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(131);
        builder.AddComponentParameter(132, "Class", "w-25");
        builder.AddComponentParameter(133, "Appearance", ButtonAppearance.Outline);
        builder.AddComponentParameter(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Publish));
        builder.AddComponentParameter(135, "Disabled", Disable);
        // The label reads as a confirmation in edit mode and as a start action otherwise; Publish
        // branches on the same flag.
        builder.AddAttribute(136, "ChildContent", TextFragment(Content.IsEditMode ? "确定" : "开始发布"));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(137);
        builder.AddComponentParameter(138, "Class", "w-20");
        // Cancelling closes the dialog without a result, so nothing is published or saved.
        builder.AddComponentParameter(139, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        builder.AddAttribute(140, "ChildContent", TextFragment("取消"));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The false option selects the template library and is disabled when there are no post
    /// templates. The true option selects the media file name and is disabled when there are
    /// neither images nor videos.
    /// </summary>
    private void RenderTextSourceOptions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentRadio<bool>>(0);
        builder.AddComponentParameter(1, "Disabled", DisableIncludeText);
        builder.AddComponentParameter(2, "Value", false);
        builder.AddAttribute(3, "ChildContent", TextFragment("话术库"));
        builder.CloseComponent();

        builder.OpenComponent<FluentRadio<bool>>(4);
        builder.AddComponentParameter(5, "Disabled", DisableIncludeImage && DisableIncludeVideo);
        builder.AddComponentParameter(6, "Value", true);
        builder.AddAttribute(7, "ChildContent", TextFragment("素材名"));
        builder.CloseComponent();
    }
}
