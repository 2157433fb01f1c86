/*
 * Holds the settings of one QR code component (an event, its subscriptions, the event and
 * subscription keys and pixels per module) and merges edits into them. The first UpdateProperties
 * applies an incoming Properties object only when its event Guid matches. SyncSubscription
 * reconciles subscriptions by Guid, after which every kept subscription gets the shared consumer
 * and SubscriptionsUpdated fires. Changes to the event's Id or Description raise EventUpdated. The
 * second overload removes a single subscription by Guid.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MultiPlug.Base;
using MultiPlug.Ext.QRCoder.Models.QRCoder;

using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.QRCoder.Components.QRCoder
{
    public class QRCoderComponent : MultiPlugBase
    {
        [DataMember]
        public Models.QRCoder.Properties Properties { get; internal set; } = new Models.QRCoder.Properties();

        public event EventHandler EventUpdated;
        public event EventHandler SubscriptionsUpdated;

        /// <summary>
        /// One consumer shared by every subscription, built from the same Properties instance this
        /// component keeps updating.
        /// </summary>
        private EventConsumer m_EventConsumer;

        public QRCoderComponent(string theGuid)
        {
            // Guid and Id start equal, but only Guid is used to match updates; Id may be changed
            // later.
            Properties.Event = new Event() { Guid = theGuid, Id = theGuid, Description = "QR Code" };
            Properties.Subscriptions = new List<Subscription>();
            Properties.EventKey = "url";
            Properties.SubscriptionKey = "url";
            Properties.PixelsPerModule = 10;

            m_EventConsumer = new QRCodeEventConsumer(Properties);
        }

        public void UpdateProperties(MultiPlug.Ext.QRCoder.Models.QRCoder.Properties theProperties)
        {
            // An update for a different event Guid is ignored entirely.
            if (theProperties.Event.Guid != Properties.Event.Guid)
            {
                return;
            }

            // A zero or negative size is ignored: with the default of 10, an incoming 0 leaves 10.
            if (theProperties.PixelsPerModule > 0 && theProperties.PixelsPerModule != Properties.PixelsPerModule)
            {
                Properties.PixelsPerModule = theProperties.PixelsPerModule;
            }

            // Key changes are stored but raise no event.
            if (theProperties.EventKey != Properties.EventKey)
            {
                Properties.EventKey = theProperties.EventKey;
            }

            if (theProperties.SubscriptionKey != Properties.SubscriptionKey)
            {
                Properties.SubscriptionKey = theProperties.SubscriptionKey;
            }

            if (SyncSubscription(Properties.Subscriptions, theProperties.Subscriptions))
            {
                // Reassigned on the whole list so that newly added subscriptions get the consumer
                // too.
                Properties.Subscriptions.ForEach(s => s.EventConsumer = m_EventConsumer);
                SubscriptionsUpdated.Invoke(this, EventArgs.Empty);
            }

            bool Save = false;

            if (theProperties.Event.Id != Properties.Event.Id)
            {
                Properties.Event.Id = theProperties.Event.Id;
                Save = true;
            }

            if (theProperties.Event.Description != Properties.Event.Description)
            {
                Properties.Event.Description = theProperties.Event.Description;
                Save = true;
            }

            if (Save)
            {
                EventUpdated.Invoke(this, EventArgs.Empty);
            }
        }

        public void UpdateProperties(string theSubscriptionGuidToRemove)
        {
            // An unknown Guid changes nothing and raises no event.
            Subscription RemovedItem = Properties.Subscriptions.FirstOrDefault(s => s.Guid == theSubscriptionGuidToRemove);

            if (RemovedItem != null)
            {
                Properties.Subscriptions.Remove(RemovedItem);
                // The consumer is detached before disposal, matching what SyncSubscription does
                // for removed items.
                RemovedItem.EventConsumer = null;
                RemovedItem.Dispose();

                SubscriptionsUpdated.Invoke(this, EventArgs.Empty);
            }
        }

        private bool SyncSubscription(List<Subscription> theCurrentList, List<Subscription> theNewList)
        {
            bool ListUpdated = false;

            // ToList snapshots the removed items before RemoveAll changes the list they were
            // selected from.
            IEnumerable<Subscription> RemovedItems = theCurrentList.Where(e => theNewList.FirstOrDefault(ne => ne.Guid == e.Guid) == null).ToList();
            if (RemovedItems.Count() > 0)
            {
                theCurrentList.RemoveAll(s => RemovedItems.Contains(s));
                foreach (Subscription item in RemovedItems)
                {
                    item.EventConsumer = null;
                    item.Dispose();
                }

                ListUpdated = true;
            }

            // A Guid repeated in the new list is added once for each occurrence, because lookups
            // only search the current list.
            List<Subscription> AddItems = new List<Subscription>();
            foreach (Subscription item in theNewList)
            {
                Subscription TargetItem = theCurrentList.FirstOrDefault(s => s.Guid == item.Guid);

                if (TargetItem == null)
                {
                    AddItems.Add(item);
                    ListUpdated = true;
                }
                else if (item.Id != TargetItem.Id)
                {
                    // Only Id is copied onto an existing subscription; its other incoming fields
                    // are ignored.
                    TargetItem.Id = item.Id;
                    ListUpdated = true;
                }
            }

            theCurrentList.AddRange(AddItems);

            // True if any subscription was removed, added or had its Id changed.
            return ListUpdated;
        }

    }
}
