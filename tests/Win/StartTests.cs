/*
 * Tests two start-up behaviours of the program. The first runs the program's entry point with an
 * unknown switch on its own STA thread, and a timer closes the modal error box and records its
 * caption. The second builds numbered and named folders in the repository and runs
 * TestSetCleanup.Run to check which folders disappear. It then checks that DegeneratedCampaign
 * rewrites only the test set file of folder 32660.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests do not race other
    /// "Repository" tests over the shared repository path.
    /// </summary>
    [Collection("Repository")]
    public class StartTests
    {
        [Fact]
        public void UnknownSwitchIsRefusedWithTheErrorBox()
        {
            string caption = null;
            Exception error = null;
            // Windows Forms needs an STA thread with a message loop; the modal box pumps messages,
            // and that lets the timer fire while Main is blocked.
            var thread = new Thread(() =>
            {
                try
                {
                    // The refusal is a modal message box: a timer of this thread reads and closes it.
                    using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        timer.Tick += (sender, e) =>
                        {
                            foreach (Form form in Application.OpenForms)
                            {
                                if (form.Modal)
                                {
                                    caption = form.Text;
                                    form.Close();
                                    break;
                                }
                            }
                        };
                        timer.Start();
                        // Main's single string[] parameter is wrapped in an object[] for
                        // reflection.
                        typeof(TestSetCleanup).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/unknown" } });
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // If Main never returns, a background thread does not keep the test process alive
            // after Join gives up.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "Main did not return after the error box");
            Assert.Null(error);
            Assert.Equal("Command line switch error", caption);
        }

        [Fact]
        public void StartUpCleanupDeletesTemporaryTestSetFoldersOnly()
        {
            string repository = AppContext.Current.RepositoryPath;
            bool existed = Directory.Exists(repository);
            // Only the deleted folders hold a TestSet_1.xml file; the test expects 100 and 32659
            // to go and 13, 32660, 40000 and Tutorial to stay.
            string[] deleted = { "100", "32659" };
            string[] kept = { "13", "32660", "40000", "Tutorial" };
            try
            {
                foreach (string folder in deleted)
                {
                    Directory.CreateDirectory(Path.Combine(repository, folder));
                    File.WriteAllText(Path.Combine(repository, folder, "TestSet_1.xml"), "<TestSet />");
                }
                foreach (string folder in kept)
                {
                    Directory.CreateDirectory(Path.Combine(repository, folder));
                }

                TestSetCleanup.Run();

                foreach (string folder in deleted)
                {
                    Assert.False(Directory.Exists(Path.Combine(repository, folder)), folder);
                }
                foreach (string folder in kept)
                {
                    Assert.True(Directory.Exists(Path.Combine(repository, folder)), folder);
                }

                // the test sets of the reserved campaign are brought to the model version, other files stay
                string testSet = Path.Combine(repository, "32660", "TestSet_1.xml");
                string other = Path.Combine(repository, "32660", "Resources.30.xml");
                // Both files get the same old content, so only the file name can decide which one
                // is rewritten; the trailing semicolon in "Maths;" is expected to be stripped.
                File.WriteAllText(testSet, "<TestSet Version=\"1.0\" Name=\"Maths;\" />");
                File.WriteAllText(other, "<TestSet Version=\"1.0\" Name=\"Maths;\" />");
                TestSetCleanup.DegeneratedCampaign();
                XElement fixedTestSet = XElement.Load(testSet);
                Assert.Equal(new[] { TestSet.ExpectedModelVersion.ToString(), "Maths" }, new[] { (string)fixedTestSet.Attribute("Version"), (string)fixedTestSet.Attribute("Name") });
                Assert.Equal("1.0", (string)XElement.Load(other).Attribute("Version"));
            }
            finally
            {
                // The deleted folders are not cleaned here because Run has already removed them
                // when the test passes.
                foreach (string folder in kept)
                {
                    Directory.Delete(Path.Combine(repository, folder), true);
                }
                if (!existed)
                {
                    Directory.Delete(repository, true);
                }
            }
        }
    }
}
