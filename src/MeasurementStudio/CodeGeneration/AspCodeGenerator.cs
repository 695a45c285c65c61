using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.Compilation;
using System.Web.Hosting;

using NationalInstruments.Internal;

namespace NationalInstruments.MeasurementStudio.CodeGeneration
{
    /// <summary>
    /// Generates code from ASP templates populated with a parsed schema.
    /// </summary>
    public class AspCodeGenerator : MarshalByRefObject
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public AspCodeGenerator()
        {
        }

        /// <summary>
        /// Returns a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns>Null, so this instance lives forever.</returns>
        public override object InitializeLifetimeService()
        {
            //Overriding to return null results in the remote object living forever.
            return null;
        }

        /// <summary>
        /// Generates code from the specified template file using the specified parsed schema dictionary.
        /// </summary>
        /// <param name="templateFile">The file containing the ASP template used for code generation.</param>
        /// <param name="cache">The dictionary containing the parsed database schema used to populate the ASP template.</param>
        /// <returns>The contents of the generated ASP file as a text file.</returns>
        public string Execute(string templateFile, Dictionary<String, Object> cache)
        {
            // Each public overload checks its own arguments so that errors name the parameter the
            // caller passed. GenerateCode repeats the checks because it may be called from any of
            // them.
            if (string.IsNullOrEmpty(templateFile))
            {
                // An empty template path is rejected along with null, since the runtime has no
                // page to process for it.
                throw new ArgumentException("templateFile");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            // The text is read back from the StringWriter inside the using block, before the
            // writer is disposed.
            using (StringWriter writer = new StringWriter())
            {
                return Execute(templateFile, cache, writer);
            }
        }

        /// <summary>
        /// Generates code from the specified template file using the specified parsed schema dictionary.
        /// </summary>
        /// <param name="templateFile">The file containing the ASP template used for code generation.</param>
        /// <param name="cache">The dictionary containing the parsed database schema used to populate the ASP template.</param>
        /// <param name="writer">The stream to use to write the contents of the generated ASP file.</param>
        /// <returns>The contents of the generated ASP file as a text file.</returns>
        public string Execute(string templateFile, Dictionary<String, Object> cache, TextWriter writer)
        {
            if (string.IsNullOrEmpty(templateFile))
            {
                throw new ArgumentException("templateFile");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            GenerateCode(templateFile, cache, writer);

            // With a StringWriter this returns the generated text with leading whitespace removed,
            // which template directives tend to leave behind. For other writers the result depends
            // on that writer's ToString.
            return writer.ToString().TrimStart();
        }

        /// <summary>
        /// Generates code from the specified template file using the specified parsed schema dictionary.
        /// </summary>
        /// <param name="file">The file to use for writing output</param>
        /// <param name="templateFile">The file containing the ASP template used for code generation.</param>
        /// <param name="cache">The dictionary containing the parsed database schema used to populate the ASP template.</param>
        public void Execute(FileStream file, string templateFile, Dictionary<String, Object> cache)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            if (string.IsNullOrEmpty(templateFile))
            {
                throw new ArgumentException("templateFile");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            // Disposing the StreamWriter flushes it and also closes the given FileStream, so the
            // caller cannot write to the file afterwards.
            using (StreamWriter writer = new StreamWriter(file))
            {
                GenerateCode(templateFile, cache, writer);
            }
        }

        /// <summary>
        /// Generates code from the specified template file using the specified parsed schema dictionary.
        /// </summary>
        /// <param name="templateFile">The file containing the ASP template used for code generation.</param>
        /// <param name="cache">The dictionary containing the parsed database schema used to populate the ASP template.</param>
        /// <param name="writer">The stream to use to write the contents of the generated ASP file.</param>
        private void GenerateCode(string templateFile,
                                 Dictionary<String, Object> cache,
                                 TextWriter writer)
        {
            if (string.IsNullOrEmpty(templateFile))
            {
                throw new ArgumentException("templateFile");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Add these objects to the runtime cache for the ASP template to use.
            foreach (string key in cache.Keys)
            {
                // HttpRuntime.Cache is shared by the whole application domain, so every template
                // run in it sees these entries. Add leaves an existing key's value unchanged, so the
                // key is removed first and each call exposes its own value.
                HttpRuntime.Cache.Remove(key);
                HttpRuntime.Cache.Add(key, cache[key], null, Cache.NoAbsoluteExpiration,
                    Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
            }

            // The template path is handed to the hosted runtime as a virtual page, and its output
            // goes straight to the given writer. This is where the template actually runs; the
            // cache entries must be in place before it.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(templateFile, String.Empty, writer));
        }
    }
}
