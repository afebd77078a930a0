/*
 * Plain data pairing an Id with an order id prefix, nothing more.
 */
namespace Assets.Scripts.Storage.Models
{
    public class AndroidIAP
    {
        public int Id { get; set; }
        public string OrderIdPrefix { get; set; }
    }
}
