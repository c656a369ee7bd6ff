// Stand-in for the ProxyDllTemplate.tpl that Civil 3D installs in its program folder. The real proxy hands each
// call to the Subassembly Composer runtime, which runs the workflow on the corridor; this one prints the call.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        private static void Report(string methodName)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy%." + methodName + " runs %XamlFileName_Proxy%.xaml with runtime %Version_Proxy%");
        }

        public void Draw()
        {
            Report("Draw");
        }

        public void GetLogicalNames()
        {
            Report("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Report("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Report("GetOutputParameters");
        }
    }
}
