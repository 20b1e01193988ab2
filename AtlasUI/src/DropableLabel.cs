/*
 * Lets a label be dragged. Moving the mouse with the left button down starts a drag that carries
 * the label itself under the key Object. During the drag, the cursor shows which effect the drop
 * target accepts.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace ZALNERO.Atlas.UI
{
    public class DropableLabel : Label
    {
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dragData = new DataObject();
                dragData.SetData("Object", this);
                // DoDragDrop does not return until the drop ends, so one press starts one drag
                // operation.
                DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            // Copy is tested first, so a target that allows both Copy and Move gets the pen
            // cursor.
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                Mouse.SetCursor(Cursors.Pen);
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                Mouse.SetCursor(Cursors.Hand);
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }
            e.Handled = true;
        }
    }
}
