/*
 * Adds rubber-band selection and drag-out of items to a WPF ListView through the attached Enabled
 * property. Turning it on creates one ListViewSelector per list, which waits until the list's
 * ScrollContentPresenter exists (on Loaded, then on a 300 ms retry timer) before it hooks the
 * list's mouse events. A press on empty space captures the mouse and starts a rectangle drawn by
 * SelectionAdorner. Later moves resize that rectangle, AutoScroller scrolls while the pointer is
 * outside and reports the scrolled pixels, and ItemsControlSelector selects the containers the
 * rectangle meets. A press on an item instead records the items to drag, and moving past the
 * system drag distance starts a drag-drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using BELBELIO.Common;

namespace QuareLin
{
    public class ListViewSelector
    {
        
        #region members 
        /// <summary>
        /// Attached bool, false by default; IsEnabledChangedCallback runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached(
                "Enabled",
                typeof(bool),
                typeof(ListViewSelector),
                new UIPropertyMetadata(false, IsEnabledChangedCallback));

        /// <summary>
        /// Holds one ListViewSelector per enabled list so that disabling can find and unregister
        /// it. Add throws on a list that is already a key, but the callback fires only on a change,
        /// so each list is added once per enable.
        /// </summary>
        private static readonly Dictionary<ListView, ListViewSelector> attachedControls =
            new Dictionary<ListView, ListViewSelector>();

        ListView listView;
        /// <summary>
        /// Found in the list's template by Register; start, end and the adorner all use its
        /// coordinates.
        /// </summary>
        ScrollContentPresenter scrollContent;
        AutoScroller autoScroller;
        ItemsControlSelector selector;
        bool mouseCaptured;
        /// <summary>
        /// Press point in content coordinates, fixed for the whole selection; UpdateSelection
        /// shifts it by the scrolled offset.
        /// </summary>
        Point start;
        Point end;
        SelectionAdorner selectionRect;
        /// <summary>
        /// Retries Register while the list's template has not produced a ScrollContentPresenter
        /// yet.
        /// </summary>
        DispatcherTimer registerTimer;
        #endregion


        #region methods
        /// <summary>
        /// Registers at once on a loaded list, otherwise defers to the Loaded event.
        /// </summary>
        public ListViewSelector(ListView listView)
        {
            this.listView = listView;
            if (listView.IsLoaded)
            {
                Register();
            }
            else
            {
                listView.Loaded += this.OnListViewLoaded;
            }
        }

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Ignores anything that is not a ListView.
        /// </summary>
        static void IsEnabledChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ListView listView = d as ListView;
            if (listView != null)
            {
                if ((bool)e.NewValue)
                {
                    // Single mode can hold only one selected item, so it is widened to Extended
                    // for the rectangle to select several.
                    if (listView.SelectionMode == SelectionMode.Single)
                    {
                        listView.SelectionMode = SelectionMode.Extended;
                    }

                    attachedControls.Add(listView, new ListViewSelector(listView));
                }
                else
                {
                    // Disabling a list that has no entry does nothing.
                    ListViewSelector control;
                    if (attachedControls.TryGetValue(listView, out control))
                    {
                        attachedControls.Remove(listView);
                        control.UnRegister();
                    }
                }
            }
        }

        void OnListViewLoaded(object sender, EventArgs e)
        {
            // Unsubscribes first so a later Loaded, for example after re-parenting, does not
            // register a second time.
            this.listView.Loaded -= this.OnListViewLoaded;
            if (!Register())
            {
                if (this.registerTimer == null)
                {
                    this.registerTimer = new DispatcherTimer();
                }

                // The Tick handler is added once, because this method runs only once per instance;
                // it keeps retrying every 300 ms until Register finds the presenter, then stops
                // and drops the timer.
                this.registerTimer.Tick += delegate
                {
                    if (Register())
                    {
                        registerTimer.IsEnabled = false;
                        registerTimer.Stop();
                        registerTimer = null;
                    }
                };

                this.registerTimer.Interval = TimeSpan.FromMilliseconds(300);
                this.registerTimer.IsEnabled = true;
            }
        }

        /// <summary>
        /// AutoScroller reports pixel changes; the selector shifts its previous area to match, and
        /// the rectangle is rebuilt against the new scroll position.
        /// </summary>
        void OnOffsetChanged(object sender, OffsetChangedEventArgs e)
        {
            selector.Scroll(e.HorizontalChange, e.VerticalChange);
            UpdateSelection();
        }

        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // Capture is held only during a rectangle selection.
            if (mouseCaptured)
            {
                mouseCaptured = false;
                scrollContent.ReleaseMouseCapture();
                StopSelection();
            }
            // Cleared on every release, so a press on an item that never moved far enough leaves
            // no pending drag.
            _selectedItems.Clear();
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            } 

            // An empty pending list means the press was on empty space (rectangle mode); otherwise
            // the move is checked as a possible drag.
            if (_selectedItems.Count() == 0)
            {
                if (mouseCaptured)
                {
                    // A point outside the content makes AutoScroller scroll; UpdateSelection then
                    // recomputes the area from the new end.
                    end = e.GetPosition(scrollContent);
                    autoScroller.Update(end);
                    UpdateSelection();
                }
            }
            else
            {
                // Both points are window-relative (GetPosition(null)); a drag starts once either
                // axis exceeds the system minimum, e.g. 5 px across with a 4 px minimum starts it,
                // 3 px does not.
                Point currentPos = e.GetPosition(null);
                Vector diff = _startDrag - currentPos;
                    
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        if (_selectedItems.Count > 0)
                        {
                            QuareLin.FocusTextBoxForLClick.stopClickTimer("drag");

                            // Makes sure every dragged item is also selected in the list.
                            foreach (var item in _selectedItems)
                            {
                                if (!this.listView.SelectedItems.Contains(item))
                                {
                                    this.listView.SelectedItems.Add(item);
                                }
                            }

                            Logging.logMessage("in drag move", LogLevel.WARN);
                            // The first item's type picks the data format for the whole set.
                            if (_selectedItems[0] is QuareLin.Model.RemoteItem)
                            {
                                var dragItems = new List<QuareLin.Model.RemoteItem>(
                                _selectedItems.Select<QuareLin.Model.BELBELIOItem, QuareLin.Model.RemoteItem>(item => item as QuareLin.Model.RemoteItem)
                                );
                                // Cleared before the drag starts, because DoDragDrop and the
                                // virtual drag keep running while further moves arrive and must
                                // not start another drag.
                                _selectedItems.Clear();


                                QuareLin.FileDataManager.instance.SetVirtualDragData(listView, dragItems, DragDropEffects.Copy, BELBELIO.Common.BrowseLocation.Remote);
                            }
                            else
                            {
                                // Local items leave as a standard file-drop list of their paths,
                                // offered for copy only.
                                string dragDataFormat = System.Windows.DataFormats.FileDrop;
                                var dragData = _selectedItems.Select(item => item.Path).ToArray<string>();
                                _selectedItems.Clear();

                                DataObject dataObject = new DataObject(dragDataFormat, dragData);
                                DragDrop.DoDragDrop(listView, dataObject, DragDropEffects.Copy);
                            }
                        }
                    }
                }
            
            }     
        }


        /// <summary>
        /// Items that a drag would carry: filled on press over an item, emptied on release or when
        /// a drag starts.
        /// </summary>
        private List<QuareLin.Model.BELBELIOItem> _selectedItems = new List<QuareLin.Model.BELBELIOItem>();
        /// <summary>
        /// Window-relative press point, compared with later moves to detect a drag.
        /// </summary>
        private Point _startDrag;

        /// <summary>
        /// Handles the preview event so it runs before the ListViewItem reacts to the press.
        /// </summary>
        void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // image click mouse event 는 처리 하지 않는다.
            if(e.OriginalSource.GetType() == typeof(System.Windows.Controls.Image))
            {
                return;
            }

            // If any realized selected container still has a context menu, the menu is removed and
            // the press is left to the list alone; ContainerFromItem gives null for items without
            // a container, so those are skipped.
            foreach (var item in listView.SelectedItems)
            { 
                if(item != null)
                { 
                    try
                    {
                        if (listView.ItemContainerGenerator.ContainerFromItem(item) is ListViewItem lvitem)
                        {
                            if (lvitem.ContextMenu != null)
                            {
                                lvitem.ContextMenu = null;
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.logMessage(ex.Message, LogLevel.WARN);
                    }
                }        
            }

            // List-relative point checked against the content size; points right of the content,
            // e.g. over the vertical scroll bar, are ignored.
            Point clickPos = e.GetPosition(listView);

            Logging.logMessage("x : " + clickPos.X.ToString() + "  y : " + clickPos.Y.ToString(), LogLevel.WARN);
            Logging.logMessage("x : " + scrollContent.ActualWidth.ToString() + "  y : " + scrollContent.ActualHeight.ToString(), LogLevel.WARN);
            

            // The Y test subtracts the header height, e.g. with ActualHeight 300 a click at Y 315
            // passes (295) and one at Y 320 is ignored (300).
            if (clickPos.X < 0 || clickPos.X >= scrollContent.ActualWidth ||
                clickPos.Y < 0 || clickPos.Y - 20 >= scrollContent.ActualHeight)    // 20 = list view header height
            {
                return;
                
            }

            // A 1×1 rect at the click finds the items under the pointer and reports whether the
            // header was hit.
            Rect rect = new Rect(clickPos.X, clickPos.Y, 1, 1);
            bool hitHeader = false;
            var items = listView.GetItemAt<QuareLin.Model.BELBELIOItem>(rect, ref hitHeader);
            Logging.logMessage("items - " + items.Count.ToString(), LogLevel.WARN);
            if (hitHeader)
            {
                return;
            }

            // Empty space starts a rectangle selection, but only if this control obtains the mouse
            // capture.
            if (items.Count == 0)
            {
                mouseCaptured = TryCaptureMouse(e);
                if (mouseCaptured)
                {
                    StartSelection(clickPos);
                }
            }
            else
            {
                _startDrag = e.GetPosition(null);
                _selectedItems.Clear();

                if (_startDrag.X < 0 || _startDrag.Y < 0)
                {
                    return;
                }

                // Pressing an item that is already selected drags the whole selection; pressing
                // any other item drags that item only.
                if (listView.SelectedItems.Contains(items[0]))
                {
                    _selectedItems.AddRange(listView.SelectedItems.Cast<QuareLin.Model.BELBELIOItem>());
                }
                else
                {
                    _selectedItems.Add(items[0]);
                }
            }
        }

        /// <summary>
        /// First raises a synthetic MouseDown on the element under the pointer so it can react to
        /// the press. If such an element exists and the capture afterwards is not the list, the
        /// press belongs to that element and no selection starts; otherwise the content presenter
        /// takes the capture.
        /// </summary>
        private bool TryCaptureMouse(MouseButtonEventArgs e)
        {
            var mousePositionOnContent = e.GetPosition(scrollContent);
            var element = scrollContent.InputHitTest(mousePositionOnContent) as UIElement;
            if (element != null)
            {
                var mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice)
                {
                    RoutedEvent = Mouse.MouseDownEvent,
                    Source = e.Source
                };
                element.RaiseEvent(mouseButtonEventArgs);
                if (Mouse.Captured != listView)
                {
                    return false;
                }
            }

            return scrollContent.CaptureMouse();
        }

        /// <summary>
        /// Null checks let this run on a list that never finished Register.
        /// </summary>
        void StopSelection()
        {
            if (selectionRect != null)
            {
                // Disabling the adorner makes it redraw with nothing.
                selectionRect.IsEnabled = false;
            }

            if (autoScroller != null)
            {
                autoScroller.IsEnabled = false;
            }
        }

        void StartSelection(Point location)
        {
            // Focus lets the list take keyboard input.
            listView.Focus();
            start = location;
            end = location;
            // Without Ctrl or Shift the rectangle replaces the selection; with either it adds to
            // it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0 &&
                (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                listView.SelectedItems.Clear();
            }
            // An empty previous area means the first update deselects nothing.
            selector.Reset();
            UpdateSelection();
            selectionRect.IsEnabled = true;
            autoScroller.IsEnabled = true;
        }

        /// <summary>
        /// The start point is pulled back by the scrolled offset so it stays on the same content,
        /// e.g. start (10,100) after scrolling down 60 px is (10,40); with end (50,20) the area
        /// becomes x 10–50, y 20–40, 40×20. It is then converted to list coordinates, where
        /// ItemsControlSelector measures the containers.
        /// </summary>
        void UpdateSelection()
        {
            var realStart = autoScroller.TranslatePoint(start);
            var minX = Math.Min(realStart.X, end.X);
            var minY = Math.Min(realStart.Y, end.Y);
            var width = Math.Abs(end.X - realStart.X);
            var height = Math.Abs(end.Y - realStart.Y);
            var area = new Rect(minX, minY, width, height);
            selectionRect.SelectionArea = area;

            var referenceTopLeft = scrollContent.TranslatePoint(area.TopLeft, listView);
            var referenceBottomRight = scrollContent.TranslatePoint(area.BottomRight, listView);

            var reference = new Rect(referenceTopLeft, referenceBottomRight);
            selector.UpdateSelection(reference);
        }

        bool Register()
        {
            // Measuring forces the template to apply so the presenter can be found before the
            // first layout pass.
            listView.Measure(new Size(listView.ActualWidth, listView.ActualHeight));

            scrollContent = FindChild<ScrollContentPresenter>(listView);
            
            // Without a presenter nothing is hooked and false tells OnListViewLoaded to retry.
            if (scrollContent != null)
            {
                autoScroller = new AutoScroller(listView);
                autoScroller.OffsetChanged += this.OnOffsetChanged;

                // Removes any adorner from an earlier registration so only one is drawn.
                if (selectionRect != null)
                {
                    scrollContent.AdornerLayer.Remove(selectionRect);
                }
                selectionRect = new SelectionAdorner(scrollContent);
                scrollContent.AdornerLayer.Add(selectionRect);

                selector = new ItemsControlSelector(listView);

                this.listView.PreviewMouseLeftButtonDown += this.OnPreviewMouseLeftButtonDown;
                this.listView.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
                this.listView.MouseMove += this.OnMouseMove;                               
            }

            return (scrollContent != null);
        }

        void UnRegister()
        {
            StopSelection();

            // A list not yet registered stops waiting for its template.
            this.listView.Loaded -= this.OnListViewLoaded;
            if (registerTimer != null)
            {
                registerTimer.Stop();
                registerTimer = null;
            }

            this.listView.PreviewMouseLeftButtonDown -= this.OnPreviewMouseLeftButtonDown;
            this.listView.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            this.listView.MouseMove -= this.OnMouseMove;

            if (autoScroller != null)
            {
                // Detaches AutoScroller from the ScrollViewer's ScrollChanged event.
                autoScroller.UnRegister();
            }                

            if (selectionRect != null)
            {
                scrollContent.AdornerLayer.Remove(selectionRect);
            }
        }

        /// <summary>
        /// Breadth-first search of the visual tree that returns the shallowest element of type T,
        /// including the reference itself, or null if none exists.
        /// </summary>
        static T FindChild<T>(DependencyObject reference)
            where T : class
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(reference);
            
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                var candidate = element as T;
                if (candidate != null)
                {
                    return candidate;
                }

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    queue.Enqueue(VisualTreeHelper.GetChild(element, i));
                }
            }

            return null;
        }

        /// <summary>
        /// Selects every generated container that meets the area and deselects those that met
        /// only the previous area, so a selection held before a Ctrl or Shift drag stays. Items
        /// without a container, for example virtualized ones, keep their state.
        /// </summary>
        sealed class ItemsControlSelector
        {                       
            readonly ItemsControl itemsControl;           
            /// <summary>
            /// Area of the last update in list coordinates; containers that met only this area are
            /// deselected on the next update.
            /// </summary>
            Rect previousArea;

            public ItemsControlSelector(ItemsControl itemsControl)
            {
                if (itemsControl == null)
                {
                    throw new ArgumentNullException("itemsControl");
                }
                this.itemsControl = itemsControl;                                              
            }

            public void Reset()
            {
                previousArea = new Rect();
            }

            /// <summary>
            /// Moves the previous area against the scroll so it still covers the same items after
            /// the content has moved.
            /// </summary>
            public void Scroll(double x, double y)
            {
                previousArea.Offset(-x, -y);
            }

            /// <summary>
            /// Visits only items that have a container, measuring each container in list
            /// coordinates so it compares with the area.
            /// </summary>
            public void UpdateSelection(Rect area)
            {
                for (int i = 0; i < itemsControl.Items.Count; i++)
                {                   
                    var element = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    if (element != null)
                    {
                        var startPoint = element.TranslatePoint(new Point(0, 0), itemsControl);
                        var elementArea = new Rect(startPoint.X, startPoint.Y, element.ActualWidth, element.ActualHeight);
                        if (elementArea.IntersectsWith(area))
                        {
                            Selector.SetIsSelected(element, true);
                        }
                        else if (elementArea.IntersectsWith(previousArea))
                        {
                            Selector.SetIsSelected(element, false);
                        }
                    }
                }

                previousArea = area;
            }
        }

        /// <summary>
        /// Carries the pixel change of one scroll step from AutoScroller to ListViewSelector.
        /// </summary>
        sealed class OffsetChangedEventArgs : EventArgs
        {
            private readonly double horizontal;
            private readonly double vertical;

            internal OffsetChangedEventArgs(double horizontal, double vertical)
            {
                this.horizontal = horizontal;
                this.vertical = vertical;
            }

            public double HorizontalChange
            {
                get { return this.horizontal; }
            }

            public double VerticalChange
            {
                get { return this.vertical; }
            }
        }

        /// <summary>
        /// Scrolls the list while the pointer stays outside the content and tracks how far the
        /// content has moved since the selection started.
        /// </summary>
        sealed class AutoScroller
        {
            readonly ItemsControl itemsControl;
            readonly ScrollViewer scrollViewer;
            readonly ScrollContentPresenter scrollContent;
            /// <summary>
            /// Repeats the line scroll at the keyboard repeat rate while the pointer stays outside.
            /// </summary>
            readonly DispatcherTimer autoScroll = new DispatcherTimer();
            bool isEnabled;
            /// <summary>
            /// Total pixels scrolled since IsEnabled last changed.
            /// </summary>
            Point offset;
            Point mouse;
            /// <summary>
            /// Tallest container height plus vertical margins; -1 until PreformScroll measures it.
            /// </summary>
            double itemHeight = -1;

            public AutoScroller(ItemsControl itemsControl)
            {
                if (itemsControl == null)
                {
                    throw new ArgumentNullException("itemsControl");
                }

                this.itemsControl = itemsControl;

                scrollViewer = FindChild<ScrollViewer>(itemsControl);
                this.scrollViewer.ScrollChanged += this.OnScrollChanged;

                scrollContent = FindChild<ScrollContentPresenter>(scrollViewer);

                autoScroll.Tick += delegate { PreformScroll(); };
                autoScroll.Interval = TimeSpan.FromMilliseconds(GetRepeatRate());
            }

            /// <summary>
            /// Maps KeyboardSpeed 0–31 onto 400–33 ms, e.g. 31 gives 33 ms, 0 gives 400 ms, and 15
            /// gives 400 - 177 = 223 ms.
            /// </summary>
            static int GetRepeatRate()
            {
                return 400 - (int)(SystemParameters.KeyboardSpeed * (400 - 33) / 31.0);
            }

            public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

            public bool IsEnabled
            {
                get
                {
                    return isEnabled;
                }
                set
                {
                    // Any change stops the timer and zeroes the offset, so each selection starts
                    // from no scroll.
                    if (isEnabled != value)
                    {
                        isEnabled = value;
                        autoScroll.IsEnabled = false;
                        offset = new Point();
                    }
                }
            }

            public Point TranslatePoint(Point point)
            {
                return new Point(point.X - offset.X, point.Y - offset.Y);
            }

            public void UnRegister()
            {
                this.scrollViewer.ScrollChanged -= this.OnScrollChanged;
            }

            /// <summary>
            /// Scrolls at once if the timer is idle; a running timer uses the latest mouse point on
            /// its next tick.
            /// </summary>
            public void Update(Point mouse)
            {
                this.mouse = mouse;
                if (!autoScroll.IsEnabled)
                {
                    PreformScroll();
                }
            }

            /// <summary>
            /// Converts a count of scrolled items to pixels, e.g. 3 items × 22 = 66.
            /// </summary>
            double CalculateOffset(int startIndex, int endIndex)
            {
                return (endIndex - startIndex) * itemHeight;
            }

            /// <summary>
            /// With CanContentScroll the vertical change counts items, not pixels, so it is
            /// replaced by the items scrolled times itemHeight. Horizontal change passes through
            /// as is.
            /// </summary>
            void OnScrollChanged(object sender, ScrollChangedEventArgs e)
            {
                if (IsEnabled)
                {
                    var horzOffset = e.HorizontalChange;
                    var vertOffset = e.VerticalChange;
                    if (scrollViewer.CanContentScroll)
                    {
                        if (e.VerticalChange < 0)
                        {
                            // Scrolling up from offset 8 to 5 gives change -3, start 5 and end 8,
                            // so the pixel change is -3 × itemHeight.
                            var start = (int)e.VerticalOffset;
                            var end = (int)(e.VerticalOffset - e.VerticalChange);
                            vertOffset = -CalculateOffset(start, end);
                        }
                        else
                        {
                            var start = (int)(e.VerticalOffset - e.VerticalChange);
                            var end = (int)e.VerticalOffset;
                            vertOffset = CalculateOffset(start, end);
                        }
                    }

                    // Accumulates the change for TranslatePoint, then tells the listener.
                    offset.X += horzOffset;
                    offset.Y += vertOffset;
                    var handler = this.OffsetChanged;
                    if (handler != null)
                    {
                        handler(this, new OffsetChangedEventArgs(horzOffset, vertOffset));
                    }
                }
            }

            void PreformScroll()
            {
                // Measures itemHeight once, on the first call that has items, from the containers
                // realized at that time.
                if (itemsControl.Items.Count > 0 && itemHeight < 0)
                {
                    double height = -1;
                    for (int index = 0; index < itemsControl.Items.Count; ++index)
                    {
                        if (this.itemsControl.ItemContainerGenerator.ContainerFromIndex(index) is FrameworkElement element)
                        {
                            height = element.ActualHeight;
                            height += element.Margin.Top + element.Margin.Bottom;
                        }
                        if (height > itemHeight)
                        {
                            itemHeight = height;
                        }
                    }
                }

                // Scrolls at most one line per axis each call.
                var scrolled = false;
                if (mouse.X > scrollContent.ActualWidth)
                {
                    scrollViewer.LineRight();
                    scrolled = true;
                }
                else if (mouse.X < 0)
                {
                    scrollViewer.LineLeft();
                    scrolled = true;
                }
                if (mouse.Y > scrollContent.ActualHeight)
                {
                    scrollViewer.LineDown();
                    scrolled = true;
                }
                else if (mouse.Y < 0)
                {
                    scrollViewer.LineUp();
                    scrolled = true;
                }

                // The timer keeps running only while a scroll happened, so it stops once the
                // pointer is back inside.
                autoScroll.IsEnabled = scrolled;
            }
        }

        /// <summary>
        /// Draws the selection rectangle over the content presenter.
        /// </summary>
        sealed class SelectionAdorner : Adorner
        {
            private Rect selectionRect;

            public SelectionAdorner(UIElement parent)
                : base(parent)
            {
                // Lets clicks pass through the overlay to the list.
                this.IsHitTestVisible = false; 
                
                this.IsEnabledChanged += delegate { this.InvalidateVisual(); };
            }

            public Rect SelectionArea
            {
                get
                {
                    return selectionRect;
                }
                set
                {
                    selectionRect = value;
                    this.InvalidateVisual();
                }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);
                if (this.IsEnabled)
                {
                    // Guidelines on half-pixel edges snap the 1 px border to device pixels.
                    var xAxis = new double[] { this.SelectionArea.Left + 0.5, this.SelectionArea.Right + 0.5 };
                    var yAxis = new double[] { this.SelectionArea.Top + 0.5, this.SelectionArea.Bottom + 0.5 };
                    drawingContext.PushGuidelineSet(new GuidelineSet(xAxis, yAxis));

                    // System brushes are frozen, so a clone is needed before opacity can be set.
                    var fillBrush = SystemColors.HighlightBrush.Clone();
                    fillBrush.Opacity = 0.4;
                    drawingContext.DrawRectangle(fillBrush, new Pen(SystemColors.HighlightBrush, 1.0), this.SelectionArea);
                }
            }
        }

        #endregion

    }
}
