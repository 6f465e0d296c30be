/*
 * Lets the user drag items between HTML drop zones shown in a WebBrowser, then writes each item's
 * zone and position into its answer. A left mouse-down on a zone child starts the drag and shows a
 * floating ResourceControl holding a copy of the item's HTML. A mouse message filter then moves
 * that copy on each mouse move and ends the drag on button release. Zone mouse-over and
 * mouse-leave events decide which zone is the highlighted drop target, and ending the drag over
 * one reparents the item there and raises Answered. While the cursor is near the top or bottom
 * edge of the scrollable area, a timer keeps scrolling it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.BL;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;
using Timer = System.Windows.Forms.Timer;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask
{
    internal class DragDropZoneHandler : IAnswerableComponent, IDisposable
    {
        #region Fields

        /// <summary>
        /// Floating copy of the dragged item's HTML, hidden except while dragging; its Parent is
        /// the area control given to the constructor, and its Location is computed in that parent's
        /// client coordinates.
        /// </summary>
        private ResourceControl _dragControl;
        private WebBrowser _webBrowser;
        private Timer _scrollTimer;
        private ScrollableControl _scrollControl;
        private MouseMessageFilter _mouseFilter;

        /// <summary>
        /// Item being dragged, set by beginDrag; it is not cleared when the drag ends, so
        /// cancelDrag and endDrag can still reach it.
        /// </summary>
        private DragItem _currentDraggedItem;
        /// <summary>
        /// Zone that would receive the item if the drag ended now; null when no zone is
        /// highlighted.
        /// </summary>
        private DragDropZone _currentOverZone;
        private List<DragDropZone> _zones;

        /// <summary>
        /// True from beginDrag until cancelDrag; the filter handlers return at once, and zone
        /// mouse-over highlights nothing, while it is false.
        /// </summary>
        private bool _mouseButtonDown;
        /// <summary>
        /// Subtracted from the cursor position to place the drag control: half its width across and
        /// its height plus one down, so the control sits centred just above the cursor.
        /// </summary>
        private Point _controlOffset;
        /// <summary>
        /// Pixels per scroll step: positive scrolls down, negative up; set by checkForScroll and
        /// possibly clamped in updateScroll.
        /// </summary>
        private int _scrollSpeed;
        private EventHandler _answered;
        /// <summary>
        /// ScrollRate is the base step in pixels; ScrollStickyArea is the height of the bands at
        /// the top and bottom of the scroll area that start auto-scrolling.
        /// </summary>
        public static int ScrollRate = 3;
        public static int ScrollStickyArea = 50;

        #endregion



        #region Constructor

        public DragDropZoneHandler(ContainerControl areaControl,
            ScrollableControl area,
            WebBrowser browser)
        {
            _zones = new List<DragDropZone>();

            _dragControl = new ResourceControl
                               {
                                   Parent = areaControl,
                                   Visible = false,
                                   Width = areaControl.Width,
                                   BodyMargin = new Padding(5, 0, 5, 20)
                               };
            _dragControl.Initialize("", Common.TextFontSize, "px", "", true);

            // Moves and releases during a drag arrive through this filter rather than through the
            // zone elements; AddFilter activates it until Dispose calls RemoveFilter.
            _mouseFilter = new MouseMessageFilter();
            _mouseFilter.MouseMoveEvent += mouseMove;
            _mouseFilter.MouseUpEvent += mouseUp;

            _mouseFilter.AddFilter();

            _webBrowser = browser;
            _scrollControl = area;

            // Ticks every 50 ms while the cursor rests in a sticky band, so scrolling continues
            // without further mouse movement.
            _scrollTimer = new Timer { Interval = 50 };
            _scrollTimer.Tick += scrollTimer_Tick;
        }


        #endregion

        #region Drag drop management
        
        private void mouseMove(object sender, MouseFilterEventArgs e)
        {
            if (! _mouseButtonDown) { return; }

            // A move that arrives with the left button already released ends the drag just as a
            // button-up would.
            if ((e.Button & MouseButtons.Left) == MouseButtons.None)
            {
                endDrag();
                return;
            }

            updateDragPosition(e.Location, true);

            e.Accepted = false;
        }

        private void mouseUp(object sender, MouseFilterEventArgs e)
        {
            if (! _mouseButtonDown) { return; }
            endDrag();
        }

        /// <summary>
        /// Runs on a left mouse-down on a zone child: marks the drag active, copies the item's HTML
        /// into the drag control, selects the item and places the control at the cursor.
        /// </summary>
        private void beginDrag(DragItem dragItem)
        {
            _mouseButtonDown = true;
            _currentDraggedItem = dragItem;

            var html = dragItem.MyElement.InnerHtml;
            html = html.Replace("<br>", "<br><br>");
            _dragControl.InnerHtml = "<div>" + html + "</div>";

            _currentDraggedItem.Selected = true;

            Point globalMouseLocation;
            globalMouseLocation = Cursor.Position;

            var localMousePosition = _webBrowser.PointToClient(globalMouseLocation);
            // Only the Point variable is reused: both coordinates are overwritten, so a control
            // 200 pixels wide and 40 high gives an offset of (100, 41).
            _controlOffset = localMousePosition;
            _controlOffset.X = _dragControl.Width / 2;
            _controlOffset.Y = _dragControl.Height + 1;

            // This first placement subtracts only half the vertical offset, so with offset (100,
            // 41) a cursor at (300, 200) in parent coordinates puts the control at (200, 180),
            // while later moves would put it at (200, 159).
            var localControlPosition = _dragControl.Parent.PointToClient(globalMouseLocation);
            localControlPosition.X -= _controlOffset.X;
            localControlPosition.Y -= _controlOffset.Y / 2;

            _dragControl.Location = localControlPosition;

            //Set the USC visible
            _dragControl.BringToFront();
            _dragControl.Visible = true;

            _webBrowser.Focus();
        }

        /// <summary>
        /// mousePosition is treated as a screen point, as Cursor.Position is; loadUpdate is false
        /// when updateScroll calls back here, so checkForScroll cannot re-enter updateScroll.
        /// </summary>
        private void updateDragPosition(Point mousePosition, bool loadUpdate)
        {
            var localControlPosition = _dragControl.Parent.PointToClient(mousePosition);
            localControlPosition.X -= _controlOffset.X;
            localControlPosition.Y -= _controlOffset.Y;

            _dragControl.Location = new Point(localControlPosition.X, localControlPosition.Y);

            //Prevented updating if we are using this to scroll
            if(loadUpdate) { checkForScroll(mousePosition); }
            
        }

        /// <summary>
        /// Dropping outside a highlighted zone only hides the control and leaves the item where it
        /// was; otherwise the item is moved by setting its Parent to the target zone, and Answered
        /// is raised.
        /// </summary>
        private void endDrag()
        {
            cancelDrag();
            if (_currentOverZone != null)
            {
                _currentOverZone.Highlighted = false;
                _currentDraggedItem.Parent = _currentOverZone;
                informAnswered();
                _currentOverZone = null;
            }
        }

        private void cancelDrag()
        {
            _scrollTimer.Stop();
            _mouseButtonDown = false;

            _dragControl.Visible = false;
            _currentDraggedItem.Selected = false;
        }

        /// <summary>
        /// Subscribers receive this handler as sender and null as the event args.
        /// </summary>
        private void informAnswered()
        {
            if (_answered != null)
            {
                _answered(this, null);
            }
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Subscribes to the zone's hover events and to mouse-down on the children it holds now; an
        /// item later dropped into a zone keeps the handler it got in its first zone. Registering a
        /// zone twice adds duplicate handlers and a second list entry.
        /// </summary>
        public void RegisterDragDropZone(DragDropZone zone)
        {
            zone.MouseLeave += ddzone_MouseLeave;
            zone.MouseOver += ddzone_MouseOver;

            zone.Children.ForEach(child => child.MouseDown += dragItem_MouseDown);
            _zones.Add(zone);
        }

        #endregion

        #region Events

        void dragItem_MouseDown(object sender, HtmlElementEventArgs e)
        {
            // The equality test allows only a pure left press; left held together with another
            // button does not start a drag.
            if (e.MouseButtonsPressed == MouseButtons.Left)
            {
                var dragItem = sender as DragItem;
                beginDrag(dragItem);
            }
        }

        /// <summary>
        /// While dragging, the hovered zone becomes the target unless it is already the target or
        /// is the zone that currently holds the dragged item; the previous target loses its
        /// highlight first.
        /// </summary>
        void ddzone_MouseOver(object sender, HtmlElementEventArgs e)
        {
            if (_mouseButtonDown)
            {
                _dragControl.Visible = true;
            }

            var newZone = sender as DragDropZone;
            if (_mouseButtonDown && _currentOverZone != newZone && newZone != _currentDraggedItem.Parent)
            {
                if (_currentOverZone != null)
                {
                    _currentOverZone.Highlighted = false;
                }
                _currentOverZone = newZone;
                _currentOverZone.Highlighted = true;
            }

        }

        /// <summary>
        /// Leaving any zone clears the target, whichever zone it was; the mouse-over of the next
        /// zone sets it again.
        /// </summary>
        void ddzone_MouseLeave(object sender, HtmlElementEventArgs e)
        {
            if (_currentOverZone != null)
            {
                _currentOverZone.Highlighted = false;
                _currentOverZone = null;
            }
        }

        #endregion

        #region Scroll Down Methods
        /// <summary>
        /// Chooses direction and speed from the cursor's distance to the area's edges. With
        /// ScrollStickyArea 50, ScrollRate 3 and an area 400 high: Y above 385 scrolls down by 6,
        /// above 350 by 3, below 15 up by 6, below 50 up by 3, and anything between stops the
        /// timer.
        /// </summary>
        private void checkForScroll(Point mousePosition)
        {
            var scrollInfo = _scrollControl.VerticalScroll;
            // Without a visible vertical scrollbar there is nothing to scroll, so any running
            // timer is stopped.
            if (!scrollInfo.Visible) { _scrollTimer.Stop(); return; }
            var scrollControlMousePos = _scrollControl.PointToClient(mousePosition);

            if (scrollControlMousePos.Y > _scrollControl.Height - ScrollStickyArea)
            {
                //Scroll down twice as fast if mouse is behind scroll area
                _scrollSpeed = (scrollControlMousePos.Y > _scrollControl.Height - 0.3 *
                ScrollStickyArea) ? (2 * ScrollRate) : ScrollRate;
                // One step is taken at once; the timer then repeats steps while the cursor stays
                // in the band.
                updateScroll();
                if (!_scrollTimer.Enabled) { _scrollTimer.Start(); }
            }
            else if (scrollControlMousePos.Y < ScrollStickyArea)
            {
                //Scroll up  twice as fast if mouse is behind scroll area
                _scrollSpeed = (scrollControlMousePos.Y < 0.3 *
                ScrollStickyArea) ? (-2 * ScrollRate) : (-ScrollRate);
                updateScroll();
                if (!_scrollTimer.Enabled) { _scrollTimer.Start(); }
            }
            else
            {
                _scrollTimer.Stop();
            }
        }

        /// <summary>
        /// Takes one step clamped to the remaining range and stops the timer at either end: Value
        /// 95, Maximum 100 and speed 6 scroll down by 5. The upward branch stores its clamp in
        /// _scrollSpeed, so later ticks keep the smaller step until checkForScroll sets it again;
        /// the downward branch clamps only a local.
        /// </summary>
        private void updateScroll()
        {
            var scrollInfo = _scrollControl.VerticalScroll;
            if (_scrollSpeed > 0 && _scrollControl.VerticalScroll.Value < scrollInfo.Maximum)
            {
                int canScrollDown = _scrollControl.VerticalScroll.Maximum - _scrollControl.VerticalScroll.Value;

                int currentRate = (_scrollSpeed > canScrollDown) ? canScrollDown : _scrollSpeed;
                _scrollControl.VerticalScroll.Value += currentRate;

                //Snap the drag control to the position of the cursor in case the page scrolls
                updateDragPosition(Cursor.Position, false);
            }
            else if (_scrollSpeed < 0 && _scrollControl.VerticalScroll.Value > scrollInfo.Minimum)
            {
                int canScrollUp = _scrollControl.VerticalScroll.Value - _scrollControl.VerticalScroll.Minimum;

                _scrollSpeed = (-_scrollSpeed > canScrollUp) ? (-canScrollUp) : _scrollSpeed;
                _scrollControl.VerticalScroll.Value += _scrollSpeed;

                updateDragPosition(Cursor.Position, false);
            }
            else
            {
                _scrollTimer.Stop();
            }
        }

        private void scrollTimer_Tick(object sender, EventArgs e)
        {
            updateScroll();
        } 

        #endregion
        #region IAnswerableComponent Members

        public event EventHandler Answered
        {
            add { _answered += value; }
            remove { _answered -= value; }
        }

        /// <summary>
        /// Items in a zone without a TestQuestion get a null answered value and index 0; items in a
        /// question zone get that question's Id and the zone's Index plus their position, so a zone
        /// with Index 4 holding three items gives 4, 5 and 6. Always returns true.
        /// </summary>
        public bool UpdateAnswers()
        {
            foreach (var zone in _zones)
            {
                if (zone.TestQuestion == null)
                {
                    zone.Children.ForEach(child =>
                        {
                            var answer = child.TestAnswer;
                            answer.AnsweredValue = null;
                            answer.DropZoneIndex = 0;
                        });
                }
                else 
                {
                    if (zone.Children.Count == 1) { 
                        var item = zone.Children[0];
                        item.TestAnswer.AnsweredValue = zone.TestQuestion.Question.Id;
                        item.TestAnswer.DropZoneIndex = zone.Index;
                    } else if (zone.Children.Count > 1) {
                        for (int i = 0; i < zone.Children.Count; i++) {
                            var item = zone.Children[i];
                            item.TestAnswer.AnsweredValue = zone.TestQuestion.Question.Id;
                            item.TestAnswer.DropZoneIndex = zone.Index + i;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops scrolling, ends any drag state, hides the drag control and detaches the mouse
        /// filter added in the constructor.
        /// </summary>
        public void Dispose()
        {
            _scrollTimer.Stop();
            _mouseButtonDown = false;

            _dragControl.Visible = false;

            _mouseFilter.RemoveFilter();
        }

        #endregion

    }
}
