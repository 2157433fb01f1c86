// Stand-in for MultiPlug's SDK (MultiPlug.Extension.Core): only what MultiPlug.Ext.QRCoder calls.
using System;
using System.Collections.Generic;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Extension.Core
{
    public abstract class MultiPlugExtension
    {
        public abstract HttpEndpoint[] HttpEndpoints { get; }
        public abstract Event[] Events { get; }
        public abstract Subscription[] Subscriptions { get; }
        public abstract RazorTemplate[] RazorTemplates { get; }

        public abstract event EventHandler<Event[]> EventsUpdated;
        public abstract event EventHandler<Subscription[]> SubscriptionsUpdated;
        public abstract event EventHandler<HttpEndpoint[]> HttpEndpointsUpdated;
        public abstract event EventHandler<RazorTemplate[]> NewRazorTemplates;

        // The settings that the host keeps for the extension.
        public abstract object Save();
    }
}

namespace MultiPlug.Extension.Core.Http
{
    public abstract class HttpEndpoint
    {
        public abstract IEnumerable<Controller> Controllers { get; }
    }

    public class RazorTemplate
    {
        public RazorTemplate(string theName, string theTemplate)
        {
            Name = theName;
            Template = theTemplate;
        }

        public string Name { get; }
        public string Template { get; }
    }
}

namespace MultiPlug.Extension.Core.Attribute
{
    public enum HttpEndpointType { Application, Asset, API }

    public enum ViewAs { NewTab }

    [AttributeUsage(AttributeTargets.Class)]
    public class HttpEndpointTypeAttribute : System.Attribute
    {
        public HttpEndpointTypeAttribute(HttpEndpointType theType)
        {
            Type = theType;
        }

        public HttpEndpointType Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ViewAsAttribute : System.Attribute
    {
        // The stand-in host shows every app the same way.
        public ViewAsAttribute(ViewAs theViewAs)
        {
        }
    }
}
