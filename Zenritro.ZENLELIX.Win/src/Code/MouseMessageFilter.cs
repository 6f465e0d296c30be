using System;
using System.Drawing;

using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.Code
{
    class MouseMessageFilter : IMessageFilter, IDisposable
    {
        // Stored messages types 
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_LBUTTONUP = 514;
        private const int WM_MOUSEMOVE = 512;
        private const int WM_MOUSEWHEEL = 522;


        // Mouse message filter event handler and 
        // its related EventArgs (MouseFilterEventArgs) that you will use in your code
        public event EventHandler<MouseFilterEventArgs> MouseDownEvent;
        public event EventHandler<MouseFilterEventArgs> MouseUpEvent;
        public event EventHandler<MouseFilterEventArgs> MouseMoveEvent;
        public event EventHandler<MouseFilterEventArgs> MouseWheelEvent;


        // Construct object
        public MouseMessageFilter()
        {}

        
        // Remove the filter on dispose
        public void Dispose()
        {
            RemoveFilter();
        }


        #region IMessageFilter Members


        // Main trap. It traps the window messages dispatched to the application's thread
        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:  // left down
                
                    // the message object doesn't give us mouse button data, so we use the .NET class which
                    // is a bit inefficient as it calculates this and a couple of other properties every time
                    // it is called, so modification should be made if this sort of thing is an issue to you etc
                    // we also just pass zeros for clicks and delta and take the coordinates from the cursor position
                    
                    if (this.MouseDownEvent != null)
                    {
                        Point pt = Cursor.Position;
                        MouseFilterEventArgs e = new MouseFilterEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0);
                        this.MouseDownEvent(this, e);
                        return e.Accepted;     // Tell .NET if we'll use this message or not
                    }
                    else
                        return false;


                case WM_LBUTTONUP:  // left up

                    if (this.MouseUpEvent != null)
                    {
                        Point pt = Cursor.Position;
                        MouseFilterEventArgs e = new MouseFilterEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0);
                        this.MouseUpEvent(this, e);
                        return e.Accepted;     // Tell .NET if we'll use this message or not
                    }
                    else
                        return false;
                

                case WM_MOUSEMOVE:  // mouse move
                    if (this.MouseMoveEvent != null)
                    {
                        Point pt = Cursor.Position;
                        MouseFilterEventArgs e = new MouseFilterEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0);
                        this.MouseMoveEvent(this, e);
                        return e.Accepted;     // Tell .NET if we'll use this message or not
                    }
                    else
                        return false;

                
                case WM_MOUSEWHEEL:  // mouse wheel
                    
                    // transform a simple 'int' into a signed 16 bit integer as sent from Windows
                    // so we can tell if it was scroll up or not 
                    // (obviously this doesn't change anything really unless scrolling down)

                    if (this.MouseWheelEvent != null) 
                    {
                        short HiWordVal = (short)((m.WParam.ToInt64() >> 16) & 0xffff);
                        Point pt = Cursor.Position;
                        MouseFilterEventArgs e = new MouseFilterEventArgs(MouseButtons.None, 0, pt.X, pt.Y, HiWordVal);
                        this.MouseWheelEvent(this, e);
                        return e.Accepted;     // Tell .NET if we'll use this message or not
                    }
                    else
                        return false;
                

                default:
                    return false;     // Don't use by default
            }
        }

        

        #endregion



        // Add message filter to application (starts it "working")
        public void AddFilter()
        {
            // First, make sure the attempt to remove any previous filter
            RemoveFilter();
            Application.AddMessageFilter(this); 
        }

        // Remove message filter (stops it from "working")
        public void RemoveFilter()
        {
            Application.RemoveMessageFilter(this);
        }
    }
    
    

    // Event Args used by the above event handler
    // Of course the base class doesn't implement or record whether you "use" the event, so we do that with extra properties/fields
    public class MouseFilterEventArgs : MouseEventArgs
    {
        private bool bUsed;
        public bool Accepted
        {
            get { return bUsed; }
            set { bUsed = value; }
        }
        public MouseFilterEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        { }
    }
}
