/// <summary>
/// Layer and sorting layer names, as defined in the Tag Manager.
/// </summary>
static public class Layers
{
	static public readonly string Default           = "Default";
	static public readonly string GUI               = "GUI";
	static public readonly string Notifications     = "Notifications";
	static public readonly string Platforms_Default = "Platforms_Default";
}
