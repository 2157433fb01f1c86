/*
 * Root page of the settings app: lists the properties of every QR coder with the GetQRCoders
 * template.
 */
using System.Linq;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings.QRCoders
{
    [Route("")]
    public class QRCodersController : Controller
    {
        public Response Get()
        {
            Models.Settings.QRCoders aQRCoderListModel = new Models.Settings.QRCoders
            {
                QRCoderComponents = Core.Instance.QRCoders.Select( q => q.Properties).ToList()
            };

            return new Response()
            {
                Model = aQRCoderListModel,
                Template = "GetQRCoders"
            };
        }

    }
}
