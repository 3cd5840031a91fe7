/*
 * Holds what a user fills in to publish to several social accounts, and expands it into one
 * publish option per account and content pair. ToPostOptions picks a builder by Mode, and any mode
 * other than Normal or Cross falls through to matrix. Normal sends one shared content to every
 * account, cross deals one file to each account in turn, and matrix sends every file to every
 * account. The cross and matrix builders wrap each file in its own content, whose text is the file
 * name without extension when UseFileName is set, and Text otherwise.
 */
using Norvilio.ObjectStorage;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;
using System.IO;


namespace Norvilio.Omni.Components;

public class OmniPostPublishViewModel
{
    /// <summary>
    /// 发送模式
    /// </summary>
    public OmniPublishMode Mode { get; set; }
    /// <summary>
    /// 定时发送时间
    /// </summary>
    public long ScheduledAt { get; set; }
    /// <summary>
    /// 定时发布间隔时间，单位：秒
    /// </summary>
    public int ScheduleIntervalSeconeds { get; set; }
    /// <summary>
    /// 使用文件名作为文本
    /// </summary>
    public bool UseFileName { get; set; }

    /// <summary>
    /// Title, Text and Link are copied into every content the builders create. Text is replaced per
    /// file only in cross and matrix modes when UseFileName is set.
    /// </summary>
    public string? Title { get; set; }
    public string? Text { get; set; }
    public string? Link { get; set; }
    /// <summary>
    /// 账号
    /// </summary>
    public List<OmniPostAccount> Accounts { get; set; } = [];
    /// <summary>
    /// 媒体发布内容
    /// </summary>
    public List<OssMediaFile> Medias { get; set; } = [];
    /// <summary>
    /// TikTok发布选项
    /// </summary>
    public TikTokPublishOptions? TikTokOptions { get; set; }
    /// <summary>
    /// 创建发布选项列表
    /// </summary>
    /// <returns></returns>
    public List<OmniPostPublishOptions> ToPostOptions()
    {
        // 根据发送模式生成不同的发布选项
        return Mode == OmniPublishMode.Normal ? CreateNormalPosts(this) :
            Mode == OmniPublishMode.Cross ? CreateCrossPosts(this) :
            CreateMatrixPosts(this);
    }
    // 生成矩阵发送模式的发布选项
    private static List<OmniPostPublishOptions> CreateMatrixPosts(OmniPostPublishViewModel context)
    {
        // Matrix mode uses every file, unlike cross mode, which caps the files at the account
        // count.
        var medias = context.Medias.ToList();
        var media = new List<OmniPostPublishContent>(context.Medias.Count);
        // 为每个媒体创建发布内容
        foreach (var item in medias)
        {
            // 如果UseFileName为true，使用文件名作为文本
            var text = context.UseFileName ? Path.GetFileNameWithoutExtension(item.Content.FileName) : context.Text;
            var content = new OmniPostPublishContent()
            {
                Title = context.Title,
                Text = text,
                Link = context.Link,
                Medias = [item],
            };
            content.UpdateType();
            media.Add(content);
        }
        // 为每个账号和媒体内容组合创建发布选项
        var posts = new List<OmniPostPublishOptions>(context.Accounts.Count * medias.Count);
        // Each content built above is reused for every account, so all options for the same file
        // share one instance. For example, 3 accounts and 2 files give 6 options.
        foreach (var account in context.Accounts)
        {
            foreach (var content in media)
            {
                posts.Add(new OmniPostPublishOptions()
                {
                    Account = account.Account,
                    Channel = account.Channel,
                    Content = content
                });
            }
        }
        // With no accounts, or with no files, the result is empty.
        return posts;
    }
    // 生成交叉发送模式的发布选项
    private static List<OmniPostPublishOptions> CreateCrossPosts(OmniPostPublishViewModel context)
    {
        // With no file to deal, such as a text-only post, every account gets the post as in
        // normal mode.
        if (context.Medias.Count == 0) return CreateNormalPosts(context);
        // Only as many files as there are accounts are used. With 2 accounts and 5 files, the last
        // three files are dropped.
        var medias = context.Medias.Take(context.Accounts.Count).ToList();
        var media = new List<OmniPostPublishContent>(medias.Count);
        // 为每个媒体创建发布内容
        foreach (var item in medias)
        {
            // 如果UseFileName为true，使用文件名作为文本
            var text = context.UseFileName ? Path.GetFileNameWithoutExtension(item.Content.FileName) : context.Text;
            var content = new OmniPostPublishContent()
            {
                Title = context.Title,
                Text = text,
                Link = context.Link,
                Medias = [item],
            };
            content.UpdateType();
            media.Add(content);
        }
        // 将媒体内容交叉分配给账号
        var posts = new List<OmniPostPublishOptions>(context.Accounts.Count);
        // Files are dealt round-robin. For example, 5 accounts and 2 files give files 0,1,0,1,0.
        var index = 0;
        foreach (var item in context.Accounts)
        {
            posts.Add(new OmniPostPublishOptions()
            {
                Account = item.Account,
                Channel = item.Channel,
                Content = media[index],
            });
            ++index;
            // Wrapping back to zero is what repeats files once the accounts outnumber them.
            if (index >= media.Count)
            {
                index = 0;
            }
        }
        return posts;
    }
    // 生成普通发送模式的发布选项
    private static List<OmniPostPublishOptions> CreateNormalPosts(OmniPostPublishViewModel context)
    {
        // 创建统一的发布内容
        var content = new OmniPostPublishContent()
        {
            Link = context.Link,
            Text = context.Text,
            Title = context.Title,
            Medias = context.Medias
        };
        // UpdateType runs only after all fields, including Medias, are set. Every option below
        // then points to this one content, whose Medias is the view model's own list rather than a
        // copy.
        content.UpdateType();
        // 为每个账号创建相同的发布选项
        var posts = new List<OmniPostPublishOptions>(context.Accounts.Count);
        foreach (var item in context.Accounts)
        {
            posts.Add(new OmniPostPublishOptions()
            {
                Account = item.Account,
                Channel = item.Channel,
                Content = content
            });
        }
        // An empty Accounts list gives an empty result here and in the other modes.
        return posts;
    }
}
