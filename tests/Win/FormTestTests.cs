/*
 * Drives the real FormTest as a pupil would, using a sample test from TestBuilder: picking and
 * typing answers, moving with buttons, keys, the navigator and the mouse wheel, and letting
 * testlet and test time limits run out. Each test first builds or adjusts its Test, then hands a
 * list of steps to FormTestDriver.Run or StudentDriver. With FormTestDriver.Run, an assert that
 * fails inside the steps is caught and thrown again from Run once the form has closed. Some tests
 * call the proxy directly, or check the model and the collected dialog captions after the form is
 * gone. The Repository collection keeps xUnit from running these tests in parallel with the others
 * in that collection.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.TestSetCommand;
using Zenritro.ZENLELIX.Win.Controls;
using Zenritro.ZENLELIX.Win.Forms;
using Zenritro.ZENLELIX.Win.UserControls;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Taking a test in FormTest: answering, moving between tasks, time limits, resources and media, gadgets, the end.
    /// </summary>
    [Collection("Repository")]
    public class FormTestTests
    {
        private static void Type(Control answerControl, string text)
        {
            // Single throws unless the answer control holds exactly one TextBoxComponent with
            // exactly one TextBox, which fails the test.
            FormTestDriver.All<TextBoxComponent>(answerControl).Single().Controls.OfType<TextBox>().Single().Text = text;
        }

        private static CheckRadioBox Choice(FormTestDriver driver, TestAnswer answer)
        {
            // Each CheckRadioBox is matched to its answer through Tag, which holds the TestAnswer
            // object itself.
            return FormTestDriver.All<CheckRadioBox>(driver.AnswerControl).Single(box => box.Tag == answer);
        }

        /// <summary>
        /// The pupil clicks the box of the answer.
        /// </summary>
        private static void Pick(FormTestDriver driver, TestAnswer answer)
        {
            // The click goes to the pbxImage picture inside the answer's box, raised through
            // OnClick, and then pending messages are pumped.
            driver.Click(FormTestDriver.All<PictureBox>(Choice(driver, answer)).Single(picture => picture.Name == "pbxImage"));
        }

        [Fact]
        public void EachAnswerControlSavesItsAnswerWhenThePupilMovesOn()
        {
            Test test = TestBuilder.Sample();
            var tasks = test.Testlet.TestTasks;
            // A script task's answers are read from Internet Explorer's page when the pupil leaves it: not under Mono.
            tasks.RemoveAt(5);
            // Filled inside the steps with the type name of the answer control on each task, and
            // checked after Run returns.
            var controls = new string[tasks.Count];

            FormTestDriver.Run(test, driver =>
            {
                // For each task, the loop records the answer control, answers the task by its
                // kind, and presses Next except on the last task. Run then ends the test from
                // wherever the steps stop.
                for (int i = 0; i < tasks.Count; i++)
                {
                    controls[i] = driver.AnswerControl.GetType().Name;
                    switch (i)
                    {
                        case 0:
                            // The second answer of the choice task is the one expected to be true
                            // afterwards.
                            Pick(driver, tasks[0].TestQuestions[0].TestAnswers[1]);
                            break;
                        case 1:
                            Type(driver.AnswerControl, "Paris");
                            break;
                        case 2:
                            // The point 20,20 of the picture lies in the Left region (0, 0, 150,
                            // 100) of the sample metadata. After the click, answer 0 is true and
                            // answer 1 is false.
                            PictureBox picture = driver.Find<PictureBox>("picture");
                            Cursor.Position = picture.PointToScreen(new Point(20, 20));
                            driver.Click(picture);
                            break;
                        case 3:
                            Type(driver.AnswerControl, "By bus.");
                            break;
                    }
                    if (i < tasks.Count - 1)
                    {
                        driver.Click("btnNextTest");
                    }
                }
            });

            // The names are the control types as they stand; the text answer task shows
            // ucAsnwerList as well.
            Assert.Equal(new[] { "ucAsnwerList", "ucAsnwerList", "PictureMap", "OpenAnswer", "CompositeTask" }, controls);
            Assert.Equal(true, tasks[0].TestQuestions[0].TestAnswers[1].AnsweredValue);
            Assert.Equal("Paris", tasks[1].TestQuestions[0].TestAnswers[0].AnsweredValue);
            Assert.Equal(true, tasks[2].TestQuestions[0].TestAnswers[0].AnsweredValue);
            Assert.Equal(false, tasks[2].TestQuestions[0].TestAnswers[1].AnsweredValue);
            Assert.Equal("By bus.", tasks[3].TestQuestions[0].TestAnswers[0].AnsweredValue);
        }

        [Fact]
        public void AnswersSurviveLeavingAndComingBackToATask()
        {
            Test test = TestBuilder.Sample();
            TestTask choice = test.Testlet.TestTasks[0];
            // Making every answer a check box lets the first and third answers be picked together.
            choice.TestQuestions[0].TestAnswers.ForEach(answer => answer.TestAnswerType = TestAnswerType.CheckBox);

            FormTestDriver.Run(test, driver =>
            {
                Pick(driver, choice.TestQuestions[0].TestAnswers[0]);
                Pick(driver, choice.TestQuestions[0].TestAnswers[2]);
                driver.Click("btnNextTest");
                Type(driver.AnswerControl, "Paris");
                driver.Click("btnNextTest");
                // Going back to the text task shows the text typed before leaving it in the new
                // control.
                driver.Click("btnPreviousTest");

                Assert.Equal("Paris", FormTestDriver.All<TextBoxComponent>(driver.AnswerControl).Single().Controls.OfType<TextBox>().Single().Text);
                driver.Click("btnPreviousTest");
                // Going back again to the choice task shows boxes 0 and 2 still checked, and box 1
                // not.
                Assert.Equal(new[] { true, false, true }, choice.TestQuestions[0].TestAnswers.Select(answer => Choice(driver, answer).Checked));
            });
        }

        [Fact]
        public void MaskThatRejectsTheTextShowsItsWarningAndKeepsThePupilOnTheTask()
        {
            Test test = TestBuilder.Sample();
            Answer answer = test.Testlet.TestTasks[1].TestQuestions[0].TestAnswers[0].Answer;
            answer.MaskType = MaskType.Regex;
            // A mask of letters only rejects "123".
            answer.MaskRegularExpression = "[A-Za-z]+";
            answer.MaskWarningMessage = "Letters only";

            FormTestDriver.Run(test, driver =>
            {
                driver.Click("btnNextTest");
                Type(driver.AnswerControl, "123");
                // The warning box is answered No, and the pupil stays on task 2. Without queued
                // answers, the driver would answer Yes.
                driver.Answer(DialogResult.No);
                driver.Click("btnNextTest");
                Assert.Equal(new[] { Resources.MSG_Warning }, driver.Boxes);
                // CurrentTaskNumber counts from 1, so 2 is the text task.
                Assert.Equal(2, driver.Proxy.CurrentTaskNumber);

                // Text that matches the mask passes without a box, and the pupil reaches task 3.
                Type(driver.AnswerControl, "Paris");
                driver.Click("btnNextTest");
                Assert.Equal(3, driver.Proxy.CurrentTaskNumber);
            });
        }

        [Fact]
        public void PupilMovesByButtonsKeysNavigatorAndScrollsWithTheWheel()
        {
            Test test = TestBuilder.Sample();
            // A picture 3000 pixels high before task 1 makes its page tall enough to scroll in the
            // wheel check below.
            test.Testlet.TestTasks[0].Task.ResourcePre = TestBuilder.Picture(ResourceType.Picture, 200, 3000);

            FormTestDriver.Run(test, driver =>
            {
                driver.Click("btnNextTest");
                Assert.Equal(2, driver.Proxy.CurrentTaskNumber);
                // PageDown moves on as Next does, and PageUp moves back.
                driver.Key(Keys.PageDown);
                Assert.Equal(3, driver.Proxy.CurrentTaskNumber);
                driver.Key(Keys.PageUp);
                driver.Click("btnPreviousTest");
                Assert.Equal(1, driver.Proxy.CurrentTaskNumber);
                Assert.Equal("1", driver.Find<Label>("lblTaskNumber").Text);

                // Each navigator label carries an ITestTaskInfo in its Tag, and that Number picks
                // the task to jump to.
                driver.Click(driver.TaskLabels().Single(label => ((ITestTaskInfo)label.Tag).Number == 4));
                Assert.Equal(4, driver.Proxy.CurrentTaskNumber);
                driver.Click(driver.TaskLabels().Single(label => ((ITestTaskInfo)label.Tag).Number == 1));

                // the wheel turns over the task area: the filter of the form takes it and scrolls the task
                var panel = driver.Find<FlowLayoutPanel>("flowLayoutPanelTest");
                Cursor.Position = panel.PointToScreen(new Point(50, 50));
                // A delta of -120 is one notch downward, and the panel's scroll position moves off
                // 0.
                Assert.True(driver.Wheel(-120));
                Assert.True(panel.VerticalScroll.Value > 0);
                // Over the Next button, no filter takes the wheel.
                Cursor.Position = driver.Find<Button>("btnNextTest").PointToScreen(new Point(5, 5));
                Assert.False(driver.Wheel(-120));
            });
        }

        [Fact]
        public void TestletOnTimeOutGivesWayToThePauseAndTheNextTestletAndTheTestEndsOnItsTime()
        {
            // With TimedTest(1s), the first testlet runs out after 1 second, a 1-second pause
            // follows, and then the second testlet has 1 second, all inside the test's 3 seconds.
            Test test = TimedTest(TimeSpan.FromSeconds(1));
            Testlet second = test.Testlet.Testlets[0];

            FormTestDriver driver = FormTestDriver.Run(test, d =>
            {
                // The step waits up to 10 seconds for the proxy to reach the second testlet, after
                // the time-out box and the pause screen.
                Assert.True(d.Pump(() => d.Proxy.CurrentTestLet == second, 10));
                Assert.True(d.Dialogs.OfType<FormPause>().Any());
                // The second testlet's task is number 3, after the first testlet's two tasks.
                Assert.Equal(3, d.Proxy.CurrentTaskNumber);
                // The test's own time limit ends it, so the driver's EndTest is not used.
                Assert.True(d.Pump(() => d.Ended, 10));
            });

            Assert.Equal(DialogResult.OK, driver.Result);
            // Two boxes are recorded: the first testlet's time-out box, then the box that ends the
            // test.
            Assert.Equal(new[] { Resources.MSG_Timeout_Title, Resources.MSG_TestTestEnded_Title }, driver.Boxes);
            Assert.NotEqual(default(DateTime), test.DateEnded);
        }

        [Fact]
        public void TestletThatTimedOutCannotBeReopened()
        {
            // The second testlet gets 10 minutes, so only the first testlet times out.
            Test test = TimedTest(TimeSpan.FromMinutes(10));
            Testlet second = test.Testlet.Testlets[0];

            FormTestDriver.Run(test, driver =>
            {
                Assert.True(driver.Pump(() => driver.Proxy.CurrentTestLet == second, 10));
                // The Previous button and the label of task 1 both try to reopen the timed-out
                // testlet. Each shows the unavailable box, and the proxy stays in the second
                // testlet.
                driver.Click("btnPreviousTest");
                driver.Click(driver.TaskLabels().First(label => ((ITestTaskInfo)label.Tag).Number == 1));

                Assert.Equal(new[] { Resources.MSG_TaskUnavailableHeader, Resources.MSG_TaskUnavailableHeader }, driver.Boxes);
                Assert.Same(second, driver.Proxy.CurrentTestLet);
            });
        }

        [Fact]
        public void TestletOfOpenTasksOnlyGivesWayToTheNextTestlet()
        {
            // The first testlet holds only one open task, so Next from it has to move into the
            // second testlet.
            Test test = TestBuilder.NewTest(new[] { TestBuilder.Task(TestTaskType.Open, "Describe your way to school.", null, TestAnswerType.MultilineTextBox, "") });
            var second = new Testlet();
            second.TestTasks.Add(TestBuilder.Task(TestTaskType.Basic, "Second part", null, TestAnswerType.TextBox, "x"));
            test.Testlet.Testlets.Add(second);
            // Linking again after adding the testlet sets its back references to the parent
            // testlet and the test.
            TestBuilder.Link(test.Testlet, test);

            FormTestDriver.Run(test, driver =>
            {
                driver.Click("btnNextTest");
                Assert.Same(second, driver.Proxy.CurrentTestLet);
            });
        }

        [Fact]
        public void ProxyMovesIntoTheTestletItOpensAndCountsATasksTimeOnce()
        {
            Test test = TimedTest(TimeSpan.FromMinutes(10));
            var clock = Stopwatch.StartNew();
            ITestProxy proxy = new ClientProxyProvider().CreateTestProxy(test);

            // the pause screen stops the time keeping and starts it again
            Thread.Sleep(300);
            // Stopping and then starting the time keeping stands for the pause screen. The two 300
            // ms sleeps count as at least 600 ms spent on the first task, and at most what the
            // stopwatch measured.
            proxy.TimeKeeping.StopTimeKeeping();
            proxy.TimeKeeping.StartTimeKeeping();
            Thread.Sleep(300);
            proxy.TimeKeeping.StopTimeKeeping();
            clock.Stop();
            Assert.InRange(test.Testlet.TestTasks[0].Spent, TimeSpan.FromMilliseconds(600), clock.Elapsed);

            // on from the last task of the only testlet loaded
            Assert.True(proxy.NextTestTask());
            // The first call goes from task 1 to task 2. The second goes past the last task into
            // the second testlet, at index 0.
            Assert.True(proxy.NextTestTask());
            Assert.Same(test.Testlet.Testlets[0], proxy.CurrentTestLet);
            Assert.Equal(0, proxy.CurrentTaskIndex);
            // the tasks of both testlets loaded
            Assert.Equal(3, proxy.GetNotAnsweredTaskCount());

            // back over a testlet without tasks of its own to the last task before it
            Test nested = TimedTest(TimeSpan.FromMinutes(10));
            // The second testlet is moved under a new middle testlet with no tasks, giving the
            // chain first, then middle, then second.
            var middle = new Testlet();
            middle.Testlets.Add(nested.Testlet.Testlets[0]);
            nested.Testlet.Testlets.Clear();
            nested.Testlet.Testlets.Add(middle);
            TestBuilder.Link(nested.Testlet, nested);
            proxy = new ClientProxyProvider().CreateTestProxy(nested);
            // Two calls reach the innermost testlet. From there, PreviousTestTask passes over the
            // empty middle testlet and lands on the first testlet's last task, index 1 of two.
            proxy.OpenNextTestlet(true);
            proxy.OpenNextTestlet(true);
            Assert.True(proxy.PreviousTestTask());
            Assert.Same(nested.Testlet, proxy.CurrentTestLet);
            Assert.Equal(1, proxy.CurrentTaskIndex);
        }

        [Fact]
        public void ImageMapLeavesOutAMalformedRegionOfItsMetadata()
        {
            Test test = TestBuilder.Sample();
            // The added region has a name and two numbers where the others have four. It is left
            // out, and only Left and Right remain.
            test.Testlet.TestTasks[2].Task.ResourcePost.Metadata += "/Left, 0, 0";

            FormTestDriver.Run(test, driver =>
            {
                driver.Click(driver.TaskLabels().Single(label => ((ITestTaskInfo)label.Tag).Number == 3));
                Assert.Equal("PictureMap", driver.AnswerControl.GetType().Name);
                Assert.Equal(new[] { "Left", "Right" }, driver.Proxy.GetTaskAsPictureMap().Regions.Select(region => region.Name));
            });
        }

        [Fact]
        public void OpenAnswerShowsTheCodeOfThePaperSheetOrTheFileToUpload()
        {
            Test test = TestBuilder.Sample();
            TestAnswer sheet = test.Testlet.TestTasks[3].TestQuestions[0].TestAnswers[0];
            // The first open task becomes a QR sheet attachment, and its code label shows the text
            // of its AnsweredValue.
            sheet.TestAnswerType = TestAnswerType.Attachment;
            sheet.Answer.AttachmentType = OpenAnswerAttachmentTypeEnum.QRSheet;
            TestTask upload = TestBuilder.Task(TestTaskType.Open, "Upload your drawing.", null, TestAnswerType.Attachment, "");
            // The upload task already has a chosen file, which appears in the upload panel instead
            // of a code.
            upload.TestQuestions[0].TestAnswers[0].AnsweredValue = "drawing.png";
            // Inserted at index 4, the upload task becomes number 5, right after open task 4, so
            // Next reaches it.
            test.Testlet.TestTasks.Insert(4, upload);
            TestBuilder.Link(test.Testlet, test);

            FormTestDriver.Run(test, driver =>
            {
                driver.Click(driver.TaskLabels().Single(label => ((ITestTaskInfo)label.Tag).Number == 4));
                Label code = driver.Find<Label>("openTaskCodeLabel");
                Assert.True(code.Visible);
                Assert.Contains((string)sheet.AnsweredValue, code.Text);
                Assert.False(driver.Find<Panel>("fileUploadPanel").Visible);

                driver.Click("btnNextTest");
                Assert.True(driver.Find<Panel>("fileUploadPanel").Visible);
                Assert.Equal("drawing.png", driver.Find<Label>("selectedFilePathTextBox").Text);
            });
        }

        [Fact]
        public void TaskMediaPlaysAsOftenAsAllowedAndTheTestsResourceOpensInItsWindow()
        {
            Test test = TestBuilder.Sample();
            // The audio may play at most twice, and the video has no limit.
            Resource audio = Media(ResourceType.Audio, "song.mp3", 2);
            Resource video = Media(ResourceType.Video, "film.mp4", null);
            test.Testlet.TestTasks[0].Task.ResourcePre = audio;
            test.Testlet.TestTasks[0].Task.ResourcePost = video;
            test.Testlet.TestTasks[1].Task.ResourcePre = Media(ResourceType.File, "worksheet.pdf", null);
            // This text resource belongs to the test, not to a task, and opens through the
            // resource button.
            test.Resources.Resources.Add(new Resource { ResourceId = 90, Type = ResourceType.Text, Name = "Formulas", Text = "a + b = c" });
            MediaStatusBar statusBar = null;

            FormTestDriver.Run(test, driver =>
            {
                // Kept so it can be checked after the form has closed.
                statusBar = MediaSingleton.Instance.MediaStatusBar;
                Button play = FormTestDriver.All<Button>(driver.Find<ResourceControl>("userControlErstellen_preresource")).Single();
                // Each press raises ActualPlayCount and changes the button text until the clip
                // ends. After the second play, the button stays disabled.
                for (int i = 1; i <= 2; i++)
                {
                    Assert.True(play.Enabled);
                    play.PerformClick();
                    Assert.Equal(i, audio.ActualPlayCount);
                    Assert.Equal("\x3b", play.Text);
                    Assert.True(driver.Pump(() => play.Text == "\x34", 5));
                    Assert.Equal(i < 2, play.Enabled);
                }

                PlayerControlBar bar = FormTestDriver.All<PlayerControlBar>(driver.Find<ResourceControl>("userControlErstellen_postresource")).Single();
                // The first button of the video bar starts playback, which counts one play, and
                // the step then waits for PlayEnabled to turn false.
                FormTestDriver.All<Button>(bar).First().PerformClick();
                Assert.Equal(1, video.ActualPlayCount);
                Assert.True(driver.Pump(() => !bar.PlayEnabled, 5));

                driver.Click("btnNextTest");
                // The file resource opens no box. It shows as a download button that carries the
                // file's name.
                Assert.Empty(driver.Boxes);
                Assert.Equal("worksheet.pdf", FormTestDriver.All<Button>(driver.Find<DownloadResourceControl>()).Single().Text);

                // The resource window is the only modal dialog caught, and its caption is the
                // resource name.
                driver.Find<ResourceButton>().PerformClick();
                Assert.IsType<ResourceForm>(driver.Dialogs.Single());
                Assert.Equal(new[] { "Formulas" }, driver.Boxes);
            });
            // the audio bar goes with the test form, and its player with it
            Assert.True(statusBar.IsDisposed);
            // player is private to MediaStatusBar, so it is read by reflection.
            Assert.True(((Control)typeof(MediaStatusBar).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(statusBar)).IsDisposed);
        }

        /// <summary>
        /// A resource of a task saved to its file, as the program keeps media of a test set.
        /// </summary>
        private static Resource Media(ResourceType type, string fileName, int? maximumPlayCount)
        {
            // An id of 80 plus the type number keeps the resources of one test apart when their
            // types differ.
            var resource = new Resource { ResourceId = 80 + (int)type, Type = type, Name = fileName, OriginalFileName = fileName,
                ImageBytes = new byte[] { 1, 2, 3 }, MaximumPlayCount = maximumPlayCount };
            // Saved under a fresh temporary name that keeps the file's own extension.
            resource.SaveToFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(fileName)), true, true);
            return resource;
        }

        [Fact]
        public void GadgetStartsFromItsButtonOverTheDesktopAndEndsWithTheTest()
        {
            // A fresh marker path for each run, where the gadget's script writes its process id.
            string marker = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Test test = TestBuilder.Sample();
            test.Gadgets.Add(new Gadget { Name = "Calculator", Type = GadgetType.Windows, Resource = Program(marker) });
            int pid = 0;

            // This run passes true for minimizable.
            FormTestDriver.Run(test, driver =>
            {
                GadgetButton button = driver.Find<GadgetButton>();
                Assert.Equal("Calculator", button.Text);
                button.PerformClick();
                // echo writes the pid followed by a newline, so a trailing newline means the whole
                // id is in the file.
                Assert.True(driver.Pump(() => File.Exists(marker) && File.ReadAllText(marker).EndsWith("\n"), 10));
                pid = int.Parse(File.ReadAllText(marker).Trim());
                Assert.Empty(driver.Boxes);
            }, true);

            // GetProcessById throws ArgumentException when no process has that id, so this shows
            // the gadget ended with the form.
            Assert.Throws<ArgumentException>(() => System.Diagnostics.Process.GetProcessById(pid));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TestInfoComesFirstAndBinaryGadgetsRunOnlyWhileTheTestRuns(bool closeInfo)
        {
            string marker = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Test test = TestBuilder.Sample();
            test.Gadgets.Add(new Gadget { Name = "Reader", Type = GadgetType.BinaryProcess, Resource = Program(marker) });
            Func<bool> gadgetRunning = () => File.Exists(marker) && File.ReadAllText(marker).EndsWith("\n");
            // The application context is given the test set that this test belongs to.
            Zenritro.ZENLELIX.Business.AppContext.Current.CurrentTestSet = test.TestSet;
            string info = null;
            bool runningDuringTest = false;
            // The handlers act on each form as it is shown: FormTestInfo first, then FormTest.
            var driver = new StudentDriver()
                .On<FormTestInfo>(form =>
                {
                    // The three info labels are joined with | so they can be compared in one
                    // assertion.
                    info = string.Join("|", new[] { "lblTestType", "lblDuration", "lblGadgets" }.Select(name => StudentDriver.Find<Label>(form, name).Text));
                    if (closeInfo)
                    {
                        // the gadget runs from before the dialog; closing the dialog ends the run
                        Assert.True(StudentDriver.Wait(gadgetRunning, 10));
                        form.Close();
                        return;
                    }
                    StudentDriver.Find<Button>(form, "btnOK").PerformClick();
                })
                .On<FormTest>(form =>
                {
                    // Records whether the gadget writes its marker while the test runs, then
                    // aborts the test.
                    runningDuringTest = StudentDriver.Wait(gadgetRunning, 10);
                    StudentDriver.Find<Button>(form, "btnAbort").PerformClick();
                });

            driver.Run(() =>
            {
                var context = new CommandContext(false);
                context.TestSetCommands.Clear();
                new RunTestSetCommand(false).Execute(context);
            });

            // The info shows the type and duration texts, and the gadget list formatted through
            // MSG_TestContains1.
            Assert.Equal("Certificação|30 minutos|" + string.Format(Resources.MSG_TestContains1, "Reader"), info);
            // When the info dialog is closed, the FormTest handler never runs, so
            // runningDuringTest stays false.
            Assert.Equal(!closeInfo, runningDuringTest);
            // Whatever the path, the gadget's process must be gone by the end.
            Assert.Throws<ArgumentException>(() => System.Diagnostics.Process.GetProcessById(int.Parse(File.ReadAllText(marker).Trim())));
        }

        /// <summary>
        /// A gadget's program: a script that writes its process id to the marker file and waits.
        /// </summary>
        internal static Resource Program(string marker)
        {
            // The script writes its own pid ($$) to the marker, then exec replaces the shell with
            // sleep 60, so that pid stays the pid of the running process.
            var resource = new Resource { ResourceId = 70, Type = ResourceType.File, OriginalFileName = "tool.sh",
                ImageBytes = Encoding.ASCII.GetBytes("#!/bin/sh\necho $$ > " + marker + "\nexec sleep 60\n") };
            resource.SaveToFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sh"), false, true);
            // chmod +x lets the saved script be run directly as a program.
            System.Diagnostics.Process.Start("chmod", "+x " + resource.FileName).WaitForExit();
            return resource;
        }

        /// <summary>
        /// A test of three seconds: a first testlet of two tasks and one second with a pause of one second, then a testlet
        /// of the time given.
        /// </summary>
        private static Test TimedTest(TimeSpan secondDuration)
        {
            // The generator's first two tasks make up the first testlet.
            Test test = TestBuilder.NewTest(DataGenerator.NewTasks(false).Take(2));
            test.Duration = TimeSpan.FromSeconds(3);
            test.Testlet.Duration = TimeSpan.FromSeconds(1);
            test.Testlet.Break = TimeSpan.FromSeconds(1);
            var second = new Testlet { Duration = secondDuration };
            second.TestTasks.Add(TestBuilder.Task(TestTaskType.Basic, "Second part", null, TestAnswerType.TextBox, "x"));
            test.Testlet.Testlets.Add(second);
            // Linking after the second testlet is added sets its back references to its parent and
            // to the test.
            TestBuilder.Link(test.Testlet, test);
            return test;
        }
    }
}
