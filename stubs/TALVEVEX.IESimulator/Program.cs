// Stand-in for the IE simulator (TALVEVEX.IESimulator.exe), a separate program that the exam
// client ships and that is not part of this repo. It reads CandidatePath and HtmBasePath from the
// appSettings of its config, which the exam tool rewrites, and lists the pages under HtmBasePath.
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace TALVEVEX.IESimulator
{
    internal class Program
    {
        private static void Main()
        {
            var candidatePath = ConfigurationManager.AppSettings["CandidatePath"];
            var htmBasePath = ConfigurationManager.AppSettings["HtmBasePath"];
            Console.WriteLine("考生文件夹：" + candidatePath);
            Console.WriteLine("网页文件夹：" + htmBasePath);
            if (!Directory.Exists(htmBasePath))
            {
                return;
            }

            foreach (var page in Directory.GetFiles(htmBasePath, "*", SearchOption.AllDirectories)
                .Where(f => new[] { ".htm", ".html" }.Contains(Path.GetExtension(f).ToLowerInvariant())))
            {
                Console.WriteLine(page);
            }
        }
    }
}
