using System;
using System.IO;
using System.Linq;

namespace TestSpireDoc
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var variant = args.Length > 0 ? args[0] : "";
            if (args.Length < 3 || !new[] { "V1", "V2", "V3", "V7", "V9", "V10" }.Contains(variant))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <V1|V2|V3|V7|V9|V10> <output.docx> <input.docx>...");
                return 1;
            }

            var output = args[1];
            var inputs = args.Skip(2).ToArray();
            switch (variant)
            {
                case "V1": MergeDocx.MergeDocsEmbeddedV1(inputs, output); break;
                case "V2": MergeDocx.MergeDocsEmbeddedV2(inputs, output); break;
                case "V3": MergeDocx.MergeDocsEmbeddedV3(inputs, output); break;
                case "V7": MergeDocx.MergeDocsEmbeddedV7(inputs.ToList(), output); break;
                case "V9": MergeDocx.MergeDocsEmbeddedV9(inputs.ToList(), output); break;
                case "V10": MergeDocx.MergeDocsEmbeddedV10(inputs.ToList(), output); break;
            }

            Console.WriteLine(File.Exists(output) ? $"Wrote {output}" : "No output was written.");
            return 0;
        }
    }
}
