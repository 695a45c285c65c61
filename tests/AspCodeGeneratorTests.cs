/*
 * Tests the generator inside an ASP.NET application host rooted in a temporary folder. The
 * constructor writes a template there, copies the library into its bin/ and creates the host. Each
 * test then calls one Execute overload and compares the output with Expected. xUnit builds a new
 * instance for every test, so each test gets its own folder and host, and Dispose removes that
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;
using NationalInstruments.MeasurementStudio.CodeGeneration;
using Xunit;

namespace NationalInstruments.MeasurementStudio.CodeGeneration.Tests
{
    public class AspCodeGeneratorTests : IDisposable
    {
        private const string Template = "Class.aspx";
        private const string Expected = "class Customers { }\nclass Orders { }\n";
        /// <summary>
        /// The N format gives 32 hex digits without hyphens, so each instance gets a fresh folder
        /// name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly AspCodeGenerator generator;

        public AspCodeGeneratorTests()
        {
            // The caller's part: a template folder whose bin/ holds the library, and a host in it.
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            // The template emits "class name { }\n" for each name in Cache["Tables"], so Customers
            // and Orders give exactly Expected.
            File.WriteAllText(Path.Combine(folder, Template), "<%@ Page Language=\"C#\" %>\n" +
                "<% foreach (string name in (string[])Cache[\"Tables\"]) { %>class <%= name %> { }\n<% } %>");
            string library = typeof(AspCodeGenerator).Assembly.Location;
            // The copy does not overwrite, which works because the bin/ folder is always new.
            File.Copy(library, Path.Combine(folder, "bin", Path.GetFileName(library)));
            generator = (AspCodeGenerator)ApplicationHost.CreateApplicationHost(typeof(AspCodeGenerator), "/", folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Dictionary<String, Object> Tables(params string[] names)
        {
            // The key must match the template's Cache["Tables"] lookup.
            return new Dictionary<String, Object> { { "Tables", names } };
        }

        [Fact]
        public void ExecuteReturnsGeneratedCode()
        {
            Assert.Equal(Expected, generator.Execute(Template, Tables("Customers", "Orders")));
        }

        [Fact]
        public void ExecuteWritesIntoCallersWriter()
        {
            var writer = new StringWriter();
            Assert.Equal(Expected, generator.Execute(Template, Tables("Customers", "Orders"), writer));
            // The returned string must match exactly, but the writer's text is trimmed first, so
            // leading whitespace before the first class is allowed there.
            Assert.Equal(Expected, writer.ToString().TrimStart());
        }

        [Fact]
        public void ExecuteWritesIntoFile()
        {
            string path = Path.Combine(folder, "Out.cs");
            generator.Execute(File.Create(path), Template, Tables("Customers", "Orders"));
            Assert.Equal(Expected, File.ReadAllText(path).TrimStart());
        }

        [Fact]
        public void SecondExecuteGeneratesFromItsOwnValues()
        {
            generator.Execute(Template, Tables("Customers", "Orders"));
            // Proves that names passed to an earlier call do not carry into this one.
            Assert.Equal("class Other { }\n", generator.Execute(Template, Tables("Other")));
        }

        [Fact]
        public void ExecuteRejectsMissingArguments()
        {
            var cache = Tables("Customers");
            // Assert.Throws matches the exact type, so a null template name must raise
            // ArgumentException itself and not ArgumentNullException.
            Assert.Throws<ArgumentException>(() => generator.Execute(null, cache));
            Assert.Throws<ArgumentException>(() => generator.Execute(String.Empty, cache, new StringWriter()));
            Assert.Throws<ArgumentNullException>(() => generator.Execute(Template, null));
            Assert.Throws<ArgumentNullException>(() => generator.Execute(Template, cache, null));
            Assert.Throws<ArgumentNullException>(() => generator.Execute(null, Template, cache));
        }
    }
}
