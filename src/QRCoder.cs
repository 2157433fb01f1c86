/*
 * Entry point the MultiPlug host sees. It exposes the settings app, asset and API endpoints and
 * the Razor templates the settings pages render, and builds its event and subscription lists from
 * Core's components on every read. Core's change notifications are relayed as host events carrying
 * freshly built arrays. Load rebuilds components from saved settings, and Save hands back Core for
 * serialization.
 */
using System;
using System.Linq;

using MultiPlug.Extension.Core;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Ext.QRCoder
{
    public class QRCoder : MultiPlugExtension
    {
        private readonly HttpEndpoint[] m_Apps;

        public override HttpEndpoint[] HttpEndpoints => m_Apps;

        public QRCoder()
        {
            // Subscribing here ties the extension's events to the singleton's lifetime; this is
            // also the first touch of Core.Instance, which prepares the image folder.
            Core.Instance.SubscriptionsUpdated += Instance_SubscriptionsUpdated;
            Core.Instance.EventUpdated += Instance_EventUpdated;

            m_Apps = new HttpEndpoint[]
            {
                new ViewControllers.Apps.Settings.SettingsApp(),
                new ViewControllers.Assets.AssetsControllers(),
                new ViewControllers.APIs.APIControllers()
            };
        }

        private void Instance_EventUpdated(object sender, EventArgs e)
        {
            EventsUpdated(this, Events);
        }

        private void Instance_SubscriptionsUpdated(object sender, EventArgs e)
        {
            SubscriptionsUpdated(this, Subscriptions);
        }

        /// <summary>
        /// One event per component, read from the current component list each time.
        /// </summary>
        public override Base.Exchange.Event[] Events => Core.Instance.QRCoders.Select(q => q.Properties.Event).ToArray();

        /// <summary>
        /// Flattens every component's subscriptions into one array.
        /// </summary>
        public override Base.Exchange.Subscription[] Subscriptions => Core.Instance.QRCoders.SelectMany( q => q.Properties.Subscriptions ).ToArray();

        public override RazorTemplate[] RazorTemplates
        {
            get{
                return new RazorTemplate[]
                {
                    new RazorTemplate("GetQRCoder", Properties.Resources.QRCoder),
                    new RazorTemplate("GetQRCoders", Properties.Resources.QRCoders)
                };
            }
        }
        #region Events
        public override event EventHandler<Base.Exchange.Event[]> EventsUpdated;
        public override event EventHandler<Base.Exchange.Subscription[]> SubscriptionsUpdated;
        public override event EventHandler<HttpEndpoint[]> HttpEndpointsUpdated;
        public override event EventHandler<RazorTemplate[]> NewRazorTemplates;
		#endregion

        public void Load(Models.Load.Root theLoadModel)
        {
            // A load model without QRCoders leaves Core empty.
            if (theLoadModel.QRCoders == null)
            {
                return;
            }

            foreach( Models.Load.QRCoder aQRCoder in theLoadModel.QRCoders)
            {
                // Add must come before Update, because Update only finds components already in
                // Core's list by event GUID.
                Components.QRCoder.QRCoderComponent aComponent = new Components.QRCoder.QRCoderComponent(aQRCoder.Properties.Event.Guid);
                Core.Instance.Add(aComponent);
                Core.Instance.Update(aQRCoder.Properties);
            }
        }

        /// <summary>
        /// Core's QRCoders property is marked as a data member, so the component array is what gets
        /// serialized.
        /// </summary>
        public override object Save()
        {
            return Core.Instance;
        }
    }
}
