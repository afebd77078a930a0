/// <summary>
/// A saved group of game elements the level editor can paint with; BrushManager lists them.
/// </summary>
public class Brush
{
}
