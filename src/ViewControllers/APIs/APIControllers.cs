/*
 * API endpoint that hosts the controller serving generated QR code images.
 */
using System.Collections.Generic;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Attribute;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Ext.QRCoder.ViewControllers.APIs
{
    [HttpEndpointType(HttpEndpointType.API)]
    class APIControllers : HttpEndpoint
    {
        private Controller[] m_Controllers = new Controller[]
        {
            new QRCodes.QRCodeController()
        };

        public override IEnumerable<Controller> Controllers => m_Controllers;       
    }
}
