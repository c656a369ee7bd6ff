/*
 * Builds a proxy library at run time from a text template, loads it and forwards calls to it
 * through reflection. The static constructor recompiles the library when it is missing or older
 * than the template, then always loads it. Loading takes the proxy type, four of its methods and a
 * single instance, all kept in static fields that every instance of this class shares. Each public
 * method then invokes the matching proxy method on that shared instance, with no arguments.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace Subassembly
{
    internal class Schutzeinrichtung_1
    {
        /// <summary>
        /// One proxy object for the whole process; every instance of this class forwards to it.
        /// </summary>
        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;

        static Schutzeinrichtung_1()
        {
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string proxyDllPath = Path.Combine(assemblyDirectory, "ab33edc9892f4b25b51620b900941423_Proxy.dll");
            string applicationDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            string templatePath = Path.Combine(applicationDirectory, "ProxyDllTemplate.tpl");
            bool regenerate = false;

            // The library is rebuilt if it is absent, or if the template exists and was written
            // after it; with no template, an existing library is kept as it is.
            if (!File.Exists(proxyDllPath))
            {
                regenerate = true;
            }
            else
            {
                if (File.Exists(templatePath))
                {
                    DateTime proxyWriteTime = File.GetLastWriteTime(proxyDllPath);
                    DateTime templateWriteTime = File.GetLastWriteTime(templatePath);
                    if (proxyWriteTime < templateWriteTime)
                        regenerate = true;
                }
            }

            if (regenerate)
            {
                string template = File.ReadAllText(templatePath);
                // Fills the template's placeholders with this class's name, the resource name and
                // the version before compiling.
                string sourceCode = template.Replace("%SubassemblyClassName_Proxy%", "Schutzeinrichtung_1");
                sourceCode = sourceCode.Replace("%XamlFileName_Proxy%", "ab33edc9892f4b25b51620b900941423");
                sourceCode = sourceCode.Replace("%Version_Proxy%", "11.0.659.0");
                string[] references = new string[]
                {
                    "System.Windows.Forms.dll",
                    "Microsoft.CSharp.dll",
                    "System.dll"
                };
                if (File.Exists(proxyDllPath))
                    File.Delete(proxyDllPath);
                CompileCodes(sourceCode, references, proxyDllPath);
            }

            // Runs whether or not a rebuild happened, so an existing library is loaded directly.
            InitializeMethods(proxyDllPath);
        }

        private static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly proxyAssembly = Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw, which the catch below absorbs.
                Type proxyType = proxyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Schutzeinrichtung_1", true);
                _DrawMethod = proxyType.GetMethod("Draw");
                _GetLogicalNamesMethod = proxyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = proxyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = proxyType.GetMethod("GetOutputParameters");
                // Created last, so if any earlier step throws, this field stays null.
                _subassemblyProxy = Activator.CreateInstance(proxyType);
            }
            catch (Exception)
            {
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks for debug information; with GenerateExecutable false the
            // output is a library at the given path.
            CompilerParameters parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            parameters.GenerateExecutable = false;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, new string[] { sourceCodes });
                if (results.Errors.HasErrors)
                {
                    StringBuilder errors = new StringBuilder();
                    foreach (CompilerError error in results.Errors)
                        errors.AppendLine(error.ToString());
                    // All compiler errors are joined into the message; thrown from the static
                    // constructor, this reaches callers wrapped in a TypeInitializationException.
                    throw new ApplicationException("Failed to compile assembly from source!" + errors.ToString());
                }
            }
        }

        /// <summary>
        /// The return value of the invoked proxy method is discarded, as in the three methods
        /// below.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public Schutzeinrichtung_1()
        {
        }
    }
}
