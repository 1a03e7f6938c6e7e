using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using GarreNix;
using GarreNix.ChangeSetCreator;
using Xunit;

namespace Tests
{
    // GarreNix writes its working copies to the current directory, so each test runs in its own
    // temp folder as the current directory.
    public class Part016Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p016_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor changes the current directory.
        /// </summary>
        private readonly string _oldCwd = Environment.CurrentDirectory;

        public Part016Tests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            // The directory is restored before deleting, since Windows cannot delete a process's
            // current directory.
            Environment.CurrentDirectory = _oldCwd;
            Directory.Delete(_dir, true);
        }

        private string Write(string name, string xml)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, xml);
            return path;
        }

        private const string OldXml = "<root><a id=\"1\">one</a><b id=\"2\">two</b></root>";
        private const string NewXml = "<root><a id=\"1\">one</a><b id=\"2\">two</b><c id=\"3\">three</c></root>";

        // As the installer (002) and the UI (014) build it.
        private string CreateChangeSet(CreatorMode mode, string oldXml, string newXml, out ChangeSetProcessor processor)
        {
            string changeSet = Path.Combine(_dir, "Changeset.changeset");
            processor = new ChangeSetProcessor(mode, Write("old.xml", oldXml), Write("new.xml", newXml), changeSet);
            Assert.True(processor.CreateChangeSets());
            return changeSet;
        }

        private string Patch(string file, string changeSet)
        {
            string patched = Path.Combine(_dir, "PatchedFile.xml");
            // The patcher is disposed before the output is read.
            using (var patcher = new XmlPatcher(file, changeSet, patched, true))
            {
                Assert.True(patcher.Init());
                // On failure the message carries the patcher's result type and error.
                Assert.True(patcher.ApplyPatch(), patcher.ResultType + " " + patcher.MessageError);
            }
            return File.ReadAllText(patched);
        }

        [Fact]
        public void XmlDifferenceListsTheDifferences()
        {
            using (var difference = new XmlDifference(Write("old.xml", OldXml), Write("new.xml", NewXml)))
            {
                Assert.True(difference.Init());
                // AreEqual is false because the new file has an extra c element.
                Assert.False(difference.AreEqual(true));
                // The old file holds nothing the new file lacks.
                Assert.Empty(difference.Differences[XmlDifference.OldFileKey]);
                // The XPath identifies the added node by its id attribute.
                Assert.Contains(difference.Differences[XmlDifference.NewFileKey], n => n.XPath == "//root/c[@id='3']");
            }
        }

        [Fact]
        public void ChangeSetProcessorWritesTheChangeSet()
        {
            ChangeSetProcessor processor;
            string changeSet = CreateChangeSet(CreatorMode.Adaptive, OldXml, NewXml, out processor);
            Assert.Equal(ResultTypeChangeSetCreator.SuccessfullyCompleted, processor.ResultType);
            Assert.True(File.Exists(changeSet));
        }

        [Fact]
        public void ChangeSetIsReadBack()
        {
            ChangeSetProcessor processor;
            string changeSet = CreateChangeSet(CreatorMode.ByComparisonNode, OldXml, NewXml, out processor);
            NeededChanges changes;
            using (var fs = new FileStream(changeSet, FileMode.Open, FileAccess.Read, FileShare.Read))
                changes = (NeededChanges)new XmlSerializer(typeof(NeededChanges)).Deserialize(fs);
            // NewValue holds the added element's outer XML.
            Assert.Contains(changes.ListOfChangeLocalize, c => c.TypeOfOperation == OperationType.Add && c.NewValue == "<c id=\"3\">three</c>");
        }

        [Fact]
        public void XmlPatcherAppliesTheChangeSetToAThirdFile()
        {
            ChangeSetProcessor processor;
            string changeSet = CreateChangeSet(CreatorMode.Adaptive, OldXml, NewXml, out processor);
            // The third file has a d element absent from both inputs; it must survive while c is
            // added, so changes are applied by path, not by replacing the file.
            string patched = Patch(Write("third.xml", "<root><a id=\"1\">one</a><b id=\"2\">two</b><d id=\"4\">four</d></root>"), changeSet);
            Assert.Contains("<d id=\"4\">four</d>", patched);
            Assert.Contains("<c id=\"3\">three</c>", patched);
        }

        // A text-only change is not reproduced by the difference creator, so adaptive mode must
        // fall back to the comparison creator.
        [Fact]
        public void AdaptiveModeKeepsAChangeSetThatReproducesTheNewFile()
        {
            ChangeSetProcessor processor;
            string changeSet = CreateChangeSet(CreatorMode.Adaptive, "<root><a id=\"1\">one</a></root>", "<root><a id=\"1\">uno</a></root>", out processor);
            Assert.Contains("uno", Patch(Write("third.xml", "<root><a id=\"1\">one</a><d id=\"4\" /></root>"), changeSet));
        }

        // Repeated deletes by position on one XPath take the matches of the file in order.
        [Fact]
        public void XmlPatcherDeletesTheMatchesOfOnePathInOrder()
        {
            var changes = new NeededChanges();
            // Two deletes on the same path: the first removes <i>1</i>, the second <i>2</i>,
            // leaving <i>3</i>.
            changes.AddChangeSet(new ChangeSet { TypeOfOperation = OperationType.Delete, PathToValue = "//root/i" });
            changes.AddChangeSet(new ChangeSet { TypeOfOperation = OperationType.Delete, PathToValue = "//root/i" });
            string changeSet = Path.Combine(_dir, "Changeset.changeset");
            using (var writer = new StreamWriter(changeSet))
                new XmlSerializer(typeof(NeededChanges)).Serialize(writer, changes);
            // The relative output path resolves against the test folder, the current directory.
            using (var patcher = new XmlPatcher(Write("third.xml", "<root><i>1</i><i>2</i><i>3</i></root>"), changeSet, "PatchedFile.xml"))
                Assert.True(patcher.Init() && patcher.ApplyPatch());
            // Whitespace is stripped so the patcher's formatting does not matter.
            Assert.Equal("<root><i>3</i></root>", string.Concat(File.ReadAllText("PatchedFile.xml").Where(c => !char.IsWhiteSpace(c))));
        }

        [Fact]
        public void MissingFileReportsAnInitializationError()
        {
            // A missing old file fails at initialisation, before any comparison.
            var processor = new ChangeSetProcessor(CreatorMode.Adaptive, Path.Combine(_dir, "missing.xml"), Write("new.xml", NewXml), Path.Combine(_dir, "Changeset.changeset"));
            Assert.False(processor.CreateChangeSets());
            Assert.Equal(ResultTypeChangeSetCreator.ErrorInitialize, processor.ResultType);
        }
    }

    public class Part013Tests
    {
        [Fact]
        public void LogAdapterWritesALogFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "p013_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string config = Path.Combine(dir, "SoftwareUpdateUI.log4net");
            // The log file is searched under this folder, so the config is copied here and the
            // adapter pointed at the copy.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoftwareUpdateUI.log4net"), config);
            SoftwareUpdateLogging.LogAdapter.PathVariable = config;
            SoftwareUpdateLogging.LogAdapter.Log(SoftwareUpdateLogging.LogLevel.Info, "Setup", "part 013 test");
            // Shutdown flushes and closes the appenders, so the log can be read and the folder
            // deleted.
            log4net.LogManager.Shutdown();
            string log = Directory.GetFiles(dir, "*_SoftwareUpdate.log", SearchOption.AllDirectories).Single();
            Assert.Contains("[Setup] part 013 test", File.ReadAllText(log));
            Directory.Delete(dir, true);
        }
    }

    public class Part015Tests
    {
        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 50 ms for up to 10 seconds.
            while (!condition() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(50);
            // Re-checked after the loop so the result reflects the final state, not the timeout.
            return condition();
        }

        private static bool ProgressFormOpen()
        {
            return Application.OpenForms.OfType<GalriTec.ProgressForm.ProgressForm>().Any(f => f.Visible);
        }

        [Fact]
        public void ProgressFormManagerShowsAndClosesItsForm()
        {
            using (var manager = new GalriTec.ProgressForm.ProgressFormManager("Подождите"))
            {
                // The form is shown without blocking the constructor, so the test polls for it.
                Assert.True(WaitFor(ProgressFormOpen));
                manager.Hide();
            }
            // Disposing the manager must close the form.
            Assert.True(WaitFor(() => !ProgressFormOpen()));
        }

        [Fact]
        public void LogListBoxAddsAndDrawsAnItem()
        {
            using (var form = new Form())
            {
                var log = new GalriTec.LogListBox { Dock = DockStyle.Fill };
                form.Controls.Add(log);
                form.Show();
                log.AppendLogString("message", GalriTec.LogStringType.Warning, DateTime.Now);
                // DoEvents lets the list box run its DrawItem for the new row.
                Application.DoEvents();
                // The control wraps a ListBox as its first child.
                var list = (ListBox)log.Controls[0];
                Assert.Equal(1, list.Items.Count);
                // DrawItem widens the extent only after it has drawn the row's icon and text.
                Assert.True(list.HorizontalExtent > 0);
            }
        }
    }
}
