/// <summary>
/// Writes a count with its noun: 1 gives "one coin", 3 gives "3 coins", or uses the given plural
/// instead, and 0 also takes the plural.
/// </summary>
public static class ValuesExtensions {

	public static string Describe(this int intValue, string subject, string plural = "") {
		if (intValue == 1)
			return "one " + subject;

		if (string.IsNullOrEmpty(plural))
			plural = subject + "s";

		return intValue.ToString() + " " + plural;
	}

}
