/*
 * Deletes a whole QR coder by its event GUID and answers 200, whether or not a matching component
 * existed.
 */
using System.Net;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings.QRCoder
{
    [Route("qrcoder/delete")]
    class DeleteQRCoderController : Controller
    {
        public Response Get(string Id)
        {
            Core.Instance.Remove(Id);

            return new Response()
            {
                StatusCode = HttpStatusCode.OK
            };
        }
    }
}
