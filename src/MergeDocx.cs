using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;

namespace TestSpireDoc
{
    public static class MergeDocx
    {
        /// <summary>
        /// Assumes at least one path; an empty array throws at docxFiles[0]. The output is
        /// overwritten by a copy of the first file.
        /// </summary>
        public static void MergeDocsEmbeddedV1(string[] docxFiles, string outputPath)
        {
            // Start from first file
            File.Copy(docxFiles[0], outputPath, true);

            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var mainPart = doc.MainDocumentPart;
                var body = mainPart.Document.Body;

                // Append remaining files as altChunks
                foreach (var f in docxFiles.Skip(1))
                {
                    // Each embedded file gets its own import part, and its relationship id links
                    // the altChunk to it; the content is merged only when a consumer such as Word
                    // opens the file.
                    var altPart = mainPart.AddAlternativeFormatImportPart(
                        AlternativeFormatImportPartType.WordprocessingML);

                    using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read))
                        altPart.FeedData(fs);

                    string relId = mainPart.GetIdOfPart(altPart);

                    // Elements are appended after the last body child, which can come after the
                    // base document's final section properties.
                    body.Append(new AltChunk { Id = relId });
                }

                mainPart.Document.Save();
            }
        }


        /// <summary>
        /// Same as V1, but a page break paragraph comes before each appended file. An empty array
        /// throws at docxFiles[0].
        /// </summary>
        public static void MergeDocsEmbeddedV2(string[] docxFiles, string outputPath)
        {
            // Copy the first file to output as base
            File.Copy(docxFiles[0], outputPath, true);

            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var mainPart = doc.MainDocumentPart;
                var body = mainPart.Document.Body;

                // Append remaining files as altChunks with page break
                foreach (var f in docxFiles.Skip(1))
                {
                    var altPart = mainPart.AddAlternativeFormatImportPart(
                        AlternativeFormatImportPartType.WordprocessingML);

                    using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read))
                        altPart.FeedData(fs);

                    // Add a page break before the altChunk
                    body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));

                    string relId = mainPart.GetIdOfPart(altPart);
                    body.Append(new AltChunk { Id = relId });
                }

                mainPart.Document.Save();
            }
        }

        /// <summary>
        /// Returns without creating output when the list is null or empty. Each later file is
        /// copied to a temp file, its "Plot N#" text is renumbered, and then it is embedded after a
        /// page break.
        /// </summary>
        public static void MergeDocsEmbeddedV3(string[] docxFiles, string outputPath)
        {
            if (docxFiles == null || docxFiles.Length == 0)
                return;

            // 1) Open the first file as the base
            File.Copy(docxFiles[0], outputPath, true);
            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var body = doc.MainDocumentPart.Document.Body;

                // 2) Loop through the rest
                for (int i = 1; i < docxFiles.Length; i++)
                {
                    // The first file keeps its own marker, so appended files are numbered from 2:
                    // i = 1 gives Plot:2#.
                    int currentPlot = i + 1; // Plot2, Plot3, ...

                    // 2a) Copy the current file to a temp location
                    string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
                    try
                    {
                        File.Copy(docxFiles[i], tempFile, true);

                        // 2b) Modify the temp file so that "Plot X#" is replaced
                        using (var sourceDoc = WordprocessingDocument.Open(tempFile, true))
                        {
                            var sourceMainPart = sourceDoc.MainDocumentPart;
                            // Get the raw XML
                            string docXml = sourceMainPart.Document.OuterXml;

                            // "Plot" + one or more spaces + digits + '#', case-insensitive
                            string pattern = @"Plot\s+\d+#"; 

                            // The replacement runs over the whole serialized document XML, so it
                            // also rewrites matching text inside attributes or field codes, not
                            // only visible text. It fires only on "Plot", whitespace, digits and
                            // "#", so a marker that already has a colon is left as it was.
                            docXml = System.Text.RegularExpressions.Regex.Replace(
                                docXml,
                                pattern,
                                $"Plot:{currentPlot}#",
                                System.Text.RegularExpressions.RegexOptions.IgnoreCase
                            );


                            // Write updated XML back into the temp doc
                            using (var writer = new StreamWriter(sourceMainPart.GetStream(
                                FileMode.Create, FileAccess.Write)))
                            {
                                writer.Write(docXml);
                            }
                            // "Using" block will save & close automatically
                        }

                        // 2c) Now embed this temp file as alt chunk
                        MainDocumentPart mainPart = doc.MainDocumentPart;
                        AlternativeFormatImportPart altPart =
                            mainPart.AddAlternativeFormatImportPart(
                                AlternativeFormatImportPartType.WordprocessingML);

                        using (var fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
                            altPart.FeedData(fs);

                        // Add a page break before each appended file
                        body.Append(new Paragraph(new Run(new Break()
                        {
                            Type = BreakValues.Page
                        })));

                        string relId = mainPart.GetIdOfPart(altPart);
                        body.Append(new AltChunk { Id = relId });
                    }
                    finally
                    {
                        // Clean up the temp file
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                }

                // Save the main document
                doc.MainDocumentPart.Document.Save();
            }
        }



        public static void MergeDocsEmbeddedV7(List<string> docxFiles, string outputPath)
        {
            if (docxFiles == null || docxFiles.Count == 0)
                return;

            // 1) Copy the first file as the base
            File.Copy(docxFiles[0], outputPath, true);

            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var body = doc.MainDocumentPart.Document.Body;

                // For each additional file from the array
                for (int i = 1; i < docxFiles.Count; i++)
                {
                    // 2) Copy the next .docx to a temp location
                    string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
                    try
                    {
                        File.Copy(docxFiles[i], tempFile, true);

                        // 3) Embed the entire file as an alt chunk
                        var mainPart = doc.MainDocumentPart;
                        var altPart = mainPart.AddAlternativeFormatImportPart(
                            AlternativeFormatImportPartType.WordprocessingML);

                        using (var fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
                        {
                            altPart.FeedData(fs);
                        }

                        string relId = mainPart.GetIdOfPart(altPart);
                        var altChunk = new AltChunk { Id = relId };

                        // 4) Add a page break, then the alt chunk
                        body.Append(new Paragraph(new Run(new Break
                        {
                            Type = BreakValues.Page
                        })));

                        // An altChunk is block-level, so it goes straight under the body.
                        body.Append(altChunk);
                    }
                    finally
                    {
                        // Make sure to delete the temp file
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                }

                // 5) Save the main document
                doc.MainDocumentPart.Document.Save();
            }
        }





        public static void MergeDocsEmbeddedV9(List<string> docxFiles, string outputPath)
        {
            if (docxFiles == null || docxFiles.Count == 0)
                return;

            // Create the regex once, reuse for each file
            var plotRegex = new System.Text.RegularExpressions.Regex(
                @"Plot\s*[:*]?\s*\d+#",  // "Plot" + optional spaces + optional ':' or '*' + spaces + digits + '#'
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            // Copy the first .docx as the base
            File.Copy(docxFiles[0], outputPath, true);

            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var body = doc.MainDocumentPart.Document.Body;

                // ---- 1) Force "Plot:1#" in the FIRST file in the base doc ----
                ForcePlot(body, 1, plotRegex);

                // ---- 2) Embed each subsequent file as an alt chunk, forcing Plot:2#, Plot:3#, etc. ----
                for (int i = 1; i < docxFiles.Count; i++)
                {
                    // The base document is Plot:1#, so index i gets i + 1, for example the third
                    // file (i = 2) becomes Plot:3#.
                    int plotIndex = i + 1;
                    string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");

                    try
                    {
                        // Copy the next file to temp
                        File.Copy(docxFiles[i], tempFile, true);

                        // Open the temp file & forcibly rename the "Plot X#"
                        ForcePlotInFile(tempFile, plotIndex, plotRegex);

                        // Append a page break
                        body.Append(new Paragraph(new Run(new Break { Type = BreakValues.Page })));

                        // Embed the temp doc as an alt chunk
                        var mainPart = doc.MainDocumentPart;
                        var altPart = mainPart.AddAlternativeFormatImportPart(
                            AlternativeFormatImportPartType.WordprocessingML);

                        using (var fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
                            altPart.FeedData(fs);

                        // Append the altChunk
                        var relId = mainPart.GetIdOfPart(altPart);
                        var altChunk = new AltChunk { Id = relId };

                        // An altChunk is block-level, so it goes straight under the body.
                        body.Append(altChunk);
                    }
                    finally
                    {
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                }

                // Save the main doc at the end
                doc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// Forcibly scans a doc's <w:t> elements for text containing "Plot X#" 
        /// (with optional spaces/colon/star). Replaces with "Plot:PlotIndex#". 
        /// If none found, prepends a new Paragraph with that text.
        /// </summary>
        private static void ForcePlot(Body body, int plotIndex, System.Text.RegularExpressions.Regex plotRegex)
        {
            // Gather all Text elements in the doc
            var allTexts = body.Descendants<Text>();
            bool foundMatch = false;

            foreach (var t in allTexts)
            {
                // The pattern is tested per Text element, so a marker that Word split across
                // several runs never matches here and a second marker paragraph is prepended
                // instead.
                if (plotRegex.IsMatch(t.Text))
                {
                    // We found a match, so rename it to e.g. "Plot:1#"
                    t.Text = plotRegex.Replace(t.Text, $"Plot:{plotIndex}#", 1);
                    foundMatch = true;
                    break; // Only fix the first match
                }
            }

            // With no match the marker becomes the new first body element, above all existing
            // content.
            if (!foundMatch)
            {
                // If no match found, just prepend a new Paragraph with "Plot:X#"
                var newPara = new Paragraph(
                    new Run(new Text($"Plot:{plotIndex}#"))
                );
                body.PrependChild(newPara);
            }
        }

        /// <summary>
        /// Opens a file, loads its MainDocumentPart, and forcibly renames 
        /// any "Plot X#" to "Plot:PlotIndex#" in that doc.
        /// </summary>
        private static void ForcePlotInFile(string path, int plotIndex, System.Text.RegularExpressions.Regex plotRegex)
        {
            using (var tempDoc = WordprocessingDocument.Open(path, true))
            {
                var docBody = tempDoc.MainDocumentPart?.Document?.Body;
                // A package without a main body is left unchanged and is still embedded as it is.
                if (docBody == null) return;

                ForcePlot(docBody, plotIndex, plotRegex);
                // The 'using' block will save on disposal
            }
        }







        public static void MergeDocsEmbeddedV10(List<string> docxFiles, string outputPath)
        {
            if (docxFiles == null || docxFiles.Count == 0)
                return;

            // Regex that matches "Plot X#" with optional spaces and an optional colon or asterisk
            var plotRegex = new System.Text.RegularExpressions.Regex(
                @"Plot\s*[:*]?\s*\d+#",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            // 1) Copy the first .docx to serve as our base doc
            File.Copy(docxFiles[0], outputPath, true);

            using (var doc = WordprocessingDocument.Open(outputPath, true))
            {
                var body = doc.MainDocumentPart.Document.Body;

                // 2) Force "Plot 1#" (or update) in the first doc
                ForcePlot(body, 1, plotRegex, bold: true);

                // 3) For each subsequent doc, embed as alt chunk, forcing "Plot 2#", "Plot 3#", etc.
                for (int i = 1; i < docxFiles.Count; i++)
                {
                    // The base document is Plot:1#, so index i gets i + 1, for example the third
                    // file (i = 2) becomes Plot:3#.
                    int plotIndex = i + 1;
                    string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");

                    try
                    {
                        // Copy the next file to the temp doc
                        File.Copy(docxFiles[i], tempFile, true);

                        // Forcibly rename "Plot X#" in the temp doc before embedding
                        ForcePlotInFile(tempFile, plotIndex, plotRegex, bold: true);

                        // Add a page break before embedding
                        body.Append(new Paragraph(new Run(new Break { Type = BreakValues.Page })));

                        // Embed the temp doc as an alt chunk
                        var mainPart = doc.MainDocumentPart;
                        var altPart = mainPart.AddAlternativeFormatImportPart(
                            AlternativeFormatImportPartType.WordprocessingML);

                        using (var fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read))
                            altPart.FeedData(fs);

                        // Append the altChunk
                        var relId = mainPart.GetIdOfPart(altPart);
                        var altChunk = new AltChunk { Id = relId };

                        // An altChunk is block-level, so it goes straight under the body.
                        body.Append(altChunk);
                    }
                    finally
                    {
                        // Clean up the temp file
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                }

                // Save the main doc at the end
                doc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// 1) Replaces any existing "Plot X#" in the doc with "Plot:plotIndex#"
        ///    If none found, prepend a new Paragraph with that text, optionally bold.
        /// </summary>
        private static void ForcePlot(Body body, int plotIndex,
            System.Text.RegularExpressions.Regex plotRegex, bool bold)
        {
            var allTexts = body.Descendants<Text>();
            bool foundMatch = false;

            foreach (var t in allTexts)
            {
                // The pattern is tested per Text element, so a marker split across several runs
                // does not match and a new marker paragraph is prepended instead.
                if (plotRegex.IsMatch(t.Text))
                {
                    // If we find a partial match, rename it
                    var run = (Run)t.Parent;
                    
                    // Only the first regex match inside this one Text is replaced (count 1), and
                    // the loop stops after it, so later markers in the document keep their old
                    // numbers.
                    t.Text = plotRegex.Replace(t.Text, $"Plot:{plotIndex}#", 1);
                    if (bold) EnsureBold(run);

                    foundMatch = true;
                    break;
                }
            }

            if (!foundMatch)
            {
                // If no match, prepend a new paragraph that has "Plot:X#"
                // We'll create a Run, optionally wrap in RunProperties
                var newPara = CreatePlotParagraph(plotIndex, bold);
                body.PrependChild(newPara);
            }
        }

        /// <summary>
        /// 2) Opens the temp docx, does the same partial-match + fallback 
        ///    forcing "Plot:plotIndex#" (with optional bold).
        /// </summary>
        private static void ForcePlotInFile(string path, int plotIndex,
            System.Text.RegularExpressions.Regex plotRegex, bool bold)
        {
            using (var doc = WordprocessingDocument.Open(path, true))
            {
                var mainPart = doc.MainDocumentPart;
                var docBody = mainPart?.Document?.Body;
                // A package without a main body is left unchanged and is still embedded as it is.
                if (docBody == null) return;

                ForcePlot(docBody, plotIndex, plotRegex, bold);
                // When this 'using' block ends, changes are saved automatically
            }
        }

        /// <summary>
        /// Helper to create a new Paragraph with text like "Plot:2#" and optional bold.
        /// </summary>
        private static Paragraph CreatePlotParagraph(int plotIndex, bool bold)
        {
            var run = new Run(new Text($"Plot:{plotIndex}#"));

            // If we want bold, wrap in run properties
            if (bold)
            {
                EnsureBold(run);
            }

            // Tie it to a Paragraph
            return new Paragraph(run);
        }

        /// <summary>
        /// Existing RunProperties and an existing Bold element are kept; only missing ones are
        /// created, so calling this twice adds nothing.
        /// </summary>
        private static void EnsureBold(Run run)
        {
            if (run.RunProperties == null)
                run.RunProperties = new RunProperties();  // Create a new RunProperties in memory

            // A Bold element that already exists is kept as it is, even if it turns bold off.
            if (run.RunProperties.Bold == null)
                run.RunProperties.Bold = new Bold();      // Create a Bold element in memory

            // No .Append() — just set the property on the object model
        }




    }
}
