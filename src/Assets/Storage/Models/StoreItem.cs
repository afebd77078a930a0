namespace Assets.Storage.Models
{
    /// <summary>
    /// Type holds a GameStoreManager.StoreItemType value.
    /// </summary>
    public class StoreItem
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public int LevelIndex { get; set; }
    }
}
