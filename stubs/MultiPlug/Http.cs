// Stand-in for MultiPlug's SDK (MultiPlug.Base.Http): only what MultiPlug.Ext.QRCoder and its Razor templates call.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace MultiPlug.Base.Http
{
    public class Context
    {
        // The page the request came from.
        public Uri Referrer { get; set; }
    }

    public abstract class Controller
    {
        public Context Context { get; } = new Context();
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public object Model { get; set; }
        public string Template { get; set; }
        public Uri Location { get; set; }
        public byte[] RawBytes { get; set; }
        public string MediaType { get; set; }
    }

    // Base class of a compiled Razor template.
    public abstract class RazorTemplateBase<T>
    {
        protected readonly StringBuilder Output = new StringBuilder();
        protected readonly Dictionary<string, Action> Sections = new Dictionary<string, Action>();

        public T Model { get; set; }

        public abstract void Execute();

        public virtual string Render()
        {
            Execute();
            return Output.ToString();
        }

        public void Write(object theValue)
        {
            Output.Append(WebUtility.HtmlEncode(Convert.ToString(theValue)));
        }

        public void WriteLiteral(object theValue)
        {
            Output.Append(theValue);
        }

        // Razor hands each part of an attribute as Tuple.Create(Tuple.Create(prefix, position), Tuple.Create(value, position), isLiteral).
        public void WriteAttribute(string theName, Tuple<string, int> thePrefix, Tuple<string, int> theSuffix, params object[] theValues)
        {
            WriteLiteral(thePrefix.Item1);
            foreach (dynamic aValue in theValues)
            {
                WriteLiteral(aValue.Item1.Item1);
                if (aValue.Item3)
                {
                    WriteLiteral(aValue.Item2.Item1);
                }
                else
                {
                    Write(aValue.Item2.Item1);
                }
            }
            WriteLiteral(theSuffix.Item1);
        }

        public void DefineSection(string theName, Action theSection)
        {
            Sections[theName] = theSection;
        }
    }

    // A template on the host's layout: its sections PageStyle and PageContent go into a plain HTML page.
    public abstract class RazorTemplateLayout<T> : RazorTemplateBase<T>
    {
        public override string Render()
        {
            Execute();
            Output.Clear();
            WriteLiteral("<!DOCTYPE html>\n<html lang=\"en\">\n<head>\n<meta charset=\"UTF-8\">\n<title>MultiPlug</title>\n");
            RenderSection("PageStyle");
            WriteLiteral("</head>\n<body>\n");
            RenderSection("PageContent");
            WriteLiteral("</body>\n</html>\n");
            return Output.ToString();
        }

        private void RenderSection(string theName)
        {
            Action aSection;
            if (Sections.TryGetValue(theName, out aSection))
            {
                aSection();
            }
        }
    }
}
