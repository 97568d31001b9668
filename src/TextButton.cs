using UnityEngine;

/// <summary>
/// A Button whose label is a TextMesh.
/// </summary>
public class TextButton : Button
{
	public TextMesh label;

	public void SetText(string text)
	{
		label.text = text;
	}
}
