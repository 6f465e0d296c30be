/*
 * A drop zone in an HTML-rendered drag-and-drop task that holds IDragItem children and renders
 * itself as a div with a fresh GUID id. The zone is first written out with ToHtml. Once
 * HtmlDocument is assigned, it finds its live element by that id, forwards the element's mouse
 * events, and rewrites the element's inline style whenever its contents, highlight or measured
 * width change. Until then MyElement is null: AddDragItem only records the child and style updates
 * do nothing. Moving an item takes it out of its former parent zone, and a single-item zone swaps
 * its current item back into that zone.
 */
#region namespaces.

using System;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Properties;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

#endregion

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    internal class DragDropZone : BaseContainer<IDragItem>, IDragDropZone
    {
        #region construcotr & properties

        /// <summary>
        /// Padding takes left, top, right and bottom, so this gives 2px sides and 1px top and
        /// bottom. Because the values differ, FormatStyle writes them with the four-value margin
        /// format.
        /// </summary>
        public static readonly Padding DEFAULT_MARGINS = new Padding(2,1,2,1);

        /// <summary>
        /// Added on every side in IE10 or later for tasks that are not text tasks, so each
        /// dimension grows by 4.
        /// </summary>
        private const int PADDING = 2;

        private const string HIGHLIGHT_COLOR = "#D3D3D3";
        private const string COLOR_GRAY = "#808080";
        /// <summary>
        /// Fills the same colour into border and background. The background colour appended
        /// afterwards in FormatStyle comes later in the same declaration, so that one takes effect
        /// for the background.
        /// </summary>
        private const string COLOR_GRAY_TEXT = "border-color:{0};background-color:{0};";
        private bool _displayGrayColor;
        private Size _size;
        /// <summary>
        /// Measured only for drag pools placed in a table. While it is 0, a default drag-pool width
        /// is used.
        /// </summary>
        private int _minWidth;


        public event EventHandler<HtmlElementEventArgs> MouseOver;

        public event EventHandler<HtmlElementEventArgs> MouseLeave;

        /// <summary>
        /// The drop target - reference to the TestQuestion object this drop zone is intended to correspond to. 
        /// </summary>
        public TestQuestion TestQuestion { get; private set; }

        /// <summary>
        /// Used to order the drop targets/zones within a question when we read them in one-by-one trying to match them up with test questions in a test record.
        /// </summary>
        public int Index { get; private set; }
        

        /// <summary>
        /// Example: a size of 100x30 becomes 104x34 under IE10 or later when isTextTask is false. A
        /// text task keeps 100x30.
        /// </summary>
        public DragDropZone(TestQuestion testQuestion, int index, bool displayGrayColor, bool isDragPool, Size size, bool acceptsSingleItem, bool isTextTask)
        {
            this.TestQuestion = testQuestion;
            this.Index = index;
            this._displayGrayColor = displayGrayColor;
            this.IsDragPool = isDragPool;
            _size = size;

            if (BrowserHelper.EmulationVersion >= DocumentCompatibleMode.IE10 && !isTextTask)
            {
                _size.Height += PADDING*2;
                _size.Width += PADDING*2;
            }

            this.AcceptsSingleItem = acceptsSingleItem;
            // The HtmlDocument setter and GetBounds both find the live div through this id.
            this.Id = Guid.NewGuid().ToString(); //NB: Needs to be unique id within the document.
            this.IsTextTask = isTextTask;
        }

        /// <summary>
        /// Same as the other constructor except that the zone is never a drag pool.
        /// </summary>
        public DragDropZone(TestQuestion testQuestion, int index, bool displayGrayColor, Size size, bool acceptsSingleItem, bool isTextTask)
        {
            this.TestQuestion = testQuestion;
            this.Index = index;
            this._displayGrayColor = displayGrayColor;
            _size = size;

            if (BrowserHelper.EmulationVersion >= DocumentCompatibleMode.IE10 && !isTextTask)
            {
                _size.Height += PADDING * 2;
                _size.Width += PADDING * 2;
            }

            this.AcceptsSingleItem = acceptsSingleItem;
            this.IsDragPool = false;
            this.Id = Guid.NewGuid().ToString(); //NB: Needs to be unique id within the document.
            this.IsTextTask = isTextTask;
        }

        #endregion
        public bool IsDragPool { get; private set; }

        public bool AcceptsSingleItem { get; private set; }

        public bool IsInsideText { get; set; }

        public bool IsTextTask { get; private set; }

        private Padding _margin = DEFAULT_MARGINS;
        public Padding Margin {
            get { return _margin; }
            set { _margin = value; }
        }

        /// <summary>
        /// Removes the drag item from this drop zone. 
        /// </summary>
        /// <param name="dragItem">the drag item to remove.</param>
        public void RemoveDragItem(IDragItem dragItem) {
            // The restyle does nothing before the zone is bound to an element.
            Children.Remove(dragItem);
            UpdateElementStyle();
        }

        /// <summary>
        /// Adds a drag item to this drop zone, swapping the current item back to the item's former zone when only a single item is accepted.
        /// </summary>
        /// <param name="dragItem">the drag item to add.</param>
        public void AddDragItem(IDragItem dragItem)
        {
            if (this.MyElement != null)
            {
              
                    // Requires dragItem.Parent to be set whenever the element is bound, because it
                    // is dereferenced on both branches.
                    var dragParentZone = dragItem.Parent;
                  
                    if (AcceptsSingleItem && Children.Count > 0)
                    {
                        var oldItem = Children[0];

                        Children.Remove(oldItem);
                        dragParentZone.RemoveDragItem(dragItem);
                        dragParentZone.AddDragItem(oldItem);
                        oldItem.Parent = dragParentZone;
                    }
                    else
                    {
                        dragParentZone.RemoveDragItem(dragItem);
                    }
               
                // Appending an element that is already in the DOM moves it, so Y's div leaves B's
                // div.
                MyElement.AppendChild(dragItem.MyElement);
            }

            // Runs whether or not the zone is bound, which lets children be registered before
            // rendering.
            Children.Add(dragItem);

            if (this.MyElement != null)
            {
                UpdateElementStyle();
            }
        }

        /// <summary>
        /// In IE7 mode or lower, an empty classed div is written before the zone's own div. The id
        /// attribute must be added just before the base renders the zone div so that the attribute
        /// lands on it.
        /// </summary>
        public override void ToHtml(HtmlTextWriter writer) {
            //Create the div to represent this.
            if (BrowserHelper.EmulationVersion <= DocumentCompatibleMode.IE7) {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, Resources.CSS_IE7Item); 
                writer.RenderBeginTag(ITEM_DIV);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Id, Id);
            base.ToHtml(writer, ITEM_DIV, true);
        }

        private string FormatStyle(bool isIE7, bool useCompleteBorder) {
            string s = BASE_STYLE;
            if(isIE7) {
                s += DISPLAY_BLOCK;
            }
            if(useCompleteBorder) {
                s += BORDER_STYLE;
            }
            return s;
        }

        /// <summary>
        /// Builds the inline style from scratch each time. Example with the default margins
        /// (2,1,2,1): the four-value margin 1,2,1,2 is used. An empty non-pool zone of width 104
        /// gets width 108, the 104 plus 2+2 horizontal margin. Fixed width and height apply only
        /// while the zone is empty, so a filled zone sizes to its content.
        /// </summary>
        protected override string FormatStyle() {
            bool useCompleteBorder = true;
            string s = FormatStyle(BrowserHelper.EmulationVersion <= DocumentCompatibleMode.IE7, useCompleteBorder);
            Padding margin = Margin;
            if(margin.Left == margin.Right && margin.Left == margin.Top && margin.Left == margin.Bottom) {
                s += string.Format(MARGIN_STYLE, margin.Left);
            }
            else {
                s += string.Format(MARGIN_STYLE_ALL, margin.Top, margin.Right, margin.Bottom, margin.Left);
            }
            if(IsDragPool) {
                if(_minWidth > 0) {
                    s += string.Format(WIDTH_STYLE, _minWidth.ToString(CultureInfo.InvariantCulture));
                }
                else {
                    s += DEFAULT_DRAGPOOL_WIDTH_STYLE;
                }
            }
            else if(this.Children.Count == 0 && _size.Width > 0) {
                s += string.Format(WIDTH_STYLE, _size.Width + Margin.Horizontal);
            }

            if(this.Children.Count == 0 && _size.Height > 0) {
                s += string.Format(HEIGHT_STYLE, _size.Height);
            }

            if (BrowserHelper.EmulationVersion >= DocumentCompatibleMode.IE10)
            {
                if (IsTextTask) { s += DISPLAY_BLOCK; }
                else { s += DISPLAY_INLINE_BLOCK; }

                // An empty zone inside text is not floated. A filled one is stacked on top with a
                // high z-index.
                if (IsInsideText)
                {
                    if (Children.Count == 0)
                    {
                        s += "float: none;";
                    }
                    else
                    {
                        s += "z-index: 999999;";
                    }
                }
            }

            // Empty zones are always drawn gray, whatever displayGrayColor is.
            if (_displayGrayColor || Children.Count == 0)
            {
                s += string.Format(COLOR_GRAY_TEXT, COLOR_GRAY);
            }

            // Goes last so highlighting overrides the gray background.
            s += string.Format(BACKGROUND_COLOR_STYLE, _highlighted ? HIGHLIGHT_COLOR : "transparent");

            return s;
        }

        /// <summary>
        /// Always true, so Highlighted follows only the assigned value.
        /// </summary>
        public bool AcceptsDrop { get { return true; } }

        private bool _highlighted;
        public bool Highlighted {
            get { return _highlighted; }
            // The style is rewritten only when the highlight state actually changes.
            set {
                if(value && AcceptsDrop) {
                    if(_highlighted == false) {
                        _highlighted = true;
                        UpdateElementStyle();
                    }
                }
                else if(_highlighted) {
                    _highlighted = false;
                    UpdateElementStyle();
                }
            }
        }

        private void UpdateElementStyle() {
            if(this.MyElement != null) {
                string style = FormatStyle();
                this.MyElement.Style = style;
            }
        }


        private string _id;
        public string Id {
            get { return _id; }
            set { _id = value; }
        }
        private HtmlElement _myElement;
        public HtmlElement MyElement {
            get { return _myElement; }
            private set { _myElement = value; }
        }

        /// <summary>
        /// Looks up the div by Id in the given document rather than using MyElement, so it also
        /// works on a document the zone is not bound to.
        /// </summary>
        public Rectangle GetBounds(HtmlDocument document) {
            if(document == null) {
                throw new ArgumentNullException("document");
            }
            var thisDiv = document.GetElementById(Id);
            var bounds = thisDiv.OffsetRectangle;
            return bounds;
        }

        /// <summary>
        /// Each assignment subscribes the mouse handlers again. The base setter runs last, after
        /// this zone's own element is bound.
        /// </summary>
        public override HtmlDocument HtmlDocument {
            set {
                this.MyElement = value.GetElementById(Id);
                this.SubscribeToEvents();
                // Drag-pool width example: a body scroll width of 1000 and a first child width of
                // 600, capped to 500, give _minWidth = 970 - 500 = 470. A first child width of 300
                // gives 670.
                if(this.IsDragPool && this.MyElement.Parent.TagName.Equals(HTML_TABLE, StringComparison.InvariantCultureIgnoreCase)) {
                    var tableElement = this.MyElement.Parent.Parent;
                    var width = value.Body.ScrollRectangle.Width;
                    var tdElement = tableElement.Children[0].ClientRectangle.Width;
                    if(tdElement > (width/2)) {
                        tdElement = (width/2);
                    }
                    _minWidth = (int)(value.Body.ScrollRectangle.Width*0.97) - tdElement; // I made this number up - it looks good in real life - there is sometimes overflow

                    this.UpdateElementStyle();
                }
                base.HtmlDocument = value;
            }
        }

        private void SubscribeToEvents() {
            this.MyElement.MouseOver += new HtmlElementEventHandler(HoverElement);
            this.MyElement.MouseLeave += new HtmlElementEventHandler(Leave);
        }

        /// <summary>
        /// Raised again with the zone, not the element, as sender.
        /// </summary>
        private void HoverElement(object sender, HtmlElementEventArgs e) {
            if (MouseOver != null) {
                MouseOver(this, e);
            }
        }

        private void Leave(object sender, HtmlElementEventArgs e) {
            if (MouseLeave != null) {
                MouseLeave(this, e);
            }
        }

        /// <summary>
        /// Lets other code raise MouseOver for this zone as if the pointer had entered it.
        /// </summary>
        public void OnMouseOver(HtmlElementEventArgs e)
        {
            if (MouseOver != null) HoverElement(this, e);  

        }
    }
}
