/*
 * A WinForms button that holds a Gadget, given at construction and readable or replaceable through
 * the Gadget property, so code holding the button can reach the Gadget it stands for.
 */
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    class TestSw
    {
    }

    class GadgetButton : System.Windows.Forms.Button
    {
        #region Fields (1) 

        private Gadget _gadget;
        
        #endregion Fields 
        
        #region Properties (1) 
        
        public Gadget Gadget
        {
            get
            {
                return _gadget;
            }

            set
            {
                _gadget = value;
            }
        }
        
        #endregion Properties 

        #region Constructors (1) 

        public GadgetButton(Gadget gadget)
        {
            Gadget = gadget;
        }
        
        #endregion Constructors 
    }
}
