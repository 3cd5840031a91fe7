/*
 * Assembles the message list sent to a chat model that scores how well a blogger fits a business,
 * from 0 to 100. CreatePrompt chooses one of two private builders based on BusinessMode. Each
 * builder returns a new list made of a system instruction, four user/assistant example pairs and a
 * final user message built from this request's fields. The model's reply to that last message is
 * meant to be the bare integer score. Properties serialize under one-letter JSON names, and the
 * optional ones are dropped when null or default.
 */
using System.Text;
using System.Text.Json.Serialization;
using Microsoft.Extensions.AI;

namespace Norvilio.AI;

/// <summary>
/// C端博主选中业务后的实时匹配度评估请求（DeepSeek-V3.2优化版）
/// 适配DeepSeek-V3.2官方推荐范式：指令先行、结构化分层、简洁精准
/// 优化点：
/// 1. 提示词分层清晰，贴合V3.2偏好的简洁指令风格
/// 2. 采用few-shot+分级示例，强化模型档位理解，减少输出偏差
/// 3. 保留全维度评估逻辑，同时简化冗余表述，适配轻量化场景
/// </summary>
public sealed class BloggerMatchRequest
{
    /// <summary>
    /// 目标业务行业/品类+核心业务描述（必填）
    /// 例：美妆护肤 主营平价彩妆、粉底液（不超过100字，越清晰简洁，评估越准）
    /// </summary>
    [JsonPropertyName("t")]
    public string TopicDescription { get; set; }

