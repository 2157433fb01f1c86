/*
 * Creates an empty QR coder under a new GUID, registers it with Core, then redirects to its
 * settings page so QRCoderController.Get can find it.
 */
using System;
using System.Net;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings.QRCoder
{
    [Route("qrcoder/new")]
    class QRCoderNewController : Controller
    {
        public Response Get()
        {
            string guid = Guid.NewGuid().ToString();

            Components.QRCoder.QRCoderComponent aQRCoder = new Components.QRCoder.QRCoderComponent( guid );

            Core.Instance.Add(aQRCoder);

            // The referrer is expected to be the settings app root, so appending qrcoder/?id=
            // reaches the edit page.
            string aLocation = Context.Referrer.AbsoluteUri + "qrcoder/?id=" + guid;

            return new Response()
            {
                StatusCode = HttpStatusCode.TemporaryRedirect,
                Location = new Uri(aLocation)
            };
        }
    }
}
