/*
 * Gives each test its own temporary copy of the sample site, along with helpers that feed and read
 * it. The constructor finds stubs/site by walking up from the test binaries. It copies site.xml,
 * and items.xml unless asked not to, creates empty entrance and parking stream files, and points
 * MIP_SITE at the copy. Dispose clears MIP_SITE and deletes the folder. Test parallelization is
 * turned off for the assembly because MIP_SITE is process-wide and every site relies on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IVA_MAD.Tests
{
    /// <summary>
    /// A temporary copy of the sample site (stubs/site) that MIP_SITE points at while a test runs.
    /// </summary>
    public class TestSite : IDisposable
    {
        public const string Entrance = "5a1e0000-0000-4000-8000-000000000011";
        public const string Parking = "5a1e0000-0000-4000-8000-000000000012";
        public const string Lobby = "5a1e0000-0000-4000-8000-000000000013";

        /// <summary>
        /// A new GUID in the name keeps each instance's folder distinct.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "iva_site_" + Guid.NewGuid().ToString("N"));

        public TestSite(bool withSampleItem = true)
        {
            string sample = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up through parent folders. Trimming a trailing '/' makes GetDirectoryName
            // return the parent instead of the same folder. If no ancestor has stubs/site,
            // GetDirectoryName eventually returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(sample, "stubs", "site")))
                sample = Path.GetDirectoryName(sample.TrimEnd('/'));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(sample, "stubs", "site", "site.xml"), Path.Combine(Folder, "site.xml"));
            if (withSampleItem)
                File.Copy(Path.Combine(sample, "stubs", "site", "items.xml"), Path.Combine(Folder, "items.xml"));
            File.WriteAllText(Path.Combine(Folder, "entrance.stream"), "");
            File.WriteAllText(Path.Combine(Folder, "parking.stream"), "");
            Environment.SetEnvironmentVariable("MIP_SITE", Folder);
        }

        /// <summary>
        /// Appends one metadata line holding the packet's records to the camera's stream file.
        /// </summary>
        public void Send(string stream, params string[] records)
        {
            // Records are joined by newlines, UTF-8 encoded and base64 encoded, so
            // Send("entrance", "a", "b") appends one line carrying the encoding of "a\nb".
            string packet = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\n", records)));
            File.AppendAllText(Path.Combine(Folder, stream + ".stream"), "<MetadataStream><OriginalData>" + packet + "</OriginalData></MetadataStream>\n");
        }

        public string[] Events()
        {
            string log = Path.Combine(Folder, "events.log");
            // A missing log counts as no events and gives an empty array.
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        public string[] Headers(string message)
        {
            // Matches lines containing Message="…" for the given text.
            return Events().Where(line => line.Contains("Message=\"" + message + "\"")).ToArray();
        }

        /// <summary>
        /// Pumps the UI messages until the condition holds or the seconds have passed.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 5)
        {
            // The condition is checked before the deadline, so a condition that is already true
            // returns at once. False comes only after the deadline has passed, with a check every
            // 50 ms or so.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants. Single throws when the name is absent or used more than
            // once.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MIP_SITE", null);
            try
            {
                // IO errors while deleting are ignored, for example a file still held open, so
                // cleanup never fails a test.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
