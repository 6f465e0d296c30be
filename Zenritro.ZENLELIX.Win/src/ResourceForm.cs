/*
 * Hosts one resource in a ResourceControl inside a small window. It is built with a resource and a
 * second form. On Load it creates an identification for the resource and initializes the control
 * centered. It then sizes itself to fit the control, capped relative to the second form, and moves
 * to the top right corner of its screen's working area. Any exception during this setup shows a
 * message box instead, and the title is still set to the resource's name afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.UserControls;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win
{
   public class ResourceForm : Form
   {
      #region Private Members

      /// <summary>
      /// Percentage of the test form's width and height that this form may take. For example, an
      /// 800-pixel-wide test form caps the width at 800*50/100 = 400.
      /// </summary>
      private const int    MAX_GADGET_SIZE        = 50;
      private const int    GADGET_SPACE_FROM_EDGE = 5;
      /// <summary>
      /// Added to both dimensions after the cap is applied, so the final size can exceed the cap by
      /// this many pixels.
      /// </summary>
      private const int    GADGET_SPACE_ON_BORDER = 5;
      private System.ComponentModel.IContainer components;
      private ResourceControl  GadgetControl;
      private Resource  m_Resource;
      private Form m_Form;

      #endregion

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing && (components != null) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResourceForm));
         this.GadgetControl = new Zenritro.ZENLELIX.Win.UserControls.ResourceControl();
         this.SuspendLayout();
         // 
         // GadgetControl
         // 
         resources.ApplyResources(this.GadgetControl, "GadgetControl");
         this.GadgetControl.Name = "GadgetControl";
         this.GadgetControl.UseDefaultWebBrowserBackgroundColor = false;
         // 
         // ResourceForm
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.GadgetControl);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ResourceForm";
         this.Load += new System.EventHandler(this.OnLoad);
         this.ResumeLayout(false);
      }

      #region Form Properties

      private Resource Resource
      {
         get
         {
            return m_Resource;
         }

         set
         {
            m_Resource = value;
         }
      }

      private Form TestForm
      {
         get
         {
            return m_Form;
         }

         set
         {
            m_Form = value;
         }
      }

      #endregion

      #region Constructors

      public ResourceForm()
      {
          InitializeComponent();
      }

      /// <summary>
      /// Chains to this() so the control exists before the fields that OnLoad reads are set.
      /// </summary>
      public ResourceForm(Resource resource, Form testForm) : this()
      {
         Resource   = resource;
         TestForm   = testForm;
      }

      #endregion

      #region Instance Event Handlers

      private void OnLoad(object sender, EventArgs e)
      {
         // Runs before the title is set; because InitGadgetControl catches its own exceptions, the
         // title is assigned even when initialization fails.
         InitGadgetControl();
         Text = Resource.NameText;
      }
      #endregion

      #region Private Methods

      /// <summary>
      /// loads the gadget specified by this form, sizes the form to the gadget
      /// and places it on the screen.
      /// </summary>
      private void InitGadgetControl()
      {
         try
         {
            var identification = UniqueResourceIdentification.CreateIdentificationForGadgetResource(Resource);

            GadgetControl.Initialize(Resource, identification, ResourceControl.ResourceAlignment.Center);
            // Sizing must come before placement, since SetFormLocation uses Size.Width to align
            // the right edge.
            SetFormSize();
            SetFormLocation();

         }
         catch (Exception)
         {
             AppMessageBox.Show(this, string.Format(Resources.MSG_GadgetNotStarted,Resource.NameText),
                                     Resources.MSG_GadgetNotStarted_Title,
                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

         }
      }

      /// <summary>
      /// sets the form size to fit the gadget, limited by the size of the test form.
      /// </summary>
      private void SetFormSize()
      {
         //max size for this form location
         Rectangle clientRectangle = RectangleToScreen(ClientRectangle);
         // The gap between the client area's screen top and the form's top is the title bar plus
         // frame. The left offset is the frame width.
         int titleBarHeight        = clientRectangle.Top - Top;
         int clientPosLeft         = clientRectangle.Left - Left;

         int newWidth  = GadgetControl.Size.Width  + GadgetControl.Margin.Horizontal  + clientPosLeft;
         int newHeight = GadgetControl.Size.Height + GadgetControl.Margin.Vertical    + titleBarHeight;

         // Integer math multiplies before dividing. A width of 1001 gives 50050/100 = 500.
         if( newWidth > TestForm.Size.Width * MAX_GADGET_SIZE/100 )
         {
            newWidth = TestForm.Size.Width * MAX_GADGET_SIZE/100;
         }

         if( newHeight > TestForm.Size.Height * MAX_GADGET_SIZE/100 )
         {
            newHeight = TestForm.Size.Height * MAX_GADGET_SIZE/100;
         }

         //set form size
         Size = new Size( newWidth + GADGET_SPACE_ON_BORDER, newHeight + GADGET_SPACE_ON_BORDER );
      }

      private void SetFormLocation()
      {
         //place the form at the top right of the working area
         Form parentForm = ParentForm;
         // Uses the screen containing the current location. With a working-area right edge of 1920
         // and a width of 450, x becomes 1470.
         Screen screen   = Screen.FromPoint(Location);
         Location        = new Point( screen.WorkingArea.Right - Size.Width, screen.WorkingArea.Top);
      }
      #endregion
   }
}
