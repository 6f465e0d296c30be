/*
 * Declares a draggable HTML element with text and a test answer; its settable Parent links it to
 * the drop zone that holds it.
 */
using System;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IDragItem : IIdElement, IText
    {
        #region Properties

        TestAnswer TestAnswer { get; }

        IDragDropZone Parent { get; set; }

        bool Selected { get; set; }

        #endregion

        #region Events

        event EventHandler<HtmlElementEventArgs> MouseDown;

        #endregion
    }
}
