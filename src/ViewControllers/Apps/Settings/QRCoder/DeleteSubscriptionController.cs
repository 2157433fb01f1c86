/*
 * Removes one subscription from a QR coder. An empty or missing SubId skips the removal, but the
 * answer is still 200.
 */
using System.Net;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings.QRCoder
{
    [Route("qrcoder/deletedsubscription")]
    class DeleteSubscriptionController : Controller
    {
        public Response Get (string Id, string SubId)
        {
            if( string.IsNullOrEmpty(SubId) == false)
            {
                Core.Instance.Remove(Id, SubId);
            }

            return new Response()
            {
                StatusCode = HttpStatusCode.OK
            };
        }
    }
}
