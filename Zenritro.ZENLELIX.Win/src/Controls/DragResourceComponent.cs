using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Win.Util;
using Zenritro.ZENLELIX.Win.UserControls;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Controls
{
    /// <summary>
    /// UC with drag&amp;drop resource picture, text and audio.
    /// Drag&amp;drop support is in UC DragDropZone
    /// </summary>
    internal class DragResourceComponent : Control
    {
        /// <summary>
        /// Margin if resource is in DragZone. Margin size have to be set into Container too.
        /// </summary>
        public const int DRAG_RESOURCE_DRAG_DROP_MARGIN = 2;

        /// <summary>
        /// Control for resource in ControlMode
        /// </summary>
        private ResourceControl resourceControlMode;

        /// <summary>
        /// Occures when sizing is completed
        /// </summary>
        public EventHandler SizingCompleted;

        /// <summary>
        /// Back color when drag
        /// </summary>
        private Color backColor;//back color when drag

        /// <summary>
        /// Task for resource
        /// </summary>
        private DragResource dragResource;

        /// <summary>
        /// Task for resource
        /// </summary>
        public DragResource DragResource
        {
            get { return dragResource; }
            private set { dragResource = value; }
        }

        /// <summary>
        /// State if component is draging or not
        /// </summary>
        private bool dragging;

        /// <summary>
        /// State if component is draging or not
        /// </summary>
        protected bool Dragging
        {
            get { return dragging; }
            set { dragging = value; }
        }


        /// <summary>
        /// True if this component is placeholder inserted to drag &amp; drop zone (at the very first time) 
        /// </summary>
        private bool isPlaceholder;

        /// <summary>
        /// True if this component is placeholder inserted to drag &amp; drop zone (at the very first time) 
        /// </summary>
        public bool IsPlaceholder
        {
            get { return isPlaceholder; }
            set { isPlaceholder = value; }
        }

        /// <summary>
        /// Get control mode
        /// </summary>
        public ResourceControl.ResurceControlMode ControlMode
        {
            get { return resourceControlMode.ControlMode; }
        }        

        /// <summary>
        /// Constructor
        /// </summary>
        public DragResourceComponent()
        {
            SetMargins();
        }

        public DragResourceComponent(DragResourceComponent dragResourceComponent)
        {
            SetMargins();

            if (dragResourceComponent.Controls.Count > 0)
            {
                Control control = dragResourceComponent.Controls[0];
                dragResourceComponent.ClearBorderThickness();
                this.Controls.Add(control);
                this.Size = control.Size;
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="dragResource">Resource</param>
        public virtual void Initialize(DragResource dragResource)
        {
            DragResource = dragResource;
            Controls.Clear();

            resourceControlMode = new ResourceControl() { Width = Width };
            if (dragResource.Type == ResourceType.Picture)
            {
                resourceControlMode.Initialize(dragResource.DisplayImage);
            }
            else
            {
                resourceControlMode.Initialize(dragResource.HtmlRenderedText, 14, "resource-text", null, false);
            }
            resourceControlMode.SizingComplete += new EventHandler<SizingCompleteEventArgs>(resourceControl_SizingComplete);
            this.Controls.Add(resourceControlMode);

            this.Size = resourceControlMode.Size;
        }

        /// <summary>
        /// occures when resource is sized
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">SizingCompleteEventArgs</param>
        private void resourceControl_SizingComplete(object sender, EventArgs e)
        {
            this.Size = (sender as ResourceControl).Size;
            OnSizingCompletedInvoke(this, e);
        }

        /// <summary>
        /// occures when some resource is sized
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void OnSizingCompletedInvoke(object sender, EventArgs e)
        {
            if (SizingCompleted != null)
            {
                SizingCompleted(this, e);
            }
        }

        /// <summary>
        /// Get DragZone container of resource
        /// </summary>
        public DragDropZone DragContainer
        {
            get
            {
                if (this.Parent is DragDropZone)
                {
                    return this.Parent as DragDropZone;
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Clear border thickness. Control is taken by drag and drop mechanism 
        /// </summary>
        public void ClearBorderThickness()
        {
            Dragging = true;
            backColor = BackColor;
            BackColor = SystemColors.Control;
            this.Controls.Remove(resourceControlMode);
        }

        /// <summary>
        /// Set border thickness. Control is put back after taking by drag and drop mechanism 
        /// </summary>
        public void SetBorderThickness()
        {
            BackColor = backColor;
            this.Controls.Add(resourceControlMode);
            Dragging = false;
        }

        /// <summary>
        /// SetMagins 
        /// </summary>
        private void SetMargins()
        {
            Margin = new Padding(DRAG_RESOURCE_DRAG_DROP_MARGIN, DRAG_RESOURCE_DRAG_DROP_MARGIN, DRAG_RESOURCE_DRAG_DROP_MARGIN, DRAG_RESOURCE_DRAG_DROP_MARGIN);
        }
    }
}
