/*
 * Checks how ArgumentsParser fills an options class from command-line switches. '/Name' and
 * '/name=1' set a bool without regard to case, '=0' clears it, and a missing slash, an unknown
 * name or another value leaves the default untouched.
 */
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.Tests
{
    public class ArgumentsParserTests
    {
        public class Args
        {
            public bool Quiet { get; set; }
            /// <summary>
            /// Defaults to true, so the rows can show one switch clearing it while every other
            /// argument leaves it set.
            /// </summary>
            public bool Restart { get; set; } = true;
            public string Log { get; set; }
        }

        [Theory]
        [InlineData("/Quiet", true, true)]
        [InlineData("/quiet=1", true, true)]
        [InlineData("/Restart=0", false, false)]
        [InlineData("/Unknown", false, true)]
        [InlineData("Quiet", false, true)]
        [InlineData("/Quiet=yes", false, true)]
        [InlineData("/", false, true)]
        public void Parse_SetsBooleanSwitchesAndIgnoresOthers(string argument, bool quiet, bool restart)
        {
            Args args = ArgumentsParser.Parse<Args>(new[] { argument });

            Assert.Equal(quiet, args.Quiet);
            Assert.Equal(restart, args.Restart);
        }

        [Fact]
        public void Parse_StringSwitch_TakesEverythingAfterTheFirstEqualsSign()
        {
            // Only the first '=' splits name from value, so the path keeps its own '=' and the
            // later switch is still read.
            Args args = ArgumentsParser.Parse<Args>(new[] { "/Log=C:\\Logs\\a=b.txt", "/Quiet" });

            Assert.Equal("C:\\Logs\\a=b.txt", args.Log);
            Assert.True(args.Quiet);
        }
    }
}
