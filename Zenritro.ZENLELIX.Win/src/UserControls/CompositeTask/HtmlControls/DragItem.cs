/*
 * Shows one test answer as a draggable div in a browser-hosted document. ToHtml first saves a
 * picture answer's resized image to a temporary file. It then writes an outer div with this item's
 * GUID id and style classes, holding either the converted text or a div that uses the image as its
 * background. Once the page is loaded, setting HtmlDocument finds that div by id, routes its mouse
 * events to this item's handlers and keeps the element, so that Selected and Parent can restyle it
 * later. Dispose deletes the temporary file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web.UI;
using System.IO;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
	/// <summary>
	/// Summary description for DragItem.
	/// </summary>
	internal class DragItem : HtmlItem, IDragItem, IIdElement, IDisposable
	{
		#region [ Declaration(s) ]

		/// <summary>
		/// The trailing space is written after the item only when the zone accepts several items.
		/// SetParent trims it and adds it back, so the markup stays consistent when the item moves
		/// between kinds of zone.
		/// </summary>
		private const char BlankChar = ' ';
		private static readonly Padding _itemPadding = new Padding(5, 0, 5, 0);

		/// <summary>
		/// Defines border thickness.
		/// </summary>
		public static readonly Padding BorderWidth = new Padding(1, 1, 1, 1);

		private TestAnswer _testAnswer;
		private string _tempFile;
		/// <summary>
		/// Fires when it mouses down on DragItem.
		/// </summary>
		public event EventHandler<HtmlElementEventArgs> MouseDown;
		public EventHandler<HtmlElementEventArgs> MouseOver;
		public EventHandler<HtmlElementEventArgs> MouseLeave;
		private IDragDropZone _parent;
		ITextMarkupConvertorForClient _textMarkupConvertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
		private bool _clone;
		private bool _enableSingleClick;
		private bool _selected;
		private HtmlElement _htmlElement;
		private string _id;

		#endregion

		/// <param name="testAnswer">The TestAnswer that this item should be bind to.</param>
		/// <param name="DragDropZone">The container of this Drag item.</param>
		public DragItem(TestAnswer testAnswer, DragDropZone DragDropZone, bool clone, bool enableSingleClick = true)
		{
			_testAnswer = testAnswer;
			_parent = DragDropZone;
			// A new GUID for each instance links the rendered div to the element that HtmlDocument
			// and AttachEvents later find with GetElementById.
			Id = Guid.NewGuid().ToString();
			_clone = clone;
			_enableSingleClick = enableSingleClick;
		}

		public Zenritro.ZENLELIX.Business.ModelCP2.Resource Resource
		{
			get { return _testAnswer.Answer.Resource; }
		}

		public ResourceType ResourceType
		{
			get
			{
				// An answer with no resource is treated as text, so Text falls back to the
				// answer's own AnswerText.
				if (_testAnswer.Answer.Resource == null)
				{
					return ResourceType.Text;
				}

				return _testAnswer.Answer.Resource.Type;
			}
		}

		public string Text
		{
			get
			{
				if (ResourceType == ResourceType.Text)
				{
					if (Resource != null)
					{
						// A text resource takes priority over AnswerText, and both go through the
						// client markup converter before display.
						return _textMarkupConvertor.ConvertTextForView(Resource.Text, "");
					}
					return _textMarkupConvertor.ConvertTextForView(_testAnswer.Answer.AnswerText, "");
				}
				return null;
			}
		}

		public int WidthEstimate
		{
			get
			{
				// Resource types other than text and picture estimate a width of zero.
				int width = 0;
				if (ResourceType == ResourceType.Text)
				{
					// Text is measured with the common font family and size, and a picture uses
					// its scaled width from Common.GetImageSize.
					Size size = TextRenderer.MeasureText(Text, new Font(Common.TextFontFamily, (float)Common.TextFontSize));
					width = size.Width;
				}
				else if (ResourceType == ResourceType.Picture)
				{
					width = GetImageSize().Width;
				}
				return width;
			}
		}

		private string _value;

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Get all child nodes formatted in HTML. Each node is formatted individually.
		/// </summary>
		/// <param name="writer">The writer where the html is placed.</param>
		public override void ToHtml(HtmlTextWriter writer)
		{
			// This must run before the content is rendered, because GetImageStyle builds the
			// background URL from the _tempFile set here.
			FormatResourceOrReference();
			writer.AddAttribute(HtmlTextWriterAttribute.Id, Id);
			writer.AddAttribute("unselectable", "on");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			string styleClass = string.Empty;
			if (_clone)
			{
				styleClass += "cs-answer-clone";
			}

			// For example, a clone with single click on emulation version 10000 or higher gets
			// "cs-answer-clone cs-draggable-element". With neither condition true, no class
			// attribute is written.
			if (_enableSingleClick && (int)BrowserHelper.EmulationVersion >= 10000)
			{
				if (!string.IsNullOrEmpty(styleClass))
				{
					styleClass += " ";
				}
				styleClass += "cs-draggable-element";
			}
			if (!String.IsNullOrEmpty(styleClass))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, styleClass);
			}
			ToHtml(writer, HtmlTextWriterTag.Div.ToString(), true);
			if (_parent != null && !_parent.AcceptsSingleItem)
			{
				writer.Write(BlankChar);
			}

			writer.RenderEndTag();
		}

		protected override void InnerToHtml(HtmlTextWriter writer)
		{
			switch (ResourceType)
			{
				case ResourceType.Picture:
					// A picture is drawn as an empty div with the temporary file as its CSS
					// background, sized to the scaled image.
					string style = GetImageStyle();
					writer.AddAttribute(HtmlTextWriterAttribute.Style, style);
					writer.RenderBeginTag(HtmlTextWriterTag.Div);
					writer.RenderEndTag();
					break;
				case ResourceType.Text:
					writer.Write(Text);
					break;
			}
		}

		private Size GetImageSize()
		{
			return Common.GetImageSize(Resource.Image.Size);
		}

		private string GetImageStyle()
		{
			Size imgSize = GetImageSize();
			string style = string.Format("background-image:url('file:///{0}'); width: {1}px; height: {2}px;", _tempFile.Replace("\\", "/"), imgSize.Width, imgSize.Height);

			return style;
		}

		private bool IsLast
		{
			get
			{
				// This is true only when the item is its zone's final child, and false when it has
				// no parent.
				return _parent != null && _parent.Children.IndexOf(this) == _parent.Children.Count - 1;
			}
		}

		public bool Selected
		{
			get { return _selected; }
			set
			{
				_selected = value;

				// Before HtmlDocument is set there is no element, so only the flag is stored, and
				// the highlight is not drawn by this setter.
				if (MyElement != null)
				{
					MyElement.Style = Selected ? "background-color: #F6CEE3" : string.Empty;
				}
			}
		}

		private void SetParent()
		{
			if (MyElement != null)
			{
				// The style is computed again because the float rule in FormatStyle depends on
				// whether the new parent is a drag pool.
				MyElement.FirstChild.Style = FormatStyle();
				if (_parent != null)
				{
					// Trimming first stops spaces from building up when the item moves again and
					// again between zones that accept several items.
					string tmpInnHtml = MyElement.InnerHtml.TrimEnd(BlankChar);
					MyElement.InnerHtml = _parent.AcceptsSingleItem ? tmpInnHtml : tmpInnHtml + BlankChar;
				}
			}
		}

		public Padding Padding
		{
			get
			{
				if (ResourceType == ResourceType.Picture)
				{
					// Pictures get no padding, while text gets 5px on the left and the right.
					return new Padding();
				}
				return _itemPadding;
			}
		}

		protected override string FormatStyle()
		{
			string str = "cs-drag-item";
			// The border is transparent, so the 1px width takes up space without drawing a visible
			// line.
			str += string.Format("border-style: solid; border-color: transparent; border-width: {0}px {1}px {2}px {3}px;", BorderWidth.Top, BorderWidth.Right, BorderWidth.Bottom, BorderWidth.Left);
			if (ResourceType == ResourceType.Text)
			{
				str += string.Format("padding: {0}px {1}px {2}px {3}px;", Padding.Top, Padding.Right, Padding.Bottom, Padding.Left);
			}
			else if (ResourceType == ResourceType.Picture && (int)BrowserHelper.EmulationVersion >= 10000)
			{
				str += "vertical-align: middle; height: -webkit-fill-available;";
			}
			// Items in the drag pool float left, so they line up side by side.
			if (_parent != null && _parent.IsDragPool)
			{
				str += "float:left;";
			}

			return str;
		}

		private void FormatResourceOrReference()
		{
			if (ResourceType == ResourceType.Picture)
			{
				// The image is saved at the scaled size from GetImageSize with bilinear
				// interpolation. The path is kept for GetImageStyle and is deleted in Dispose.
				_tempFile = ResourcePersister.SaveResizedToTempFile(Resource, GetImageSize(), true, System.Drawing.Drawing2D.InterpolationMode.Bilinear, true);
			}
		}

		public HtmlDocument HtmlDocument
		{
			set
			{
				// The rendered markup must already be in the document, since both steps look up
				// the element by Id.
				AttachEvents(value);
				_htmlElement = value.GetElementById(Id);
			}
		}

		public TestAnswer TestAnswer
		{
			get
			{
				return _testAnswer;
			}
		}

		public void Dispose()
		{
			if (_tempFile != null)
			{
				File.Delete(_tempFile);
				_tempFile = null;
			}
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		#region [ Event(s) ]

		private void AttachEvents(HtmlDocument doc)
		{
			HtmlElement e = doc.GetElementById(Id);
			e.MouseDown += new HtmlElementEventHandler(ItemMouseDown);
			e.MouseOver += new HtmlElementEventHandler(ItemMouseOver);
			e.MouseLeave += new HtmlElementEventHandler(ItemMouseLeave);
		}

		private void ItemMouseDown(object sender, HtmlElementEventArgs e)
		{
			if (this.MouseDown != null)
			{
				this.MouseDown(this, e);
			}
		}

		private void ItemMouseOver(object sender, HtmlElementEventArgs e)
		{
			if (this.MouseOver != null)
			{
				this.MouseOver(this, e);
			}

			// Unlike the other handlers, mouse-over is also passed on to the parent zone, so this
			// handler needs a parent.
			_parent.OnMouseOver(e);
		}

		private void ItemMouseLeave(object sender, HtmlElementEventArgs e)
		{
			if (this.MouseLeave != null)
			{
				this.MouseLeave(this, e);
			}
		}

		#endregion

		public Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface.IDragDropZone Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				// Assigning the same zone does nothing. A new zone adds this item to its children
				// unless it is already there, and then the element is restyled. The value must not
				// be null.
				if (_parent != value)
				{
					if (!value.Children.Contains(this))
						value.AddDragItem(this);
					_parent = value;
					SetParent();
				}
			}
		}

		public HtmlElement MyElement
		{
			get { return _htmlElement; }
		}
	}
}
