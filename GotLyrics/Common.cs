using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Collections;

namespace GotLyrics
{
    public static class Common
    {
        /// <summary>
        /// Throws IndexOutOfRangeException if the assembly has no file version attribute.
        /// </summary>
        public static string GetAssemblyFileVersion(Assembly asm)
        {
            if (asm == null)
                throw new ArgumentNullException("asm");

            AssemblyFileVersionAttribute attrib = (AssemblyFileVersionAttribute)asm.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)[0];
            return attrib.Version;
        }
        /// <summary>
        /// Gets a list of ILyricGrabber classes
        /// </summary>
        public static ILyricGrabber[] GetLyricGrabbers()
        {
            // Creates one instance of each concrete ILyricGrabber type found in the DLLs beside
            // this assembly.
            ArrayList list = new ArrayList();
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] files = Directory.GetFiles(Path.GetDirectoryName(asm.Location), "*.dll");
            foreach (string f in files)
            {
                // Every DLL in the folder is loaded, including this one. One that is no .NET
                // assembly is passed over, and of a library whose types cannot all be loaded the
                // loaded ones are searched.
                Type[] types;
                try
                {
                    Assembly a = Assembly.LoadFile(f);
                    types = a.GetTypes();
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type t in types)
                {
                    // Interfaces count as abstract, so they are excluded. Each type found needs a
                    // public parameterless constructor.
                    if (t != null && !t.IsAbstract && typeof(ILyricGrabber).IsAssignableFrom(t))
                    {
                        list.Add(Activator.CreateInstance(t));
                    }
                }
            }

            if (list.Count > 0)
            {
                ILyricGrabber[] grabbers = new ILyricGrabber[list.Count];
                list.CopyTo(grabbers);
                return grabbers;
            }

            // Returns null rather than an empty array when nothing is found.
            return null;
        }
    }
}
