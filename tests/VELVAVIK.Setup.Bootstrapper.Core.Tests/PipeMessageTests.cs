/*
 * Checks which types the NamedPipeClient serializer accepts for object messages by serializing
 * into memory and reading back, without a pipe in between. Protocol types must come back with
 * their values. These include completion args carrying an exception with an inner exception and
 * Data entries, files-in-use lists, simple bundles with nested features, and a plain int list. A
 * serializable type outside the protocol must be refused with a SerializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using VELVAVIK.Setup.Bootstrapper.Core.Modules;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.Tests
{
    public class PipeMessageTests
    {
        [Serializable]
        public class ForeignMessage
        {
            public string Text = "hello";
        }

        /// <summary>
        /// Subclassed to reach the inherited _serializer; the pipe name is only passed on to the
        /// base constructor.
        /// </summary>
        private class Pipe : NamedPipeClient
        {
            public Pipe() : base("VelvavikTestPipe") { }

            // Gleicher Weg wie Write(object) und ReadMessage für MessageType.Object
            public object RoundTrip(object obj)
            {
                using (var ms = new MemoryStream())
                {
                    _serializer.Serialize(ms, obj);
                    // Rewound so Deserialize starts at the beginning of what was just written.
                    ms.Seek(0, SeekOrigin.Begin);
                    return _serializer.Deserialize(ms);
                }
            }
        }

        [Fact]
        public void ObjectMessages_ProtocolTypesAreReadBack()
        {
            var pipe = new Pipe();

            var inner = new InvalidOperationException("inner");
            inner.Data["PackageId"] = "SQL";
            var completed = (InstallCompletedEventArgs)pipe.RoundTrip(
                new InstallCompletedEventArgs(InstallResult.Failed, new RequestStateCannotBeAbsentException("outer", inner), true, 1603));
            Assert.Equal(InstallResult.Failed, completed.Result);
            Assert.Equal("outer", completed.Exception.Message);
            Assert.Equal("inner", completed.Exception.InnerException.Message);
            // The Data entries of the inner exception must survive the round trip, not only the
            // chain of messages.
            Assert.Equal("SQL", completed.Exception.InnerException.Data["PackageId"]);
            Assert.Equal(1603, completed.StatusCode);

            var filesInUse = (FilesInUseEventArgs)pipe.RoundTrip(
                new FilesInUseEventArgs("SQL", new List<BlockingProcess> { new BlockingProcess(42, "sqlservr") }));
            Assert.Equal("sqlservr", Assert.Single(filesInUse.Processes).ProcessName);

            var bundle = (SimpleBundle)pipe.RoundTrip(new SimpleBundle(new List<SimplePackage>
            {
                new SimpleMsiPackage("Msi", VELVAVIKInstallState.Present,
                    new List<SimpleFeature> { new SimpleFeature("F1", VELVAVIKInstallState.Absent, new List<SimpleFeature>()) }),
            }));
            // GetItems lists the package before its feature, so this order shows the nested tree
            // was rebuilt.
            Assert.Equal(new[] { "Msi", "F1" }, bundle.GetItems().Select(i => i.Id).ToArray());

            Assert.Equal(new[] { 1, 2 }, pipe.RoundTrip(new List<int> { 1, 2 }));
        }

        [Fact]
        public void ObjectMessages_TypeOutsideTheProtocolIsRejected()
        {
            var pipe = new Pipe();

            // ForeignMessage is marked Serializable, so the refusal comes from the serializer's
            // type rules and not from a missing attribute.
            Assert.Throws<SerializationException>(() => pipe.RoundTrip(new ForeignMessage()));
        }
    }
}
