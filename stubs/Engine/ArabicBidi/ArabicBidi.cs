// Stand-in for the ArabicBidi text plug-in:
// convertLine turns a line from logical into display order for a renderer without bidi support. Each
// run of right-to-left letters (Hebrew, Arabic, with the spaces between them) is reversed; the rest
// stays as written. Letters are not reshaped.
using System;

public static class ArabicBidi
{
	public static string convertLine(string line)
	{
		if (string.IsNullOrEmpty(line))
			return line;
		var chars = line.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			if (!IsRightToLeft(chars[i]))
				continue;
			int end = i;
			for (int j = i; j < chars.Length && (chars[j] == ' ' || IsRightToLeft(chars[j])); j++)
				if (chars[j] != ' ')
					end = j;
			Array.Reverse(chars, i, end - i + 1);
			i = end;
		}
		return new string(chars);
	}

	static bool IsRightToLeft(char c)
	{
		return c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFC';
	}
}
