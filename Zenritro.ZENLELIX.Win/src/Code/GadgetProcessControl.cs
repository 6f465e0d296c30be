using System;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Allows the binary-process gadgets of a test while the test runs: allowing starts the gadget's program,
    /// disallowing ends it. A gadget that fails is logged; the test goes on without it.
    /// </summary>
    class GadgetProcessControl
    {
        public void AllowGadget(Gadget gadget)
        {
            try
            {
                GadgetHelper.StartGadget(gadget);
            }
            catch (ApplicationException ex)
            {
                LogManager.Error("Gadget " + gadget.NameText + " not allowed", ex);
            }
        }

        public void DisallowGadget(Gadget gadget)
        {
            try
            {
                GadgetHelper.CloseGadget(gadget);
            }
            catch (ApplicationException ex)
            {
                LogManager.Error("Gadget " + gadget.NameText + " not disallowed", ex);
            }
        }
    }
}
