/*
 * Builds a few-shot chat prompt that asks a model how much of a social-media group matches a
 * business, answered as "B<score>,C<score>" with each score from 0 to 100. The request properties
 * are also mapped to one-letter JSON names. CreatePrompt puts a fixed system instruction and four
 * worked user/assistant pairs ahead of one user message built from the current property values,
 * laid out line by line like the examples.
 */
using Microsoft.Extensions.AI;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Norvilio.AI;

public sealed class GroupMatchRequest
{
	/// <summary>
	/// Serialized as "t"; unlike the other properties it is written even when null.
	/// </summary>
	[JsonPropertyName("t")]
	public string TopicDescription { get; set; }
	[JsonPropertyName("n")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Nickname { get; set; }
	[JsonPropertyName("b")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Bio { get; set; }
	[JsonPropertyName("r")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public IReadOnlyCollection<string>? RecentUpdates { get; set; }
	/// <summary>
	/// Returns a new list on each call: the system message, eight example messages, then the live
	/// request last, so the model answers that final message.
	/// </summary>
	public List<ChatMessage> CreatePrompt()
	{
		// The third example answers B60,C50, showing that the two scores are judged separately and
		// need not add up to 100.
		var messages = new List<ChatMessage>
		{
			// 固定系统指令
			new(ChatRole.System,
@"你是专业的社媒群组商业价值分析师，结合给定业务描述与群组信息，评估群组内对应业务的目标人群占比，输出两个整数分值。

【输出规则】
1. 格式固定为：B分值,C分值（字母大写，逗号分隔，无空格、无换行、无解释）
2. 分值范围0-100，0=完全无对应人群，100=全为对应人群
3. 两个分值必须同时输出，禁止省略任何一个
4. 群组与业务完全无关时，直接输出 B0,C0
示例：B90,C10  B10,C90  B50,C50  B0,C0

【判定维度（先判断业务相关性，再评估人群占比）】
1. B端分值：群内企业/工厂/采购商/经销商/商家等B端商业主体的占比，匹配业务的B端目标客户
   特征关键词：采购、供应链、批发、加盟、代理、工厂、经销商、OEM、定制、招投标、工程商、企业合作、货源、bulk、wholesale、supplier
2. C端分值：群内普通消费者/个人用户等C端主体的占比，匹配业务的C端目标客户
   特征关键词：种草、评测、优惠券、团购、拼单、个人心得、好物分享、晒单、宝妈、学生党、recommendation、coupon

【评分参考】
- 90-100：几乎全为对应人群，精准度极高
- 70-89：绝大多数为对应人群，精准度较高
- 40-69：混合人群，对应属性占比约一半
- 10-39：仅有少量对应人群
- 0-9：基本无对应人群，或与业务完全无关

【补充规则】
1. 基于群组名称、简介、全部动态整体判断，单条偶发内容不决定最终分值
2. 日常闲聊、无关话题不纳入评分参考"),
			
			// 示例1：B端匹配，C端几乎无，分值反差大
			new(ChatRole.User, @"业务描述：LED行业，主营户外显示屏

群组名称：LED工程商交流群
群组简介：专注户外显示屏工程渠道对接，欢迎经销商咨询
群组动态：
- 新款X237智能交通灯发布，诚招区域代理
- 分享：户外屏工程散热方案优化"),
			new(ChatRole.Assistant,"B90,C10"),
			
			// 示例2：反向场景，评估模型对C端的判断
			new(ChatRole.User, @"业务描述：美妆护肤，主营平价彩妆

群组名称：学生党美妆种草群
群组简介：分享平价粉底液、眼影，日常彩妆教程
群组动态：
- 新手眼影画法教程，附购买链接
- 这款气垫真的好用，抽3位送同款"),
			new(ChatRole.Assistant,"B10,C90"),
			
			// 示例3：混合群组，中等数值，教会模型区分“混合”
			new(ChatRole.User, @"业务描述：办公协同软件，有企业版和个人版

群组名称：办公软件交流群
群组简介：企业管理员与个人用户共同讨论使用技巧
群组动态：
- 企业版怎么批量导入员工账号？
- 个人版有没有云存储优惠活动？
- 大家觉得哪个功能最好用？"),
			new(ChatRole.Assistant,"B60,C50"),
			
			// 示例4：完全无关场景
			new(ChatRole.User, @"业务描述：工业PLC控制器，面向工厂自动化

群组名称：Hello Kitty粉丝后援会
群组动态：
- 今天天气好，一起去公园散步
- 晒一下新买的限定公仔"),
			new(ChatRole.Assistant,"B0,C0")
		};
			// 拼接实时请求
			StringBuilder contentBuilder = new();
			contentBuilder.AppendLine("业务描述：");
			contentBuilder.AppendLine(TopicDescription.Trim());
			// The blank line separates the description from the group details, matching the
			// examples.
			contentBuilder.AppendLine();
			// A null or whitespace-only field drops its whole line, just as example four has no
			// bio line.
			if (!string.IsNullOrWhiteSpace(Nickname))
			{
				contentBuilder.AppendLine($"群组名称：{Nickname.Trim()}");
			}
			if (!string.IsNullOrWhiteSpace(Bio))
			{
				// A multi-line bio is joined into one line, e.g. "a\nb" becomes "a。b", so it stays
				// on its labelled line.
				contentBuilder.AppendLine($"群组简介：{TextUtil.CleanLineBreaks(Bio)}");
			}
			if (RecentUpdates != null && RecentUpdates.Count > 0)
			{
				contentBuilder.AppendLine("群组动态：");
				foreach (var post in RecentUpdates)
				{
					// Each post becomes one bullet; a blank post still yields a bare "- " line.
					contentBuilder.AppendLine($"- {TextUtil.CleanLineBreaks(post)}");
				}
			}
			messages.Add(new(ChatRole.User, contentBuilder.ToString()));
		return messages;
	}
}
