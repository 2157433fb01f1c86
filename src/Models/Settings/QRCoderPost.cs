/*
 * Form fields posted by the settings page, all as text. SubscriptionGuid and SubscriptionId are
 * parallel arrays: index i of each describes one subscription row.
 */
namespace MultiPlug.Ext.QRCoder.Models.Settings
{
    public class QRCoderPost
    {
        public string Guid { get; set; }
        public string EventId { get; set; }
        public string EventDescription { get; set; }
        public string EventKey { get; set; }
        public string PixelsPerModule { get; set; }
        public string SubscriptionKey { get; set; }
        public string[] SubscriptionGuid { get; set; }
        public string[] SubscriptionId { get; set; }
    }
}
