/*
 * Provides a text box that starts unfocusable and becomes an editor after a single left click. The
 * press starts a timer as long as the system double-click time, and if the timer fires before
 * anything stops it, ClickAction selects the text and gives the box focus. The timer, its handler
 * and the box being edited are static, so across all instances only one click can be pending and
 * only one box can be edited. stopClickTimer can be called from outside to cancel a pending click.
 * Return or losing focus ends editing and keeps the text, while Escape restores the text saved
 * when editing began.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BELBELIO.Common;
using QuareLin.Model;

namespace QuareLin
{
    public class FocusTextBoxForLClick : TextBox
    {
        /// <summary>
        /// Shared by all instances and replaced on every click; stopClickTimer sets it to null.
        /// </summary>
        public static DispatcherTimer doubleClickTimer = new DispatcherTimer();
        /// <summary>
        /// Set when a box becomes focusable and cleared when it stops, so it names the box being
        /// edited.
        /// </summary>
        public static FocusTextBoxForLClick _focusableTextBox = null;
        /// <summary>
        /// Kept so stopClickTimer can remove the same handler that was added.
        /// </summary>
        static EventHandler _timerEventHander = null;

        private bool _buttonDown;
        /// <summary>
        /// Text saved when editing starts and restored by Escape.
        /// </summary>
        private string _beforeText = "";

        public FocusTextBoxForLClick()
        {
            // The box starts without focus, with an arrow cursor and disabled.
            this.Focusable = false;
            this.Cursor = Cursors.Arrow;
            this.IsEnabled = false;

            this.PreviewDragEnter += (sender, e) =>
            {
                this.IsEnabled = false;
                e.Handled = false;
            };
            // cancel drop.
            this.PreviewDrop += (sender, e) =>
            {
                this.IsEnabled = false;
                e.Handled = false;
            };

            this.FocusableChanged += (sender, e) =>
            {
                // Entering edit mode records the text and claims the static slot; leaving edit
                // mode releases the slot.
                if (this.Focusable == true)
                {
                    _beforeText = this.Text;
                    _focusableTextBox = this;
                }
                else
                {
                    this.Text = this.Text;
                    _focusableTextBox = null;
                }

                this.Cursor = this.Focusable ? Cursors.IBeam : Cursors.Arrow;
            };

            PreviewMouseDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    _buttonDown = true;
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        startClickTimer();
                    }
                }
            };

            
            MouseLeave += (sender, e) =>
            {
                _buttonDown = false;
            };

            MouseUp += (sender, e) =>
            {
            };

            // Leaving the box ends editing through the FocusableChanged handler above.
            LostFocus += (sender, e) =>
            {
                Focusable = false;
            };

            KeyUp += (o, e) =>
            {
                // While an IME is active the real key comes in ImeProcessedKey, so Return and
                // Escape are recognised during composition too.
                Key key = e.Key == Key.ImeProcessed ? e.ImeProcessedKey : e.Key;

                if (key.Equals(Key.Return))
                {
                    Focusable = false;
                }
                else if (key.Equals(Key.Escape))
                {
                    this.Text = _beforeText;
                    Focusable = false;
                }
            };         
        }

        public void ClickAction()
        {
            var item = this.DataContext as BELBELIOItem;

            if (item == null)
            {
                return;
            }

            // Folders select the whole name; files select only the part before the extension.
            if (item.isDirectory())
            {
                this.SelectAll();
            }
            else
            {
                if (!Focusable)
                {
                    // The extension comes from the item's Name, not from the text shown.
                    FileInfo finfo = new FileInfo(item.Name);

                    string ext = finfo.Extension;
                    // Example: Name report.pdf gives .pdf. With the text report.pdf the last four
                    // characters match, so characters 0 to 5 (report) are selected. If the text
                    // now ends otherwise or is no longer than .pdf, all of it is selected.
                    if (this.Text.Length <= ext.Length || !this.Text.Substring(this.Text.Length - ext.Length).Equals(ext))
                    {
                        this.SelectAll();
                    }
                    else
                    {
                        int nameLen = this.Text.Length - ext.Length;
                        this.Select(0, nameLen);
                    }
                }
            }

            _buttonDown = false;
            // Setting Focusable raises FocusableChanged, which saves the current text and records
            // this box before Focus is called.
            Focusable = true;
            Focus();
        }

        private void startClickTimer()
        {
            // A box that is already editing and enabled ignores the press, so clicking inside the
            // editor does not restart the timer.
            if(Focusable && IsEnabled)
            {
                return;
            }

            System.Diagnostics.Trace.WriteLine("startClickTimer");
            // Any click pending on any box is cancelled first, so only the latest press can fire.
            stopClickTimer("");

            doubleClickTimer = new DispatcherTimer();
            // The timer uses the system double-click interval, so a second click within it can
            // stop the timer before ClickAction runs.
            doubleClickTimer.Interval = TimeSpan.FromMilliseconds(ShellAPI.GetDoubleClickTime());
            _timerEventHander = (sender, e) =>
            {
                // A tick from a timer that was stopped before the tick was dispatched is ignored.
                if(((DispatcherTimer)sender).IsEnabled)
                {
                    this.ClickAction();
                    stopClickTimer("end");
                }
            };

            doubleClickTimer.Tick += _timerEventHander;
            doubleClickTimer.Start();
        }

        public static void stopClickTimer(string tag)
        {
            if(doubleClickTimer == null)
            {
                return;
            }

            // A non-empty tag is only logged, except extanal, which also ends editing on the box
            // currently being edited.
            if(tag != null && tag.Length > 0)
            {
                System.Diagnostics.Trace.WriteLine("stopClickTimer - " + tag);

                if(tag == "extanal" && _focusableTextBox != null)
                {
                    _focusableTextBox.Focusable = false;
                    _focusableTextBox = null;
                }
            }

            doubleClickTimer.Stop();
            doubleClickTimer.Tick -= _timerEventHander;
            doubleClickTimer.IsEnabled = false;
            doubleClickTimer = null;
        }
    }
}
