// Stand-in for the MultiPlug host program, which is not to be had here. It starts MultiPlug.Ext.QRCoder,
// keeps its settings in a JSON file, serves its HttpEndpoints on 127.0.0.1, renders its Razor templates
// and is the event exchange that delivers payloads to its subscriptions.
// Run: mono MultiPlug.Host.exe [port, default 8080] [settings file, default qr-coder.json]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Attribute;
using MultiPlug.Extension.Core.Http;
using Newtonsoft.Json;

namespace MultiPlug.Host
{
    public class Program
    {
        private static readonly Dictionary<HttpEndpointType, string> Prefixes = new Dictionary<HttpEndpointType, string>
        {
            { HttpEndpointType.Application, "/app/qr-coder/" },
            { HttpEndpointType.Asset, "/assets/qr-coder/" },
            { HttpEndpointType.API, "/api/qr-coder/" }
        };

        private readonly Ext.QRCoder.QRCoder m_Extension = new Ext.QRCoder.QRCoder();
        private readonly string m_SettingsFile;
        private readonly RazorRenderer m_Renderer;
        private readonly HashSet<EventableBase> m_Hooked = new HashSet<EventableBase>();

        public static void Main(string[] args)
        {
            Program aHost = new Program(args.Length > 1 ? args[1] : "qr-coder.json");
            aHost.Serve("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/");
        }

        public Program(string theSettingsFile)
        {
            m_SettingsFile = theSettingsFile;
            // The extension raises both without a null check; each delivery reads its Subscriptions anew.
            m_Extension.EventsUpdated += (sender, theEvents) => HookEvents();
            m_Extension.SubscriptionsUpdated += (sender, theSubscriptions) => { };

            if (File.Exists(m_SettingsFile))
            {
                m_Extension.Load(JsonConvert.DeserializeObject<Ext.QRCoder.Models.Load.Root>(File.ReadAllText(m_SettingsFile)));
            }
            m_Renderer = new RazorRenderer(m_Extension.RazorTemplates);
            HookEvents();
        }

