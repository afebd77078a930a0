namespace Assets.Storage.Models
{
    /// <summary>
    /// One row: the Id is the one the server gives (0 until then).
    /// </summary>
    public class Player
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Coins { get; set; }
        public int Level { get; set; }
        public string UserId { get; set; }
        public string DeviceId { get; set; }
        public string FacebookId { get; set; }
        public bool NotificationEnabled { get; set; }
    }
}
