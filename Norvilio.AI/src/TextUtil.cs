/*
 * Text helpers for prompt input. IsNoMeaningfulText reports true for empty input or for text made
 * only of whitespace, digits, punctuation, symbols, control or surrogate characters and full-width
 * signs, so "123 !!" counts as meaningless and "abc1" does not. CleanLineBreaks flattens
 * multi-line text into one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Norvilio.AI;

public static class TextUtil
{
	/// <summary>
	/// 检测文本相关性（无意义）
	/// </summary>
	/// <param name="text">文本</param>
	/// <returns>检测结果</returns>
	public static bool IsNoMeaningfulText(string text)
	{
		// 空白/空值直接判定无意义
		if (string.IsNullOrWhiteSpace(text))
			return true;

		// 遍历字符，判断是否全是非业务相关字符
		return text.All(c =>
			char.IsWhiteSpace(c) ||        // 空格、\t
			char.IsDigit(c) ||             // 数字 0-9（中英文通用）
			_commonSymbols.Contains(c) ||  // 常见符号
			char.IsPunctuation(c) ||       // 所有标点符号
			char.IsSymbol(c) ||            // 数学符、货币符等
			char.IsControl(c) ||            // 控制字符
			char.IsSurrogate(c) || IsFullWidthSymbol(c) // 全角符号
		);
	}
	/// <summary>
	/// Covers U+FF01–FF5E, the full-width forms of printable ASCII, and U+3000–303F, CJK symbols
	/// and punctuation.
	/// </summary>
	private static bool IsFullWidthSymbol(char c) => c >= '\uFF01' && c <= '\uFF5E' || c >= '\u3000' && c <= '\u303F';

	/// <summary>
	/// 常见符号集合（统一控制）
	/// </summary>
	private static readonly HashSet<char> _commonSymbols = new()
	{
		' ', '\t', '\n', '\r', // 空白
        '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '_', '=', '+', // 常用符号
        '[', ']', '{', '}', ';', ':', '"', '\'', ',', '.', '<', '>', '/', '?', // 引号/括号/分隔符
        '`', '~', '|', '\\', '…', '·', '•', '°', '¡', '¿', '©', '®', '™'     // 特殊符号
	};

	public static string CleanLineBreaks(string text, char replacement = '。')
	{
		if (string.IsNullOrWhiteSpace(text))
			return string.Empty;

		// Trimming first means leading or trailing line breaks never add a replacement.
		ReadOnlySpan<char> span = text.AsSpan().Trim();
		var sb = new StringBuilder(span.Length);

		bool seenNewLine = false;  // 是否遇到换行（无有效字符）
		bool hadPunctuation = false;  // 本轮换行前是否有标点

		// Runs of \r and \n collapse to at most one replacement: "hi\r\nthere" gives "hi。there",
		// while "hi.\nthere" gives "hi.there" because the line already ended with punctuation.
		foreach (char ch in span)
		{
			char realChar = ch == '\r' ? '\n' : ch;

			if (realChar == '\n')
			{
				seenNewLine = true;
				continue;
			}

			if (seenNewLine)
			{
				seenNewLine = false;
				if (!hadPunctuation)
					sb.Append(replacement);
			}

			sb.Append(realChar);
			// Only the last character before a break matters, so the flag is reset for every
			// appended character.
			hadPunctuation = PunctuationSet.Contains(realChar);
		}

		return sb.ToString();
	}

	// 标点符号哈希集合，用于快速判断当前字符是否是标点
	private static readonly HashSet<char> PunctuationSet = new()
	{
		'。', '、', '，', '；', '：', '？', '！', '.', ',', ';', ':', '?', '!', '…'
	};
}
