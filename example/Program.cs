using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using NationalInstruments.MeasurementStudio.CodeGeneration;

namespace Example
{
    /// <summary>
    /// Prints the class generated from Class.aspx for a table: Example.exe Table Column...
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Hosts the generator in the template folder and prints what it generates.
        /// </summary>
        public static void Main(string[] args)
        {
            // The host's domain loads the library only from bin/ under the template folder.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string library = typeof(AspCodeGenerator).Assembly.Location;
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            File.Copy(library, Path.Combine(folder, "bin", Path.GetFileName(library)), true);

            var generator = (AspCodeGenerator)ApplicationHost.CreateApplicationHost(typeof(AspCodeGenerator), "/", folder);
            var cache = new Dictionary<String, Object>
            {
                { "Table", args[0] },
                { "Columns", args.Skip(1).ToArray() },
            };
            Console.Write(generator.Execute("Class.aspx", cache));
        }
    }
}
