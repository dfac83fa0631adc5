/*
 * Merges Word files from the command line by picking one MergeDocx variant from the first
 * argument. The second argument is the output path, and every later argument is an input file. It
 * exits with 1 after printing usage, or with 0 once a merge has run.
 */
using System;
using System.IO;
using System.Linq;

namespace TestSpireDoc
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The switch is the one list of variants; any other name gets the usage line.
            Action<string[], string> merge = (args.Length < 3 ? "" : args[0]) switch
            {
                "V1" => MergeDocx.MergeDocsEmbeddedV1,
                "V2" => MergeDocx.MergeDocsEmbeddedV2,
                "V3" => MergeDocx.MergeDocsEmbeddedV3,
                "V7" => (inputs, output) => MergeDocx.MergeDocsEmbeddedV7(inputs.ToList(), output),
                "V9" => (inputs, output) => MergeDocx.MergeDocsEmbeddedV9(inputs.ToList(), output),
                "V10" => (inputs, output) => MergeDocx.MergeDocsEmbeddedV10(inputs.ToList(), output),
                _ => null,
            };
            // The lambda is null when there are fewer than three arguments or the name is unknown,
            // so "V4 out.docx a.docx" prints usage and exits with 1.
            if (merge == null)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <V1|V2|V3|V7|V9|V10> <output.docx> <input.docx>...");
                return 1;
            }

            var output = args[1];
            merge(args.Skip(2).ToArray(), output);
            // The exit code is 0 even if the merge produced no file; only this message tells the
            // two outcomes apart.
            Console.WriteLine(File.Exists(output) ? $"Wrote {output}" : "No output was written.");
            return 0;
        }
    }
}
