/*
 * Mirrors one text, colour and alpha onto every TextMesh among its children, so a label and its
 * shadow copies change together. Awake caches those TextMeshes and Renderers. Before that, the
 * Text setter only stores the value, while TextColor and Alpha reach a null array. Update can type
 * a string out one character at a time, and Fade drives Alpha through a LeanTween value tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultipleTextMeshLabel : MonoBehaviour {
	public string Text {
		get {
			return _text;
		}
		set {
      _text = value;
      if (_textMeshes == null) {
        return;
      }
      for (int i = 0; i < _textMeshes.Length; i++) {
        _textMeshes[i].text = _text;
      }
    }
	}
	public bool IsVisible { get; private set; }
  public Color TextColor {
    get {
      return _textColor;
    }
    set {
      _textColor = value;
      for (int i = 0; i < _textMeshes.Length; i++) {
        // Except the shadow.
        if (!_textMeshes[i].name.Contains("shadow")){
          _textMeshes[i].color = _textColor;
        }
      }
    }
  }
  public float Alpha {
    get {
      return _alpha;
    }
    set {
      _alpha = value;
      for (int i = 0; i < _textMeshes.Length; i++) {
        var color = _textMeshes[i].color;
        _textMeshes[i].color = new Color(color.r, color.g, color.b, _alpha);
      }
    }
  }

  // Privates

  // Cached components
  private TextMesh[] _textMeshes;
  private Renderer[] _textRenderers;

  // Text and colors.
  private string _text;
  private Color _textColor;
  private float _alpha;

  // Animation
  private List<char> _fullText;
  private float _animationTime, _timeSlice;
  private bool _isAnimating;

  void Awake() {
    _textMeshes = GetComponentsInChildren<TextMesh>();
    _textRenderers = GetComponentsInChildren<Renderer>();
  }

  public void SetVisible(bool visible) {
    IsVisible = visible;
    for (int i = 0; i < _textRenderers.Length; i++) {
      _textRenderers[i].enabled = visible;
    }
  }

  public void Update() {
    if (_isAnimating) {
      if (_animationTime > 0) {
        _animationTime -= Time.deltaTime;
      }
      else {
        // Because _animationTime starts at 0, the first character appears on the first frame and
        // each later one after _timeSlice seconds.
        Text += _fullText[0];
        if (_fullText.Count == 1) {
          _isAnimating = false;
        }
        else {
          _fullText.RemoveAt(0);
          _animationTime = _timeSlice;
        }
      }
    }
  }

  public void StartTextAnimation(float animationTime, string text) {
    // Example: 2 s over "Hello" gives 0.4 s per character, so the last letter shows at about 1.6
    // s. An empty string leaves _isAnimating false, so nothing plays.
    _timeSlice = animationTime / text.Length;
    _animationTime = 0;
    _fullText = new List<char>();
    for (int i = 0; i < text.Length; i++) {
      _fullText.Add(text[i]);
    }
    _isAnimating = _fullText.Count > 0;
    Text = string.Empty;
  }

  public void Fade(float from, float to, float time, float delay = 0.0f) {
    // Each tween step writes Alpha, which replaces the alpha on every child mesh, shadows
    // included.
    LeanTween.value(gameObject, fadeStep, from, to, time).setDelay(delay);
  }

  void fadeStep(float value) { Alpha = value; }
}
