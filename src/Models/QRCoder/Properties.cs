/*
 * Settings of one QR coder: which incoming pair type to read, which key the outgoing pair uses,
 * the image scale in pixels per QR module, and the event and subscriptions the component is wired
 * to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MultiPlug.Base;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.QRCoder.Models.QRCoder
{
    public class Properties : MultiPlugBase
    {
        [DataMember]
        public string EventKey { get; set; }

        [DataMember]
        public string SubscriptionKey { get; set; }

        /// <summary>
        /// Passed to QRCoder's GetGraphic as the pixel size of each module.
        /// </summary>
        [DataMember]
        public int PixelsPerModule { get; set; }

        [DataMember]
        public Event Event { get; set; }

        [DataMember]
        public List<Subscription> Subscriptions { get; set; }

    }
}
