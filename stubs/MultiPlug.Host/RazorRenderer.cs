// Part of the stand-in for the MultiPlug host program: parses an extension's Razor templates with the
// real Razor parser, compiles them with CSharpCodeProvider and renders them with a model.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Razor;
using System.Web.Razor.Generator;
using Microsoft.CSharp;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Host
{
    public class RazorRenderer
    {
        private readonly Dictionary<string, string> m_Templates;
        private readonly Dictionary<string, Type> m_Compiled = new Dictionary<string, Type>();

        public RazorRenderer(IEnumerable<RazorTemplate> theTemplates)
        {
            m_Templates = theTemplates.ToDictionary(t => t.Name, t => t.Template);
        }

        public string Render(string theName, object theModel)
        {
            Type aType;
            if (!m_Compiled.TryGetValue(theName, out aType))
            {
                aType = m_Compiled[theName] = Compile(m_Templates[theName], theModel.GetType().Assembly.Location);
            }

            object aPage = Activator.CreateInstance(aType);
            aType.GetProperty("Model").SetValue(aPage, theModel);
            return (string)aType.GetMethod("Render").Invoke(aPage, null);
        }

        private static Type Compile(string theTemplate, string theModelAssembly)
        {
            RazorEngineHost aHost = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultNamespace = "MultiPlug.Host.Templates",
                DefaultClassName = "Template",
                GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral", null, null, null, "DefineSection")
            };
            aHost.NamespaceImports.Add("System");
            aHost.NamespaceImports.Add("System.Linq");

            GeneratorResults aGenerated = new RazorTemplateEngine(aHost).GenerateCode(new StringReader(theTemplate));
            if (!aGenerated.Success)
            {
                throw new InvalidOperationException(string.Join(Environment.NewLine, aGenerated.ParserErrors));
            }

            CompilerParameters aParameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(RazorTemplate).Assembly.Location, theModelAssembly });
            CompilerResults aCompiled = new CSharpCodeProvider().CompileAssemblyFromDom(aParameters, aGenerated.GeneratedCode);
            if (aCompiled.Errors.HasErrors)
            {
                throw new InvalidOperationException(string.Join(Environment.NewLine, aCompiled.Errors.Cast<CompilerError>()));
            }
            return aCompiled.CompiledAssembly.GetType("MultiPlug.Host.Templates.Template");
        }
    }
}
