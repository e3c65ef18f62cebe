/*
 * Runs shell commands through BatchExt.Execute and checks the text returned, including a
 * 300000-character output, a call whose last argument is false, and a program that does not exist.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class BatchTests
    {
        [Fact]
        public void AProcessGivesItsOutputBeforeItsErrors()
        {
            // With both streams written only standard output comes back; standard error is
            // returned when there is no output.
            Assert.Equal("out\n", BatchExt.Execute("/bin/sh", "-c \"echo out; echo err >&2\"", true, false, true));
            Assert.Equal("err\n", BatchExt.Execute("/bin/sh", "-c \"echo err >&2\"", true, false, true));
        }

        [Fact(Timeout = 30000)]
        public async Task LargeOutputNoRedirectAndMissingPrograms()
        {
            string large = await Task.Run(() => BatchExt.Execute("/bin/sh", "-c \"head -c 300000 /dev/zero | tr '\\\\0' x\"", true, false, true));
            Assert.Equal(300000, large.Length);
            Assert.Equal(string.Empty, BatchExt.Execute("/bin/sh", "-c true", true, false, false));
            Assert.Throws<Win32Exception>(() => BatchExt.Execute("/no/such/program", string.Empty, true, false, true));
        }
    }
}
