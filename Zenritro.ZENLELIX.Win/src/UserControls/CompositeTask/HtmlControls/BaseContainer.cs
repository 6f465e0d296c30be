/*
 * Abstract HTML item that renders its children in order as its inner content and passes a set
 * HtmlDocument on to every child.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// An HTML item that writes its children as its content and hands them the loaded document.
    /// </summary>
    internal abstract class BaseContainer<T> : HtmlItem, IContainer<T>
        where T : IHtmlItem
    {
        private readonly List<T> _children = new List<T>();

        protected BaseContainer()
        {
        }

        public List<T> Children
        {
            // Returns the live list, so callers add children to it directly.
            get { return _children; }
        }

        protected override void InnerToHtml(HtmlTextWriter writer)
        {
            foreach (T child in Children)
            {
                child.ToHtml(writer);
            }
        }

        /// <summary>
        /// Write-only: it passes the document to the children present at that moment, and children
        /// added afterwards do not receive it.
        /// </summary>
        public override HtmlDocument HtmlDocument
        {
            set
            {
                foreach (T child in Children)
                {
                    child.HtmlDocument = value;
                }
            }
        }
    }
}
