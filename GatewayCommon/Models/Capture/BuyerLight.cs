/*
 * Pairs a buyer id with a display name, both set by the constructor, while the setters stay
 * public.
 */
namespace GatewayCommon.Models.Capture
{
    public class BuyerLight
    {
        public string Id { get; set; }
        public string Name { get; set; }


        public BuyerLight(string id, string nom)
        {
            this.Id = id;
            this.Name = nom;
        }

    }
}
