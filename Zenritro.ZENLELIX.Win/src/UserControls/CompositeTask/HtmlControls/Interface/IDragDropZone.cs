/*
 * Declares a drop target that holds drag items, belongs to a test question at a given index, and
 * raises mouse-over and mouse-leave events carrying HTML element event arguments.
 */
using System;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IDragDropZone : IContainer<IDragItem>, IIdElement
    {
        #region Properties

        TestQuestion TestQuestion { get; }

        int Index { get; }

        bool Highlighted { get; set; }

        /// <summary>
        /// AcceptsSingleItem, AcceptsDrop and IsDragPool are read-only, so any rules built on them
        /// stay inside each implementation.
        /// </summary>
        bool AcceptsSingleItem { get; }

        bool AcceptsDrop { get; }

        bool IsDragPool { get; }

        #endregion

        #region Events

        event EventHandler<HtmlElementEventArgs> MouseOver;

        event EventHandler<HtmlElementEventArgs> MouseLeave;

        #endregion

        #region Methods

        /// <summary>
        /// IDragItem.Parent points back to a zone, so that property and Children describe the same
        /// membership from two sides.
        /// </summary>
        void AddDragItem(IDragItem dragItem);

        void RemoveDragItem(IDragItem dragItem);

        void OnMouseOver(HtmlElementEventArgs e);

        #endregion
    }
}
