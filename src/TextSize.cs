using UnityEngine;

/// <summary>
/// Fits a TextMesh to a width by shrinking its character size.
/// </summary>
public class TextSize
{
	private TextMesh _textMesh;
	private float _characterSize;

	public TextSize(TextMesh textMesh)
	{
		_textMesh = textMesh;
		_characterSize = textMesh.characterSize;
	}

	/// <summary>
	/// Starts from the text's own size each time, so a shorter text grows back.
	/// </summary>
	public void FitToWidth(float width)
	{
		_textMesh.characterSize = _characterSize;
		float textWidth = _textMesh.renderer.bounds.size.x;
		if(textWidth > width)
		{
			_textMesh.characterSize = _characterSize * width / textWidth;
		}
	}
}
