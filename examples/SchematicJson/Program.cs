// Example of DranoTro's schematic reader: reads the design file named on the command line with
// DsnGlobal.StreamProperties and prints the project (pages with their parts, libraries) as JSON.
using System;
using System.IO;
using DranoTro;
using DranoTro.Model;
using Newtonsoft.Json;

namespace SchematicJson
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono SchematicJson.exe <design file>");
                return 2;
            }
            // The reader writes its progress to the console; only the JSON is printed here.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            SchProject project = DsnGlobal.StreamProperties(args[0]);
            Console.SetOut(output);
            Console.WriteLine(JsonConvert.SerializeObject(project, Formatting.Indented));
            return 0;
        }
    }
}
