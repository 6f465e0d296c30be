/*
 * Runs each test of the current test set in turn as modal dialogs, then queues follow-up commands
 * on the shared context. For each test it allows the binary-process gadgets, shows an info dialog
 * and then the test form through a client proxy, and afterwards disallows those gadgets again.
 * Cancelling either dialog clears the command queue and stops the run. When every test finishes,
 * results may be calculated and save-and-send or reopen commands queued.
 */
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using System.Linq;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;

namespace Zenritro.ZENLELIX.Win.Code.TestSetCommand
{
    class RunTestSetCommand : ITestSetCommand
    {
        /// <summary>
        /// Used only when queuing the OpenTestSetCommand at the end.
        /// </summary>
        private readonly bool headless;

        public RunTestSetCommand(bool headless)
        {
            this.headless = headless;
        }

        public void Execute(ICommandContext context)
        {
            var testSet = AppContext.Current.CurrentTestSet;
            IList<Test> tests = new List<Test>();

            // The start time comes from the server through the main test's two service URLs, not
            // from the local clock.
            testSet.DateStarted = AppContext.Current.GetServerNow(testSet.MainTest.ServiceUrl1, testSet.MainTest.ServiceUrl2);

            // Computed over the whole set up front, so each info dialog knows whether any test in
            // the set has a desktop gadget.
            bool aTestHasDesktopGadget = testSet.Tests
                .SelectMany(test => test.Gadgets)
                .Any(gadget => GadgetHelper.IsDesktopGadget(gadget));

            foreach (var test in testSet.Tests)
            {
                foreach (var gadget in test.Gadgets)
                {
                    if (gadget.Type == GadgetType.BinaryProcess)
                        Program.gadgetProcessControl.AllowGadget(gadget);
                }

                using (FormTestInfo form = new FormTestInfo(test, aTestHasDesktopGadget))
                {
                    // Clearing the queue stops any later commands; the gadgets allowed just above
                    // are disallowed before returning.
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        context.TestSetCommands.Clear();
                        DisallowBinaryProcessGadgets(test);
                        return;
                    }
                }

                IClientProxyProvider proxyProvider = new ClientProxyProvider();
                ITestProxy testProxy = proxyProvider.CreateTestProxy(test);
                context.TestProxies.Add(testProxy);

                IList<Gadget> desktopGadgets = testProxy.GetWindowsGadgets();
                // Unlike the set-wide flag, this checks only the gadgets the proxy reports for
                // this test.
                bool hasDesktopGadget = desktopGadgets.Any(gadget => GadgetHelper.IsDesktopGadget(gadget));
                if (hasDesktopGadget)
                {
                    context.EnableWindowedRun();
                }
                using (FormTest formTest = new FormTest(testProxy, hasDesktopGadget))
                {
                    DialogResult formResult = formTest.ShowDialog();
                    // Windowed run is switched off as soon as the form closes, whatever its
                    // result.
                    if (hasDesktopGadget)
                    {
                        context.DisableWindowedRun();
                    }

                    if (formResult != DialogResult.OK)
                    {
                        context.TestSetCommands.Clear();
                        DisallowBinaryProcessGadgets(test);
                        return;
                    }
                
                    if (test.TestType == TestType.Test)
                    {
                        tests.Add(test);
                    }
                }

                DisallowBinaryProcessGadgets(test);
                
            }

            {
                bool atLeastOneTestCanSaveAndSend = false;
                bool atLeastOneTestContinueFromStart = false;

                foreach (var test in testSet.Tests)
                {
                    if (test.CanSaveAndSend)
                        atLeastOneTestCanSaveAndSend = true;

                    if (test.ContinueFromStart)
                        atLeastOneTestContinueFromStart = true;
                }

                // salveaza automat rezultatele testului
                if (atLeastOneTestCanSaveAndSend)
                {
                    // Results are calculated here, before the save-and-send command is taken from
                    // the queue.
                    context.CalculateResults(testSet);
                    context.TestSetCommands.Enqueue(new SaveAndSendTestSetCommand());
                }

                if (atLeastOneTestContinueFromStart)
                {
                    // When both apply, this is queued after save-and-send, so the set is reopened
                    // only after sending.
                    context.TestSetCommands.Enqueue(new OpenTestSetCommand(headless));
                }
            }
        }

        // Ends the binary-process gadgets that were allowed for the test.
        private static void DisallowBinaryProcessGadgets(Test test)
        {
            foreach (var gadget in test.Gadgets)
            {
                if (gadget.Type == GadgetType.BinaryProcess)
                    Program.gadgetProcessControl.DisallowGadget(gadget);
            }
        }
    }
}
