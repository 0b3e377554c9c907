// Stand-in for the maker's Toolbox library: a media timeline with a seek thumb for Value and
// two thumbs that bound the selection (SelectionStart and SelectionEnd).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Toolbox
{
    [TemplatePart(Name = "PART_Track", Type = typeof(Track))]
    [TemplatePart(Name = "PART_SeekArea", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_BoundsCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_SelectionBar", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_StartThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_EndThumb", Type = typeof(Thumb))]
    public class BoundedMediaTimelineSlider : Slider
    {
        public delegate object AutoToolTipContentDelegate(BoundedMediaTimelineSlider slider);

        public static readonly RoutedEvent StartThumbDragStartedEvent = RegisterEvent("StartThumbDragStarted");
        public static readonly RoutedEvent StartThumbDragDeltaEvent = RegisterEvent("StartThumbDragDelta");
        public static readonly RoutedEvent StartThumbDragCompletedEvent = RegisterEvent("StartThumbDragCompleted");
        public static readonly RoutedEvent EndThumbDragStartedEvent = RegisterEvent("EndThumbDragStarted");
        public static readonly RoutedEvent EndThumbDragDeltaEvent = RegisterEvent("EndThumbDragDelta");
        public static readonly RoutedEvent EndThumbDragCompletedEvent = RegisterEvent("EndThumbDragCompleted");
        public static readonly RoutedEvent SeekThumbDragDeltaEvent = RegisterEvent("SeekThumbDragDelta");
        public static readonly RoutedEvent SeekThumbDragCompletedEvent = RegisterEvent("SeekThumbDragCompleted");

        private Track m_track;
        private FrameworkElement m_seekArea;
        private Canvas m_boundsCanvas;
        private Rectangle m_selectionBar;
        private Thumb m_startThumb;
        private Thumb m_endThumb;
        private ToolTip m_dragToolTip = new ToolTip();
        private double m_dGrabOffset;
        private double m_dMinSelectionRange = 0;
        private double m_dSnapRange = 0;

        static BoundedMediaTimelineSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BoundedMediaTimelineSlider), new FrameworkPropertyMetadata(typeof(BoundedMediaTimelineSlider)));
        }

        public event AutoToolTipContentDelegate StartThumbAutoToolTipContentDelegate;
        public event AutoToolTipContentDelegate EndThumbAutoToolTipContentDelegate;

        public event RoutedEventHandler StartThumbDragStarted
        {
            add { AddHandler(StartThumbDragStartedEvent, value); }
            remove { RemoveHandler(StartThumbDragStartedEvent, value); }
        }

        public event RoutedEventHandler StartThumbDragDelta
        {
            add { AddHandler(StartThumbDragDeltaEvent, value); }
            remove { RemoveHandler(StartThumbDragDeltaEvent, value); }
        }

        public event RoutedEventHandler StartThumbDragCompleted
        {
            add { AddHandler(StartThumbDragCompletedEvent, value); }
            remove { RemoveHandler(StartThumbDragCompletedEvent, value); }
        }

        public event RoutedEventHandler EndThumbDragStarted
        {
            add { AddHandler(EndThumbDragStartedEvent, value); }
            remove { RemoveHandler(EndThumbDragStartedEvent, value); }
        }

        public event RoutedEventHandler EndThumbDragDelta
        {
            add { AddHandler(EndThumbDragDeltaEvent, value); }
            remove { RemoveHandler(EndThumbDragDeltaEvent, value); }
        }

        public event RoutedEventHandler EndThumbDragCompleted
        {
            add { AddHandler(EndThumbDragCompletedEvent, value); }
            remove { RemoveHandler(EndThumbDragCompletedEvent, value); }
        }

        public event RoutedEventHandler SeekThumbDragDelta
        {
            add { AddHandler(SeekThumbDragDeltaEvent, value); }
            remove { RemoveHandler(SeekThumbDragDeltaEvent, value); }
        }

        public event RoutedEventHandler SeekThumbDragCompleted
        {
            add { AddHandler(SeekThumbDragCompletedEvent, value); }
            remove { RemoveHandler(SeekThumbDragCompletedEvent, value); }
        }

        // The seek thumb, which moves with Value.
        public Thumb Thumb
        {
            get { return m_track != null ? m_track.Thumb : null; }
        }

        // The least distance, in units of Value, that the two selection thumbs keep apart.
        public double MinSelectionRange
        {
            get { return m_dMinSelectionRange; }
            set { m_dMinSelectionRange = value; }
        }

        // A selection thumb dragged within this fraction of the range from an end snaps to it.
        public double SnapRange
        {
            get { return m_dSnapRange; }
            set { m_dSnapRange = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_track = GetTemplateChild("PART_Track") as Track;
            m_seekArea = GetTemplateChild("PART_SeekArea") as FrameworkElement;
            m_boundsCanvas = GetTemplateChild("PART_BoundsCanvas") as Canvas;
            m_selectionBar = GetTemplateChild("PART_SelectionBar") as Rectangle;
            m_startThumb = GetTemplateChild("PART_StartThumb") as Thumb;
            m_endThumb = GetTemplateChild("PART_EndThumb") as Thumb;

            if (m_boundsCanvas != null)
            {
                m_boundsCanvas.SizeChanged += new SizeChangedEventHandler(boundsCanvas_SizeChanged);
            }
            foreach (Thumb thumb in new Thumb[] { m_startThumb, m_endThumb })
            {
                if (thumb != null)
                {
                    thumb.DragStarted += new DragStartedEventHandler(boundThumb_DragStarted);
                    thumb.DragDelta += new DragDeltaEventHandler(boundThumb_DragDelta);
                    thumb.DragCompleted += new DragCompletedEventHandler(boundThumb_DragCompleted);
                }
            }
            UpdateBounds();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectionStartProperty || e.Property == SelectionEndProperty
                || e.Property == MinimumProperty || e.Property == MaximumProperty)
            {
                UpdateBounds();
            }
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            if (m_track != null && e.OriginalSource == m_track.Thumb)
            {
                RaiseEvent(new RoutedEventArgs(SeekThumbDragDeltaEvent, this));
            }
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            if (m_track != null && e.OriginalSource == m_track.Thumb)
            {
                RaiseEvent(new RoutedEventArgs(SeekThumbDragCompletedEvent, this));
            }
        }

        // A click on the timeline beside the seek thumb moves Value there, as a seek.
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (e.Handled || m_track == null || m_track.Thumb == null || m_seekArea == null
                || m_track.Thumb.IsMouseOver || !m_seekArea.IsMouseOver)
            {
                return;
            }
            double dValue = m_track.ValueFromPoint(e.GetPosition(m_track));
            if (!double.IsNaN(dValue) && !double.IsInfinity(dValue))
            {
                Value = dValue;
                RaiseEvent(new RoutedEventArgs(SeekThumbDragCompletedEvent, this));
                e.Handled = true;
            }
        }

        private static RoutedEvent RegisterEvent(string sName)
        {
            return EventManager.RegisterRoutedEvent(sName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BoundedMediaTimelineSlider));
        }

        private void boundsCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateBounds();
        }

        // The width over which a thumb's left edge moves from Minimum to Maximum.
        private double GetTravel(Thumb thumb)
        {
            return Math.Max(0, m_boundsCanvas.ActualWidth - thumb.Width);
        }

        private double ValueToOffset(double dValue, Thumb thumb)
        {
            double dRange = Maximum - Minimum;
            if (dRange <= 0)
            {
                return 0;
            }
            return (dValue - Minimum) / dRange * GetTravel(thumb);
        }

        private void UpdateBounds()
        {
            if (m_boundsCanvas == null || m_startThumb == null || m_endThumb == null)
            {
                return;
            }
            double dStart = ValueToOffset(SelectionStart, m_startThumb);
            double dEnd = ValueToOffset(SelectionEnd, m_endThumb);
            Canvas.SetLeft(m_startThumb, dStart);
            Canvas.SetLeft(m_endThumb, dEnd);
            if (m_selectionBar != null)
            {
                Canvas.SetLeft(m_selectionBar, dStart + m_startThumb.Width / 2);
                m_selectionBar.Width = Math.Max(0, dEnd - dStart);
            }
        }

        private void boundThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_dGrabOffset = e.HorizontalOffset;
            bool bStart = sender == m_startThumb;
            RaiseEvent(new RoutedEventArgs(bStart ? StartThumbDragStartedEvent : EndThumbDragStartedEvent, this));
            m_dragToolTip.PlacementTarget = (Thumb)sender;
            m_dragToolTip.Placement = PlacementMode.Top;
            UpdateDragToolTip(bStart);
            m_dragToolTip.IsOpen = true;
        }

        private void boundThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            bool bStart = thumb == m_startThumb;
            double dTravel = GetTravel(thumb);
            if (dTravel <= 0)
            {
                return;
            }
            double dRange = Maximum - Minimum;
            double dLeft = Mouse.GetPosition(m_boundsCanvas).X - m_dGrabOffset;
            double dValue = Minimum + dLeft / dTravel * dRange;

            if (bStart)
            {
                if (dValue - Minimum <= m_dSnapRange * dRange)
                {
                    dValue = Minimum;
                }
                dValue = Math.Max(Minimum, Math.Min(dValue, SelectionEnd - m_dMinSelectionRange));
                SelectionStart = dValue;
            }
            else
            {
                if (Maximum - dValue <= m_dSnapRange * dRange)
                {
                    dValue = Maximum;
                }
                dValue = Math.Min(Maximum, Math.Max(dValue, SelectionStart + m_dMinSelectionRange));
                SelectionEnd = dValue;
            }
            // the playhead stays within the selection
            Value = Math.Max(SelectionStart, Math.Min(Value, SelectionEnd));
            RaiseEvent(new RoutedEventArgs(bStart ? StartThumbDragDeltaEvent : EndThumbDragDeltaEvent, this));
            UpdateDragToolTip(bStart);
        }

        private void boundThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_dragToolTip.IsOpen = false;
            bool bStart = sender == m_startThumb;
            RaiseEvent(new RoutedEventArgs(bStart ? StartThumbDragCompletedEvent : EndThumbDragCompletedEvent, this));
        }

        private void UpdateDragToolTip(bool bStart)
        {
            AutoToolTipContentDelegate contentDelegate = bStart ? StartThumbAutoToolTipContentDelegate : EndThumbAutoToolTipContentDelegate;
            m_dragToolTip.Content = contentDelegate != null ? contentDelegate(this) : null;
        }
    }
}
