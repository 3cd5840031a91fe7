/*
 * Builds default sample data for the site designer. Two static arrays list content templates and
 * section templates, and each entry pairs a display name with a GetSimpleData lambda. Every lambda
 * constructs new objects, so each call returns a fresh object graph and edits to one inserted copy
 * do not reach another. The private Create helpers supply the content pieces the arrays share, and
 * the two template-key constants tie together a section's Template, its GridContent's Template and
 * the shape of each GridItem.
 */
using Norvilio.OneSite.Contents;

namespace Norvilio.OneSite.Components.Designer;

class TemplateFactory
{
    /// <summary>
    /// CreateGridItem compares template names against the media-grid key with ==, so any other
    /// string gets feature-style items. The same keys are also stored in Section.Template and
    /// GridContent.Template.
    /// </summary>
    private const string MediaGridContentTemplate = "media-grid";
    private const string FeatureGridContentTemplate = "feature-grid";
    
    /// <summary>
    /// Eight single-content factories. The media-grid and feature-grid entries both call
    /// CreateMediaGridContent and differ only in the template key they pass.
    /// </summary>
    public static readonly SectionContentTemplate[] ContentTemplates =
    [
        new SectionContentTemplate()
        {
            // Name is the display label, and GetSimpleData returns a new content instance on each
            // call.
            Name = "标题描述",
            GetSimpleData = () => CreateHeaderContent()
        },
        new SectionContentTemplate()
        {
            Name = "图片或视频",
            GetSimpleData = () => CreateMediaContent()
        },
        new SectionContentTemplate()
        {
            Name = "图文矩阵",
            GetSimpleData = () => CreateMediaGridContent(MediaGridContentTemplate)
        },
        new SectionContentTemplate()
        {
            Name = "文本内容",
            GetSimpleData = () => CreateTextContent()
        },
        new SectionContentTemplate()
        {
            Name = "关键价值",
            GetSimpleData = () => CreateMediaGridContent(FeatureGridContentTemplate)
        },
        new SectionContentTemplate()
        {
            Name = "统计指标",
            GetSimpleData = () => CreateStatsContent()
        },
        new SectionContentTemplate()
        {
            Name = "合作品牌",
            GetSimpleData = () => CreateLogoCloudContent()
        },
        new SectionContentTemplate()
        {
            Name = "联系方式",
            GetSimpleData = () => CreateContactsContent()
        }
    ];
    
    
    /// <summary>
    /// Eight section factories, each starting with a section-specific HeaderContent. Grid sections
    /// set Section.Template to the same key as their GridContent, so the section and its items
    /// agree.
    /// </summary>
    public static readonly SectionTemplate[] SectionTemplates =
    [
        new SectionTemplate()
        {
            // No Template is set on this section. It holds a header followed by a square
            // MediaContent.
            Name = "图文展示区",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        Title = "以专业实力，呈现核心价值",
                        Subtitle = "图文互补，让每一份优势都清晰可见",
                        Description = "文字传递精准信息，配图具象化场景 —— 本区域通过 “视觉 + 文字” 的双重传递，让复杂内容更易理解、核心亮点更易记忆。无论是品牌理念的深度解读、产品功能的直观呈现，还是服务流程的清晰拆解，左右或上下的灵活布局都能适配你的表达需求，既保证信息的完整性，又兼顾视觉的舒适度，让用户在轻松接收信息的同时，加深对品牌的认知与信任"
                    },
                    CreateMediaContent()   
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "产品/服务矩阵",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Template = MediaGridContentTemplate,
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        Title = "全场景解决方案，适配你的多元需求",
                        Subtitle = "一款产品 / 服务，解决一类问题",
                        Description = "针对不同场景、不同需求，我们打造了完整的产品 / 服务矩阵 —— 这里的每一个单元都对应一款核心产品或一项专属服务，清晰标注核心功能、适用场景与核心收益。无论你是需要基础功能满足日常需求，还是寻求定制化方案解决复杂问题，都能在这里快速定位适配选项，对比筛选更高效，让选择不再犹豫。"
                    },
                    CreateMediaGridContent(MediaGridContentTemplate)
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "关键价值展示",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Template = FeatureGridContentTemplate,
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        Title = "关键价值，让你放心选择",
                        Subtitle = "每一个亮点，都值得你选择",
                        Description = "我们将产品 / 服务的核心价值拆解为独立单元，清晰呈现每一个关键亮点 —— 无论是效率提升、成本节省，还是品质保障、专属权益，都一目了然。没有繁杂的修饰，只有直截了当的价值传递，让你在短时间内快速掌握核心信息，做出明智的选择。"
                    },
                    CreateMediaGridContent(FeatureGridContentTemplate)
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "水平滑动画廊",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Template = MediaGridContentTemplate,
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        // The GridContent below is built inline instead of through
                        // CreateMediaGridContent because it uses GridType.Gallery rather than
                        // Grid. Its key, 1:1 ratio and three items match the helper's output.
                        Title = "横向浏览，解锁更多精选",
                        Subtitle = "滑动之间，遇见心仪的产品 / 服务",
                        Description = "我们精选了多款核心产品 / 服务，以直观的卡片形式呈现 —— 每一张卡片都承载着明确的价值亮点与核心优势。通过水平滑动即可轻松浏览全部精选内容，无需翻页，有限空间内解锁更多选择。无论是爆款单品、热门课程还是专属服务，滑动之间就能快速找到符合你需求的选项，让探索与选择更高效、更具趣味性。"
                    },
                    new Norvilio.OneSite.Contents.GridContent()
                    {
                        Template = MediaGridContentTemplate,
                        AspectRatio = OneSiteAspectRatio.Ratio_1_1,
                        GridType = GridType.Gallery,
                        Items = [CreateGridItem(MediaGridContentTemplate), CreateGridItem(MediaGridContentTemplate), CreateGridItem(MediaGridContentTemplate)]
                    }
                ]
            }
        },
         new SectionTemplate()
        {
            Name = "核心数据成果",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        // The header here is followed by the three items from CreateStatsContent.
                        Title = "用数据说话，见证实力成长",
                        Subtitle = "每一组数字，都是价值的量化证明",
                        Description = "这里汇集了品牌发展的核心量化指标 —— 从服务客户数、业务覆盖范围，到创造的行业价值、用户满意度，每一组数据都经过严谨统计与验证。通过清晰直观的展示形式，让你快速感知我们的规模实力、增长速度与核心价值。"
                    },
                    CreateStatsContent()
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "行动召唤区",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Template = MediaGridContentTemplate,
                Background = new Background()
                {
                    Color = "var(--color-slate-800)",
                    ThemeMode = BackgroundThemeMode.ManualDark
                },
                Style = SectionStyle.Card,
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        // This section carries a dark Background, with a CSS variable color and
                        // ManualDark theme mode, and the Card style. Its only content is a header
                        // that holds two buttons.
                        Title = "立即行动，开启专属价值之旅",
                        Subtitle = "每一次选择，都是成长与突破的起点",
                        Description = "行动召唤的核心意义，在于为用户提供 “明确的价值出口”—— 当你面临行业挑战、寻求效率提升或需要专属支持时，我们的行动召唤区就是为你量身打造的 “快速通道”。无需繁琐筛选，只需一键提交需求，即可获取针对性解决方案、专业顾问 1 对 1 沟通机会，或免费试用资格。",
                        Buttons = [new Norvilio.OneSite.Button()
                            {
                                // The first button uses the primary color and button style, the
                                // second renders as a link, and both point at "#".
                                Text = "开始",
                                Link = "#",
                                PrimaryColor = true,
                                Style = ButtonStyle.Button
                            },
                            new Norvilio.OneSite.Button()
                            {
                                Text = "了解更多",
                                Link = "#",
                                Style = ButtonStyle.Link
                            }
                        ]
                    }
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "合作品牌展示",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        // Followed by a logo cloud of four default LogoItem entries.
                        Title = "万千客户的信赖，源于专业与用心",
                        Subtitle = "每一个选择，都是一份沉甸甸的信任",
                        Description = "自成立以来，我们始终以客户需求为核心，赢得了各行业客户的广泛认可。本区域通过自动滚动的 Logo 墙，集中展示部分合作客户 —— 从大型企业到中小商户，从线上平台到线下实体，他们的选择是我们服务品质与产品价值的直接证明。无需繁琐操作，即可直观感受我们的客户覆盖广度与行业影响力，让你在选择前更有底气、更放心。"
                    },
                    CreateLogoCloudContent()
                ]
            }
        },
        new SectionTemplate()
        {
            Name = "联系我们专区",
            GetSimpleData = () => new Norvilio.OneSite.Section()
            {
                Contents =
                [
                    new Norvilio.OneSite.Contents.HeaderContent()
                    {
                        // Followed by the two contacts set in CreateContactsContent.
                        Title = "联系我们，开启合作共赢",
                        Subtitle = "多渠道沟通，随时为你答疑解惑",
                        Description = "无论你是有产品咨询、合作意向，还是需要售后支持，我们都为你提供多元化的联系渠道 —— 电话沟通高效直接、邮箱咨询详细专业、社媒互动便捷灵活。选择你习惯的方式与我们取得联系，我们的专业团队将在 24 小时内响应你的需求，为你提供精准解答与专属服务。沟通无门槛，合作更高效，期待与你携手同行。"
                    },
                    CreateContactsContent()
                ]
            }
        }
    ];

    /// <summary>
    /// Fills in exactly two contacts through SetContact, keyed by ContactType.Phone and
    /// ContactType.Email. No other contact type is set.
    /// </summary>
    private static ContactsContent CreateContactsContent()
    {
        var content = new ContactsContent();
        content.SetContact(ContactType.Phone, "(+86) 010 8888 8888");
        content.SetContact(ContactType.Email, "supports@company.example");
        return content;
    }
    
    /// <summary>
    /// A generic header used only by the standalone content template. The section templates build
    /// their own headers with section-specific text and do not call this.
    /// </summary>
    private static HeaderContent CreateHeaderContent()
    {
        return new HeaderContent()
        {
            Title =  "板块标题（可选）",
            Subtitle = "添加一个简短的板块副标题（可选）",
            Description = "在这里填写该板块的核心介绍，可根据板块类型（如品牌介绍、服务说明、案例展示、联系方式等）补充相关信息，简要清晰即可。"
        };
    }

    /// <summary>
    /// The paragraphs in this text are separated by "\r\n\r\n", so it holds three paragraphs with a
    /// blank line between each, using Windows line endings.
    /// </summary>
    private static TextContent CreateTextContent()
    {
        return new TextContent()
        {
            Text =  "该区块专为纯文本内容展示设计，适用于产品详情描述、服务流程说明、用户须知公示、企业简介等多类场景。\r\n\r\n你可以在这里清晰传递品牌核心信息、详细拆解产品功能亮点、有条理地梳理服务全流程，或是公示各类用户须知与政策条款。\r\n\r\n无需担心格式错乱问题，纯文本的简洁呈现形式能让访客聚焦核心信息，同时保持页面整体排版的整洁与专业。"
        };
    }

    /// <summary>
    /// Only AspectRatio is set, to square, and every other MediaContent property keeps its default.
    /// </summary>
    private static MediaContent CreateMediaContent()
    {
        return new MediaContent()
        {
            AspectRatio = OneSiteAspectRatio.Ratio_1_1
        };
    }

    /// <summary>
    /// Returns a LogoItem with every property at its default, the same kind of item
    /// CreateLogoCloudContent builds directly.
    /// </summary>
    public static LogoItem CreateLogoItem()
    {
        return new LogoItem();
    }
    
    /// <summary>
    /// An exact match on the media-grid key gives an item with a new empty OneSiteMediaLink, a
    /// title and a description. Any other value, including the feature-grid key, null or an unknown
    /// name, gives an item without Media but with a Subtitle. For example,
    /// CreateGridItem("feature-grid") takes the second branch.
    /// </summary>
    public static GridItem CreateGridItem(string templateName)
    {
        if (templateName == MediaGridContentTemplate)
        {
            return new GridItem()
            {
                Media = new OneSiteMediaLink(),
                Title = "商品名称",
                Description = "添加一个商品描述"
            };
        }

        return new GridItem()
        {
            Title = "特点名称",
            Subtitle = "特点名称",
            Description = "添加一个商品特点"
        };
    }
    
    /// <summary>
    /// Sets a square, plain Grid with three items built from the same key, so the item shape
    /// matches the grid's Template. Passing "media-grid" gives three items, each with its own new
    /// media link.
    /// </summary>
    private static GridContent CreateMediaGridContent(string templateName)
    {
        var content = new GridContent();
        content.Template = templateName;
        content.AspectRatio = OneSiteAspectRatio.Ratio_1_1;
        content.GridType = GridType.Grid;
        content.Items = [CreateGridItem(templateName), CreateGridItem(templateName), CreateGridItem(templateName)];
        return content;
    }

    /// <summary>
    /// Four LogoItem entries, each with all defaults.
    /// </summary>
    private static LogoCloudContent CreateLogoCloudContent()
    {
        return new LogoCloudContent()
        {
            Items = [new LogoItem(), new LogoItem(), new LogoItem(), new LogoItem()]
        };
    }

    /// <summary>
    /// Three StatItem entries whose Value is a plain string, so suffixes such as "+" and "%" and
    /// currency signs are kept exactly as written.
    /// </summary>
    private static StatsContent CreateStatsContent()
    {
        return new StatsContent()
        {
            Items =
            [
                new StatItem()
                {
                    Name = "平台上的创作者", Value = "8000+"
                },
                new StatItem()
                {
                    Name = "正常运行时间保证", Value = "99.99%"
                },
                new StatItem()
                {
                    Name = "支付给创作者", Value = "￥7000万"
                }
            ]
        };
    }
}