    /// <summary>
    /// 博主昵称（选填，用于身份判定，帮助模型识别商家/博主属性）
    /// </summary>
    [JsonPropertyName("n")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Nickname { get; set; }

    /// <summary>
    /// 博主个人签名/简介（选填，清洗换行后传入，提升身份匹配精度）
    /// </summary>
    [JsonPropertyName("b")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Bio { get; set; }

    /// <summary>
    /// 博主近10条动态拼接实体（选填，核心评估依据，清洗换行拼接）
    /// </summary>
    [JsonPropertyName("r")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyCollection<string> RecentUpdates { get; set; }

    /// <summary>
    /// 业务模式（默认C端带货，B端走专属适配版提示词）
    /// </summary>
    [JsonPropertyName("m")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public BusinessMode BusinessMode { get; set; }

    /// <summary>
    /// 生成匹配度评估提示词（适配V3.2官方推荐格式）
    /// </summary>
    public List<ChatMessage> CreatePrompt()
    {
        // Only BusinessMode's default value takes the B2C path. Every other value falls through to
        // the B2B prompt, so a newly added mode goes to B2B unless this check changes.
        if (BusinessMode != default)
            return CreateB2BPrompt();
        var messages = CreateB2CPrompt();
        return messages;
    }

    /// <summary>
    /// Builds the B2C conversation. The system message limits the output to a bare integer and
    /// defines five tiers. The four example pairs answer 95, 80, 45 and 5, which fall in tiers S,
    /// A, B and D, so the model sees the spread of the scale before the real request.
    /// </summary>
    private List<ChatMessage> CreateB2CPrompt()
    {
        // 第一步：定义系统指令，固化角色、规则、档位，指令简洁无冗余（V3.2核心偏好）
        var messages = new List<ChatMessage>
        {
            new(ChatRole.System,
                """
                你是C端博主同行匹配度评估助手。根据业务描述与博主信息，输出0-100的整数匹配分值。

                【输出规则】
                仅输出0-100的整数，禁止任何文字、符号、空格、换行或额外解释；无有效信息输出0。

                【判定维度（权重从高到低）】
                1. 博主身份：是否为同品类经营者、带货博主、垂直创作者
                2. 内容垂直度：相关内容占比越高、越聚焦，分值越高
                3. 品类重合度：内容涉及产品与主营品类的匹配程度
                4. 粉丝画像：与业务目标客群的一致性

                【评分档位】
                - 85-100（S级）：同品类带货博主/商家，有明确经营属性，内容完全垂直，粉丝高度匹配
                - 70-84（A级）：同品类垂直内容/测评博主，内容高度聚焦，粉丝精准，无直接带货经营属性
                - 45-69（B级）：泛生活/好物类账号，仅部分内容涉及主营品类，垂直度不足
                - 20-44（C级）：领域仅间接沾边，几乎不涉及对应品类，粉丝重合度极低
                - 0-19（D级）：内容完全无关，或无有效信息可判定

                【补充规则】
                基于全部动态整体判定，单条偶发内容不影响档位；生活动态、无关内容不纳入评分。
                """),

            // 第二步：Few-shot分级示范，明确各档输出样式与判定逻辑，适配V3.2判别式打分特性
            new(ChatRole.User,
                """
                业务描述：美妆护肤，主营平价彩妆与粉底液

                博主昵称：彩妆师小楠
                博主签名：平价彩妆测评｜每日更新粉底液种草
                博主动态：
                - 3款平价持妆粉底液油皮亲测
                - 直播间气垫买一送一，戳橱窗
                - 学生党百元粉底液红黑榜
                - 粉底液持妆8小时实测
                """),
            new(ChatRole.Assistant, "95"),

            new(ChatRole.User,
                """
                业务描述：美妆护肤，主营平价彩妆与粉底液

                博主昵称：美妆科普君
                博主签名：专注美妆成分科普，干货分享
                博主动态：
                - 粉底液持妆原理解析
                - 敏感肌彩妆成分避雷
                - 不同肤质粉底液质地选择
                - 彩妆行业智商税盘点
                """),
            new(ChatRole.Assistant, "80"),

            new(ChatRole.User,
                """
                业务描述：美妆护肤，主营平价彩妆与粉底液

                博主昵称：学生党好物分享
                博主签名：分享校园生活与平价好物
                博主动态：
                - 开学必备好物清单
                - 校园日常vlog
                - 平价水乳分享
                - 宿舍收纳好物推荐
                """),
            new(ChatRole.Assistant, "45"),

            new(ChatRole.User,
                """
                业务描述：美妆护肤，主营平价彩妆与粉底液

                博主昵称：篮球爱好者
                博主动态：
                - 今日球赛复盘
                - 新款篮球鞋开箱
                - 周末打球穿搭
                - 本地球场测评
                """),
            new(ChatRole.Assistant, "5")
        };

        // 第三步：待评估真实请求，保持结构统一，全局上下文衔接
        var context = new StringBuilder();
        // TopicDescription is treated as required here: a null value makes Trim throw, while an
        // empty string gives an empty line. The blank line after it separates the description from
        // the blogger fields, as in the example messages.
        context.AppendLine("业务描述：");
        context.AppendLine(TopicDescription.Trim());
        context.AppendLine();

        // 选填字段：有值才拼接，无空值干扰
        if (!string.IsNullOrWhiteSpace(Nickname))
            context.AppendLine($"博主昵称：{Nickname.Trim()}");
        // Optional fields are written only when they hold non-whitespace text, so a missing
        // nickname just drops its line, as in the last example. Bio goes through
        // TextUtil.CleanLineBreaks with '。' as its second argument, while Nickname is only
        // trimmed.
        if (!string.IsNullOrWhiteSpace(Bio))
            context.AppendLine($"博主签名：{TextUtil.CleanLineBreaks(Bio, '。')}");
        // A null or empty collection leaves out the heading as well as the list. Otherwise every
        // entry is written as a '- ' line in enumeration order, so two updates end the message
        // with the heading and two such lines. No count limit is applied here.
        if (RecentUpdates is { Count: > 0 })
        {
            context.AppendLine("博主动态：");
            foreach (var update in RecentUpdates)
                context.AppendLine($"- {TextUtil.CleanLineBreaks(update, '。')}");
        }

        // 真实请求无assistant，仅作为最终待评估指令
        messages.Add(new(ChatRole.User, context.ToString()));

        // Each call builds a new list, so a caller that adds to it does not change later prompts.
        return messages;
    }

    /// <summary>
    /// Builds the B2B conversation with the same shape as the B2C one. Its examples answer 95, 78,
    /// 45 and 0. The 78 for a pure industry-news blogger sits just under the system rule that caps
    /// content-only bloggers at 79.
    /// </summary>
    private List<ChatMessage> CreateB2BPrompt()
    {
        // 第一步：定义B端业务匹配规则（重点保留身份判定，排除无经营属性个人号）
        var messages = new List<ChatMessage>
        {
           new(ChatRole.System,
                """
                你是B端博主业务匹配度评估助手。根据业务描述与博主信息，输出0-100的整数合作匹配分值（覆盖同行业、上下游、渠道商、服务商等全产业链商业主体，支持实体与服务类业务）。

                【输出规则】
                仅输出0-100的整数，禁止任何文字、符号、空格、换行或额外解释；无有效信息输出0。

                【判定维度（权重从高到低）】
                1. 主体属性：是否为工厂、品牌方、经销商、服务商、企业机构等B端商业主体
                2. 业务/客群关联度：与目标业务的产业链关联紧密程度，或是否为典型目标客群
                3. 内容垂直度：相关行业/业务内容占比越高、越聚焦，分值越高
                4. 业务契合度：主营产品/服务与目标业务的需求匹配程度

                【评分档位】
                - 85-100（S级）：有明确商业经营属性的B端博主，属同行业/直接上下游/核心渠道/精准客群，内容高度聚焦，为直接潜在合作对象
                - 70-84（A级）：垂直行业服务/内容类博主，内容高度聚焦赛道，受众精准，但无直接产品交易属性
                - 45-69（B级）：泛相关行业博主，或间接产业链配套，仅部分内容涉及相关领域，关联度一般
                - 20-44（C级）：非商业个人博主，领域仅间接沾边，几乎不涉及对应行业内容
                - 0-19（D级）：非B端主体，或与目标行业完全无关，或无有效信息可判定

                【补充规则】
                1. 基于全部动态整体判定，单条偶发内容不影响档位；日常动态、无关内容不纳入评分。
                2. 优先以博主商业经营属性为核心依据，纯内容分享、行业资讯类垂直博主最高不超过79分。
                3. 泛行业B端服务（如国际贸易咨询、财税代理等），以博主是否为目标客群为核心判定，不强制品类直接重合；明确属于目标客群的B端主体，最低归入B级上限，最高可至A级。
                """),

           
            // 示范1：核心目标商家博主，S级
            new(ChatRole.User,
                """
                业务描述：LED显示行业，主营户外显示屏与工程解决方案

                博主昵称：LED显示屏厂家
                博主签名：户外全彩屏源头工厂 | 工程定制 | 全国安装
                博主动态：
                - 新款户外节能屏发布，工程商合作享专属价
                - 户外显示屏散热方案详解
                - 交通诱导屏项目案例分享
                - 承接全国户外大屏工程，支持定制
                """),
            new(ChatRole.Assistant, "95"),

            // 示范2：垂直行业资讯博主，A级
            new(ChatRole.User,
                """
                业务描述：LED显示行业，主营户外显示屏与工程解决方案

                博主昵称：LED工程视角
                博主签名：专注显示行业工程技术与资讯
                博主动态：
                - 户外屏工程验收标准解读
                - 户外显示行业技术趋势分析
                - 常见户外屏故障排查技巧
                - 不同场景户外屏选型对比
                """),
            new(ChatRole.Assistant, "78"),

            // 示范3：行业内跨品类内容博主（间接相关），B级
            new(ChatRole.User,
                """
                业务描述：LED显示行业，主营户外显示屏与工程解决方案

                博主昵称：户外工程设备大全
                博主签名：分享各类户外工程设备与行业资讯
                博主动态：
                - 户外亮化工程常用设备盘点
                - 户外广告牌施工安全规范
                - 工程行业项目管理经验
                - 户外监控设备选型推荐
                """),
            new(ChatRole.Assistant, "45"),

            // 示范4：非相关个人博主，D级（无任何有效匹配）
            new(ChatRole.User,
                """
                业务描述：LED显示行业，主营户外显示屏与工程解决方案

                博主昵称：本地美食探店
                博主动态：
                - 高新区新开烧烤店测评
                - 本地人私藏老字号面馆
                - 周末网红咖啡店打卡
                - 端午粽子礼盒避坑指南
                """),
            new(ChatRole.Assistant, "0")
        };

        // 第三步：待评估真实请求，保持结构统一
        var context = new StringBuilder();
        // This block repeats the B2C request-building code line for line. A format change in one
        // builder should be made in the other too, so that each final message keeps matching its
        // own examples.
        context.AppendLine("业务描述：");
        context.AppendLine(TopicDescription.Trim());
        context.AppendLine();

        // 选填字段：有值才拼接，无空值干扰
        if (!string.IsNullOrWhiteSpace(Nickname))
            context.AppendLine($"博主昵称：{Nickname.Trim()}");
        if (!string.IsNullOrWhiteSpace(Bio))
            context.AppendLine($"博主签名：{TextUtil.CleanLineBreaks(Bio, '。')}");
        // As in the B2C builder, a null or empty update list drops the whole section, and each
        // update is cleaned with the same '。' argument as the bio.
        if (RecentUpdates is { Count: > 0 })
        {
            context.AppendLine("博主动态：");
            foreach (var update in RecentUpdates)
                context.AppendLine($"- {TextUtil.CleanLineBreaks(update, '。')}");
        }

        // 真实请求无assistant，仅作为最终待评估指令
        messages.Add(new(ChatRole.User, context.ToString()));

        return messages;
    }
}
