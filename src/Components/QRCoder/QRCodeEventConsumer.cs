/*
 * Turns text in incoming events into QR code images and announces where each image can be fetched.
 * OnEvent picks the pair whose type matches the configured subscription key, renders its value as
 * a JPEG into Core's QR code folder, and fires this component's event through an EventProducer.
 * The event's single pair carries a path under the qrcodes route that QRCodeController serves.
 * Values already rendered reuse their earlier file instead of generating a new one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using MultiPlug.Base.Exchange;
using QRCoder;


namespace MultiPlug.Ext.QRCoder.Components.QRCoder
{
    public class QRCodeEventConsumer : EventConsumer
    {
        private Models.QRCoder.Properties m_Properties;
        /// <summary>
        /// Maps each encoded value to the file name of its JPEG; it lives as long as this consumer.
        /// </summary>
        private Dictionary<string, string> CreatedQRCodes = new Dictionary<string, string>();

        private EventProducer m_EventProducer = new EventProducer();

        public QRCodeEventConsumer( Models.QRCoder.Properties theProperties)
        {
            m_Properties = theProperties;
            // Attaching the producer to the configured event means subscribers to that event
            // receive whatever Fire publishes here.
            m_Properties.Event.Object = m_EventProducer;
        }

        public override void OnEvent(Payload e)
        {
            // Only the first pair whose Type equals SubscriptionKey, ignoring case, is used; if
            // none matches, the event is ignored and nothing fires.
            Pair aPair = e.Pairs.FirstOrDefault(p => String.Equals(m_Properties.SubscriptionKey, p.Type, StringComparison.OrdinalIgnoreCase));

            if (aPair != null)
            {
                string aFileName;

                // A repeated value, such as the same URL twice, reuses the first file name, so
                // only one image exists per value.
                if (CreatedQRCodes.ContainsKey(aPair.Value))
                {
                    aFileName = CreatedQRCodes[aPair.Value];
                }
                else
                {

                    string aURL = aPair.Value;

                    // Create QRCode
                    using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
                    {
                        using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(aURL, QRCodeGenerator.ECCLevel.Q))
                        {
                            using (QRCode qrCode = new QRCode(qrCodeData))
                            {
                                // A fresh GUID name keeps each value's file distinct within the
                                // folder.
                                aFileName = Guid.NewGuid().ToString() + ".jpg";
                                string aPath = Path.Combine(Core.Instance.QRCodeFolder, aFileName);

                                using (Bitmap qrCodeBitMap = qrCode.GetGraphic(m_Properties.PixelsPerModule))
                                {
                                    qrCodeBitMap.Save(aPath, ImageFormat.Jpeg);
                                }

                                CreatedQRCodes.Add(aPair.Value, aFileName);
                            }
                        }
                    }
                }

                // Fired for both new and cached values, so every matching input produces one
                // output event whose value is the image path under EventKey.
                m_EventProducer.Fire(m_Properties.Event.Id, new Pair[] { new Pair(m_Properties.EventKey, "/api/qr-coder/qrcodes/" + aFileName)});
            }
        }
    }
}
