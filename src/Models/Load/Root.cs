/*
 * Root of the load model: the array of saved QR coders, which may be null.
 */
using System.Runtime.Serialization;

namespace MultiPlug.Ext.QRCoder.Models.Load
{
    public class Root
    {
        [DataMember]
        public QRCoder[] QRCoders { get; set; }
    }
}
