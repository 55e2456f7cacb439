using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat's text list: paragraphs kept in order, oldest first, shown one a line in textLabel.
/// Unlike NGUI's UITextList a paragraph can also be inserted at an index. Past maxEntries the
/// oldest go.
/// </summary>
public class UISortedTextList : MonoBehaviour
{
	public UILabel textLabel;
	public int maxEntries = 50;

	readonly List<string> paragraphs = new List<string>();

	public int ParagraphCount
	{
		get { return paragraphs.Count; }
	}

	public void Add(string text)
	{
		Insert(paragraphs.Count, text);
	}

	public void Insert(int index, string text)
	{
		paragraphs.Insert(System.Math.Min(System.Math.Max(index, 0), paragraphs.Count), text);
		while (paragraphs.Count > maxEntries)
			paragraphs.RemoveAt(0);
		UpdateLabel();
	}

	public void Clear()
	{
		paragraphs.Clear();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		textLabel.text = string.Join("\n", paragraphs.ToArray());
	}
}
