/*
 * Shared state of the extension: the list of QR coder components and the folder their images are
 * written to. A single lazily created instance sets up that folder and clears any files left in
 * it, so file names held in memory always refer to this run. Components are added, updated and
 * removed by event GUID; Core forwards each component's change notifications as its own
 * EventUpdated and SubscriptionsUpdated, which the extension class relays to the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MultiPlug.Ext.QRCoder
{
    public class Core
    {
        private static Core m_Instance;

        public event EventHandler EventUpdated;
        public event EventHandler SubscriptionsUpdated;

        private List<Components.QRCoder.QRCoderComponent> m_QRCoders = new List<Components.QRCoder.QRCoderComponent>();

        /// <summary>
        /// A folder named qrcodes beside the application's base directory; QRCodeEventConsumer
        /// writes into it and QRCodeController reads from it.
        /// </summary>
        public string QRCodeFolder { get; private set;}

        [System.Runtime.Serialization.DataMemberAttribute]
        public Components.QRCoder.QRCoderComponent[] QRCoders
        {
            get
            {
                // Returns a copy, so callers cannot add or remove components except through Add
                // and Remove.
                return m_QRCoders.ToArray();
            }
        }

        private Core()
        {
            QRCodeFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "qrcodes");

            try
            {
                System.IO.Directory.CreateDirectory(QRCodeFolder);
            }
            catch
            {

            }

            DirectoryInfo di = new DirectoryInfo(QRCodeFolder);

            // Deleting every existing file on startup means images from an earlier run are not
            // served.
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }

        }

        /// <summary>
        /// Created on first access; that first access also prepares and empties the QR code folder.
        /// </summary>
        public static Core Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Core();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Hooks the component's notifications before storing it, so later changes to it are
        /// relayed from Core.
        /// </summary>
        public void Add(Components.QRCoder.QRCoderComponent theQRCoderComponent)
        {
            theQRCoderComponent.SubscriptionsUpdated += TheQRCoderComponent_SubscriptionsUpdated;
            theQRCoderComponent.EventUpdated += TheQRCoderComponent_EventUpdated;
            m_QRCoders.Add(theQRCoderComponent);
        }

        private void TheQRCoderComponent_EventUpdated(object sender, EventArgs e)
        {
            EventUpdated(this, EventArgs.Empty);
        }

        private void TheQRCoderComponent_SubscriptionsUpdated(object sender, EventArgs e)
        {
            SubscriptionsUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches on the component's event GUID; an unknown GUID changes nothing and raises
        /// nothing.
        /// </summary>
        internal void Remove(string theQRCodersGuid)
        {
            Components.QRCoder.QRCoderComponent aQRCoder = m_QRCoders.FirstOrDefault(Q => Q.Properties.Event.Guid == theQRCodersGuid);

            if(aQRCoder != null)
            {
                aQRCoder.SubscriptionsUpdated -= TheQRCoderComponent_SubscriptionsUpdated;
                aQRCoder.EventUpdated -= TheQRCoderComponent_EventUpdated;
                m_QRCoders.Remove(aQRCoder);
                // The subscription list seen by the host shrinks with the removed component, so
                // listeners are told to refresh.
                SubscriptionsUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hands the subscription GUID to the matching component's UpdateProperties overload; an
        /// unknown component GUID is ignored.
        /// </summary>
        internal void Remove(string theQRCodersGuid, string theSubscriptionGuid)
        {
            Components.QRCoder.QRCoderComponent aQRCoder = m_QRCoders.FirstOrDefault(Q => Q.Properties.Event.Guid == theQRCodersGuid);

            if (aQRCoder != null)
            {
                aQRCoder.UpdateProperties(theSubscriptionGuid);
            }
        }

        /// <summary>
        /// Applies the new properties only to an already added component with the same event GUID;
        /// unknown GUIDs are ignored, so components must be added first.
        /// </summary>
        internal void Update( Models.QRCoder.Properties theProperties)
        {

            Components.QRCoder.QRCoderComponent aQRCoder = m_QRCoders.FirstOrDefault( Q => Q.Properties.Event.Guid == theProperties.Event.Guid);

            if (aQRCoder != null)
            {
                aQRCoder.UpdateProperties(theProperties);
            }
        }
    }
}
