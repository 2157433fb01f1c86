/*
 * Settings application endpoint, opened in a new tab, grouping the list, edit, create and delete
 * controllers.
 */
using System.Collections.Generic;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Attribute;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Apps.Settings
{
    [ViewAs(ViewAs.NewTab)]
    [HttpEndpointType(HttpEndpointType.Application)]
    public class SettingsApp : HttpEndpoint
    {

        private readonly Controller[] m_Controllers = new Controller[]
                {
                    new QRCoders.QRCodersController(),
                    new QRCoder.QRCoderController(),
                    new QRCoder.QRCoderNewController(),
                    new QRCoder.DeleteSubscriptionController(),
                    new QRCoder.DeleteQRCoderController()
                };

        public override IEnumerable<Controller> Controllers => m_Controllers;

    }
}
