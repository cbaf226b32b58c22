/*
 * Turns localized text markup into Unity rich text: red and italic markers become color and italic
 * tags, a literal backslash-n or an ampersand becomes a line break, and brace groups holding two
 * pipe-separated variants are cut down to one by gender. The brace getters swap open and close
 * when IsArabic is true, but IsArabic returns false for every index, so "{" always opens and "}"
 * always closes. GetTextForReward picks a singular name or a plural string filled with the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TextUtil
{
	private const string redSyntaxOpen = "<*";

	private const string redSyntaxClose = "*>";

	private const string redHex = "red";

	private const string italicsSyntaxOpen = "((";

	private const string italicsSyntaxClose = "))";

	private const string newLine = "\\n";

	private const char patternSplit = '|';

	private const string patternLineReturn = "&";

	private const string genderCustom = "is_woman";

	private static string patternSyntaxOpen
	{
		get
		{
			return "{";
		}
	}

	private static string patternSyntaxClose
	{
		get
		{
			return "}";
		}
	}

	public static string GetPatternSyntaxOpen(int lang)
	{
		if (!IsArabic(lang))
		{
			return patternSyntaxOpen;
		}
		return patternSyntaxClose;
	}

	public static string GetPatternSyntaxClose(int lang)
	{
		if (!IsArabic(lang))
		{
			return patternSyntaxClose;
		}
		return patternSyntaxOpen;
	}

	private static bool IsArabic(int langIndex)
	{
		return false;
	}

	/// <summary>
	/// Each marker is replaced on its own, so an unpaired "&lt;*" still yields an opening color tag
	/// with no close.
	/// </summary>
	public static string RedReplace(string value)
	{
		value = value.Replace(redSyntaxOpen, "<color=\"red\">");
		value = value.Replace(redSyntaxClose, "</color>");
		return value;
	}

	public static string ItalicsReplace(string value)
	{
		value = value.Replace(italicsSyntaxOpen, "<i>");
		value = value.Replace(italicsSyntaxClose, "</i>");
		return value;
	}

	/// <summary>
	/// Matches the two characters backslash and n as written in the source text, not an existing
	/// newline.
	/// </summary>
	public static string NewLineReplace(string value)
	{
		value = value.Replace(newLine, "\n");
		return value;
	}

	/// <summary>
	/// For "a[bc]d" with '[' and ']' this returns "bc"; a missing opener, no closer after it, or an
	/// empty "[]" all give an empty string.
	/// </summary>
	public static string GetStringBetweenCharacters(string input, char charFrom, char charTo)
	{
		int openIndex = input.IndexOf(charFrom);
		if (openIndex == -1)
		{
			return string.Empty;
		}
		int closeIndex = input.IndexOf(charTo, openIndex + 1);
		if (closeIndex != -1)
		{
			return input.Substring(openIndex + 1, closeIndex - openIndex - 1);
		}
		return string.Empty;
	}

	/// <summary>
	/// Removing each found group lets the next pass reach the following one; every copy of a group
	/// is removed, so duplicates are collected once, e.g. "x(a)y(b)(a)" gives ["a","b"].
	/// </summary>
	public static string[] GetAllStringsBetweenCharacters(string input, char charFrom, char charTo)
	{
		List<string> list = new List<string>();
		while (input.Contains(charFrom) && input.Contains(charTo))
		{
			string stringBetweenCharacters = GetStringBetweenCharacters(input, charFrom, charTo);
			if (string.IsNullOrEmpty(stringBetweenCharacters))
			{
				break;
			}
			list.Add(stringBetweenCharacters);
			input = input.Replace(string.Format("{0}{1}{2}", charFrom, stringBetweenCharacters, charTo), "");
		}
		return list.ToArray();
	}

	/// <summary>
	/// Runs one pass per open brace, each replacing the first group found at or after index i.
	/// Example: "{he|she} left" with isMale false gives groupStart 1, groupEnd 7, inner "he|she",
	/// and the result "she left".
	/// </summary>
	public static string ProcessCurrentGender(string value, bool isMale, int langIndex = -1)
	{
		char openChar = patternSyntaxOpen.ToCharArray()[0];
		if (!value.Contains(patternSplit.ToString()))
		{
			return value;
		}
		if (!value.Contains(patternSyntaxOpen) || !value.Contains(patternSyntaxClose))
		{
			return value;
		}
		int openBraceCount = value.Count((char ele) => ele == openChar);
		for (int i = 0; i < openBraceCount; i++)
		{
			int groupStart = value.IndexOf(patternSyntaxOpen, i, StringComparison.Ordinal) + 1;
			int groupEnd = value.IndexOf(patternSyntaxClose, i, StringComparison.Ordinal);
			string textBefore = value.Substring(0, groupStart - 1);
			string textAfter = value.Substring(groupEnd + 1);
			string chosenVariant = SplitGender(value.Substring(groupStart, (groupEnd - groupStart >= 0) ? (groupEnd - groupStart) : 0), isMale);
			value = $"{textBefore}{chosenVariant}{textAfter}";
		}
		return value;
	}

	/// <summary>
	/// The first variant is male and the second female; text with no pipe is kept, then leftover
	/// braces are stripped and spaces trimmed.
	/// </summary>
	private static string SplitGender(string value, bool isMale, int langIndex = -1)
	{
		string[] variants = value.Split('|');
		if (variants.Length > 1)
		{
			value = (isMale ? variants[0] : variants[1]);
		}
		string patternSyntaxOpen = GetPatternSyntaxOpen(langIndex);
		string patternSyntaxClose = GetPatternSyntaxClose(langIndex);
		value = value.Replace(patternSyntaxOpen, "");
		value = value.Replace(patternSyntaxClose, "");
		return value.Trim();
	}

	/// <summary>
	/// Null or empty input is returned unchanged.
	/// </summary>
	public static string FixLineBreaks(string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return value.Replace("&", "\n");
		}
		return value;
	}

	/// <summary>
	/// Everything from the first open brace to the last close brace is replaced by a red "(?)"; if
	/// the last close comes before the first open, the span runs from the first close to the last
	/// open instead.
	/// </summary>
	public static string RemoveUnusedBrackets(string value, int langIndex)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		string patternSyntaxOpen = GetPatternSyntaxOpen(langIndex);
		string patternSyntaxClose = GetPatternSyntaxClose(langIndex);
		if (!value.Contains(patternSyntaxOpen) || !value.Contains(patternSyntaxClose))
		{
			return value;
		}
		int start = value.IndexOf(patternSyntaxOpen, StringComparison.Ordinal) + 1;
		int end = value.LastIndexOf(patternSyntaxClose, StringComparison.Ordinal);
		if (end - start < 0)
		{
			start = value.IndexOf(patternSyntaxClose, StringComparison.Ordinal) + 1;
			end = value.LastIndexOf(patternSyntaxOpen, StringComparison.Ordinal);
		}
		string textBefore = value.Substring(0, start - 1);
		string textAfter = value.Substring(end + 1);
		value.Substring(start, end - start);
		return $"{textBefore}<color=\"red\">(?)</color>{textAfter}";
	}

	public static string ReplaceChineseEllipsis(string value)
	{
		return value.Replace("…", "...");
	}

	/// <summary>
	/// Counts of one or less, zero and negatives included, take the singular path: the NameUtil
	/// entry for the current language, or the raw keyword when no names come back. Larger counts
	/// pass "count" into the plural text.
	/// </summary>
	public static string GetTextForReward(this int count, string singleKeyword, string pluralKeyword)
	{
		if (count <= 1)
		{
			string[] singleNames = NameUtil.NameFromKeyword(singleKeyword);
			if (singleNames != null)
			{
				return singleNames[LocalisationUtil.CurrentLanguageIndex];
			}
			return singleKeyword;
		}
		RosettaPebble rosettaPebble = new RosettaPebble(pluralKeyword);
		rosettaPebble.SetTo(pluralKeyword, new Dictionary<string, string>
		{
			{
				"count",
				count.ToString()
			}
		});
		return rosettaPebble.GetValue();
	}
}
