/*
 * Joins one shared QRCoder extension to the tests the way a host would, with its two update events
 * counted from the start. Call finds a controller by its exact route across all endpoints, sets
 * its referrer and invokes Get or Post by reflection. The other helpers build on Call to make
 * coders, post their edit form, deliver payloads to their subscriptions and read back the QR codes
 * they write. Because the extension and Core are shared by every test, tests find their own coders
 * by Guid and read the counters as differences.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Ext.QRCoder.Components.QRCoder;
using MultiPlug.Ext.QRCoder.Models.Settings;
using Xunit;

// Core is one instance for the whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiPlug.Ext.QRCoder.Tests
{
    // The extension as a host joins it: its update events subscribed first, then its controllers called by route.
    public static class Extension
    {
        /// <summary>
        /// Passed as the referrer of calls; the settings tests expect redirects to the edit page
        /// under this address.
        /// </summary>
        public const string SettingsPage = "http://127.0.0.1:8080/app/qr-coder/";

        /// <summary>
        /// Never reset: a test reads them before an action and compares the difference after it,
        /// which holds only because tests run one at a time.
        /// </summary>
        public static int EventsUpdates;
        public static int SubscriptionsUpdates;

        /// <summary>
        /// Started on first use of this class, so both counters are hooked before any test can add
        /// or change a coder.
        /// </summary>
        public static readonly QRCoder Instance = Start();

        private static QRCoder Start()
        {
            QRCoder anExtension = new QRCoder();
            anExtension.EventsUpdated += (sender, theEvents) => EventsUpdates++;
            anExtension.SubscriptionsUpdated += (sender, theSubscriptions) => SubscriptionsUpdates++;
            return anExtension;
        }

        /// <summary>
        /// Routes are compared exactly, so "qrcoder" and "qrcoder/new" pick different controllers,
        /// and Single throws when no controller or several have the route. The arguments go to the
        /// method in order as its parameters. The referrer stays on the controller until the next
        /// call sets it.
        /// </summary>
        public static Response Call(string theRoute, string theMethod, string theReferrer, params object[] theArguments)
        {
            Controller aController = Instance.HttpEndpoints.SelectMany(e => e.Controllers)
                .Single(c => c.GetType().GetCustomAttribute<RouteAttribute>().Route == theRoute);
            aController.Context.Referrer = new Uri(theReferrer);
            return (Response)aController.GetType().GetMethod(theMethod).Invoke(aController, theArguments);
        }

        public static QRCoderComponent NewCoder()
        {
            // The redirect's query is "?id=" followed by the new coder's Guid, so "?id=abc" gives
            // "abc".
            string aGuid = Call("qrcoder/new", "Get", SettingsPage).Location.Query.Substring("?id=".Length);
            return Core.Instance.QRCoders.Single(q => q.Properties.Event.Guid == aGuid);
        }

        public static QRCoderComponent SubscribedCoder()
        {
            QRCoderComponent aCoder = NewCoder();
            // One row with an empty Guid adds a subscription with Id "button". The settings tests
            // show that such a row gets a new Guid and an EventConsumer.
            Post(aCoder, "3", new[] { "" }, new[] { "button" });
            return aCoder;
        }

        // Posts the edit page's form as it stands, with these subscription rows.
        public static Response Post(QRCoderComponent theCoder, string thePixels, string[] theSubscriptionGuids, string[] theSubscriptionIds)
        {
            // Every other field is posted back as it stands, so only the pixels and the
            // subscription rows differ from the coder. Row i pairs theSubscriptionGuids[i] with
            // theSubscriptionIds[i].
            Models.QRCoder.Properties aProperties = theCoder.Properties;
            return Call("qrcoder", "Post", SettingsPage + "qrcoder/?id=" + aProperties.Event.Guid, new QRCoderPost
            {
                Guid = aProperties.Event.Guid,
                EventId = aProperties.Event.Id,
                EventDescription = aProperties.Event.Description,
                EventKey = aProperties.EventKey,
                SubscriptionKey = aProperties.SubscriptionKey,
                PixelsPerModule = thePixels,
                SubscriptionGuid = theSubscriptionGuids,
                SubscriptionId = theSubscriptionIds
            });
        }

        // Delivers a payload to the coder's first subscription as the host does; returns what the coder then fires.
        public static Payload Deliver(QRCoderComponent theCoder, params Pair[] thePairs)
        {
            // Stays null if the coder fires nothing while OnEvent runs.
            Payload aFired = null;
            MPEventHandler aHandler = p => aFired = p;
            // Needs at least one subscription with a consumer. The payload takes that
            // subscription's Id, as the host delivers it.
            Subscription aSubscription = theCoder.Properties.Subscriptions[0];
            theCoder.Properties.Event.Object.Update += aHandler;
            aSubscription.EventConsumer.OnEvent(new Payload(aSubscription.Id, thePairs));
            // Unhooked so that the handler does not stay on the shared coder's event after this
            // call.
            theCoder.Properties.Event.Object.Update -= aHandler;
            return aFired;
        }

        public static string Decode(Bitmap theImage)
        {
            // Null when ZXing finds no code in the image.
            return new ZXing.BarcodeReader().Decode(theImage)?.Text;
        }

        public static string QRCodeFile(Payload theFired)
        {
            // The first pair's value is a path under the API, for example
            // "/api/qr-coder/qrcodes/ab.jpg". The part after that prefix, here "ab.jpg", is the
            // file in QRCodeFolder.
            return Path.Combine(Core.Instance.QRCodeFolder, theFired.Pairs[0].Value.Substring("/api/qr-coder/qrcodes/".Length));
        }
    }
}
