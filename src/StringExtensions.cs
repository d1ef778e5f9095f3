using System.Text;

/// <summary>
/// Line breaking for label text that NGUI would otherwise wrap at any glyph.
/// </summary>
public static class StringExtensions
{
	// Characters that may not begin a line; they are kept on the end of the line before.
	private const string kNoLineHead = "、。，．・：；？！ー）」』】〕〉》｝］ゝゞヽヾぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ,.:;?!)]}";

	/// <summary>
	/// Breaks the text after every maxCharPerLine characters. Existing line breaks start a new
	/// count, and NGUI markup such as [ffff00] or [-] takes no room. A width below 1 leaves the text
	/// as it is.
	/// </summary>
	public static string InsertNewline(this string text, int maxCharPerLine)
	{
		if (string.IsNullOrEmpty(text) || maxCharPerLine < 1)
		{
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length + text.Length / maxCharPerLine);
		int count = 0;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i)
				{
					sb.Append(text, i, end - i + 1);
					i = end;
					continue;
				}
			}
			if (c == '\n')
			{
				sb.Append(c);
				count = 0;
				continue;
			}
			if (count == maxCharPerLine)
			{
				sb.Append('\n');
				count = 0;
			}
			sb.Append(c);
			++count;
		}
		return sb.ToString();
	}

	/// <summary>
	/// Moves the characters that may not start a line (closing brackets, small kana, punctuation)
	/// up to the end of the line before, so "ね\n。" becomes "ね。\n".
	/// </summary>
	public static string ReProcessText(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		string[] lines = text.Split('\n');
		for (int i = 1; i < lines.Length; ++i)
		{
			int head = 0;
			while (head < lines[i].Length && kNoLineHead.IndexOf(lines[i][head]) >= 0)
			{
				++head;
			}
			if (head > 0 && lines[i - 1].Length > 0)
			{
				lines[i - 1] += lines[i].Substring(0, head);
				lines[i] = lines[i].Substring(head);
			}
		}
		return string.Join("\n", lines);
	}

	/// <summary>
	/// Turns half-width ASCII into its full-width form, e.g. "Ab 7" into "Ａｂ　７"; other
	/// characters are kept.
	/// </summary>
	public static string ToZenkaku(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (c == ' ')
			{
				sb.Append('\u3000');
			}
			else if (c >= '!' && c <= '~')
			{
				sb.Append((char)(c - '!' + '\uFF01'));
			}
			else
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// A name a label can show as typed: no control characters, no characters outside the basic
	/// plane (emoji) and no square brackets, which NGUI reads as markup.
	/// </summary>
	public static bool Validation(this string text)
	{
		foreach (char c in text)
		{
			if (char.IsControl(c) || char.IsSurrogate(c) || c == '[' || c == ']')
			{
				return false;
			}
		}
		return true;
	}
}
