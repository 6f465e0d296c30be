/*
 * Builds a Windows Forms control for a composite task: an optional drag zone at the top, then a
 * flow panel holding one run of text blocks, drop zones, combo boxes and text boxes for each task
 * line. Every answerable or validated child is kept in a list, so this control can raise a single
 * Answered event and combine their answers and validation results. Resources are dragged between
 * drop zones through a mouse message filter that moves a floating copy and auto-scrolls the
 * grandparent panel near its edges. Redraw stays suspended by a nested counter until every text
 * block reports that its sizing is complete; only then are the lines aligned and the height
 * recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Controls;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using System.Drawing;
using Zenritro.ZENLELIX.Business.ModelCP2;
using MyAppZenritro.ZENLELIX.Win.Controls;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public partial class CompositeTaskControl : UserControl, IAnswerableComponent, IResizableComponent, IValidatedComponents
    {
        /// <summary>
        /// Public static and mutable, so a change affects every instance. AutoScroll uses it as the
        /// pixel step per scroll and doubles it close to the panel edge.
        /// </summary>
        public static int ScrollStep = 2;
        /// <summary>
        /// Depth in pixels of the band at the top and bottom of the scrollable panel where dragging
        /// starts auto-scroll. The inner 30% of this band (15 px at the default) scrolls at double
        /// speed.
        /// </summary>
        public static int ScrollableMargin = 50;

        /// <summary>
        /// The flow panel is made this many pixels narrower than the control when it is created.
        /// </summary>
        private const int FlowPanelWidthMargin = 30;
        /// <summary>
        /// Extra top margin that FlowLayoutBehaviours adds to every control after centring it
        /// within its line.
        /// </summary>
        private const int LineTopMargin = 3;

        /// <summary>
        /// Only wires events: matching the parent's width and the auto-scroll tick. No task content
        /// exists until InitializeFromTask runs.
        /// </summary>
        public CompositeTaskControl()
        {            
            this.ParentChanged += CompositeTaskControl_ParentChanged;
            _ScrollTimer.Tick += _ScrollTimer_Tick; 
        }

        /// <summary>
        /// Keeps the control as wide as its new parent's client width, minus its own left and right
        /// margins.
        /// </summary>
        void CompositeTaskControl_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                this.Width = this.Parent.Width - this.Margin.Left - this.Margin.Right;
            }
        }

        /// <summary>
        /// Wires the events through the parameterless constructor first, then builds the content
        /// from the task.
        /// </summary>
        public CompositeTaskControl(ICompositeTask _compositeTask)
            : this()
        {            
            InitializeFromTask(_compositeTask);
        }

        /// <summary>
        /// The setter rebuilds all content through InitializeFromTask, so assigning a task is not a
        /// plain field store.
        /// </summary>
        public ICompositeTask CompositeTask
        {
            get
            {
                return _compositeTask;
            }
            set
            {
                InitializeFromTask(value);
            }
        }

        /// <summary>
        /// Redraw is suspended for the whole build. Each text block created in InitializeTaskLine
        /// suspends it once more and releases it in RC_SizingComplete, so the control is repainted
        /// only after the last text block has sized itself. The lists of components and drop zones
        /// are replaced on each call.
        /// </summary>
        public void InitializeFromTask(ICompositeTask _compositeTask)
        {
            StartSpy();
            {                
                this._AnswerableComponents = new List<IAnswerableComponent>();
                this._ValidatedComponents = new List<IValidatedComponent>();
                this._compositeTask = _compositeTask;
                int dragZoneHeight = 0;
                _dropzones = new List<DragDropZone>();
                // The drag zone is optional. When it exists it becomes the first entry in
                // _dropzones, so resources can be dragged back into it, and the flow panel starts
                // below its height plus vertical margins.
                if (_compositeTask.DragZone != null)
                {
                    InitialiseDragZone(_compositeTask);
                    this.dragZoneControl.SizeChanged += new EventHandler(dragZoneControl_SizeChanged);
                    dragZoneHeight = this.dragZoneControl.Height + this.dragZoneControl.Margin.Bottom + this.dragZoneControl.Margin.Top;
                }
                // Auto-sizing lets the panel grow and shrink with its lines. UpdateHeight and
                // ResizeHeight read its height to size this control.
                this.flowQuestionData = new FlowLayoutPanel()
                    {
                        Top = dragZoneHeight,
                        AutoSize = true,
                        Parent = this,
                        Width = this.Width - FlowPanelWidthMargin,
                        Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
                        AutoSizeMode = AutoSizeMode.GrowAndShrink,
                        MinimumSize = new Size(this.Width, 0)
                    };

                foreach (TaskLine taskLine in _compositeTask.TaskLines)
                {
                    InitializeTaskLine(_compositeTask.TaskType, taskLine, _compositeTask.DragZone);
                }

                // The mouse filter is installed only after every drop zone exists, because its
                // handlers walk _dropzones.
                StartMouseFilter();
                ResizeHeight();
                FinishSpy();
            }
        }

        /// <summary>
        /// After the drag zone resizes, the flow panel is moved to sit 20 px below the drag zone's
        /// height; margins are not included here, unlike the first placement.
        /// </summary>
        void dragZoneControl_SizeChanged(object sender, EventArgs e)
        {
            this.flowQuestionData.Top = (sender as DragDropZone).Height + 20;
        }

        /// <summary>
        /// Backing delegate for the Answered event. It is invoked with this control as sender and
        /// null arguments.
        /// </summary>
        private System.EventHandler _answered;
        private System.EventHandler _componentHeightUpdated;
        private List<Zenritro.ZENLELIX.Win.Controls.DragDropZone> _dropzones;
        private Zenritro.ZENLELIX.Win.Code.MouseMessageFilter _mouseMessageFilter;
        private List<Zenritro.ZENLELIX.Win.Code.IAnswerableComponent> _AnswerableComponents;
        private List<Zenritro.ZENLELIX.Win.Code.IValidatedComponent> _ValidatedComponents;
        private ICompositeTask _compositeTask;
        private DragDropZone dragZoneControl;
        /// <summary>
        /// Maps each text block that directly precedes drop zones to those zones.
        /// ResourceControl_SizingComplete uses it to pad the text blocks to a common width.
        /// </summary>
        private Dictionary<ResourceControl, List<DragDropZone>> _dropzonesForDragControlResize = new Dictionary<ResourceControl, List<DragDropZone>>();
        /// <summary>
        /// Number of mapped text blocks that have not yet reported that their sizing is complete.
        /// </summary>
        private int _dropzonesForDragControlResizeCount = 0;
        private DragDropZone InitialiseDragZone(ICompositeTask compositeTask)
        {
            dragZoneControl = new DragDropZone(compositeTask.DragZone);
            dragZoneControl.AutoSize = false;
            dragZoneControl.Parent = this;
            dragZoneControl.InitializeSize();
            _dropzones.Add(dragZoneControl);
            return dragZoneControl;
        }

        /// <summary>
        /// Nesting depth of the redraw suspension used by StartSpy and FinishSpy. Redraw is off
        /// while the value is above zero.
        /// </summary>
        int _numberOfFlowBreaks;
        List<string> _warningMessages;
        /// <summary>
        /// Creates the controls for one task line, in order, inside the flow panel.
        /// insertFlowBreaks starts true only for Drag_And_Drops tasks, but each drop zone in the
        /// line overwrites it with the out value from InitDropZone. The last drop zone therefore
        /// decides whether the line ends with a flow break. A line with no drop zone keeps the
        /// initial value.
        /// </summary>
        private void InitializeTaskLine(TestTaskType taskType, TaskLine taskLine, DragZone dragZone)
        {
            List<Control> lineControls = new List<Control>();

            bool insertFlowBreaks = taskType == TestTaskType.Drag_And_Drops;
            foreach (ICompositeTaskObject taskObject in taskLine.Objects)
            {
                if (taskObject is FormattedText)
                {
                    StartSpy();
                    FormattedText ft = taskObject as FormattedText;
                    // Spoken_Responses text takes half of this control's width; every other task
                    // type uses the full width.
                    ResourceControl textBlock = InitResourceControl(ft, (taskType == TestTaskType.Spoken_Responses ? 0.5 : 1.0));
                    // For these three task types, any text containing a colon gets a flow break,
                    // so the next control starts on a new row.
                    if (taskType == TestTaskType.Drop_Downs || taskType == TestTaskType.Drag_And_Drops || taskType == TestTaskType.Match_Pairs)
                    {
                        string toCheck = ":";
                        if (ft.Text.Contains(toCheck))
                        {
                            flowQuestionData.SetFlowBreak(textBlock, true);
                        }
                    }

                    lineControls.Add(textBlock);
                }
                else if (taskObject is DropZone)
                {
                    DropZone dz = taskObject as DropZone;
                    List<DragDropZone> newZones = InitDropZone(dragZone, dz, out insertFlowBreaks);
                    // When drop zones need flow breaks and follow a text block, that text block is
                    // registered for width alignment. This lines the zones up in a column across
                    // lines.
                    if (insertFlowBreaks && lineControls.Count > 0 && lineControls[lineControls.Count - 1] is ResourceControl)
                    {
                        ResourceControl newControl = lineControls[lineControls.Count - 1] as ResourceControl;
                        InitWidthChangeListeners(newControl, newZones);
                    }
                    newZones.ForEach(lineControls.Add);
                }
                else if(taskObject is Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.ComboBoxObject)
                {
                    Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.ComboBoxObject cbo = taskObject as Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.ComboBoxObject;
                    MyAppZenritro.ZENLELIX.Win.Controls.ComboBoxComponent comboxBox = InitComboBoxComponent(cbo);
                    lineControls.Add(comboxBox);
                }
                else if (taskObject is Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.TextBoxObject)
                {
                    Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.TextBoxObject tbo = taskObject as Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.TextBoxObject;
                    Zenritro.ZENLELIX.Win.Controls.TextBoxComponent textBox = InitTextBoxCOmponent(tbo);
                    lineControls.Add(textBox);
                }
            }

            // Marks the line's last control as a flow break, so the next task line starts on a new
            // row.
            if (lineControls.Count > 0)
            {
              
                if (insertFlowBreaks)
                {
                    this.flowQuestionData.SetFlowBreak(lineControls[lineControls.Count - 1], true);
                }
            }
        }

        /// <summary>
        /// Counts the text block as still pending. Alignment waits until this count falls back to
        /// zero.
        /// </summary>
        private void InitWidthChangeListeners(ResourceControl rc, List<DragDropZone> newZones)
        {
            this._dropzonesForDragControlResize.Add(rc, newZones);
            rc.SizingComplete += new EventHandler<SizingCompleteEventArgs>(ResourceControl_SizingComplete);
            this._dropzonesForDragControlResizeCount++;
        }

        /// <summary>
        /// Runs once per registered text block. When the last one has finished sizing, it finds the
        /// widest block and adds the difference to each block's right margin. Example: widths 120
        /// and 200 give a widest of 200, so the first block gets 80 px more right margin. The
        /// following drop zones then start at the same x. Listeners are notified through
        /// OnSizeChanged.
        /// </summary>
        void ResourceControl_SizingComplete(object sender, EventArgs e)
        {
            this._dropzonesForDragControlResizeCount--;
            if (this._dropzonesForDragControlResizeCount == 0)
            {
                int longestWidth = 0;

                foreach (KeyValuePair<ResourceControl, List<DragDropZone>> kvp in _dropzonesForDragControlResize)
                {
                    ResourceControl rc = kvp.Key;
                    if (rc.Width > longestWidth)
                    {
                        longestWidth = rc.Width;
                    }
                }
                foreach (KeyValuePair<ResourceControl, List<DragDropZone>> kvp in _dropzonesForDragControlResize)
                {
                    ResourceControl rc = kvp.Key;

                    rc.Margin = new Padding(rc.Margin.Left, rc.Margin.Top, rc.Margin.Right + (longestWidth - rc.Width), rc.Margin.Bottom);
                    kvp.Value.ForEach(dz => dz.RefreshSize());
                }
                this.OnSizeChanged(null);
            }
        }

        /// <summary>
        /// Count of text blocks created by InitResourceControl that have not yet finished sizing.
        /// </summary>
        int _numControlsResizing = 0;
        /// <summary>
        /// Each text block reports here once. The line layout and height update run only when the
        /// last block has reported. FinishSpy runs on every call, which balances the StartSpy made
        /// when that block was created.
        /// </summary>
        private void RC_SizingComplete(object sender, EventArgs e)
        {
            _numControlsResizing--;

            if (_numControlsResizing == 0)
            {
                FlowLayoutBehaviours(sender as Control);
                UpdateHeight();
            }

            FinishSpy();
        }

        /// <summary>
        /// Splits the panel's controls into visual lines. A new line begins when a control's screen
        /// x does not move right of the previous control, or when the previous control has a flow
        /// break. Each control's top margin is then set so it sits vertically centred on its line's
        /// tallest control. Example: line height 40, control height 20 gives a top margin of (40 −
        /// 20) / 2 + 3 = 13. Expects the control's parent to be a FlowLayoutPanel.
        /// </summary>
        private static void FlowLayoutBehaviours(Control control)
        {
            int _lastLineHeight = 0;
            int lastControlLeftPosition = 0;
            FlowLayoutPanel panel = control.Parent as FlowLayoutPanel;
            bool startNewLine = false;

            Dictionary<List<Control>,int> lineControlHeights = new Dictionary<List<Control>,int>();
            List<Control> lineControls = new List<Control>();

            foreach (Control c in panel.Controls)
            {
                lineControls.Add(c);

                int thisControlLeftPosition = c.PointToScreen(c.Location).X;
                if (c.Height > _lastLineHeight)
                {
                    _lastLineHeight = c.Height;
                }

                if (lastControlLeftPosition < thisControlLeftPosition && startNewLine == false)
                {
                    lastControlLeftPosition = thisControlLeftPosition;
                }
                else
                {
                    lastControlLeftPosition = thisControlLeftPosition;
                    lineControlHeights.Add(lineControls, _lastLineHeight);
                    _lastLineHeight = c.Height;
                    lineControls = new List<Control>(){c};
                }

                startNewLine = panel.GetFlowBreak(c);
            }
            // Records the final line, because the loop only stores a line when the next one
            // starts.
            if(lineControls.Count>0){
                    lineControlHeights.Add(lineControls, _lastLineHeight);
            }
            foreach (KeyValuePair<List<Control>, int> controls in lineControlHeights)
            {
                foreach (Control c in controls.Key)
                {
                    c.Margin = new Padding(c.Margin.Left, ((controls.Value - c.Height)/2 )+ LineTopMargin, c.Margin.Right, c.Margin.Bottom);
                }
            }
            
        }

        /// <summary>
        /// Combo boxes count toward answers but not toward validation.
        /// </summary>
        private MyAppZenritro.ZENLELIX.Win.Controls.ComboBoxComponent InitComboBoxComponent(Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.ComboBoxObject cbo)
        {
            MyAppZenritro.ZENLELIX.Win.Controls.ComboBoxComponent cb = new MyAppZenritro.ZENLELIX.Win.Controls.ComboBoxComponent(cbo)
            {
                Parent = this.flowQuestionData,
                AutoSize = true,
            }; 
            cb.Answered += new EventHandler(Question_Answered);
            _AnswerableComponents.Add(cb);
            return cb;
        }

        /// <summary>
        /// Text boxes are registered both as answerable and as validated, so only they contribute
        /// to ValidateAnswers.
        /// </summary>
        private Zenritro.ZENLELIX.Win.Controls.TextBoxComponent InitTextBoxCOmponent(Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.TextBoxObject tbo)
        {
            TextBoxComponent tb = new TextBoxComponent(tbo, false)
            {
                Parent = this.flowQuestionData,
            };
            tb.Answered += new EventHandler(Question_Answered);
            _AnswerableComponents.Add(tb);
            _ValidatedComponents.Add(tb);
            return tb;
        }

        /// <summary>
        /// A single drop zone gives one control with answer index −1. A multiple drop zone gives
        /// CorrectAnswerCount controls with indices 0 to n−1. Any other type gives an empty list.
        /// addFlowBreaks is true only when the drop zone's own task is Spoken_Responses, whatever
        /// type the caller passed. Every zone created is added to _dropzones so it can take part in
        /// dragging.
        /// </summary>
        private List<DragDropZone> InitDropZone(DragZone dragZone, DropZone dz, out bool addFlowBreaks)
        {
            List<DragDropZone> dragZones = new List<DragDropZone>();
            DropZoneType type = dz.Type;
            addFlowBreaks = dz.TestQuestion.TestTask.Type == TestTaskType.Spoken_Responses;
            switch (type)
            {
                case DropZoneType.Single_Dropzone:
                    {
                        DragDropZone c = new DragDropZone(dragZone, dz) { Parent = this.flowQuestionData };
                        c.SpecifyAnswerIndex(-1);
                        _dropzones.Add(c);
                        dragZones.Add(c);
                        c.Answered += new EventHandler(Question_Answered);
                        _AnswerableComponents.Add(c);
                        break;
                    }
                case DropZoneType.Multiple_Dropzone:
                    {
                        for (int i = 0; i < dz.CorrectAnswerCount; i++)
                        {
                            DragDropZone c = new DragDropZone(dragZone, dz) { Parent = this.flowQuestionData };
                            c.SpecifyAnswerIndex(i);
                            _dropzones.Add(c);
                            dragZones.Add(c);
                            c.Answered += new EventHandler(Question_Answered);
                            _AnswerableComponents.Add(c);
                        }
                    }break;
            }

            return dragZones;
        }

        /// <summary>
        /// Forwards any child's answer as this control's Answered event, with this control as
        /// sender.
        /// </summary>
        private void Question_Answered(object sender, EventArgs e)
        {
            if (_answered != null)
            {
                this._answered(this, null);
            }
        }

        /// <summary>
        /// width is a fraction of this control's width, not pixels. Each text block raises the
        /// pending-sizing count, which RC_SizingComplete later lowers.
        /// </summary>
        private ResourceControl InitResourceControl(FormattedText ft, double width)
        {
            ResourceControl control = new ResourceControl()
            {
                Width = (int)(this.Width * width),
                Parent = this.flowQuestionData,
                UseDefaultWebBrowserBackgroundColor = false,
                Margin = new Padding(0, 0, 0, 0)
            };

            ResourceControl rcontrol = control;
            string text = ft.Text;
            rcontrol.Initialize(text.Trim(), 14);
            control.SizingComplete += new EventHandler<SizingCompleteEventArgs>(RC_SizingComplete);
            _numControlsResizing++;
            // Replaces the zero margin from the initializer with 1 px above and below.
            control.Margin = new Padding(control.Margin.Left, 1, control.Margin.Right, 1);
            return rcontrol;
        }

        DragDropZone _draggedFrom;
        DragDropZone _draggedTo;
        bool _dragging = false;
        private DragResourceComponent _draggedComponent;
        private Point _dragMouseOffset;
        private DragResourceComponent _draggableContainer;
        private FlowLayoutPanel flowQuestionData;

        /// <summary>
        /// The floating copy is placed in the scrollable panel's parent at the same screen position
        /// as the grabbed component, then brought to the front so it draws over the panel. The grab
        /// offset is stored so the copy keeps its position relative to the cursor. Requires this
        /// control's grandparent to be a FlowLayoutPanel.
        /// </summary>
        private void StartDrag(DragResourceComponent childDz, Point p)
        {
            _draggedComponent = childDz;
            _dragging = true;

            if (_draggableContainer != null)
            {
                _draggableContainer.Hide();
            }

            _dragMouseOffset = childDz.PointToClient(p);
            Point containerPosition = childDz.Parent.PointToScreen(childDz.Location);
            _draggableContainer = new DragResourceComponent(childDz)
            {
                Location = this.Scrollable.Parent.PointToClient(containerPosition),
            };
            _draggableContainer.Parent = this.Scrollable.Parent;
            _draggableContainer.BringToFront();

            _draggedFrom = childDz.DragContainer;

            _draggedTo = null;
        }

        /// <summary>
        /// Moves the floating copy by the cursor's distance from the stored grab offset, so the
        /// point grabbed stays under the cursor. Then it highlights the drop zone under the cursor,
        /// skipping the zone the drag started from and zones that cannot take a drop. The
        /// previously highlighted zone is cleared when the target changes or the cursor leaves all
        /// zones.
        /// </summary>
        private void MoveComponentToMouse(Point p, bool autoScroll)
        {
            Point locInDraggableContainer = _draggableContainer.PointToClient(p);

            locInDraggableContainer.X = locInDraggableContainer.X - _dragMouseOffset.X;
            locInDraggableContainer.Y = locInDraggableContainer.Y - _dragMouseOffset.Y;
            _draggableContainer.Location = new Point(_draggableContainer.Location.X + locInDraggableContainer.X, _draggableContainer.Location.Y + locInDraggableContainer.Y);

            if (autoScroll)
            {
                AutoScroll(p);
            }

            bool overDropZone = false;
            DragDropZone previousDragDropZone = _draggedTo;
            foreach (DragDropZone dz in this._dropzones)
            {
                if(dz == this._draggedFrom)
                {
                    continue;
                }
                
                Point mouseLocationInDropZone = dz.PointToClient(p);

                if (dz.ClientRectangle.Contains(mouseLocationInDropZone) && dz.CanDrop)
                {
                    overDropZone = true;
                    // The zone already highlighted stops the search, so it stays the target
                    // without being highlighted again.
                    if (dz == _draggedTo)
                    {
                        break;
                    }
                    _draggedTo = dz;
                    dz.ShowDropAllowed(true);

                }
            }

            if (previousDragDropZone != null)
            {
                if (previousDragDropZone != _draggedTo || !overDropZone)
                {
                    previousDragDropZone.ShowDropAllowed(false);
                }
            }

            if (!overDropZone)
            {
                _draggedTo = null;
            }
        }

        /// <summary>
        /// The Win32 WM_SETREDRAW message. wParam 0 stops a window from redrawing and 1 lets it
        /// redraw again.
        /// </summary>
        const Int32 WM_SETREDRAW = 11;

        /// <summary>
        /// The panel two levels up, used for drag auto-scroll and as the host of the floating copy.
        /// It is null when that ancestor is not a FlowLayoutPanel.
        /// </summary>
        private FlowLayoutPanel Scrollable
        {
            get
            {
                return this.Parent.Parent as FlowLayoutPanel;
            }
        }

        /// <summary>
        /// Keeps scrolling every 50 ms while the cursor rests in an edge band, because no mouse
        /// moves arrive then.
        /// </summary>
        private Timer _ScrollTimer = new Timer() { Interval = 50 };
        private int _ScrollStepSize;

        /// <summary>
        /// Sets the scroll direction and speed from the cursor's place in the panel. Example with
        /// panel height 400 and defaults: y = 390 is past 385 and scrolls down 4 px, y = 360
        /// scrolls down 2 px, y = 10 scrolls up 4 px. The timer stops when the cursor is outside
        /// both bands or the panel has no vertical scrollbar.
        /// </summary>
        private void AutoScroll(Point p)
        {
            VScrollProperties properties = this.Scrollable.VerticalScroll;
            if (properties.Visible)
            {
                Point mouseLocationInScrollable = this.Scrollable.PointToClient(p);
                if (mouseLocationInScrollable.Y > this.Scrollable.Height - CompositeTaskControl.ScrollableMargin)
                {
                    if (mouseLocationInScrollable.Y > this.Scrollable.Height - (0.3 * CompositeTaskControl.ScrollableMargin))
                    {
                        this._ScrollStepSize = 2 * CompositeTaskControl.ScrollStep;
                    }
                    else
                    {
                        this._ScrollStepSize = CompositeTaskControl.ScrollStep;
                    }
                    ScrollIfTimerFinished();
                    this._ScrollTimer.Start();
                }
                else if (mouseLocationInScrollable.Y < CompositeTaskControl.ScrollableMargin)
                {
                    if (mouseLocationInScrollable.Y < (0.3 * CompositeTaskControl.ScrollableMargin))
                    {
                        this._ScrollStepSize = -2 * CompositeTaskControl.ScrollStep;
                    }
                    else
                    {
                        this._ScrollStepSize = -CompositeTaskControl.ScrollStep;
                    }
                    ScrollIfTimerFinished();
                    this._ScrollTimer.Start();
                }
                else
                {
                    this._ScrollTimer.Stop();
                }
            }
            else
            {
                this._ScrollTimer.Stop();
            }
        }

        /// <summary>
        /// Scrolls one step, clamped to the remaining range. Example: value 95, maximum 96, step 4
        /// scrolls by 1. It then repositions the copy with auto-scroll off, which avoids recursion
        /// back into AutoScroll. The timer stops once the end of the range is reached.
        /// </summary>
        private void ScrollIfTimerFinished()
        {
            if ((this._ScrollStepSize > 0) && (this.Scrollable.VerticalScroll.Value < this.Scrollable.VerticalScroll.Maximum))
            {
                int availableScroll = this.Scrollable.VerticalScroll.Maximum - this.Scrollable.VerticalScroll.Value;
                int actualScroll = (this._ScrollStepSize > availableScroll) ? availableScroll : this._ScrollStepSize;
                {
                    this.Scrollable.VerticalScroll.Value += actualScroll;
                }

                MoveComponentToMouse(Control.MousePosition, false);
            }
            else if ((this._ScrollStepSize < 0) && (this.Scrollable.VerticalScroll.Value > this.Scrollable.VerticalScroll.Minimum))
            {
                int availableScroll = this.Scrollable.VerticalScroll.Value - this.Scrollable.VerticalScroll.Minimum;
                // When scrolling up, the clamp overwrites _ScrollStepSize itself, so later ticks
                // keep the smaller step until AutoScroll sets it again.
                this._ScrollStepSize = ((-this._ScrollStepSize) > availableScroll) ? (-availableScroll) : this._ScrollStepSize;
                {
                    this.Scrollable.VerticalScroll.Value += this._ScrollStepSize;
                }

                MoveComponentToMouse(Control.MousePosition, false);
            }
            else
            {
                this._ScrollTimer.Stop();
            }
        }

        void _ScrollTimer_Tick(object sender, EventArgs e)
        {
            ScrollIfTimerFinished();
        }

        /// <summary>
        /// Moves the component only when a target zone is highlighted, and raises Answered in that
        /// case. The component's own EndDrag runs whether or not a drop happened.
        /// </summary>
        private void EndDrag()
        {
            this._ScrollTimer.Stop();
            _dragging = false;
            _draggableContainer.Visible = false;
            if (_draggedTo != null)
            {
                _draggedTo.ShowDropAllowed(false);
                _draggedFrom.RemoveControl(_draggedComponent);
                _draggedTo.AddControl(_draggedComponent);
                if (_answered != null)
                {
                    this._answered(this, null);
                }
            }
            _draggedComponent.EndDrag();
        }

        public event EventHandler Answered
        {
            add
            {   
                this._answered += value;
            }
            remove
            {
                this._answered -= value;
            }
        }

        /// <summary>
        /// Calls UpdateAnswers on every component, with no short-circuit, and returns true only if
        /// all of them returned true. Returns true when the list is empty.
        /// </summary>
        public bool UpdateAnswers()
        {
            bool isAnswered = true;
            foreach (IAnswerableComponent ac in _AnswerableComponents)
            {
                isAnswered = !ac.UpdateAnswers() ? false : isAnswered;
            }
            return isAnswered;
        }

        public event EventHandler ComponentHeightUpdated
        {
            add
            {   
                this._componentHeightUpdated += value;
            }
            remove
            {
                this._componentHeightUpdated -= value;
            }
        }

        
        /// <summary>
        /// Layout is suspended while the width changes. Only an explicit width triggers
        /// UpdateHeight. Without one, the width is the parent's width minus this control's margins
        /// and 20 more pixels.
        /// </summary>
        public void ResizeWidth(int? width = null)
        {
            SuspendLayout();
            if (width.HasValue)
            {
                this.Width = width.Value;                                
                UpdateHeight();
            }
            else if (Parent != null)
            {
                this.Width = Parent.Width - Margin.Left - Margin.Right - 20;
            }
            ResumeLayout();            
        }
        /// <summary>
        /// Set by ResizeHeight when given an explicit height. From then on UpdateHeight leaves the
        /// height alone.
        /// </summary>
        bool _heightLocked;
        /// <summary>
        /// Height is 20 px plus the drag zone and flow panel heights, each with its vertical
        /// margins.
        /// </summary>
        private void UpdateHeight()
        {
            if (!_heightLocked)
            {
                int totalHeight = 20;
                if (this.dragZoneControl != null)
                {
                    totalHeight += this.dragZoneControl.Height + this.dragZoneControl.Margin.Top + this.dragZoneControl.Margin.Bottom;
                }

                totalHeight += this.flowQuestionData.Height + this.flowQuestionData.Margin.Top + this.flowQuestionData.Margin.Bottom;

                this.Height = totalHeight;
            }
        }

        /// <summary>
        /// An explicit height fixes the height and locks it. Without one, the height is only the
        /// flow panel plus its margins, with no drag zone or 20 px padding as in UpdateHeight.
        /// </summary>
        public void ResizeHeight(int? height = null)
        {
            if (height.HasValue)
            {
                _heightLocked = true;
                this.Height = height.Value;
            }
            else
            {
                int totalHeight = 0;
                totalHeight += this.flowQuestionData.Height + this.flowQuestionData.Margin.Top + this.flowQuestionData.Margin.Bottom;

                this.Height = totalHeight;
            }
        }

        /// <summary>
        /// Also removes the mouse filter, so its handlers stop receiving mouse events for this
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (_mouseMessageFilter != null)
            {
                _mouseMessageFilter.RemoveFilter();
            }
        }

        /// <summary>
        /// Raises ComponentHeightUpdated on any size change, width included.
        /// ResourceControl_SizingComplete calls this directly with null arguments.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_componentHeightUpdated != null)
            {
                _componentHeightUpdated(this, e);
            }
        }

        void StartMouseFilter()
        {
            _mouseMessageFilter = new Zenritro.ZENLELIX.Win.Code.MouseMessageFilter();
            this._mouseMessageFilter.LeftMouseDown+=new EventHandler<Code.MouseFilterEventArgs>(_mouseMessageFilter_LeftMouseDown);
            this._mouseMessageFilter.LeftMouseMove += new EventHandler<Code.MouseFilterEventArgs>(_mouseMessageFilter_LeftMouseMove);
            this._mouseMessageFilter.LeftMouseUp += new EventHandler<Code.MouseFilterEventArgs>(_mouseMessageFilter_LeftMouseUp);

            this._mouseMessageFilter.AddFilter();
        }

        /// <summary>
        /// Starts a drag on the first drop zone, in _dropzones order, that has a draggable resource
        /// under the cursor, and sets Accepted.
        /// </summary>
        void _mouseMessageFilter_LeftMouseDown(object sender, Code.MouseFilterEventArgs e)
        {
            foreach (DragDropZone dz in this._dropzones)
            {
                DragResourceComponent childDz = dz.GetDragResourceAt(e.Location);
                if(childDz != null)
                {
                    StartDrag(childDz, e.Location);
                    e.Accepted = true;
                    break;
                }
            }
        }

        void _mouseMessageFilter_LeftMouseUp(object sender, Code.MouseFilterEventArgs e)
        {
            if (_dragging)
            {
                EndDrag();
                e.Accepted = true;
            }
        }

        /// <summary>
        /// A move with the left button released ends the drag. This covers a button release that
        /// arrived without a LeftMouseUp event.
        /// </summary>
        void _mouseMessageFilter_LeftMouseMove(object sender, Code.MouseFilterEventArgs e)
        {
            if (_dragging)
            {
                if ((e.Button & MouseButtons.Left) > 0)
                {
                    MoveComponentToMouse(e.Location, true);
                    e.Accepted = true;
                }
                else
                {
                    EndDrag();
                }
            }
        }

        /// <summary>
        /// Nested redraw suspension: only the first call sends WM_SETREDRAW with 0. Reading Handle
        /// creates the window handle if it does not exist yet.
        /// </summary>
        void StartSpy()
        {
            if (this._numberOfFlowBreaks == 0)
            {
                Message msg = Message.Create(this.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
                NativeWindow nativeWindow = NativeWindow.FromHandle(this.Handle);
                nativeWindow.DefWndProc(ref msg);
            }
            _numberOfFlowBreaks++;
        }

        /// <summary>
        /// Only the call that brings the depth back to zero turns redrawing on again and repaints
        /// at once. Every StartSpy call must be matched by exactly one FinishSpy call.
        /// </summary>
        void FinishSpy()
        {
            _numberOfFlowBreaks--;
            if (_numberOfFlowBreaks == 0)
            {
                IntPtr intptr = new IntPtr(1);
                Message msg = Message.Create(this.Handle, WM_SETREDRAW, intptr, IntPtr.Zero);
                NativeWindow nativeWindow = NativeWindow.FromHandle(this.Handle);
                nativeWindow.DefWndProc(ref msg);
                this.Invalidate();
                this.Refresh();
            }
            
        }

        /// <summary>
        /// Asks every validated component for its result and returns false if any fail. Warnings
        /// are numbered only when more than one fails. Example: three failures give "1. …", "2. …",
        /// "3. …" with WarningNumber values 1 to 3, while a single failure gets its plain message
        /// and WarningNumber 0.
        /// </summary>
        public bool ValidateAnswers()
        {
            bool ret = true;
            _warningMessages = new List<string>();
            List<IValidatedComponent> invalidatedComponents = new List<IValidatedComponent>();
            foreach (IValidatedComponent vm in _ValidatedComponents)
            {
                var isValidated = vm.ValidateAnswer();
                if (!isValidated)
                {
                    invalidatedComponents.Add(vm);
                    ret = false;
                }
            }
            bool isMultiValidated = invalidatedComponents.Count > 1;
            int count = 1;
            foreach (IValidatedComponent vm in invalidatedComponents)
            {
                string warningMessage;
                if (isMultiValidated)
                {
                    warningMessage = string.Format("{0}. {1}", count, vm.WarningMessage);
                    vm.WarningNumber = count;
                }
                else
                {
                    warningMessage = vm.WarningMessage;
                    vm.WarningNumber = 0;
                }
                _warningMessages.Add(warningMessage);
                count++;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Null until ValidateAnswers has run; after each run it holds that run's messages.
        /// </summary>
        public List<string> WarningMessages
        {
            get
            {
                return _warningMessages;
            }
        }

        int IResizableComponent.Width
        {
            get {return this.Width;}
        }	

        int IResizableComponent.Height
        {
            get { return this.Height; }
        }
    }    
}
