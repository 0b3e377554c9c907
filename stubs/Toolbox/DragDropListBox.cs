// Stand-in for the maker's Toolbox library: a list box whose items the user reorders by drag and drop.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Toolbox
{
    public class DragDropListBox : ListBox
    {
        private const string DRAG_FORMAT = "Toolbox.DragDropListBoxItem";

        public static readonly RoutedEvent ItemsDropEvent = EventManager.RegisterRoutedEvent(
            "ItemsDrop", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragDropListBox));

        private Point m_ptDragStart;
        private object m_dragItem;

        public DragDropListBox()
        {
            AllowDrop = true;
        }

        // Raised after the user dropped an item at its new place.
        public event RoutedEventHandler ItemsDrop
        {
            add { AddHandler(ItemsDropEvent, value); }
            remove { RemoveHandler(ItemsDropEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DragDropListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DragDropListBoxItem;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            m_ptDragStart = e.GetPosition(this);
            DependencyObject container = ContainerFromElement(this, e.OriginalSource as DependencyObject);
            m_dragItem = container != null ? ItemContainerGenerator.ItemFromContainer(container) : null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (m_dragItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector move = e.GetPosition(this) - m_ptDragStart;
            if (Math.Abs(move.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(move.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            object dragItem = m_dragItem;
            m_dragItem = null;
            DragDrop.DoDragDrop(this, new DataObject(DRAG_FORMAT, dragItem), DragDropEffects.Move);
        }

        // The list's own items are taken anywhere on a row, before a row's controls (a title
        // TextBox) refuse them.
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            base.OnPreviewDragEnter(e);
            TakeOwnDrag(e);
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            TakeOwnDrag(e);
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);
            object item = e.Data.GetData(DRAG_FORMAT);
            if (item == null)
            {
                return;
            }
            e.Handled = true;

            IList list = ItemsSource as IList;
            if (list == null)
            {
                list = Items;
            }
            DependencyObject target = ContainerFromElement(this, e.OriginalSource as DependencyObject);
            int nNewIndex = target != null ? ItemContainerGenerator.IndexFromContainer(target) : list.Count - 1;
            int nOldIndex = list.IndexOf(item);
            if (nOldIndex < 0 || nNewIndex < 0 || nOldIndex == nNewIndex)
            {
                return;
            }
            list.RemoveAt(nOldIndex);
            list.Insert(nNewIndex, item);
            SelectedItem = item;
            RaiseEvent(new RoutedEventArgs(ItemsDropEvent, this));
        }

        private static void TakeOwnDrag(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DRAG_FORMAT))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }
    }

    public class DragDropListBoxItem : ListBoxItem
    {
        static DragDropListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragDropListBoxItem), new FrameworkPropertyMetadata(typeof(DragDropListBoxItem)));
        }
    }
}
