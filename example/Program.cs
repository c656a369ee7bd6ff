using System;

namespace Example
{
    // Plays Civil 3D's part: loads the subassembly class by name and calls its four methods, as the host does.
    internal class Program
    {
        private static void Main()
        {
            // With throwOnError set, a missing type or assembly stops the run instead of yielding
            // null.
            Type subassemblyType = Type.GetType("Subassembly.Schutzeinrichtung_1, Schutzeinrichtung", true);
            object subassembly = Activator.CreateInstance(subassemblyType);
            // Calls run in this order on one instance, with no arguments.
            foreach (string methodName in new string[] { "GetInputParameters", "GetOutputParameters", "GetLogicalNames", "Draw" })
                subassemblyType.GetMethod(methodName).Invoke(subassembly, null);
        }
    }
}
