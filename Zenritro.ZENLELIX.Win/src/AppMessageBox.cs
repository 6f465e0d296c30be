/*
 * Provides static Show overloads that pass their arguments unchanged to the standard Windows Forms
 * MessageBox.Show, so callers get the system message box and its DialogResult, not an instance of
 * this form. The form also holds a component container, released in Dispose, and a resource-driven
 * layout of a picture box and a panel whose resource keys and names come from aob.a.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



namespace Zenritro.ZENLELIX.Win
{
   public class AppMessageBox : Form
   {
       private IContainer components;

       public static DialogResult Show(string text)
       {
           return MessageBox.Show(text);
       }

       public static DialogResult Show(string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
       {
           return MessageBox.Show(text, caption, messageBoxButtons, messageBoxIcon);
       }

       public static DialogResult Show(string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton)
       {
           return MessageBox.Show(text, caption, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton);
       }

       /// <summary>
       /// With an owner, the system box is shown in front of that window.
       /// </summary>
       public static DialogResult Show(IWin32Window owner, string text)
       {
           return MessageBox.Show(owner,text);
       }

       public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
       {
           return MessageBox.Show(owner, text, caption, messageBoxButtons, messageBoxIcon);
       }

       public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton)
       {
           return MessageBox.Show(owner, text, caption, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton);
       }

       /// <summary>
       /// The container is disposed only on an explicit dispose, not on the finalizer path, before
       /// Form releases its own resources.
       /// </summary>
       protected override void Dispose(bool disposing)
       {
           if (disposing && components != null)
           {
               components.Dispose();
           }
           base.Dispose(disposing);
       }

       /// <summary>
       /// Settings are applied between SuspendLayout and ResumeLayout so layout runs once rather
       /// than after each change.
       /// </summary>
       private void InitializeComponent()
       {
           ComponentResourceManager resources = new ComponentResourceManager(typeof(AppMessageBox));
           pictureBox = new PictureBox();
           panel = new Panel();
           ((ISupportInitialize)pictureBox).BeginInit();
           SuspendLayout();
           resources.ApplyResources(pictureBox, aob.a("", 60925));
           pictureBox.Name = aob.a("", 60925);
           pictureBox.TabStop = false;
           resources.ApplyResources(panel, aob.a("", 63658));
           panel.Name = aob.a("", 63658);
           resources.ApplyResources(this, aob.a("", 59694));
           AutoScaleMode = AutoScaleMode.Font;
           Controls.Add(panel);
           Controls.Add(pictureBox);
           MaximizeBox = false;
           MinimizeBox = false;
           Name = aob.a("", 59486);
           ShowIcon = false;
           ShowInTaskbar = false;
           ((ISupportInitialize)pictureBox).EndInit();
           ResumeLayout(false);
       }

       private PictureBox pictureBox;
       private Panel panel;
   }
}
