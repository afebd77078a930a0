/*
 * Plain data with an Id and two flags: tutorial played, sound enabled.
 */
namespace Assets.Storage.Models
{
    public class Settings
    {
        public int Id { get; set; }
        public bool HasPlayedTutorial { get; set; }
        public bool SoundEnabled { get; set; }
    }
}
