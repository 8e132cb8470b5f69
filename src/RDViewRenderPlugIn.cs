/*
 * A Rhino plug-in that loads at startup, picks a data folder and copies the files beside its
 * assembly into it. OnLoad starts from a default folder under the user's Documents, then reads a
 * per-user 64-bit registry key named after the plug-in. If the key is absent, it is created with
 * that default as its Location value; otherwise a non-empty Location replaces the default.
 * LocalFolderToDataPath then mirrors the assembly's folder tree into the data folder, and any
 * exception is only printed before loading continues.
 */
using System;
using System.IO;

using Microsoft.Win32;

namespace RD_ViewRender
{
    public class RDViewRenderPlugIn : Rhino.PlugIns.PlugIn
    {
        public RDViewRenderPlugIn()
        {
            // Set in the constructor so other code can reach the loaded plug-in through Instance.
            Instance = this;
        }


        public static RDViewRenderPlugIn Instance { get; private set; }

        public override Rhino.PlugIns.PlugInLoadTime LoadTime
        {
            get { return Rhino.PlugIns.PlugInLoadTime.AtStartup; }
        }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            RegistryKey registry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            try
            {
                this._DATA_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Norviren.net", "RhinoDiamond", "ViewRender");
                if (!Directory.Exists(this._DATA_PATH))
                {
                    Directory.CreateDirectory(this._DATA_PATH);
                }
                RegistryKey register = registry.OpenSubKey(string.Format("Software\\Norviren.net\\RhinoDiamond\\{0}", this.Name), true);
                if (register == null)
                {
                    register = registry.CreateSubKey(string.Format("Software\\Norviren.net\\RhinoDiamond\\{0}", this.Name), true);
                    register.SetValue("Location", this._DATA_PATH);
                    register.Close();
                }
                else
                {
                    // string.Format turns a missing Location value (null) into an empty string, so
                    // the default path is kept in that case.
                    string data = string.Format("{0}", register.GetValue("Location"));
                    register.Close();
                    if (!string.IsNullOrEmpty(data))
                    {
                        this._DATA_PATH = data;
                        // CreateDirectory does nothing for a folder that already exists, so no
                        // Exists check is needed.
                        Directory.CreateDirectory(this._DATA_PATH);
                    }
                }
                string currentPath = Path.GetDirectoryName(this.Assembly.Location);
                LocalFolderToDataPath(currentPath, this._DATA_PATH);
            }
            catch (Exception ex)
            {
                Rhino.RhinoApp.WriteLine(ex.Message);
            }
            finally
            {
                // Closes the hive handle even when a step above throws.
                registry.Close();
            }

            return base.OnLoad(ref errorMessage);
        }

        public string _DATA_PATH { get; private set; }

        /// <summary>
        /// Works depth-first, recreating subfolders before copying files. It skips .rui and .rhp
        /// files and never overwrites an existing target, so files already in the data folder
        /// survive later loads.
        /// </summary>
        private void LocalFolderToDataPath(string FromFolder, string ToFolder)
        {
            foreach (var _folder in Directory.GetDirectories(FromFolder))
            {
                string _path = Path.Combine(ToFolder, Path.GetFileName(_folder));
                if (!Directory.Exists(_path))
                {
                    Directory.CreateDirectory(_path);
                }
                LocalFolderToDataPath(_folder, _path);
            }

            foreach (var _file in Directory.GetFiles(FromFolder))
            {
                string _name = Path.GetFileName(_file);
                if (!_file.EndsWith(".rui", StringComparison.OrdinalIgnoreCase) && !_file.EndsWith(".rhp", StringComparison.OrdinalIgnoreCase))
                {
                    string _new_path = Path.Combine(ToFolder, _name);
                    if (!File.Exists(_new_path))
                    {
                        File.Copy(_file, _new_path);
                    }
                }
            }
        }
    }
}
