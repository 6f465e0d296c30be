using System;
using System.Web.UI;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
	/// <summary>
	/// Summary description for TableCell.
	/// </summary>
	internal class TableCell : BaseContainer<IHtmlItem>, IIdElement
	{
		private bool _fixMaxWidth;
		private String _strAditionalStyle;
		private String _id;
		private System.Windows.Forms.HtmlElement _htmlElement;

		public TableCell(TableRow Parent)
		{
			Parent.Children.Add(this);
		}

		/// <param name="Parent">The row that this cell's to be added to.</param>
		/// <param name="strSyle">The custom text style to be applied to this cell.</param>
		public TableCell(TableRow Parent, String strSyle)
		{
			this._strAditionalStyle = strSyle;
			Parent.Children.Add(this);
		}

		/// <param name="Parent">The row that this cell's to be added to.</param>
		/// <param name="fixMaxWidth">Sets the max width of this cell to the half of parent. When cell was longer then half of parent</param>
		public TableCell(TableRow Parent, bool fixMaxWidth)
		{
			Parent.Children.Add(this);
			_fixMaxWidth = fixMaxWidth;
			Id = Guid.NewGuid().ToString();
		}

		public TableCell(TableRow Parent, bool fixMaxWidth, string strSyle)
		{
			this._strAditionalStyle = strSyle;
			Parent.Children.Add(this);
			_fixMaxWidth = fixMaxWidth;
			Id = Guid.NewGuid().ToString();
		}

		public override void ToHtml(HtmlTextWriter writer)
		{
			if (_fixMaxWidth)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Id, Id);
			}
			ToHtml(writer, "td", true);
		}

		protected override string FormatStyle()
		{
			string style = "";

			if (_fixMaxWidth)
			{
				style += "word-wrap:break-word;";
			}

			if (!String.IsNullOrEmpty(_strAditionalStyle))
			{
				style += _strAditionalStyle + ";";
			}

			return style;
		}

		public override System.Windows.Forms.HtmlDocument HtmlDocument
		{
			set
			{
				if (_fixMaxWidth)
				{
					_htmlElement = value.GetElementById(Id);

					FixMaxWidth();
				}
				base.HtmlDocument = value;
			}
		}

		private void FixMaxWidth()
		{
			if (_fixMaxWidth)
			{
				int maxWidth = _htmlElement.Parent.Parent.Parent.Parent.OffsetRectangle.Width;
				if (_htmlElement.OffsetRectangle.Width > maxWidth / 2)
				{
					_htmlElement.Style = FormatStyle() + String.Format("max-width:{0}px", _htmlElement.Parent.Parent.Parent.Parent.OffsetRectangle.Width / 2);
				}
			}
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public System.Windows.Forms.HtmlElement MyElement
		{
			get { return _htmlElement; }
			private set { _htmlElement = value; }
		}
	}
}
