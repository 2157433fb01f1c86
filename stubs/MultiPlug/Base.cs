// Stand-in for MultiPlug's SDK (MultiPlug.Base): only what MultiPlug.Ext.QRCoder calls.
namespace MultiPlug.Base
{
    public abstract class MultiPlugBase
    {
    }
}

namespace MultiPlug.Base.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class RouteAttribute : System.Attribute
    {
        public RouteAttribute(string theRoute)
        {
            Route = theRoute;
        }

        public string Route { get; }
    }
}
