/*
 * xUnit tests for the MergeDocx variants. Make builds small .docx inputs in a temporary directory,
 * each test calls one variant, and AssertMerged reopens the output to check the text of the main
 * body and of every embedded altChunk document, where each altChunk sits, and the page breaks.
 * xUnit creates a new class instance for each test, so each test gets its own directory, and
 * Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace TestSpireDoc
{
    public class MergeDocxTests : IDisposable
    {
        /// <summary>
        /// Created once per instance; Dispose deletes it recursively with everything the test
        /// wrote.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("mergedocx").FullName;

        /// <summary>
        /// Each variant writes to this path, and AssertMerged and the empty-input test read it
        /// back.
        /// </summary>
        private string Out => Path.Combine(dir, "out.docx");

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void V1AppendsEachLaterFileAsAnAltChunkInOrder()
        {
            // The expected texts show that the first file's text stands in the output's own body
            // and the later files follow as altChunks in input order.
            MergeDocx.MergeDocsEmbeddedV1(new[] { Make("a", "Alpha"), Make("b", "Bravo"), Make("c", "Charlie") }, Out);

            AssertMerged(pageBreaks: false, "Alpha", "Bravo", "Charlie");
        }

        [Fact]
        public void V2PutsAPageBreakBeforeEachAltChunk()
        {
            MergeDocx.MergeDocsEmbeddedV2(new[] { Make("a", "Alpha"), Make("b", "Bravo"), Make("c", "Charlie") }, Out);

            AssertMerged(pageBreaks: true, "Alpha", "Bravo", "Charlie");
        }

        [Fact]
        public void V3RenumbersTheMarkersOfLaterFilesOnly()
        {
            // The first file's marker stays unchanged, while the later ones are renumbered by
            // position: "Plot 5#" becomes "Plot:2#" and "Plot 8#" becomes "Plot:3#".
            MergeDocx.MergeDocsEmbeddedV3(new[] { Make("a", "Plot 9#"), Make("b", "Plot 5#"), Make("c", "Plot 8#") }, Out);

            AssertMerged(pageBreaks: true, "Plot 9#", "Plot:2#", "Plot:3#");
        }

        [Fact]
        public void V7PutsAPageBreakBeforeEachAltChunk()
        {
            MergeDocx.MergeDocsEmbeddedV7(new List<string> { Make("a", "Alpha"), Make("b", "Bravo"), Make("c", "Charlie") }, Out);

            AssertMerged(pageBreaks: true, "Alpha", "Bravo", "Charlie");
        }

        [Fact]
        public void V9ForcesAMarkerIntoEveryFile()
        {
            MergeDocx.MergeDocsEmbeddedV9(MarkedFiles(), Out);

            // "Plot: 7#" and "Plot*4#" both become the "Plot:n#" form numbered by file position,
            // and the third file, which has no marker, gains "Plot:3#" as a new first paragraph.
            AssertMerged(pageBreaks: true, "Plot:1#|Alpha", "Plot:2#|Bravo", "Plot:3#|Charlie");
        }

        [Fact]
        public void V10MakesEveryMarkerRunBold()
        {
            var files = MarkedFiles();
            // The first file's marker run is italic, which the renaming must keep.
            using (var doc = WordprocessingDocument.Open(files[0], true))
                doc.MainDocumentPart.Document.Body.Descendants<Run>().First().RunProperties =
                    new RunProperties(new Italic());

            MergeDocx.MergeDocsEmbeddedV10(files, Out);

            var bodies = AssertMerged(pageBreaks: true, "Plot:1#|Alpha", "Plot:2#|Bravo", "Plot:3#|Charlie");
            // bodies[0] is the output's own body, which holds the first file's text.
            Assert.NotNull(bodies[0].Descendants<Run>().First().RunProperties.Italic);
            foreach (var body in bodies)
            {
                // The first run of each body is taken to be the marker.
                var marker = body.Descendants<Run>().First();
                Assert.StartsWith("Plot:", marker.InnerText);
                Assert.NotNull(marker.RunProperties?.Bold);
            }
        }

        [Fact]
        public void ListVariantsWriteNothingForANullOrEmptyList()
        {
            // V3 takes an array, so the list is converted with ?.ToArray, which passes null
            // through unchanged.
            var calls = new List<Action<List<string>>>
            {
                files => MergeDocx.MergeDocsEmbeddedV3(files?.ToArray(), Out),
                files => MergeDocx.MergeDocsEmbeddedV7(files, Out),
                files => MergeDocx.MergeDocsEmbeddedV9(files, Out),
                files => MergeDocx.MergeDocsEmbeddedV10(files, Out),
            };
            foreach (var call in calls)
            {
                call(null);
                call(new List<string>());
                // Checked after both calls, so neither a null list nor an empty one may create the
                // output file.
                Assert.False(File.Exists(Out));
            }
        }

        // A marker with a colon and spaces, one with a star, and a file with none.
        private List<string> MarkedFiles() =>
            new List<string> { Make("a", "Plot: 7#", "Alpha"), Make("b", "Plot*4#", "Bravo"), Make("c", "Charlie") };

        /// <summary>
        /// Each string becomes a paragraph with one run; disposing the package saves the file
        /// before a merge reads it.
        /// </summary>
        private string Make(string name, params string[] paragraphs)
        {
            var path = Path.Combine(dir, name + ".docx");
            using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                doc.AddMainDocumentPart().Document = new Document(new Body(
                    paragraphs.Select(p => new Paragraph(new Run(new Text(p))))));
            }
            return path;
        }

        /// <summary>
        /// Checks that the output's own text and each embedded file's text, paragraphs joined by
        /// '|', are the expected ones in order, that every altChunk stands in the body, and that
        /// a page-break paragraph comes just before each one or nowhere. Returns the output's body
        /// and then each embedded body.
        /// </summary>
        private List<Body> AssertMerged(bool pageBreaks, params string[] expected)
        {
            using (var doc = WordprocessingDocument.Open(Out, false))
            {
                var main = doc.MainDocumentPart;
                // Bodies are cloned so they stay usable after the package is disposed.
                var bodies = new List<Body> { (Body)main.Document.Body.CloneNode(true) };
                foreach (var chunk in main.Document.Body.Descendants<AltChunk>())
                {
                    Assert.Same(main.Document.Body, chunk.Parent);
                    var previous = chunk.PreviousSibling() as Paragraph;
                    // A missing or non-paragraph sibling gives null, and "== true" turns that into
                    // false.
                    Assert.Equal(pageBreaks, previous?.Descendants<Break>().Any(b => b.Type == BreakValues.Page) == true);
                    // The altChunk's Id names the part holding the embedded file, which is opened
                    // as a package of its own.
                    using (var stream = main.GetPartById(chunk.Id).GetStream())
                    using (var embedded = WordprocessingDocument.Open(stream, false))
                        bodies.Add((Body)embedded.MainDocumentPart.Document.Body.CloneNode(true));
                }
                // With breaks, three files give two breaks, one before each altChunk; otherwise
                // the body may contain none at all.
                Assert.Equal(pageBreaks ? expected.Length - 1 : 0, main.Document.Body.Descendants<Break>().Count());
                // Empty paragraph texts are dropped before joining, so a page-break paragraph adds
                // nothing to the compared text.
                Assert.Equal(expected, bodies.Select(b =>
                    string.Join("|", b.Elements<Paragraph>().Select(p => p.InnerText).Where(t => t != ""))));
                return bodies;
            }
        }
    }
}
