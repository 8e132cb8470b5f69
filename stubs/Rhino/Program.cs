// Stand-in for the Rhino program: loads each plug-in file named on its command line as Rhino does
// at startup, and does nothing more.
using System;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;

namespace Rhino
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (string file in args)
            {
                Type type = Assembly.LoadFrom(file).GetTypes().First(t => t.IsSubclassOf(typeof(PlugIn)));
                PlugIn plugIn = (PlugIn)Activator.CreateInstance(type);
                if (plugIn.LoadTime != PlugInLoadTime.AtStartup)
                {
                    continue;
                }
                // OnLoad is protected: Rhino calls it from outside the plug-in.
                object[] arguments = { string.Empty };
                object code = typeof(PlugIn).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugIn, arguments);
                Console.WriteLine("{0}: {1}", plugIn.Name, code);
            }
        }
    }
}