        public void Serve(string thePrefix)
        {
            HttpListener aListener = new HttpListener();
            aListener.Prefixes.Add(thePrefix);
            aListener.Start();
            Console.WriteLine("Settings at " + thePrefix + "app/qr-coder/");

            while (true)
            {
                HttpListenerContext aContext = aListener.GetContext();
                try
                {
                    Handle(aContext.Request, aContext.Response);
                }
                catch (Exception theException)
                {
                    Console.Error.WriteLine(theException);
                    aContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                aContext.Response.Close();
                // Adding a coder raises no EventsUpdated; events are delivered only within requests, so this saves after them too.
                HookEvents();
                File.WriteAllText(m_SettingsFile, JsonConvert.SerializeObject(m_Extension.Save(), Formatting.Indented));
            }
        }

        private void Handle(HttpListenerRequest theRequest, HttpListenerResponse theResponse)
        {
            string aPath = theRequest.Url.AbsolutePath;
            bool isPost = theRequest.HttpMethod == "POST";
            NameValueCollection aForm = HttpUtility.ParseQueryString(isPost ? new StreamReader(theRequest.InputStream).ReadToEnd() : "");

            if (isPost && aPath.StartsWith("/events/"))
            {
                Deliver(new Payload(aPath.Substring("/events/".Length), aForm.AllKeys.Select(k => new Pair(k, aForm[k])).ToArray()));
                return;
            }

            HttpEndpoint anEndpoint = m_Extension.HttpEndpoints.FirstOrDefault(e => aPath.StartsWith(Prefix(e)));
            string anArgument = null;
            Controller aController = anEndpoint == null ? null : Route(anEndpoint, aPath.Substring(Prefix(anEndpoint).Length), out anArgument);
            MethodInfo aMethod = aController?.GetType().GetMethod(isPost ? "Post" : "Get");
            if (aMethod == null)
            {
                theResponse.StatusCode = (int)HttpStatusCode.NotFound;
                return;
            }

            aController.Context.Referrer = theRequest.UrlReferrer;
            NameValueCollection aQuery = HttpUtility.ParseQueryString(theRequest.Url.Query);
            object[] anArguments = aMethod.GetParameters()
                .Select(p => p.ParameterType == typeof(string) ? anArgument ?? aQuery[p.Name] : Bind(p.ParameterType, aForm))
                .ToArray();
            Response aResponse = (Response)aMethod.Invoke(aController, anArguments);

            theResponse.StatusCode = (int)aResponse.StatusCode;
            if (aResponse.Location != null)
            {
                theResponse.RedirectLocation = aResponse.Location.AbsoluteUri;
            }
            if (aResponse.Template != null)
            {
                aResponse.RawBytes = Encoding.UTF8.GetBytes(m_Renderer.Render(aResponse.Template, aResponse.Model));
                aResponse.MediaType = "text/html; charset=utf-8";
            }
            if (aResponse.RawBytes != null)
            {
                theResponse.ContentType = aResponse.MediaType;
                theResponse.OutputStream.Write(aResponse.RawBytes, 0, aResponse.RawBytes.Length);
            }
        }

        private static string Prefix(HttpEndpoint theEndpoint)
        {
            return Prefixes[theEndpoint.GetType().GetCustomAttribute<HttpEndpointTypeAttribute>().Type];
        }

        // The controller with the longest route that the path ends with; a route "x/*" takes what follows "x/" as its argument.
        private static Controller Route(HttpEndpoint theEndpoint, string thePath, out string theArgument)
        {
            Controller aFound = null;
            int aLongest = -1;
            theArgument = null;

            foreach (Controller aController in theEndpoint.Controllers)
            {
                string aRoute = aController.GetType().GetCustomAttribute<RouteAttribute>().Route;
                string anArgument = null;
                if (aRoute.EndsWith("/*"))
                {
                    int anAt = thePath.IndexOf(aRoute.TrimEnd('*'));
                    if (anAt < 0)
                    {
                        continue;
                    }
                    anArgument = Uri.UnescapeDataString(thePath.Substring(anAt + aRoute.Length - 1));
                }
                else if (!thePath.TrimEnd('/').EndsWith(aRoute))
                {
                    continue;
                }

                if (aRoute.Length > aLongest)
                {
                    aLongest = aRoute.Length;
                    aFound = aController;
                    theArgument = anArgument;
                }
            }
            return aFound;
        }

        // A Post's model: each property from the form field of its name, a string[] from all the fields of that name.
        private static object Bind(Type theType, NameValueCollection theForm)
        {
            object aModel = Activator.CreateInstance(theType);
            foreach (PropertyInfo aProperty in theType.GetProperties())
            {
                string[] aValues = theForm.GetValues(aProperty.Name);
                if (aValues != null)
                {
                    aProperty.SetValue(aModel, aProperty.PropertyType == typeof(string[]) ? aValues : (object)aValues[0]);
                }
            }
            return aModel;
        }

        private void HookEvents()
        {
            foreach (Event anEvent in m_Extension.Events)
            {
                if (anEvent.Object != null && m_Hooked.Add(anEvent.Object))
                {
                    anEvent.Object.Update += OnUpdate;
                }
            }
        }

        private void OnUpdate(Payload thePayload)
        {
            Console.WriteLine(thePayload.Id + string.Concat(thePayload.Pairs.Select(p => " " + p.Type + "=" + p.Value)));
            Deliver(thePayload);
        }

        private void Deliver(Payload thePayload)
        {
            foreach (Subscription aSubscription in m_Extension.Subscriptions)
            {
                if (aSubscription.Id == thePayload.Id && aSubscription.EventConsumer != null)
                {
                    aSubscription.EventConsumer.OnEvent(thePayload);
                }
            }
        }
    }
}
