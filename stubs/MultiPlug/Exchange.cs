// Stand-in for MultiPlug's SDK (MultiPlug.Base.Exchange): only what MultiPlug.Ext.QRCoder calls.
using System.Runtime.Serialization;

namespace MultiPlug.Base.Exchange
{
    public delegate void MPEventHandler(Payload thePayload);

    public class Pair
    {
        public Pair(string theType, string theValue)
        {
            Type = theType;
            Value = theValue;
        }

        public string Type { get; }
        public string Value { get; }
    }

    public class Payload
    {
        public Payload(string theId, Pair[] thePairs)
        {
            Id = theId;
            Pairs = thePairs;
        }

        public string Id { get; }
        public Pair[] Pairs { get; }

        // Holds no resources in the stand-in.
        public void Dispose()
        {
        }
    }

    public abstract class EventableBase
    {
        public abstract Payload CachedValue();
        public abstract event MPEventHandler Update;
    }

    public abstract class EventConsumer
    {
        public abstract void OnEvent(Payload thePayload);
    }

    public class Event
    {
        public string Guid { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }

        // What fires the event: not a setting.
        [IgnoreDataMember]
        public EventableBase Object { get; set; }
    }

    public class Subscription
    {
        public string Guid { get; set; }
        public string Id { get; set; }

        // What the host delivers the event to: not a setting.
        [IgnoreDataMember]
        public EventConsumer EventConsumer { get; set; }

        // Holds no resources in the stand-in.
        public void Dispose()
        {
        }
    }
}
