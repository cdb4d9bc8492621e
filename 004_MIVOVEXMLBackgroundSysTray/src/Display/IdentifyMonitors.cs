/*
 * Shows each active display's number as a large white-on-blue label at that display's top-left
 * corner for a few seconds. ShowMonitor resolves each requested item to an adapter through
 * DisplayManager, picks the screen rectangle, and has CreateForm build a borderless topmost form
 * for it. All of this runs on a background thread, so the caller returns at once. That thread
 * shows the forms, waits three seconds, then closes and disposes them through DestroyForms and
 * SafelyDestroyForm, which also runs if any step throws.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    public static class IdentifyMonitors
    {
        /// <summary>
        /// HTML hex colour used for both the form and the text box, so the label appears as one
        /// solid block.
        /// </summary>
        private const string BackColor = "#004a86"; // cool blue

        /// <summary>
        ///  Create Form (TextBox) for Identifying  
        /// </summary>
        public static Form CreateForm(string formText, Rectangle rect)
        {
            var displayIdform = new Form();
            var textBox1 = new TextBox();
            try
            {
                displayIdform.PointToScreen(new Point(0, 0));
                displayIdform.Name = "Display" + formText;

                // Font size scales with the target height using integer division. A
                // 1080-pixel-high display gets a 108-point font; a height under 10 gives 0, which
                // the Font constructor rejects, sending control to the catch.
                var fmSize = rect.Height / 10;
                textBox1.Font = new System.Drawing.Font("Arial", fmSize, System.Drawing.FontStyle.Bold);

                var propSize = TextRenderer.MeasureText(formText, textBox1.Font);
                // Width has a floor of one fifth of the display width. On a 1920-pixel display a
                // short label such as "1" is widened to 384 pixels; the height stays the measured
                // text height.
                var minWidth = rect.Width / 5;
                if (propSize.Width < minWidth)
                    propSize.Width = minWidth;

                textBox1.ReadOnly = true;
                textBox1.BorderStyle = BorderStyle.None;
                textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                textBox1.BackColor = ColorTranslator.FromHtml(BackColor);
                textBox1.ForeColor = System.Drawing.Color.White;
                textBox1.Location = new System.Drawing.Point(0, 0);
                textBox1.Size = propSize;
                textBox1.Text = formText;
                textBox1.Select(0, 0);

                displayIdform.BackColor = ColorTranslator.FromHtml(BackColor);
                displayIdform.FormBorderStyle = FormBorderStyle.None;
                // The form takes the text box size, so the box fills the whole borderless form.
                displayIdform.Width = propSize.Width;
                displayIdform.Height = propSize.Height;
                displayIdform.Left = rect.X;
                displayIdform.Top = rect.Y;
                displayIdform.BringToFront();
                displayIdform.TopMost = true;

                displayIdform.Controls.Add(textBox1);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "CreateForm. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
                textBox1.Dispose();
                displayIdform.Dispose();
            }
            return displayIdform;
        }

        /// <summary>
        /// Display ID for display
        /// </summary>
        public static DisplayResultPayload ShowMonitor(List<IdentifyDisplaysItem> displaysItems)
        {
            var result = new DisplayResultPayload();
            // The work runs on a separate thread so this method can return without waiting for the
            // three-second display and the one-second pause that follow.
            var myThread = new Thread(new ThreadStart(() =>
            {
                var formList = new List<Form>();
                try
                {
                    foreach (var item in displaysItems)
                    {
                        // Rebuilds the adapter LUID from the item's high and low parts, in the
                        // library's own LUID type, for the DisplayManager lookups.
                        var LUID = new LUID() { HighPart = item.AdapterId.HighPart, LowPart = item.AdapterId.LowPart };
                        var displayIndex = DisplayManager.Instance.IsDisplayIDValid(item.TargetID, LUID);
                        // IsDisplayIDValid returns -1 when the target is not found on that
                        // adapter; such items get no form, and neither do inactive adapters.
                        if (displayIndex != -1)
                        {
                            var displayAdapter = DisplayManager.Instance.GetDisplayAdapter(displayIndex, LUID);
                            if (displayAdapter.Active)
                            {
                                var newRec = new Rectangle();
                                var isDesktopMode = false;
                                // When the adapter's OS device name matches a Windows screen, that
                                // screen's bounds are used; the loop does not stop at a match, so
                                // the last match wins.
                                foreach (var screen in Screen.AllScreens)
                                {
                                    if (screen.DeviceName == displayAdapter.OSDeviceName)
                                    {
                                        isDesktopMode = true;
                                        newRec = screen.Bounds;
                                    }
                                }

                                // No matching screen: fall back to the adapter's own position and
                                // the size of its current mode.
                                if (!isDesktopMode)
                                {
                                    newRec.X = displayAdapter.xPos;
                                    newRec.Y = displayAdapter.yPos;
                                    newRec.Width = displayAdapter.CurrentMode.Width;
                                    newRec.Height = displayAdapter.CurrentMode.Height;
                                }
                                var tform = CreateForm(item.MonitorNum.ToString(CultureInfo.InvariantCulture), newRec);
                                if (tform != null)
                                {
                                    formList.Add(tform);
                                }
                            }
                        }
                    }
                    // Forms are shown and then destroyed on this same thread, in that order;
                    // DestroyForms pauses one more second before the thread ends.
                    ShowForms(formList);
                    DestroyForms(formList);
                }
                catch (Exception ex)
                {
                    DestroyForms(formList);
                    LoggingServices.Instance.WriteLine<SystrayAppContext>(
                            "ShowMonitor. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
                }
            }));
            // Start the thread
            myThread.Start();
            // Success is reported as soon as the thread starts; failures inside the thread are
            // only logged.
            result.Success = true;   //control returns to main thread
            return result;
        }

        /// <summary>
        /// Show Forms for 3 seconds
        /// </summary>
        private static void ShowForms(List<Form> forms)
        {
            try
            {
                foreach (Form frm in forms)
                {
                    // TopMost and ShowInTaskbar are set both before and after Show, and Activate
                    // then gives the shown form focus.
                    frm.TopMost = true;
                    frm.ShowInTaskbar = false;
                    frm.TopLevel = true;
                    frm.BringToFront();
                    frm.Show();
                    frm.TopMost = true;
                    frm.ShowInTaskbar = false;
                    frm.Activate();
                }
                // Blocks the identification thread for 3000 ms while the forms are visible; an
                // exception on one form skips the remaining forms and this wait.
                Thread.Sleep(3 * 1000);    //3 seconds        
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "ShowForms. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
        }

        /// <summary>
        /// Close and dispose all forms
        /// </summary>
        private static void DestroyForms(List<Form> forms)
        {
            try
            {
                // Null or empty lists are skipped, but the one-second sleep after the try still
                // runs.
                if (forms != null && forms.Count > 0)
                {
                    foreach (Form frm in forms)
                    {
                        SafelyDestroyForm(frm);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "DestroyForms. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            Thread.Sleep(1 * 1000);    //1 seconds to display
        }

        /// <summary>
        /// Function to dispose forms in sequence
        /// </summary>
        private static void SafelyDestroyForm(Form form)
        {
            if (form == null)
                return;

            // Controls are removed first, then the form is hidden, closed and disposed, in that
            // order.
            if (form.Controls.Count > 0)
            {
                form.Controls.Clear();
            }

            form.Hide();
            form.Close();
            form.Dispose();
        }
    }
}
