/*
 * Tests SetupVersion and ChangesetVersion. Values are compared first by version number and then by
 * changeset number, and are equal by value through == and !=. Malformed text is rejected, and
 * ToString leaves out a changeset of zero.
 */
using System;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.Tests
{
    public class VersionTests
    {
        [Fact]
        public void SetupVersion_CompareTo_OrdersByVersionNumber()
        {
            // A text comparison would put "1.10.0" below "1.9.0"; the numeric comparison of 10
            // against 9 puts it above.
            Assert.True(new SetupVersion("1.10.0").CompareTo(new SetupVersion("1.9.0")) > 0);
        }

        /// <summary>
        /// cs5 against cs12 gives -1 because changesets compare as numbers. "1.3 cs1" beats "1.2
        /// cs99" because the version is compared first. A text without a changeset compares below
        /// cs7 of the same version.
        /// </summary>
        [Theory]
        [InlineData("1.2 cs5", "1.2 cs12", -1)]
        [InlineData("1.3 cs1", "1.2 cs99", 1)]
        [InlineData("1.2 cs7", "1.2", 1)]
        public void ChangesetVersion_CompareTo_OrdersByVersionThenChangeset(string left, string right, int expectedSign)
        {
            // Math.Sign is used because CompareTo may return any magnitude.
            Assert.Equal(expectedSign, Math.Sign(new ChangesetVersion(left).CompareTo(new ChangesetVersion(right))));
        }

        [Fact]
        public void SetupVersion_EqualityOperator_ComparesValues()
        {
            Assert.True(new SetupVersion("1.2.0") == new SetupVersion(new Version(1, 2, 0)));
            Assert.True(new SetupVersion("1.2.0") != new SetupVersion("1.2.1"));
            // Comparing with null yields false rather than throwing.
            Assert.False(new SetupVersion("1.2.0") == null);
            Assert.True(new ChangesetVersion("1.2 cs3") != new ChangesetVersion("1.2 cs4"));
        }

        /// <summary>
        /// "1.2 cs" has no number after cs, and "abc" has no version. ThrowsAny also accepts
        /// subclasses of ArgumentException.
        /// </summary>
        [Theory]
        [InlineData("1.2 cs")]
        [InlineData("abc")]
        public void ChangesetVersion_MalformedText_Throws(string text)
        {
            Assert.ThrowsAny<ArgumentException>(() => new ChangesetVersion(text));
        }

        [Fact]
        public void ChangesetVersion_ToString_OmitsChangesetZero()
        {
            Assert.Equal("1.2.3 cs45", new ChangesetVersion("1.2.3 cs45").ToString());
            // The version keeps the number of parts it was written with, so "1.2" does not become
            // "1.2.0".
            Assert.Equal("1.2", new ChangesetVersion("1.2 cs0").ToString());
        }
    }
}
