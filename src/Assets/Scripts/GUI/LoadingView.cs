using UnityEngine;

namespace Assets.Scripts.GUI
{
  using GUI = UnityEngine.GUI;
  public class LoadingView
  {
    public LoadingView()
    {
      loadingTexture = Resources.Load<Texture2D>("Sprites/loading_circle");
      backgroundLayerTexture = new Texture2D(1, 1);
      var backgroundBaseColor = Color.black;
      backgroundBaseColor.a = backgroundOpacity;
      backgroundLayerTexture.SetPixel(0, 0, backgroundBaseColor);
      backgroundLayerTexture.Apply();
    }

    public void OnGUI()
    {
      var screenWidth = Screen.width;
      var screenHeight = Screen.height;
      var screenAspectRatio = screenWidth * 1f / screenHeight;
      var originalMatrix = GUI.matrix;

      GUI.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), backgroundLayerTexture,
        ScaleMode.StretchToFill, true);
      // Width scales with the screen aspect ratio, so a 100 px texture on a 16:9 screen draws
      // about 53 px wide.
      var loadingTextureWidth = loadingTexture.width * screenAspectRatio * 0.3f; // 0.3 - factor to shrink image down
      // Height is width times the texture's height/width ratio, keeping the texture's proportions.
      var loadingTextureHeight = loadingTextureWidth * ((float)loadingTexture.height / loadingTexture.width);
      var loadingTextureRect = new Rect((screenWidth - loadingTextureWidth) / 2, (screenHeight - loadingTextureHeight) / 2,
        loadingTextureWidth, loadingTextureHeight);
      // The rotation applies to every GUI call that follows until GUI.matrix is restored after
      // the spinner is drawn.
      GUIUtility.RotateAroundPivot(loadingAngle, new Vector2((loadingTextureRect.xMin + loadingTextureRect.width * 0.525f),
        loadingTextureRect.yMin + loadingTextureRect.height / 2.0f)); // x-pivot: slightly right of center for the center of a loading spinner
      GUI.DrawTexture(loadingTextureRect, loadingTexture,
        ScaleMode.StretchToFill, true, loadingTextureWidth / loadingTextureHeight);
      GUI.matrix = originalMatrix;
      // The angle advances 5 degrees per OnGUI call, not per second, so spin speed depends on how
      // often OnGUI runs. The modulo keeps it within 0 to 360.
      loadingAngle = (loadingAngle + loadingSpinVelocity) % 360;
    }

    private const float backgroundOpacity = 0.6f;
    private const float loadingSpinVelocity = 5f;
    private const string DEBUG_TAG = "Assets.Scripts.GUI.LoadingView => ";

    private Texture2D loadingTexture, backgroundLayerTexture;
    private float loadingAngle = 0;
  }
}
