/*
 * Checks the files embedded in the assembly that holds MappingData. Each CSV template's first row
 * must have more than one column and no empty names. It must also share more of its own column
 * names than any other template does. The help resource must carry the PDF text markers.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    // MainWindow and OilFormat need WPF, which Mono lacks; MappingData loads, and through it the
    // assembly whose embedded files the window reads (found by name, as GetEmbeddedFile does).
    [Collection("Libraries")]
    public class OilLabFormatterTests
    {
        private static readonly string[] Templates = { "PDC_Template.csv", "Weidmann_Template.csv", "TJH2B_Template.csv" };

        private static Stream Embedded(string name)
        {
            Assembly assembly = typeof(MappingData).Assembly;
            // Resource names are matched by substring, so the first name containing the file name
            // is taken; when no name matches, Assert.NotNull fails the test.
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains(name));
            Assert.NotNull(resource);
            return assembly.GetManifestResourceStream(resource);
        }

        private static string[] Columns(string name)
        {
            using (StreamReader sr = new StreamReader(Embedded(name)))
            {
                // Only the first line is used. Splitting on '\n' and then dropping '\r' and quotes
                // handles both line endings and quoted names, so "\"A\",\"B\"\r" gives A and B.
                return sr.ReadToEnd().Split('\n')[0].Split(',').Select(s => s.Replace("\r", "").Replace("\"", "")).ToArray();
            }
        }

        [Fact]
        public void EachTemplateHasNamedColumnsAndWinsTheGuessForItsOwnHeader()
        {
            foreach (string own in Templates)
            {
                string[] header = Columns(own);
                Assert.True(header.Length > 1);
                Assert.DoesNotContain("", header);
                // This count always equals the header's length, since every column is in its own
                // header. Each other template must therefore lack at least one of these columns.
                int ownCount = header.Count(c => Columns(own).Contains(c));
                foreach (string other in Templates.Where(t => t != own))
                {
                    Assert.True(header.Count(c => Columns(other).Contains(c)) < ownCount, own + " against " + other);
                }
            }
        }

        [Fact]
        public void HelpIsAPdf()
        {
            // Reading the file as text is enough for the ASCII markers, and the end-of-file marker
            // must be followed by exactly one '\n'.
            using (StreamReader sr = new StreamReader(Embedded("help.pdf")))
            {
                string pdf = sr.ReadToEnd();
                Assert.StartsWith("%PDF-", pdf);
                Assert.Contains("/Type /Page ", pdf);
                Assert.EndsWith("%%EOF\n", pdf);
            }
        }
    }
}
