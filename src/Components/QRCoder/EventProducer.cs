/*
 * Keeps the last payload this event published and hands each new one to subscribers. Fire disposes
 * the old cached payload, stores the new one, then raises Update with it; CachedValue returns
 * whatever Fire stored last.
 */
using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.QRCoder.Components.QRCoder
{
    public class EventProducer : EventableBase
    {
        /// <summary>
        /// Starts as a payload with an empty Id and no pairs, so CachedValue has something to
        /// return before the first Fire.
        /// </summary>
        private Payload m_Cached = new Payload(string.Empty, new Pair[] { });

        public override Payload CachedValue()
        {
            return m_Cached;
        }

        public void Fire(string Id, Pair[] thePairs)
        {
            m_Cached.Dispose();
            m_Cached = new Payload(Id, thePairs);
            Update?.Invoke(m_Cached);
        }

        public override event MPEventHandler Update;
    }
}
