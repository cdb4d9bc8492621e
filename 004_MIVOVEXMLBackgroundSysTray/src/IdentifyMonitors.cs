/*
 * Shows each monitor's number in a borderless, topmost box at that monitor's top-left corner for
 * about three seconds, then removes the boxes. ShowMonitorAsync maps each requested item to a
 * display adapter and takes its bounds from the matching WinForms screen, or else from the
 * adapter's own position and mode. It builds one form per monitor with CreateForm. Creating,
 * showing, message pumping and disposal all run on one new thread, since WinForms controls belong
 * to the thread that creates them, while the caller gets its result payload at once. Items that
 * fail validation or form creation are skipped, and the rest are still shown.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// This class is used to project monitor information
    /// on the physical monitors
    /// </summary>
    public static class IdentifyMonitors
    {
        /// <summary>
        /// This field stores the form background colour
        /// </summary>
        private const string BackColor = "#004a86";

        /// <summary>
        /// This method will construct the UI form content
        /// </summary>
        /// <param name="formText">Content to be displayed on the monitors</param>
        /// <param name="rect">Rectangle screen resolution</param>
        /// <returns>Constructed form instance</returns>
        public static Form CreateForm(string formText, Rectangle rect)
        {
            Form bgForm = new Form();
            TextBox textBox = new TextBox();
            try
            {
                bgForm.PointToScreen(new Point(0, 0));
                bgForm.Name = "Display" + formText;
                // The font size scales with screen height, for example 1080 pixels gives a 108
                // point bold font, so the number looks about the same size on any resolution.
                int fontSize = rect.Height / 10;
                Font font = new Font("Arial", fontSize, FontStyle.Bold);

                textBox.Font = font;
                Size size = TextRenderer.MeasureText(formText, font);

                // The box is at least a fifth of the screen wide. A 1920 wide screen gives a
                // minimum of 384 pixels, so a single digit that measures narrower is padded to
                // that width. The height stays at the measured text height.
                int minWidth = rect.Width / 5;
                if (size.Width < minWidth)
                {
                    size.Width = minWidth;
                }

                textBox.ReadOnly = true;
                textBox.BorderStyle = BorderStyle.None;
                textBox.TextAlign = HorizontalAlignment.Center;
                textBox.BackColor = ColorTranslator.FromHtml(BackColor);
                textBox.ForeColor = Color.White;
                textBox.Location = new Point(0, 0);
                textBox.Size = size;
                textBox.Text = formText;
                // Putting the caret at the start with nothing selected keeps the read-only number
                // from showing as highlighted text.
                textBox.Select(0, 0);

                bgForm.BackColor = ColorTranslator.FromHtml(BackColor);
                bgForm.FormBorderStyle = FormBorderStyle.None;

                // The form takes the text box's size, so the box fills the form with no visible
                // margin.
                bgForm.Width = size.Width;
                bgForm.Height = size.Height;
                // Manual start position is needed for Left and Top to be used. Otherwise Windows
                // picks the location and the label could land on the wrong monitor.
                bgForm.StartPosition = FormStartPosition.Manual;
                bgForm.Left = rect.X;
                bgForm.Top = rect.Y;
                bgForm.BringToFront();
                bgForm.TopMost = true;
                bgForm.BringToFront();
                bgForm.TopMost = true;
                bgForm.Controls.Add(textBox);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("CreateForm. Exception:" + ex.Message + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty), LogLevel.Error, null, LogFilters.Minimal);
                // On any failure, both controls are disposed and null is returned.
                // ShowMonitorAsync skips null forms.
                textBox?.Dispose();
                bgForm?.Dispose();
                bgForm = null;
            }

            if(bgForm == null)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("CreateForm. Exception: form is null" , LogLevel.Error, null, LogFilters.Minimal);
            }

            return bgForm;
        }

        /// <summary>
        /// Main function which displays forms on all monitors
        /// </summary>
        /// <param name="displaysItems">List of active monitors</param>
        /// <returns>Operation result payload</returns>
        public static DisplayResultPayload ShowMonitorAsync(List<IdentifyDisplaysItem> displaysItems)
        {
            // Success is set after the thread is started, not when it finishes. It does not report
            // whether any label was actually shown.
            DisplayResultPayload result = new DisplayResultPayload();

            // A thread made this way is a foreground thread, so it keeps the process alive until
            // it finishes, roughly three seconds of display plus the one second pause in
            // DestroyForms.
            new Thread(() =>
            {
                List<Form> forms = new List<Form>();
                try
                {
                    foreach (IdentifyDisplaysItem data in displaysItems)
                    {
                        int displayAdapterIndex = Display.DisplayManager.IsDisplayIDValid(data.TargetID);

                        // A value of -1 means no adapter index was found for the TargetID, and
                        // that item gets no label.
                        if (displayAdapterIndex != -1)
                        {
                            Display.DisplayAdapter displayAdapter = Display.DisplayManager.GetDisplayAdapter(displayAdapterIndex);
                            if (displayAdapter.Active)
                            {
                                bool isMatch = false;
                                Rectangle rect = new Rectangle();

                                // The loop does not stop at the first match, so if several screens
                                // have the same device name, the last one's bounds are used.
                                foreach (Screen s in Screen.AllScreens)
                                {
                                    if (s.DeviceName == displayAdapter.OSDeviceName)
                                    {
                                        isMatch = true;
                                        rect = s.Bounds;
                                    }
                                }

                                //in case match not found, used The GPU reported info
                                if (!isMatch)
                                {
                                    // The fallback rectangle uses the adapter's reported top-left
                                    // position and the size of its current mode.
                                    rect.X = displayAdapter.xPos;
                                    rect.Y = displayAdapter.yPos;
                                    rect.Width = displayAdapter.CurrentMode.Width;
                                    rect.Height = displayAdapter.CurrentMode.Height;
                                }
                                
                                // The invariant culture keeps the monitor number free of
                                // culture-specific digit formatting.
                                Form form = CreateForm(data.MonitorNum.ToString(CultureInfo.InvariantCulture), rect);
                                if (form != null)
                                {
                                    forms.Add(form);
                                }
                            }
                        }
                    }

                    // ShowForms blocks this thread for the display period, so the forms are
                    // destroyed only after the labels have been on screen.
                    ShowForms(forms);
                    DestroyForms(forms);
                }
                catch(Exception ex)
                {
                    // If the loop throws partway through, any forms already created are still
                    // disposed before the error is logged.
                    DestroyForms(forms);
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("ShowMonitorAsync. Exception:" + ex.Message + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty), LogLevel.Error, null, LogFilters.Minimal);
                }
               
            }).Start();

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Rendering function
        /// </summary>
        /// <param name="forms">Forms to be displayed</param>
        private static void ShowForms(List<Form> forms)
        {
            try
            {
                foreach (Form form in forms)
                {
                    form.TopMost = true;
                    // Hiding the forms from the taskbar keeps the temporary labels from adding
                    // taskbar buttons while they are shown.
                    form.ShowInTaskbar = false;
                    form.TopLevel = true;
                    form.BringToFront();
                    // Show is called without a message loop on this thread; the wait below pumps
                    // its messages.
                    form.Show();
                    form.BringToFront();
                    form.TopMost = true;
                    form.ShowInTaskbar = false;
                    form.TopLevel = true;
                    form.Activate();
                    form.BringToFront();
                    form.TopMost = true;
                    form.BringToFront();
                    form.TopMost = true;
                }

                // The labels stay on screen for three seconds. This thread has no message loop,
                // so its messages are pumped here to let the forms paint.
                for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; Thread.Sleep(50))
                {
                    // Each pass handles the pending paint and activation messages, then sleeps 50
                    // ms, so there are about 60 passes in the three seconds.
                    Application.DoEvents();
                }
            }
            catch(Exception ex)
            {
                // Errors here are only logged, so the caller still goes on to DestroyForms and the
                // forms are released.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("ShowForms. Exception:" + ex.Message + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty), LogLevel.Error, null, LogFilters.Minimal);
            }
        }

        /// <summary>
        /// Clean function to destory opened forms to prevent memory leak
        /// </summary>
        /// <param name="forms">Forms to cleanup</param>
        private static void DestroyForms(List<Form> forms)
        {
            try
            {
                // A null or empty list skips the cleanup, but the pause at the end still runs.
                if (forms != null && forms.Count > 0)
                {
                    foreach (Form form in forms)
                    {
                        if (form != null)
                        {
                            if (form.Controls != null && form.Controls.Count > 0)
                            {
                                form.Controls.Clear();
                            }

                            // Each form is hidden, then closed, then disposed, in that order.
                            form.Hide();
                            form.Close();
                            form.Dispose();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("DestroyForms. Exception:" + ex.Message + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty), LogLevel.Error, null, LogFilters.Minimal);
            }

            // The one second pause runs on every call, even after a logged exception, and keeps
            // the thread alive that much longer.
            Thread.Sleep(1000);
        }
    }
}
