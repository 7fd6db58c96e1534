/*
 * Tests the INI file base class through a small subclass whose properties map to keys of the
 * "Server" section. Each test works in its own temporary folder, which Dispose deletes. The tests
 * read a file, change it, save it and read it back. They also check that saving a new file creates
 * missing folders and handles a bare file name, and that loading throws when a required key is
 * missing.
 */
using System;
using System.IO;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.Tests
{
    public class VELVAVIKIniFileTests : IDisposable
    {
        /// <summary>
        /// Each property reads and writes the key named after itself, in the section given by its
        /// Section attribute. Required marks Name as a key that must be present when the file is
        /// loaded, as the last test shows.
        /// </summary>
        private class ServerIni : VELVAVIKIniFile
        {
            public ServerIni(string filePath, bool exists = true) : base(filePath, exists) { }

            [Section("Server"), Required]
            public string Name { get => GetIniKeyValue(nameof(Name)); set => SetIniKeyValue(nameof(Name), value); }

            [Section("Server")]
            public string Port { get => GetIniKeyValue(nameof(Port)); set => SetIniKeyValue(nameof(Port), value); }

            /// <summary>
            /// Reads any section and key, so a test can check sections the subclass does not map.
            /// </summary>
            public string Get(string section, string key) => GetIniKeyValue(section, key);
        }

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// folder name.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CoreIniTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check lets Dispose succeed when a test failed before the folder was created.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        [Fact]
        public void ReadChangeSave_ReadBackKeepsChangesAndOtherSections()
        {
            Directory.CreateDirectory(_dir);
            string path = Path.Combine(_dir, "server.ini");
            // The section is written as "[server]" while the attribute says "Server", so reading
            // "alpha" shows that section names match regardless of case. The value "a=b ; c"
            // checks that only the first '=' splits a line and that ';' inside a value stays part
            // of it.
            File.WriteAllText(path, "[server]\r\nName=alpha\r\nPort=1433\r\n\r\n[Other]\r\nKey=a=b ; c\r\n");

            var ini = new ServerIni(path);
            Assert.Equal("alpha", ini.Name);
            ini.Name = "beta";
            // A null value is saved so that the key reads back as an empty string, as the
            // assertion below shows.
            ini.Port = null;
            ini.Save();

            var reread = new ServerIni(path);
            Assert.Equal("beta", reread.Name);
            Assert.Equal("", reread.Port);
            // The [Other] section, which the subclass does not map, must survive the save
            // unchanged.
            Assert.Equal("a=b ; c", reread.Get("Other", "Key"));
        }

        [Fact]
        public void NewFile_SaveCreatesDirectoryAndFile()
        {
            // Neither _dir nor its "sub" folder exists yet, so Save has to create both.
            string path = Path.Combine(_dir, "sub", "new.ini");

            // exists: false means the constructor does not try to read the missing file.
            var ini = new ServerIni(path, exists: false) { Name = "gamma" };
            ini.Save();

            Assert.Equal("gamma", new ServerIni(path).Name);
        }

        [Fact]
        public void NewFile_SaveWithBareFileNameWritesToCurrentDirectory()
        {
            Directory.CreateDirectory(_dir);
            // The current directory belongs to the whole process, so the finally block restores it
            // even when Save throws.
            string oldDirectory = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = _dir;

                var ini = new ServerIni("bare.ini", exists: false) { Name = "delta" };
                ini.Save();
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
            }

            // Reading through the full path proves that the bare name was resolved against the
            // current directory at save time.
            Assert.Equal("delta", new ServerIni(Path.Combine(_dir, "bare.ini")).Name);
        }

        [Fact]
        public void MissingRequiredKey_IsRejectedOnLoad()
        {
            Directory.CreateDirectory(_dir);
            string path = Path.Combine(_dir, "invalid.ini");
            // Port is present but the required Name is missing.
            File.WriteAllText(path, "[Server]\r\nPort=1433\r\n");

            var ex = Assert.Throws<Exception>(() => new ServerIni(path));
            // The message is checked by its German wording, so changing that text breaks this
            // test.
            Assert.Contains("nicht valide", ex.Message);
        }
    }
}
