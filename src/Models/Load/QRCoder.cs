/*
 * Load-time shape of one saved QR coder: just its Properties.
 */
using System.Runtime.Serialization;

namespace MultiPlug.Ext.QRCoder.Models.Load
{
    public class QRCoder
    {
        [DataMember]
        public MultiPlug.Ext.QRCoder.Models.QRCoder.Properties Properties { get; set; }
    }
}
