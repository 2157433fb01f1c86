/*
 * Drives the settings pages through their controllers: the coder list, creating a coder, its edit
 * page, posting the edit form, deleting a subscription and deleting a coder. Coders from earlier
 * tests stay in the shared Core. Each test therefore checks its own coders with Contains or a
 * lookup by Guid instead of counts, and reads the update counters before acting so it can assert
 * on the difference.
 */
using System.Linq;
using System.Net;
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.QRCoder.Components.QRCoder;
using Xunit;
using static MultiPlug.Ext.QRCoder.Tests.Extension;

namespace MultiPlug.Ext.QRCoder.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsListShowsEveryCoder()
        {
            QRCoderComponent aFirst = NewCoder();
            QRCoderComponent aSecond = NewCoder();

            // The empty route is the list page.
            var aResponse = Call("", "Get", SettingsPage);

            Assert.Equal("GetQRCoders", aResponse.Template);
            // The list's model holds the coders' Properties objects.
            var aListed = ((Models.Settings.QRCoders)aResponse.Model).QRCoderComponents;
            Assert.Contains(aFirst.Properties, aListed);
            Assert.Contains(aSecond.Properties, aListed);
        }

        [Fact]
        public void NewCoderHasDefaultsAndRedirectsToItsPage()
        {
            var aResponse = Call("qrcoder/new", "Get", SettingsPage);

            string aGuid = aResponse.Location.Query.Substring("?id=".Length);
            // A new coder answers 307 and points at its edit page under the referrer's address.
            Assert.Equal(HttpStatusCode.TemporaryRedirect, aResponse.StatusCode);
            Assert.Equal(SettingsPage + "qrcoder/?id=" + aGuid, aResponse.Location.AbsoluteUri);
            var aProperties = Core.Instance.QRCoders.Single(q => q.Properties.Event.Guid == aGuid).Properties;
            // The new event's Id starts out equal to its Guid; the other defaults follow.
            Assert.Equal(aGuid, aProperties.Event.Id);
            Assert.Equal("QR Code", aProperties.Event.Description);
            Assert.Equal("url", aProperties.EventKey);
            Assert.Equal("url", aProperties.SubscriptionKey);
            Assert.Equal(10, aProperties.PixelsPerModule);
            Assert.Empty(aProperties.Subscriptions);
            // The new event is appended to the end of the extension's Events.
            Assert.Same(aProperties.Event, Instance.Events.Last());
        }

        [Fact]
        public void EditPageShowsTheCoderOrNotFound()
        {
            QRCoderComponent aCoder = NewCoder();

            // The Guid is the Get's string argument. An unknown Guid answers 404 instead of a
            // template.
            var aResponse = Call("qrcoder", "Get", SettingsPage, aCoder.Properties.Event.Guid);

            Assert.Equal("GetQRCoder", aResponse.Template);
            Assert.Same(aCoder.Properties, aResponse.Model);
            Assert.Equal(HttpStatusCode.NotFound, Call("qrcoder", "Get", SettingsPage, "no-such-coder").StatusCode);
        }

        [Fact]
        public void SavingEditsUpdatesTheCoderAndTellsTheHost()
        {
            QRCoderComponent aCoder = NewCoder();
            int anEventsUpdates = EventsUpdates;
            int aSubscriptionsUpdates = SubscriptionsUpdates;

            // This first post sends the event's fields back unchanged.
            var aResponse = Post(aCoder, "4", new[] { "" }, new[] { "button" });

            Assert.Equal(4, aCoder.Properties.PixelsPerModule);
            Subscription aSubscription = Assert.Single(aCoder.Properties.Subscriptions);
            Assert.Equal("button", aSubscription.Id);
            Assert.False(string.IsNullOrEmpty(aSubscription.Guid));
            // The row with an empty Guid becomes a subscription with a fresh Guid and a consumer,
            // and it joins the extension's Subscriptions.
            Assert.NotNull(aSubscription.EventConsumer);
            Assert.Contains(aSubscription, Instance.Subscriptions);
            // SubscriptionsUpdated is raised once. EventsUpdated is not raised, since the event's
            // fields are as they were. The answer is a 301 back to the edit page.
            Assert.Equal(aSubscriptionsUpdates + 1, SubscriptionsUpdates);
            Assert.Equal(anEventsUpdates, EventsUpdates);
            Assert.Equal(HttpStatusCode.MovedPermanently, aResponse.StatusCode);
            Assert.Equal(SettingsPage + "qrcoder/?id=" + aCoder.Properties.Event.Guid, aResponse.Location.AbsoluteUri);

            // Every event field changes, "many" is no number, and the three rows are: the known
            // Guid under a new Id, a new row, and a row with an empty Id.
            var aPost = new Models.Settings.QRCoderPost
            {
                Guid = aCoder.Properties.Event.Guid,
                EventId = "qr-made",
                EventDescription = "Door QR",
                EventKey = "link",
                SubscriptionKey = "address",
                PixelsPerModule = "many",
                SubscriptionGuid = new[] { aSubscription.Guid, "", "" },
                SubscriptionId = new[] { "knob", "bell", "" }
            };
            Call("qrcoder", "Post", SettingsPage + "qrcoder/?id=" + aPost.Guid, aPost);

            Assert.Equal("qr-made", aCoder.Properties.Event.Id);
            Assert.Equal("Door QR", aCoder.Properties.Event.Description);
            Assert.Equal("link", aCoder.Properties.EventKey);
            Assert.Equal("address", aCoder.Properties.SubscriptionKey);
            // The unreadable pixel count leaves the earlier 4 in place.
            Assert.Equal(4, aCoder.Properties.PixelsPerModule);
            // The row with an empty Id is dropped, the row with a known Guid keeps that Guid under
            // its new Id, and the new row gets its own Guid.
            Assert.Equal(new[] { "knob", "bell" }, aCoder.Properties.Subscriptions.Select(s => s.Id));
            Assert.Equal(aSubscription.Guid, aCoder.Properties.Subscriptions[0].Guid);
            Assert.False(string.IsNullOrEmpty(aCoder.Properties.Subscriptions[1].Guid));
            // Each post raises SubscriptionsUpdated once. Of the two posts, only the second, which
            // changed the event's fields, raises EventsUpdated.
            Assert.Equal(aSubscriptionsUpdates + 2, SubscriptionsUpdates);
            Assert.Equal(anEventsUpdates + 1, EventsUpdates);
        }

        [Fact]
        public void DeletingASubscriptionNeedsItsGuid()
        {
            QRCoderComponent aCoder = SubscribedCoder();
            string aGuid = aCoder.Properties.Event.Guid;
            int aSubscriptionsUpdates = SubscriptionsUpdates;

            // An empty subscription Guid removes nothing.
            Call("qrcoder/deletedsubscription", "Get", SettingsPage, aGuid, "");
            Assert.Single(aCoder.Properties.Subscriptions);

            // The real Guid removes the subscription; the two calls together raise
            // SubscriptionsUpdated once.
            var aResponse = Call("qrcoder/deletedsubscription", "Get", SettingsPage, aGuid, aCoder.Properties.Subscriptions[0].Guid);

            Assert.Equal(HttpStatusCode.OK, aResponse.StatusCode);
            Assert.Empty(aCoder.Properties.Subscriptions);
            Assert.Equal(aSubscriptionsUpdates + 1, SubscriptionsUpdates);
        }

        [Fact]
        public void DeletingACoderRemovesItsEventAndSubscriptions()
        {
            QRCoderComponent aCoder = SubscribedCoder();

            // Deleting answers 200 rather than redirecting.
            var aResponse = Call("qrcoder/delete", "Get", SettingsPage, aCoder.Properties.Event.Guid);

            Assert.Equal(HttpStatusCode.OK, aResponse.StatusCode);
            Assert.DoesNotContain(aCoder, Core.Instance.QRCoders);
            Assert.DoesNotContain(aCoder.Properties.Event, Instance.Events);
            // After deletion the coder's own Properties still list the subscription, yet it is
            // gone from the extension's Subscriptions.
            Assert.DoesNotContain(aCoder.Properties.Subscriptions[0], Instance.Subscriptions);
        }
    }
}
