/*
 * Tests FileExt's parent-path walk, directory copy and file-count trimming. xUnit builds a new
 * instance per test, so each gets its own temporary tree holding src/a.log and src/sub/b.txt,
 * removed in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class FileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));

        public FileTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "src", "sub"));
            File.WriteAllText(Path.Combine(_dir, "src", "a.log"), "a");
            File.WriteAllText(Path.Combine(_dir, "src", "sub", "b.txt"), "b");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void FoldersAreWalkedCopiedAndTrimmed()
        {
            // Climbing two levels from src/sub ends at the test's root folder.
            Assert.Equal(_dir, FileExt.GetParentPath(Path.Combine(_dir, "src", "sub"), 2));

            string copy = Path.Combine(_dir, "copy");
            FileExt.DirectoryCopy(Path.Combine(_dir, "src"), copy, true);
            Assert.Equal("b", File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));

            string logs = Path.Combine(_dir, "logs");
            Directory.CreateDirectory(logs);
            foreach (string name in new[] { "1.log", "2.log", "3.log" })
            {
                File.WriteAllText(Path.Combine(logs, name), name);
                // The pause gives the three logs distinct times so the oldest can be told apart;
                // keeping 2 deletes 1.log, and keep.txt, outside the pattern, stays.
                Thread.Sleep(30);
            }
            File.WriteAllText(Path.Combine(logs, "keep.txt"), "x");
            FileExt.RestrictFileCount(logs, 2, "*.log");
            Assert.Equal(new[] { "2.log", "3.log", "keep.txt" }, Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void CopyRefusesAnExistingTargetAndTrimRefusesZero()
        {
            string copy = Path.Combine(_dir, "copy");
            // With false the sub folder is not copied.
            FileExt.DirectoryCopy(Path.Combine(_dir, "src"), copy, false);
            Assert.False(Directory.Exists(Path.Combine(copy, "sub")));
            // Copying onto an existing target throws unless the fourth argument is true, which
            // overwrites the changed a.log.
            Assert.Throws<Exception>(() => FileExt.DirectoryCopy(Path.Combine(_dir, "src"), copy, true));
            File.WriteAllText(Path.Combine(_dir, "src", "a.log"), "new");
            FileExt.DirectoryCopy(Path.Combine(_dir, "src"), copy, true, true);
            Assert.Equal("new", File.ReadAllText(Path.Combine(copy, "a.log")));

            // A missing source, a count of 0 and a null folder are refused, while climbing past
            // the root stops at "/".
            Assert.Throws<DirectoryNotFoundException>(() => FileExt.DirectoryCopy(Path.Combine(_dir, "none"), copy, true, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => FileExt.RestrictFileCount(_dir, 0));
            Assert.Throws<ArgumentNullException>(() => FileExt.RestrictFileCount(null, 1));
            Assert.Equal("/", FileExt.GetParentPath("/", 3));
        }
    }
}
