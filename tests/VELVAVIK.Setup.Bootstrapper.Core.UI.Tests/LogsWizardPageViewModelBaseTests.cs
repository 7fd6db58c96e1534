/*
 * Tests LogsWizardPageViewModelBase through a subclass that supplies a fixed user number and log
 * paths and records which logs the base class asks for. The first test calls the private
 * CreateHtmlBody by reflection and checks that the mail template is filled with the user number
 * and the result messages. The second test runs ShowSetupLogsCommand with log files that do not
 * exist and checks that it does not throw and still asks for every log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using VELVAVIK.Framework.Result;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI.Tests
{
    public class LogsWizardPageViewModelBaseTests
    {
        /// <summary>
        /// Throws away every entry, so logging has no effect on the tests.
        /// </summary>
        private class Logger : ILogger
        {
            public void WriteEntry(LogEntryType entryType, string message)
            {
            }

            public void WriteEntry(LogEntryType entryType, Exception ex)
            {
            }
        }

        private class LogsPage : LogsWizardPageViewModelBase
        {
            private readonly int? _userNumber;
            private readonly string[] _logs;

            public LogsPage(int? userNumber, params string[] logs)
                : base(new Logger())
            {
                _userNumber = userNumber;
                _logs = logs;
            }

            /// <summary>
            /// GetLogs is an iterator, so a path is added only when the base class's enumeration
            /// reaches it. The list therefore shows how far the command got.
            /// </summary>
            public List<string> RequestedLogs { get; } = new List<string>();

            public override ObservableCollection<SetupResultMessage> ResultMessages { get; protected set; }

            /// <summary>
            /// Each path is recorded just before it is handed out.
            /// </summary>
            protected override IEnumerable<string> GetLogs()
            {
                foreach (var log in _logs)
                {
                    RequestedLogs.Add(log);
                    yield return log;
                }
            }

            protected override int? GetUserNumber()
            {
                return _userNumber;
            }

            public override bool Quit()
            {
                return true;
            }
        }

        /// <summary>
        /// The body the e-mail command sends (the command itself also zips the logs and opens the mail program).
        /// </summary>
        private static string CreateHtmlBody(LogsWizardPageViewModelBase page)
        {
            // CreateHtmlBody is a private instance method that takes no arguments, so Invoke gets
            // null for its parameters.
            var method = typeof(LogsWizardPageViewModelBase).GetMethod("CreateHtmlBody", BindingFlags.Instance | BindingFlags.NonPublic);
            return (string)method.Invoke(page, null);
        }

        /// <summary>
        /// With a number, the template shows it in bold. With null, it shows a prompt on a yellow
        /// background asking the user for their number.
        /// </summary>
        [Theory]
        [InlineData(4711, "<p><b>Anwendernummer:</b> 4711</p>")]
        [InlineData(null, "<span style=\"background-color: #FFFF00\">Geben Sie hier bitte Ihre Anwendernummer ein: </span>")]
        public void CreateHtmlBody_FillsTemplateWithUserNumberAndResultMessages(int? userNumber, string expectedUserNumberText)
        {
            var page = new LogsPage(userNumber);
            page.ResultMessages.Add(new SetupResultMessage(ResultType.Error, "Datei fehlt"));
            page.ResultMessages.Add(new SetupResultMessage(ResultType.Warning, "Zeile 1\nZeile 2"));

            var html = CreateHtmlBody(page);

            Assert.StartsWith("<html>", html);
            Assert.Contains(expectedUserNumberText, html);
            // Each message is written as "Type: text", and the messages are joined with
            // Environment.NewLine. Every "\n" is then turned into "<br />", both inside "Zeile
            // 1\nZeile 2" and in the separator. With "\r\n", the separator becomes "\r<br />".
            Assert.Contains("Error: Datei fehlt" + Environment.NewLine.Replace("\n", "<br />") + "Warning: Zeile 1<br />Zeile 2", html);
            // No template placeholder may be left in the output.
            Assert.DoesNotContain("{userNumberText}", html);
            Assert.DoesNotContain("{errorMessage}", html);
        }

        [Fact]
        public void ShowSetupLogsCommand_LogThatCannotBeOpened_DoesNotStopTheOthers()
        {
            // Random names in the temp folder; neither file is ever created, so neither can be
            // opened.
            var missingLog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            var otherLog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            var page = new LogsPage(null, missingLog, otherLog);

            var exception = Record.Exception(() => page.ShowSetupLogsCommand.Execute(null));

            Assert.Null(exception);
            // Both paths are requested, in order, so the failure on the first did not end the
            // loop.
            Assert.Equal(new[] { missingLog, otherLog }, page.RequestedLogs);
        }
    }
}
