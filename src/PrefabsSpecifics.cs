/// <summary>
/// Heights at which prefabs sit on the water: the water surface is at y 0, islands float half out of it.
/// </summary>
public static class PrefabsSpecifics
{
	public static float PrefabOnWaterPosY(string prefabName)
	{
		return prefabName.Contains("Island") ? -0.5f : 0f;
	}
}
