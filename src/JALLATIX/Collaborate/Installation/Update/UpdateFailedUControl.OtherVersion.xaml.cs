/*
 * A user control that exposes an OKEvent whose subscribers are kept in the private _okEvent
 * delegate through explicit add and remove accessors.
 */
using JALLATIX.Collaborate.Installation.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.Update
{
    public class UpdateFailedUControl : System.Windows.Controls.UserControl
    {
        public UpdateFailedUControl()
        {
        }

        public event Action OKEvent
        {
            add
            {
                // Delegate.Combine appends the handler to the invocation list, and a null _okEvent
                // yields just the new handler.
                _okEvent = (Action)Delegate.Combine(_okEvent, value);
            }
            remove
            {
                _okEvent = (Action)Delegate.Remove(_okEvent, value);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private Action _okEvent;
    }
}
