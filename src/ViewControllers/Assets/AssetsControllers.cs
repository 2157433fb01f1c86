/*
 * Asset endpoint that serves the extension's static image through ImageController.
 */
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Attribute;
using MultiPlug.Extension.Core.Http;
using System.Collections.Generic;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Assets
{
    [HttpEndpointType(HttpEndpointType.Asset)]
    class AssetsControllers : HttpEndpoint
    {
        private Controller[] m_Controllers = new Controller[]
        {
            new Images.ImageController()
        };

        public override IEnumerable<Controller> Controllers => m_Controllers;

    }
}
