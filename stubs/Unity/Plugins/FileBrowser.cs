// Stand-in for Standalone File Browser (SFB): the file panel is asked on the console (or by a test's Chooser)
// instead of a native dialog. Not the vendor's code.
using System;
using System.IO;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Picks files: (title, allowed extensions) -> chosen paths, none when cancelled. By default it asks on
        /// the console: it writes the title and extensions and reads one line, a path (empty = cancel). Tests replace it.
        /// NativeCamera and NativeGallery ask it too.</summary>
        public static Func<string, string[], string[]> Chooser = (title, extensions) =>
        {
            Console.Out.WriteLine($"[file panel] {title} ({(extensions.Length == 0 ? "any file" : string.Join(", ", extensions.Select(e => "." + e)))}): type a path, or an empty line to cancel");
            var line = Console.In.ReadLine()?.Trim().Trim('"');
            return string.IsNullOrEmpty(line) ? new string[0] : new[] { line };
        };

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
            OpenFilePanel(title, directory, string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter("", extension) }, multiselect);

        /// <summary>The chosen files as absolute paths (relative ones are taken from directory, else the working folder).</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var allowed = (extensions ?? new ExtensionFilter[0]).SelectMany(f => f.Extensions ?? new string[0]).Where(e => e != "*").ToArray();
            var chosen = (Chooser?.Invoke(title, allowed) ?? new string[0]).Where(p => !string.IsNullOrWhiteSpace(p))
                .Select(p => Path.GetFullPath(p, string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : Path.GetFullPath(directory))).ToArray();
            return multiselect ? chosen : chosen.Take(1).ToArray();
        }
    }
}
