// Stand-in for Rhino's SDK (RhinoCommon), which no registry serves: only the members the plug-in
// uses, so that it builds and runs without Rhino.
using System.Reflection;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { WhenNeeded, AtStartup }

    public enum LoadReturnCode { Success }

    public abstract class PlugIn
    {
        public string Name
        {
            get { return Assembly.GetName().Name; }
        }

        public Assembly Assembly
        {
            get { return GetType().Assembly; }
        }

        public virtual PlugInLoadTime LoadTime
        {
            get { return PlugInLoadTime.WhenNeeded; }
        }

        protected virtual LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }
    }
}

namespace Rhino
{
    public static class RhinoApp
    {
        // Rhino's command line is standard output here.
        public static void WriteLine(string message)
        {
            System.Console.WriteLine(message);
        }
    }
}
