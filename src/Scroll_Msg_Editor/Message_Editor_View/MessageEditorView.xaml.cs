/*
 * Lets the user reorder the items of the message list box by dragging one item onto another. The
 * constructor gives each item container a style that wires up the mouse and drop handlers.
 * Mouse-down records the pressed item and the start point. A move of more than 10 units from that
 * point starts a move drag that carries the item's data. The drop handler then moves that data
 * object within the bound collection, using Insert and RemoveAt methods found by reflection.
 */
using Scroll_Msg_Editor.Message_Structures;
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Scroll_Msg_Editor.Message_Editor_View {
    /// <summary>
    /// Interaction logic for MessageEditorView.xaml
    /// </summary>
    public partial class MessageEditorView : UserControl {

        /// <summary>
        /// Item pressed by the left button. It is non-null only between mouse-down and either
        /// mouse-up or the start of a drag, and MouseMoveHandler acts only while it is set.
        /// </summary>
        private ListBoxItem DragItem;
        /// <summary>
        /// Press position relative to DragItem, used to measure how far the mouse has moved since
        /// the press.
        /// </summary>
        private Point point;
        private Boolean IsBeingDragged;
        public MessageEditorView() {
            InitializeComponent();

            //set up the drag and drop handlers
            var myItemContainerTemplate = new Style(typeof(ListBoxItem));
            // Assigning ItemContainerStyle after InitializeComponent replaces any container style
            // given to listbox_Msg in markup, so these setters make up the whole item style.
            // AllowDrop lets each item act as a drop target.
            myItemContainerTemplate.Setters.Add(new Setter(UIElement.AllowDropProperty, true));
            myItemContainerTemplate.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftDownHandler)));
            myItemContainerTemplate.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(MouseLeftUpHandler)));
            myItemContainerTemplate.Setters.Add(new EventSetter(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(MouseMoveHandler)));
            myItemContainerTemplate.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(ListBoxDropHandler)));
            listbox_Msg.ItemContainerStyle = myItemContainerTemplate;
        }

        private void MouseLeftDownHandler(object sender, MouseButtonEventArgs e) {
            if (sender is ListBoxItem) {
                DragItem = sender as ListBoxItem;
                point = e.GetPosition(DragItem);
                DragItem.IsSelected = true;
            }
        }
        private void MouseLeftUpHandler(object sender, MouseButtonEventArgs e) {
            DragItem = null;
        }
        private void MouseMoveHandler(object sender, MouseEventArgs e) {
            if (DragItem != null) {
                Point Curpos = e.GetPosition(DragItem);
                // A drag starts only once the pointer is more than 10 units (straight-line
                // distance) from the press point, so plain clicks just select. A move of (6, 8) is
                // exactly 10 and does not start one.
                if (Math.Sqrt(Math.Pow(point.X - Curpos.X, 2) + Math.Pow(point.Y - Curpos.Y, 2)) > 10) {
                    DragDrop.DoDragDrop(DragItem, DragItem.DataContext, DragDropEffects.Move);
                    // The drag has ended, dropped or not, so the next move starts none.
                    DragItem = null;
                    IsBeingDragged = true;
                }
            }
        }
        /// <summary>
        /// Moves the dragged data object so it sits next to the item it was dropped on, inside the
        /// collection the list box is bound to.
        /// </summary>
        private void ListBoxDropHandler(object sender, DragEventArgs e) {
            DragItem = null;
            IsBeingDragged = false;

            string[] formats = e.Data.GetFormats();
            if (formats.Length == 0)
                return; //nothin coming in so just get out.

            // The first offered format is taken as the payload, which for a drag started here is
            // the dragged item's DataContext.
            var dObj = e.Data.GetData(formats[0]);
            var dTarget = (sender as System.Windows.Controls.ListBoxItem).DataContext;
            // Both objects must be items of this list box, and anything else gives -1 and is
            // ignored. IndexOf finds the first equal item.
            int sourceIndex = listbox_Msg.Items.IndexOf(dObj);
            int targetIndex = listbox_Msg.Items.IndexOf(dTarget);
            if (sourceIndex < 0 || targetIndex < 0)
                return;

            //dynamic get the itemsource for update...

            var obs = listbox_Msg.ItemsSource as IEnumerable;
            var MethodInsert = obs.GetType().GetMethod("Insert");
            var MethodRemove = obs.GetType().GetMethod("RemoveAt");
            var MethodCount = obs.GetType().GetProperty("Count");

            // If the bound source lacks either method, the drop changes nothing.
            if (MethodInsert != null && MethodRemove != null) {
                // Dragging down lands after the target, and dragging up lands before it. With
                // [A,B,C,D], dropping A on C inserts at 3 and then removes 0, giving [B,C,A,D].
                // Dropping D on B removes 3 and then inserts at 1, giving [A,D,B,C]. Going down,
                // the insert comes first so that sourceIndex still points at the original item.
                if (sourceIndex < targetIndex) {
                    MethodInsert.Invoke(obs, new object[] { targetIndex + 1, dObj });
                    MethodRemove.Invoke(obs, new object[] { sourceIndex });
                } else {
                    MethodRemove.Invoke(obs, new object[] { sourceIndex });
                    MethodInsert.Invoke(obs, new object[] { targetIndex, dObj });
                }
            }
        }
    }
}
