/// <summary>
/// Plain data for one mission category's text: a description, singular and plural count texts, a
/// running text with a {0} slot for the remaining amount, and its mission type, which defaults to
/// SingleRun.
/// </summary>
public class MissionCategoryDescription
{
    public string Description;
    public string DescriptionCount;
    public string DescriptionCountPlural = string.Empty;
    public string RunningDescription = " {0} left.";
    public MissionType CategoryType = MissionType.SingleRun;
}
