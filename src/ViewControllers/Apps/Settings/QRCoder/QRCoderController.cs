/*
 * Settings page for one QR coder. Get renders the component's properties with the GetQRCoder
 * template, or 404 when the GUID is unknown. Post rebuilds the full Properties from the form,
 * applies them to the existing component through Core.Update, and redirects back to the page for
 * that GUID.
 */
using System;
using System.Linq;
using System.Net;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings.QRCoder
{
    [Route("qrcoder")]
    class QRCoderController : Controller
    {
        public Response Get(string id)
        {
            Components.QRCoder.QRCoderComponent aQRCoder = Core.Instance.QRCoders.FirstOrDefault(qr => qr.Properties.Event.Guid == id);

            if (aQRCoder != null)
            {
                return new Response
                {
                    Model = aQRCoder.Properties,
                    Template = "GetQRCoder"
                };
            }

            return new Response()
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }

        public Response Post( Models.Settings.QRCoderPost theModel)
        {

            // Add Subscriptions
            System.Collections.Generic.List<Subscription> aSubscriptionList = new System.Collections.Generic.List<Subscription>();

            // Rows with an empty subscription Id are dropped; a row with an Id but no GUID gets a
            // new GUID. Example: GUIDs ["", "abc"] with Ids ["x", ""] yield one subscription, Id x
            // with a new GUID, and the second row is discarded.
            for (int i = 0; i < theModel.SubscriptionGuid.Length; i++)
            {
                if (string.IsNullOrEmpty(theModel.SubscriptionId[i]) == false)
                {
                    aSubscriptionList.Add(new Subscription
                    {
                        Guid = string.IsNullOrEmpty(theModel.SubscriptionGuid[i]) ? Guid.NewGuid().ToString() : theModel.SubscriptionGuid[i],
                        Id = theModel.SubscriptionId[i]
                    });
                }
            }

            int aPixelsPerModule = -1;
            int.TryParse(theModel.PixelsPerModule, out aPixelsPerModule);

            // The posted GUID selects which component Core.Update changes; no new component is
            // created here.
            Models.QRCoder.Properties aNewProperties = new Models.QRCoder.Properties
            {
                Event = new Event
                {
                    Guid = theModel.Guid,
                    Description = theModel.EventDescription,
                    Id = theModel.EventId
                },
                Subscriptions = aSubscriptionList,
                EventKey = theModel.EventKey,
                SubscriptionKey = theModel.SubscriptionKey,
                PixelsPerModule = aPixelsPerModule
            };

            Core.Instance.Update(aNewProperties);

            return new Response()
            {
                StatusCode = HttpStatusCode.MovedPermanently,
                Location = new Uri(Context.Referrer, "?id=" + theModel.Guid)
            };

        }

    }
}
