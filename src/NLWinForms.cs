/*
 * Static helpers for a Windows Forms application: message boxes that fill in default titles,
 * waiting windows, storing control values by control name, DataGrid column styles, ListView
 * sorting with type detection, control and tab lookup, starting and ending processes, command-line
 * switches, and saving window bounds as text. The message methods all end in Message, which turns
 * a small integer into a MessageBox icon. WaitingShow and WaitingClose share the static formw
 * field, so they are used as a pair. GetArg and IsArg share ArgumentSeparator. The window-size
 * methods write and read one text format of size, location and state.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
//
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
//
using System.Drawing;
//
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace ZalviTo
{
    /// <summary>
    /// knihovna pro GUI .NET aplikaci
    /// </summary>
    public class NLWinForms
    {
        /// <summary>
        /// title okna, pokud neni zadano
        /// </summary>
        public static string MESSAGE_DEFAULT_INFO = "Informace";
        /// <summary>
        /// title okna, pokud neni zadano
        /// </summary>
        public static string MESSAGE_DEFAULT_QUESTION = "?";
        /// <summary>
        /// title okna, pokud neni zadano
        /// </summary>
        public static string MESSAGE_DEFAULT_ERROR = "Chyba";
        /// <summary>
        /// title okna, pokud neni zadano
        /// </summary>
        public static string MESSAGE_DEFAULT_WARNING = "Upozornění";
        /// <summary>
        /// title okna, pokud neni zadano
        /// </summary>
        public static string MESSAGE_DEFAULT_EXCEPTION = "Výjimka";


        /// <summary>
        /// name of exe file
        /// </summary>
        public static string EXPLORER_PROCESS = "explorer.exe";

        /// <summary>
        /// výpis A/N hláška
        /// </summary>
        public static bool MessageAnoNe(string text, string nadpis, bool rozhodnutiPredem)
        {
            // vysl starts as true, and the dialog can only turn it false. With rozhodnutiPredem
            // set, the method answers yes without showing anything.
            bool vysl = true;

            // A null or empty title is replaced by MESSAGE_DEFAULT_QUESTION. That is a public
            // static field, so assigning it changes the title for every later call.
            if ((nadpis == null) || (String.IsNullOrEmpty(nadpis)))
            {
                nadpis = MESSAGE_DEFAULT_QUESTION;
            }

            if (rozhodnutiPredem == false)
            {
                // Only an explicit No gives false; any other dialog result counts as yes.
                if (MessageBox.Show(text, nadpis, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    vysl = false;
                }
            }
            return vysl;
        }

        public static bool MessageAnoNe(string text, string nadpis)
        {
            // Always shows the dialog, because the decided-in-advance flag is passed as false.
            return MessageAnoNe(text, nadpis, false);
        }

        /// <summary>
        /// výpis A/N hláška
        /// </summary>
        public static bool MessageAnoNeFormat(string text, string nadpis, bool rozhodnutiPredem, params object[] pars)
        {
            // The text goes through String.Format only when arguments were passed. A message with
            // literal braces and no arguments is therefore shown as written. With arguments,
            // "Delete {0} rows?" and pars {5} give "Delete 5 rows?".
            if (pars.Length > 0)
            {
                text = String.Format(text, pars);
            }
            return MessageAnoNe(text, nadpis, rozhodnutiPredem);
        }
        /// <summary>
        /// <para>INFO(0), OK</para>
        /// <para>WARNING(1), OK</para>
        /// <para>ERROR(2), OK</para>
        /// <para>ERROR(3), OK</para>
        /// <para>NUL(4), OK</para>
        /// </summary>
        public static void Message(string text, string nadpis, int ikona)
        {
            // A null or empty title falls back to MESSAGE_DEFAULT_INFO. This is also the fallback
            // for every wrapper that passes its title straight through.
            if ((nadpis == null) || (String.IsNullOrEmpty(nadpis)))
            {
                nadpis = MESSAGE_DEFAULT_INFO;
            }

            // Asterisk is the fallback icon. Code 0 and any value outside 1 to 4, negative ones
            // included, keep the information icon.
            MessageBoxIcon imessbox = MessageBoxIcon.Asterisk;
            // Code 1 gives Warning, 2 gives Error, 3 gives Stop and 4 gives no icon. Error and
            // Stop are the same icon in MessageBoxIcon, which is why the summary lists two ERROR
            // codes.
            switch (ikona)
            {
                case 1:
                    imessbox = MessageBoxIcon.Warning;
                    break;
                case 2:
                    imessbox = MessageBoxIcon.Error;
                    break;
                case 3:
                    imessbox = MessageBoxIcon.Stop;
                    break;
                case 4:
                    imessbox = MessageBoxIcon.None;
                    break;
            }

            // Every message box in this class ends here with a single OK button, so the call
            // blocks until the user dismisses it.
            MessageBox.Show(text, nadpis, MessageBoxButtons.OK, imessbox);
        }

        public static void MessageFormat(string text, string nadpis, int ikona, params object[] pars)
        {
            // Formatting runs only when arguments were passed, the same rule as in the yes/no
            // variant.
            if (pars.Length > 0)
            {
                text = String.Format(text, pars);
            }
            if ((nadpis == null) || (String.IsNullOrEmpty(nadpis)))
            {
                nadpis = MESSAGE_DEFAULT_INFO;
            }
            Message(text, nadpis, ikona);
        }
        
        /// <summary>
        /// výpis informační hláška
        /// </summary>
        public static void MessageInfo(string text)
        {
            // Passes MESSAGE_DEFAULT_INFO explicitly; Message would substitute the same value for
            // an empty title anyway.
            MessageInfo(text, MESSAGE_DEFAULT_INFO);
        }
        /// <summary>
        /// výpis informační hláška
        /// </summary>
        public static void MessageInfo(string text, string nadpis)
        {
            // Code 0 is not a case in Message's switch, so it keeps the Asterisk information icon.
            Message(text, nadpis, 0);
        }
        /// <summary>
        /// výpis informační hláška
        /// </summary>
        public static void MessageInfoFormat(string text, string nadpis, params object[] pars)
        {
            // Formats only with arguments, e.g. "Saved {0} files" with pars {3} shows "Saved 3
            // files".
            if (pars.Length > 0)
            {
                text = String.Format(text, pars);
            }
            MessageInfo(text, nadpis);
        }



        /// <summary>
        /// výpis chybová hláška
        /// </summary>
        public static void MessageError(string text)
        {
            // Passes null so that the two-argument overload picks MESSAGE_DEFAULT_ERROR.
            MessageError(text, null);
        }

        /// <summary>
        /// výpis chybová hláška
        /// </summary>
        public static void MessageError(string text, string nadpis)
        {
            // The error title is chosen here, before Message is called. Message alone would fall
            // back to the information title.
            if ((nadpis == null) || (String.IsNullOrEmpty(nadpis)))
            {
                nadpis = MESSAGE_DEFAULT_ERROR;
            }
            // Code 2 selects MessageBoxIcon.Error in Message.
            Message(text, nadpis, 2);
        }

        /// <summary>
        /// výpis chybová hláška
        /// </summary>
        public static void MessageErrorFormat(string text, string nadpis, params object[] pars)
        {
            if (pars.Length > 0)
            {
                // Formats only when arguments exist, then goes through MessageError so an empty
                // title still becomes the error title.
                text = String.Format(text, pars);
            }
            MessageError(text, nadpis);
        }
        /// <summary>
        /// výpíše hlášku dle dodaného výjimky
        /// </summary>
        public static void MessageException(Exception ex, string title = null, string comment = null)
        {
            // The full text from NLExcepts.GetExceptionString becomes the body; the title is
            // worked out separately below.
            string text = NLExcepts.GetExceptionString(ex);
            if (string.IsNullOrEmpty(title))
            {
                // With no title given, MESSAGE_DEFAULT_EXCEPTION is used only when ex is null.
                // Otherwise the exception message becomes the title, cut by NLTexts.StringCut to
                // 80 characters with " ..." as the marker.
                title = MESSAGE_DEFAULT_EXCEPTION;
                if (ex != null)
                {
                    title = NLTexts.StringCut(ex.Message, 80, " ...");
                }
            }
            if (!string.IsNullOrEmpty(comment))
            {
                // A caller comment goes first, then a blank line, the label "Detail:" and the
                // exception text. For example, comment "Save failed" puts that line above the
                // details.
                text = string.Format("{0}\r\n\r\nDetail:{1}", comment, text);
            }
            // Shown through MessageError, so the box has the error icon; the title is already
            // non-empty here.
            MessageError(text, title);
        }



        /// <summary>
        /// výpis varovná hláška
        /// </summary>
        public static void MessageWarning(string text)
        {
            // Null makes the two-argument overload use MESSAGE_DEFAULT_WARNING.
            MessageWarning(text, null);
        }
        /// <summary>
        /// výpis varovná hláška
        /// </summary>
        public static void MessageWarning(string text, string nadpis)
        {
            // The warning title is chosen before Message, because Message's own fallback is the
            // information title.
            if ((nadpis == null) || (String.IsNullOrEmpty(nadpis)))
            {
                nadpis = MESSAGE_DEFAULT_WARNING;
            }

            // Code 1 selects MessageBoxIcon.Warning in Message.
            Message(text, nadpis, 1);

        }
        /// <summary>
        /// výpis varovná hláška
        /// </summary>
        public static void MessageWarningFormat(string text, string nadpis, params object[] pars)
        {
            if (pars.Length > 0)
            {
                // Formats only when arguments exist.
                text = String.Format(text, pars);
            }
            // The title goes directly to Message, so an empty title falls back to
            // MESSAGE_DEFAULT_INFO there rather than to the warning title.
            Message(text, nadpis, 1);
        }




        #region Waiting CYCLE

        /// <summary>
        /// Holds the window built by the latest WaitingShow so that WaitingClose can reach it. A
        /// second WaitingShow overwrites the reference and leaves the earlier window open, with
        /// nothing here pointing at it.
        /// </summary>
        static Form formw;
        
        /// <summary>
        /// zobrazi hlasku, je potreba explicitne uzavrit
        /// </summary>
        public static void WaitingShow(string text, int sizeWidth = 600, bool onTop = true, Color? backColor = null,
            Color? foreColor = null, int sizeHeight = 64, string fontName = "Verdana", int fontSize = 12)
        {
            
            // A new form and label are built on every call; nothing checks for a window that is
            // already shown.
            formw = new Form();
            Label miw = new Label();
            // Layout is suspended while label and form are configured and resumed just before
            // Show, so the window is laid out once.
            formw.SuspendLayout();

            // Missing colors default to a white background and black text.
            if (!backColor.HasValue)
            {
                backColor = Color.White;
            }
            if (!foreColor.HasValue)
            {
                foreColor = Color.Black;
            }

            // Bold font of the given family at fontSize points; the last constructor argument is a
            // fixed GDI character set byte.
            miw.Font = new Font(fontName, fontSize, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            miw.Text = text;
            miw.TabIndex = 0;
            miw.ForeColor = foreColor.Value;
            miw.Location = new Point(1, 1);
            miw.TextAlign = ContentAlignment.MiddleCenter;
            // The label covers the whole client area, because ClientSize below uses the same width
            // and height.
            miw.Size = new Size(sizeWidth, sizeHeight); 


            formw.BackColor = backColor.Value;
            // TopMost is forced on while the window is first shown and painted, so it appears in
            // front. The caller's onTop choice is applied only after Refresh.
            formw.TopMost = true;
            formw.FormBorderStyle = FormBorderStyle.FixedSingle;
            formw.AutoScaleBaseSize = new Size(5, 13);
            formw.ClientSize = new Size(sizeWidth, sizeHeight);
            formw.ShowInTaskbar = false;
            // Without a control box or taskbar entry the user cannot close the window, so
            // WaitingClose has to.
            formw.ControlBox = false;
            formw.StartPosition = FormStartPosition.CenterScreen;
            formw.Controls.Add(miw);
            formw.ResumeLayout(false);
            // Show is modeless and returns at once. Refresh paints the text now instead of waiting
            // for the message loop to handle a paint message.
            formw.Show();
            formw.Refresh();
            formw.TopMost = onTop;
            
        }

        /// <summary>
        /// uzavře předchozí hlášku wait
        /// </summary>
        public static void WaitingClose()
        {
            // Without a prior WaitingShow there is nothing to close. formw is not cleared
            // afterwards and keeps pointing at the closed form.
            if (formw == null)
            {
                return;
            }
            formw.Close();
        }

        #endregion


        #region Win Form Spp

        /// <summary>
        /// Instance version of the waiting window. Configure it with SetFont, SetColors and
        /// SetMarquee, then call Show, update it with SetText and the marquee methods, and end with
        /// Close. The settings live in fields that Show reads, so changes made after Show do not
        /// reach the window it already built.
        /// </summary>
        public class NLWinWaiting
        {
            /// <summary>
            /// okno owner
            /// </summary>
            private Form form_owner;

            /// <summary>
            /// okno samotne
            /// </summary>
            private Form formw;

            /// <summary>
            /// progressbar v okne
            /// </summary>
            private ProgressBar pb;

            /// <summary>
            /// zobrazovany text
            /// </summary>
            private Label lab;
            /// <summary>
            /// je v priplave okno uzavrene ?
            /// </summary>
            private bool is_closed = false;

            /// <summary>
            /// konstruktor
            /// </summary>
            public NLWinWaiting(Form owner, bool onTop)
            {
                // The owner is passed to Form.Show later. An owned window stays in front of its
                // owner and is minimized with it; null gives an unowned window.
                this.form_owner = owner;
                this.on_top = onTop;
                is_closed = false;
            }

            /// <summary>
            /// nastavi styl fontu v okně
            /// </summary>
            public void SetFont(string fontName = "Verdana", int fontSize = 12, bool fontBold = true,
                 FontStyle fontStyle = FontStyle.Bold, bool is_center_text = true, ContentAlignment textAlign = ContentAlignment.MiddleCenter)
            {
                // An empty font name or a size of zero or less keeps the previous value, which is
                // Verdana and 12 by default.
                if (!string.IsNullOrEmpty(fontName))
                {
                    this.fontName = fontName;
                }
                if (fontSize > 0)
                {
                    this.fontSize = fontSize;
                }
                // fontBold takes precedence: when it is true the style is plain Bold whatever
                // fontStyle was passed. When it is false, the passed style is kept.
                this.fontStyle = fontStyle;
                if (fontBold)
                {
                    this.fontStyle = FontStyle.Bold;
                }
                // Alignment follows is_center_text alone: MiddleCenter when true, MiddleLeft when
                // false.
                this.textAlign = ContentAlignment.MiddleCenter;
                if (!is_center_text)
                {
                    this.textAlign = ContentAlignment.MiddleLeft;
                }
            }

            /// <summary>
            /// nastavi barvy v okne
            /// </summary>
            public void SetColors(Color? backColor = null, Color? foreColor = null)
            {
                // A null argument keeps the current color, so either color can be changed on its
                // own.
                if (foreColor != null)
                {
                    this.foreColor = (Color)foreColor;
                }
                if (backColor != null)
                {
                    this.backColor = (Color)backColor;
                }
            }

            /// <summary>
            /// nastavi pohyblivou listu
            /// </summary>
            public void SetMarquee(int marqueeSpeed = 100, int marqueeSizePerc = 100, int marqueeSizeHeight = 24,
                Color? marqueeColor = null, int marqueeBottomLoc = 8)
            {
                // A null color keeps Silver or the earlier choice. The numeric settings are always
                // replaced, including zero or negative values.
                if (marqueeColor != null)
                {
                    this.marqueeColor = (Color)marqueeColor;
                }
                // A speed of zero or less means Show creates no progress bar at all, and the start
                // and stop methods then do nothing.
                this.marqueeSpeed = marqueeSpeed;
                this.marqueeSizePerc = marqueeSizePerc;
                this.marqueeSizeHeight = marqueeSizeHeight;
                this.marqueeBottomLoc = marqueeBottomLoc;
                // A marquee ProgressBar animates only with visual styles enabled. The call affects
                // the whole application and applies to controls created after it.
                Application.EnableVisualStyles();
            }

            /// <summary>
            /// rychlost pripadne pohybujici se listy
            /// </summary>
            private int marqueeSpeed = 0;
            /// <summary>
            /// okno bude navrchu
            /// </summary>
            private bool on_top = true;
            /// <summary>
            /// text na pozadi
            /// </summary>
            private string text = string.Empty;

            /// <summary>
            /// sirka pohybujiciho okna v procentech proti hlavnimu oknu
            /// </summary>
            private int marqueeSizePerc = 100;

            /// <summary>
            /// vyska pohybujiciho okna v pixlech
            /// </summary>
            private int marqueeSizeHeight = 24;

            /// <summary>
            /// vzdalenost na spodku od okna v pixlech
            /// </summary>
            private int marqueeBottomLoc = 8;

            /// <summary>
            /// barva pohybujici se listy
            /// </summary>
            private Color marqueeColor = Color.Silver;
            /// <summary>
            /// barva pozadi v okne
            /// </summary>
            private Color backColor = Color.White;
            /// <summary>
            /// barva popredi v okne
            /// </summary>
            private Color foreColor = Color.Black;
            /// <summary>
            /// nazev pouzivaneho fontu
            /// </summary>
            private string fontName = "Verdana";
            /// <summary>
            /// rozmer fontu
            /// </summary>
            private int fontSize = 12;
            /// <summary>
            /// styl fontu
            /// </summary>
            private FontStyle fontStyle = FontStyle.Bold;
            /// <summary>
            /// zarovnani
            /// </summary>
            private ContentAlignment textAlign = ContentAlignment.MiddleCenter;
            
            /// <summary>
            /// anim text
            /// </summary>
            private string animText = string.Empty;
            
            /// <summary>
            /// zobrazi se okno s nastavenym sirkou a vyskou
            /// </summary>
            public void Show(string text, int size = 600, int height = 64)
            {

                // Each Show builds a fresh window and overwrites formw, lab and pb. Calling it
                // twice without Close leaves the first window open and unreferenced.
                formw = new Form();
                formw.TopMost = true;

                lab = new Label();
                // is_closed is reset so that Close works for this new window even if it already
                // ran for an earlier one.
                is_closed = false;
                formw.SuspendLayout();


                // Uses the family, size and style set through SetFont, with the same fixed
                // character set byte as the static version.
                lab.Font = new Font(fontName, fontSize, this.fontStyle, GraphicsUnit.Point, ((byte)(238)));
                // The text is also kept in the text field.
                this.text = text;
                lab.Text = text;
                lab.TabIndex = 0;
                lab.ForeColor = foreColor;
                lab.Location = new Point(1, 1);
                lab.TextAlign = this.textAlign;
                lab.Size = new Size(size, height);
                formw.Controls.Add(lab);

                formw.BackColor = backColor;
                formw.TopMost = true;
                formw.FormBorderStyle = FormBorderStyle.FixedSingle;
                formw.AutoScaleBaseSize = new Size(5, 13);
                formw.ClientSize = new Size(size, height);
                formw.ShowInTaskbar = false;
                formw.ControlBox = false;
                formw.StartPosition = FormStartPosition.CenterScreen;

                // Room is made for the bar under the label. With height 64 and the defaults from
                // SetMarquee, the label shrinks to 64 - 24 - 8 = 32 pixels.
                if (marqueeSpeed > 0)
                {
                    lab.Height = height - this.marqueeSizeHeight - this.marqueeBottomLoc;
                    pb = new ProgressBar();
                    pb.Style = ProgressBarStyle.Marquee;
                    pb.MarqueeAnimationSpeed = this.marqueeSpeed;
                    // The bar width is marqueeSizePerc percent of the outer form width, scaled by
                    // NLNums.IntMultiply, so 100 gives the full width. Half of that width is
                    // subtracted from the form's centre to centre the bar.
                    int pbwidth = NLNums.IntMultiply(formw.Width, this.marqueeSizePerc / 100f);
                    // The top edge is the outer form height, border included, minus twice the bar
                    // height and marqueeBottomLoc. For example, an outer height of 100 with the
                    // defaults gives 100 - 48 - 8 = 44.
                    pb.Location = new Point(formw.Width / 2 - pbwidth / 2, formw.Height - (this.marqueeSizeHeight * 2) - this.marqueeBottomLoc);
                    pb.Size = new Size(pbwidth, this.marqueeSizeHeight);
                    pb.ForeColor = marqueeColor;
                    formw.Controls.Add(pb);
                }

                // Layout resumes and runs once, after all controls are in place.
                formw.ResumeLayout(false);
                formw.PerformLayout();

                // Shown modeless with the constructor's owner. Refresh paints it at once, and
                // TopMost then takes the on_top setting.
                formw.Show(this.form_owner);
                formw.Refresh();
                formw.TopMost = this.on_top;
            }

            /// <summary>
            /// rozpohybuje prip. listu v progressbar v okne
            /// </summary>
            public void StartMarquee()
            {
                // A bar exists only if marqueeSpeed was positive when Show ran; otherwise there is
                // nothing to animate.
                if (pb == null)
                {
                    return;
                }
                // Puts back the configured speed after StopMarquee set it to zero.
                pb.MarqueeAnimationSpeed = this.marqueeSpeed;
                pb.Style = ProgressBarStyle.Marquee;
            }

            /// <summary>
            /// v progressbaru v okne zastavi pohybyjici se listu
            /// </summary>
            public void StopMarquee()
            {
                if (pb==null) {
                    return;
                }
                // Zero speed freezes the animation while the bar stays visible.
                pb.MarqueeAnimationSpeed = 0;
            }

            /// <summary>
            /// uzavře predchozi hlaska
            /// </summary>
            public void Close()
            {
                // Repeated calls return at once because of the flag, and a Close without any Show
                // finds formw null.
                if (is_closed)
                {
                    return;
                }
                if (formw == null)
                {
                    return;
                }

                // Clearing lab makes later SetText calls return without effect, since they check
                // for it first.
                lab = null;
                is_closed = true;
                formw.Close();
            }
            /// <summary>
            /// nastavi hlaseni na teto hlasce
            /// </summary>
            public void SetText(string text, params object[] args)
            {
                // Before Show or after Close there is no label, and the call returns quietly.
                if (lab == null)
                {
                    return;
                }
                // Null text becomes empty, so the label is cleared instead of String.Format
                // failing.
                if (text == null)
                {
                    text = string.Empty;
                }
                // Formatting happens only with arguments, e.g. SetText("Row {0} of {1}", 3, 10)
                // shows "Row 3 of 10".
                if (args.Length > 0)
                {
                    text = String.Format(text, args);
                }
                lab.Text = text;
                // Refresh repaints at once, so each update is visible even if the caller does not
                // return to the message loop between updates.
                lab.Refresh();
            }

        }

        /// <summary>
        /// konfigurace s ukladanim hodnot controlu podle jejich jmena
        /// </summary>
        [Serializable]
        public class NLWinCfgs : NLFileCfg
        {
            /// <summary>
            /// konstruktor
            /// </summary>
            public NLWinCfgs(string fileName, bool saveAsXml)
                : base(fileName, saveAsXml)
            {
            }

            /// <summary>
            /// konstruktor
            /// </summary>
            public NLWinCfgs(string folder, string fileName, bool saveAsXml)
                : base(folder, fileName, saveAsXml)
            {
            }

            /// <summary>
            /// ulozi hodnotu textboxu
            /// </summary>
            public void SetValue(TextBox tb)
            {
                if (tb == null)
                {
                    return;
                }
                // The control's Name is the key. Controls with the same name on different forms
                // therefore share one stored value.
                SetValue(tb.Name, tb.Text);
            }

            /// <summary>
            /// nacte hodnotu do textboxu
            /// </summary>
            public string GetValue(TextBox tb)
            {
                if (tb == null)
                {
                    return string.Empty;
                }
                // The current text is passed as the fallback, so a missing key leaves the text box
                // as it was. The result is written into the control and returned.
                tb.Text = GetValue(tb.Name, tb.Text);
                return tb.Text;
            }

            /// <summary>
            /// ulozi hodnotu numericupdown
            /// </summary>
            public void SetValue(NumericUpDown nud)
            {
                if (nud == null)
                {
                    return;
                }
                // decimal.ToString writes the value with the current culture's decimal separator.
                SetValue(nud.Name, nud.Value.ToString());
            }

            /// <summary>
            /// nacte hodnotu do numericupdown
            /// </summary>
            public decimal GetValue(NumericUpDown nud)
            {
                if (nud == null)
                {
                    return 0m;
                }
                // Stored text is parsed by NLConvs.PDecimal, falling back to 0. NumericUpDown
                // throws ArgumentOutOfRangeException when the value lies outside its Minimum to
                // Maximum range.
                nud.Value = NLConvs.PDecimal(GetValue(nud.Name, nud.Value.ToString()), 0m);
                return nud.Value;
            }

            /// <summary>
            /// ulozi hodnotu listboxu
            /// </summary>
            public void SetValue(ListBox lb)
            {
                if (lb == null)
                {
                    return;
                }
                // ListBox.Text is the text of the selected item, so the selection is what gets
                // stored.
                SetValue(lb.Name, lb.Text);
            }

            /// <summary>
            /// nacte hodnotu do listboxu
            /// </summary>
            public string GetValue(ListBox lb)
            {
                if (lb == null)
                {
                    return string.Empty;
                }
                // The current text is the fallback; assigning Text asks the list box to select an
                // item with that text.
                lb.Text = GetValue(lb.Name, lb.Text);
                return lb.Text;
            }

            /// <summary>
            /// ulozi hodnotu datetimepickeru
            /// </summary>
            public void SetValue(DateTimePicker dtp)
            {
                if (dtp == null)
                {
                    return;
                }
                // The date is stored with the current culture's date and time format and read back
                // with NLConvs.PDateTime.
                SetValue(dtp.Name, dtp.Value.ToString());
            }

            /// <summary>
            /// nacte hodnotu do datetimepickeru
            /// </summary>
            public DateTime GetValue(DateTimePicker dtp)
            {
                if (dtp == null)
                {
                    return DateTime.MinValue;
                }
                // DateTimePicker throws ArgumentOutOfRangeException for a date outside MinDate to
                // MaxDate.
                dtp.Value = NLConvs.PDateTime(GetValue(dtp.Name, dtp.Value.ToString()));
                return dtp.Value;
            }

            /// <summary>
            /// ulozi hodnotu checkboxu
            /// </summary>
            public void SetValue(CheckBox chb)
            {
                if (chb == null)
                {
                    return;
                }
                // bool.ToString stores the text True or False.
                SetValue(chb.Name, chb.Checked.ToString());
            }

            /// <summary>
            /// nacte hodnotu do checkboxu
            /// </summary>
            public bool GetValue(CheckBox chb)
            {
                if (chb == null)
                {
                    return false;
                }
                // Text that NLConvs.PBool cannot read gives an unchecked box.
                chb.Checked = NLConvs.PBool(GetValue(chb.Name, chb.Checked.ToString()), false);
                return chb.Checked;
            }
        }

        /// <summary>
        /// styly sloupcu pro DataGrid
        /// </summary>
        public class DataGridStyling : ZalvitoExceptions
        {
            /// <summary>
            /// viditelnost hlavicek radku
            /// </summary>
            public bool HeadVisible;
            /// <summary>
            /// velikost fontu hlavicky v gridu
            /// </summary>
            public float HeaderHeight;
            /// <summary>
            /// velikost fontu hlavicky stylu
            /// </summary>
            public float HeaderFontSize;
            /// <summary>
            /// zalamovani textu hlavicky (pocet znaku)
            /// </summary>
            public int HeaderWrapping;
            /// <summary>
            /// tvrde zalamovani hlavicky
            /// </summary>
            public bool HeaderWrappingHard;

            /// <summary>
            /// Holds the column styles in the order they were added; that order becomes the grid's
            /// column order in ApplyStyle.
            /// </summary>
            private ArrayList styles;

            /// <summary>
            /// vraci styly sloupcu
            /// </summary>
            public ArrayList GetStyles
            {
                get { return styles; }
            }

            /// <summary>
            /// vraci texty hlavicek sloupcu
            /// </summary>
            public string[] GetColumnTexts
            {
                get
                {
                    // Entries are cast to DataGridTextBoxColumn, the type the AddColumnStyle
                    // overloads add. Headers already include any line breaks added by headerWrap.
                    string[] texts = new string[styles.Count];
                    for (int i = 0; i < styles.Count; i++)
                    {
                        texts[i] = ((DataGridTextBoxColumn)styles[i]).HeaderText;
                    }
                    return texts;
                }
            }

            /// <summary>
            /// barva strídavych radku
            /// </summary>
            public Color AlternatingColor = Color.Transparent;
            /// <summary>
            /// barva pozadi
            /// </summary>
            public Color BackColor = SystemColors.Window;
            /// <summary>
            /// pouzit stridave barvy radku
            /// </summary>
            public bool UseAlternatingColor = true;
            /// <summary>
            /// povolit razeni
            /// </summary>
            public bool AllowSorting = true;
            /// <summary>
            /// pouze pro cteni
            /// </summary>
            public bool ReadOnly = true;
            /// <summary>
            /// pridavek v pixlech pri automaticke sirce sloupcu
            /// </summary>
            public int AddAutoWidthPixels = 20;

            /// <summary>
            /// konstruktor
            /// </summary>
            public DataGridStyling()
            {
                styles = new ArrayList();
            }

            private string headerWrap(string text)
            {
                // A HeaderWrapping of zero or less turns wrapping off and returns the text
                // unchanged.
                if (HeaderWrapping <= 0)
                {
                    return text;
                }
                // The header goes to NLTexts.NatureBreaking with HeaderWrapping as the line
                // length, a space as break point and CRLF between lines. HeaderWrappingHard is
                // passed on as its hard-wrap flag.
                text = NLTexts.NatureBreaking(text, HeaderWrapping, " ", "\r\n", HeaderWrappingHard, false);
                return text;
            }

            /// <summary>
            /// prida styl sloupce
            /// </summary>
            public void AddColumnStyle(string colname, int width)
            {
                // The header text is empty, and the column is still bound by colname.
                AddColumnStyle(colname, "", width);
            }

            /// <summary>
            /// prida styl sloupce
            /// </summary>
            public void AddColumnStyle(string colname, string text, int width)
            {
                DataGridTextBoxColumn col = new DataGridTextBoxColumn();
                // MappingName must equal a column name of the bound DataTable for this style to
                // apply to that column.
                col.MappingName = colname;
                col.HeaderText = headerWrap(text);
                col.Width = width;
                styles.Add(col);
            }

            /// <summary>
            /// prida styl sloupce se zarovnanim
            /// </summary>
            public void AddColumnStyle(string colname, string text, int width, HorizontalAlignment align)
            {
                DataGridTextBoxColumn col = new DataGridTextBoxColumn();
                col.MappingName = colname;
                col.HeaderText = headerWrap(text);
                col.Width = width;
                // Same as the overload above, plus the alignment of cell text in this column.
                col.Alignment = align;
                styles.Add(col);
            }

            /// <summary>
            /// aplikuje styly na grid
            /// </summary>
            public string ApplyStyle(DataGrid dataGrid)
            {
                // An empty mapping name makes the other overload take the table name from the
                // grid's DataSource.
                return ApplyStyle(dataGrid, string.Empty);
            }

            /// <summary>
            /// aplikuje styly na grid, vraci chybu nebo prazdny text
            /// </summary>
            public string ApplyStyle(DataGrid dataGrid, string mappingName)
            {
                // The shared exception state is cleared first, so after the call it holds only a
                // failure from this run.
                ZalvitoExceptions.EXC_Clear();
                DataGridTableStyle ts = new DataGridTableStyle();
                // With no mapping name given, DataSource must be a DataTable. Any other source
                // fails the cast, the exception is saved and its message returned, and the grid's
                // styles stay untouched. A null DataSource leaves the name empty.
                if (string.IsNullOrEmpty(mappingName) && dataGrid.DataSource != null)
                {
                    try
                    {
                        mappingName = ((DataTable)dataGrid.DataSource).TableName;
                    }
                    catch (Exception ex)
                    {
                        ZalvitoExceptions.EXC_Save(ex);
                        return ex.Message;
                    }
                }
                // The grid uses a table style only when its MappingName matches the bound table's
                // name.
                ts.MappingName = mappingName;
                // With alternating rows on, the default is SystemColors.Info. AlternatingColor
                // replaces it unless it is still Transparent.
                if (UseAlternatingColor)
                {
                    ts.AlternatingBackColor = SystemColors.Info;
                    if (AlternatingColor != Color.Transparent)
                    {
                        ts.AlternatingBackColor = AlternatingColor;
                    }
                }
                ts.BackColor = BackColor;
                ts.RowHeadersVisible = HeadVisible;
                ts.AllowSorting = AllowSorting;
                ts.ReadOnly = ReadOnly;
                // Zero means leave as is. A non-zero HeaderFontSize resizes the table style's
                // header font and keeps its family.
                if (HeaderFontSize != 0f)
                {
                    ts.HeaderFont = new Font(ts.HeaderFont.FontFamily, HeaderFontSize);
                }
                // HeaderHeight is used as a point size: a non-zero value sets the grid's own
                // header font to bold Verdana of that size.
                if (HeaderHeight != 0f)
                {
                    Font hf = new Font("Verdana", HeaderHeight, FontStyle.Bold, GraphicsUnit.Point);
                    dataGrid.HeaderFont = hf;
                }
                // The column style objects in styles are added themselves, not copies.
                foreach (DataGridTextBoxColumn col in styles)
                {
                    ts.GridColumnStyles.Add(col);
                }
                // Existing table styles are removed, so this is the only style the grid can use.
                dataGrid.TableStyles.Clear();
                dataGrid.TableStyles.Add(ts);
                // An empty string signals success; failures return the exception message instead.
                return string.Empty;
            }

            /// <summary>
            /// nastavi sirku sloupcu podle obsahu
            /// </summary>
            public void AutoWidthOfColumns(DataGrid dataGrid, string tableName)
            {
                // Text is measured with this Graphics in the grid's font.
                Graphics g = dataGrid.CreateGraphics();
                // tableName must be the MappingName of a table style already on the grid, for
                // example one added by ApplyStyle.
                GridColumnStylesCollection cols = dataGrid.TableStyles[tableName].GridColumnStyles;
                // Every column style is measured, the first and the last included.
                for (int c = 0; c < cols.Count; c++)
                {
                    DataGridColumnStyle cs = cols[c];
                    // Columns with width 0 are treated as hidden and left alone.
                    if (cs.Width != 0)
                    {
                        SizeF siz = g.MeasureString(cs.HeaderText, dataGrid.Font);
                        int maxWidth = (int)siz.Width;
                        // Cells are scanned only if the column is narrower than its header text or
                        // the header measures zero. A 50 px column with a 60 px header triggers
                        // the scan; an 80 px column keeps its width.
                        if (cs.Width < maxWidth || maxWidth == 0)
                        {
                            // Only rows counted by VisibleRowCount are measured, so rows out of
                            // view do not affect the width.
                            for (int r = 0; r < dataGrid.VisibleRowCount; r++)
                            {
                                if (dataGrid[r, c] != null)
                                {
                                    string val = dataGrid[r, c].ToString();
                                    // Cells reading true or false in any letter case are skipped
                                    // and never widen the column.
                                    if (val.ToLower() != "false" && val.ToLower() != "true")
                                    {
                                        siz = g.MeasureString(val, dataGrid.Font);
                                        int w = (int)siz.Width;
                                        maxWidth = Math.Max(maxWidth, w);
                                        // The width becomes the widest measurement so far plus
                                        // AddAutoWidthPixels. A 40 px header and an 85 px widest
                                        // cell give 105 with the default 20. A column whose cells
                                        // are all null or boolean keeps its old width.
                                        cs.Width = maxWidth + AddAutoWidthPixels;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// nastaví příznaky při vykreslování okna v Create form
        /// </summary>
        public static CreateParams ApplyParams(CreateParams cp, bool useDoubleBUffer = true, bool addShadow = false, bool useTransparent = false)
        {
            // Used inside a form's CreateParams override: the caller passes base.CreateParams and
            // returns the result. Null is passed back unchanged.
            if (cp == null)
            {
                return null;
            }
            
            if (useDoubleBUffer)
            {   // Possible performance boost in XP
                // WS_EX_COMPOSITED goes into the extended style, which makes Windows paint the
                // window and its children double-buffered.
                cp.ExStyle |= WS_EX_COMPOSITED;
            }
            if (addShadow)
            {   // Enable drop shadow
                // This bit is OR'd into ClassStyle, so it acts as a window class style bit, not an
                // extended style.
                cp.ClassStyle |= WS_EX_DROPSHADOW; 
            }
            if (useTransparent)
            {   // Support transparency
                // WS_EX_TRANSPARENT is OR'd into ClassStyle here as well.
                cp.ClassStyle |= WS_EX_TRANSPARENT;
            }

            // The same object is changed in place and returned.
            return cp;
        }
        /// <summary>
        /// WS constants
        /// </summary>
        private const Int32 WS_EX_DROPSHADOW = 0x00020000;
        /// <summary>
        /// WS constants
        /// </summary>
        private const Int32 WS_EX_COMPOSITED = 0x02000000;
        /// <summary>
        /// WS constants
        /// </summary>
        private const Int32 WS_EX_TRANSPARENT = 0x00000020;

        


        /// <summary>
        /// nastaví property na controlu v jiném vlákně
        /// </summary>
        public static void SetControlPropertyThreadSafe(Control control, string propertyName, object propertyValue)
        {
            // A null control is ignored.
            if (control==null)
            {
                return;
            }
            // From another thread, Invoke marshals the same call to the control's UI thread and
            // blocks until it finishes there. On that thread InvokeRequired is false, so the else
            // branch sets the property.
            if (control.InvokeRequired)
            {
                control.Invoke(new SetControlPropertyThreadSafeDelegate
                        (SetControlPropertyThreadSafe),
                        new object[] { control, propertyName, propertyValue });
            }
            else
            {
                // The property is set by name through reflection on the control's runtime type, so
                // a wrong name or value type throws from InvokeMember. Example:
                // SetControlPropertyThreadSafe(label1, "Text", "Done").
                control.GetType().InvokeMember(propertyName, BindingFlags.SetProperty, null, control,
                                               new object[] { propertyValue });            }
            
        }
        /// <summary>
        /// delegate pro metodu SetControlPropertyThreadSafe()
        /// </summary>
        delegate void SetControlPropertyThreadSafeDelegate(Control control, string propertyName, object propertyValue);


        /// <summary>
        /// nastaví text do notifyicon (přes delší text vyvolá výjimku)
        /// </summary>
        public static bool SetNotifyIconText128(NotifyIcon ni, string text)
        {
            // Null or empty text is refused with false, leaving the icon text as it was.
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }
            // Text of 128 characters or more is cut to 127 by NLTexts.StringCut; 200 characters
            // become 127.
            if (text.Length >= 128)
            {
                text = NLTexts.StringCut(text, 127);
            }
            Type t = typeof(NotifyIcon);
            // The public Text property rejects strings over its own limit. The private text field
            // is therefore written directly through reflection, which skips that check.
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            t.GetField("text", hidden).SetValue(ni, text);
            // Only if the private added flag is true is the private UpdateIcon method called with
            // true, pushing the new text to the icon already in the tray.
            if ((bool)t.GetField("added", hidden).GetValue(ni))
            {
                t.GetMethod("UpdateIcon", hidden).Invoke(ni, new object[] { true });
            }
            return true;
        }



        // MAIN FORM HELPS
        /// <summary>
        /// po dobu běhu daného vlákn se okno 'stará o uživatele'
        /// </summary>
        public static void WaitForThread(Form formOwner, Thread thr, int delayMs = 10, int maxWaitingMs = 0, bool killThreadAfter = false)
        {
            // The owner form gets focus first, so keyboard input goes there while waiting.
            if (formOwner != null)
            {
                formOwner.Focus();
            }
            
            // maxWaitingMs of zero or less means no time limit, because the timeout check is
            // skipped.
            DateTime start = DateTime.Now;
            // The body runs at least once, so the call always sleeps delayMs and pumps messages
            // once, even for a null thread or one that has already ended.
            do
            {
                if (maxWaitingMs > 0)
                {
                    if ((DateTime.Now - start).TotalMilliseconds > maxWaitingMs)
                    {
                        // After a timeout without killThreadAfter, waiting stops and the thread
                        // keeps running. With it, NLThreads.CloseThreading is called on the thread
                        // and the method returns.
                        if (!killThreadAfter)
                        {
                            break;
                        }
                        NLThreads.CloseThreading(thr, string.Empty);
                        return;
                    }
                }
                Thread.Sleep(delayMs);
                // DoEvents keeps the form responsive, and event handlers can run inside this loop.
                // With delayMs 10 and maxWaitingMs 500 there are about 50 rounds before the
                // timeout.
                Application.DoEvents();
            } while ((thr != null) && (thr.IsAlive));
        }


        /// <summary>
        /// po dobu běhu daného bacground worker se okno 'stará o uživatele'
        /// </summary>
        public static void WaitForBackgroundWorker(Form formOwner, BackgroundWorker bgWorker, int delayMs = 10,
            int maxWaitingMs = 0)
        {
            if (formOwner != null)
            {
                formOwner.Focus();
            }

            // Same loop as WaitForThread but polling IsBusy. A timeout only stops the waiting; it
            // does not cancel the worker.
            DateTime start = DateTime.Now;
            do
            {
                if (maxWaitingMs > 0)
                {
                    if ((DateTime.Now - start).TotalMilliseconds > maxWaitingMs)
                    {
                        break;
                    }
                }
                Thread.Sleep(delayMs);
                // As above, handlers run during DoEvents, including the worker's progress and
                // completion events raised on this thread.
                Application.DoEvents();
            } while ((bgWorker != null) && (bgWorker.IsBusy));
        }

        #region TABS

        /// <summary>
        /// najde tab podle dodaneho jména
        /// </summary>
        public static TabPage FindTabPage(TabControl tcontrol, string name)
        {
            // The match ignores case because both sides are lowered, and name and tcontrol must
            // not be null. The first page in tab order with that name wins.
            name = name.ToLower();
            foreach (TabPage tab in tcontrol.TabPages)
            {
                if (tab.Name.ToLower()==name)
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// selects tab by name
        /// </summary>
        public static void SelectTabPage(TabControl tcontrol, string name)
        {
            // An unknown name leaves the current selection unchanged.
            TabPage tab = FindTabPage(tcontrol, name);
            if (tab==null)
            {
                return;
            }
            tcontrol.SelectedTab = tab;
        }


        /// <summary>
        /// odstraní všechny taby s tabcontrolu až na ponechaný
        /// </summary>
        public static bool RemoveOtherTabs(TabControl tc, TabPage noRemove)
        {
            
            // Either argument null returns false without removing anything.
            if (noRemove == null || tc == null)
            {
                return false;
            }

            bool hasTab = false;
            TabPage actTab = null;
            // Pages are collected first and removed afterwards, because removing inside the index
            // loop would shift later pages down and skip some.
            List<TabPage> toRem = new List<TabPage>();

            for (int i = 0; i < tc.TabPages.Count; i++)
            {
                actTab = tc.TabPages[i];
                if (actTab != null)
                {
                    // Pages are compared by Name, not by reference, so every page sharing
                    // noRemove's name stays.
                    if (actTab.Name == noRemove.Name)
                    {
                        hasTab = true;
                    }
                    else
                    {
                        toRem.Add(actTab);
                    }
                }
            }
            foreach (TabPage tab in toRem)
            {
                tc.TabPages.Remove(tab);
            }
            // true means a page with noRemove's name was present. With false, every page has been
            // removed.
            return hasTab;
        }


        #endregion


        #region LIST SORT

        /// <summary>
        /// Orders ListView items by the text of one subitem column.
        /// </summary>
        private class ListStringComparer : System.Collections.IComparer
        {
            private int col;
            /// <summary>
            /// desc is 1 for ascending and -1 for descending; multiplying a comparison result by it
            /// flips the order.
            /// </summary>
            private int desc = 1;
            public ListStringComparer(int column, SortOrder sort)
            {
                this.col = column;
                desc = 1;
                if (sort == SortOrder.Descending)
                {
                    desc = -1;
                }
            }
            public int Compare(object x, object y)
            {
                // Both objects are cast to ListViewItem and compared by String.Compare, which is
                // culture-aware. A column index beyond an item's subitems throws.
                return (desc *
                    (String.Compare(((ListViewItem)x).SubItems[col].Text,
                    ((ListViewItem)y).SubItems[col].Text)));
            }
        }
        /// <summary>
        /// Orders ListView items by the numeric value of one subitem column.
        /// </summary>
        private class ListDecimalComparer : System.Collections.IComparer
        {
            private int col;
            private int desc = 1;
            public ListDecimalComparer(int column, SortOrder sort)
            {
                col = column;
                desc = 1;
                if (sort == SortOrder.Descending)
                {
                    desc = -1;
                }
            }
            public int Compare(object x, object y)
            {
                // A number inside text ("10 kg") is read as the guess reads it; text without one
                // becomes -1, so such rows sort with real -1 values at the start of an ascending list.
                Decimal cx = NLConvs.PDecimal(((ListViewItem)x).SubItems[col].Text, (decimal)NLTexts.GetNumberFromStr(((ListViewItem)x).SubItems[col].Text, true, -1f));
                // The fallback argument is evaluated before PDecimal runs, so GetNumberFromStr is
                // called on every comparison even when the text parses directly.
                Decimal cy = NLConvs.PDecimal(((ListViewItem)y).SubItems[col].Text, (decimal)NLTexts.GetNumberFromStr(((ListViewItem)y).SubItems[col].Text, true, -1f));
                // Numeric order differs from text order: "9" comes before "10" here, while
                // String.Compare puts "10" first.
                return (desc * (Decimal.Compare(cx, cy)));
            }
        }
        /// <summary>
        /// Orders ListView items by the date in one subitem column.
        /// </summary>
        private class ListDateTimeComparer : System.Collections.IComparer
        {
            private int col;
            private int desc = 1;
            public ListDateTimeComparer(int column, SortOrder sort)
            {
                col = column;
                desc = 1;
                if (sort == SortOrder.Descending)
                {
                    desc = -1;
                }
            }
            public int Compare(object x, object y)
            {
                // Text that NLConvs.PDateTime cannot read becomes DateTime.MinValue, so such rows
                // come first when ascending and last when descending.
                DateTime cx = NLConvs.PDateTime(((ListViewItem)x).SubItems[col].Text, DateTime.MinValue);
                DateTime cy = NLConvs.PDateTime(((ListViewItem)y).SubItems[col].Text, DateTime.MinValue);
                return (desc * (DateTime.Compare(cx, cy)));
            }
        }


        /// <summary>
        /// seřadí danou column v ListView (jak náhodným systémem, tak i autoSortSwap)
        /// </summary>
        public static void SortListView(ListView lv, int column, SortDataTypes sortBy)
        {
            // Toggles the direction on every call, which suits a column-click handler; in that
            // mode the descending flag is not read.
            SortListView(lv, column, sortBy, false, true);
        }

        /// <summary>
        /// seřadí danou column v ListView (podle dodané direction)
        /// </summary>
        public static void SortListView(ListView lv, int column, SortDataTypes sortBy, bool sortDescending)
        {
            // Uses the given direction, without toggling.
            SortListView(lv, column, sortBy, sortDescending, false);
        }



        /// <summary>
        /// seřadí danou column v ListView (dle parametru sortDescending)
        /// </summary>
        public static void SortListView(ListView lv, int column, SortDataTypes sortBy, bool sortDescending, bool autoSortSwap)
        {
            if (autoSortSwap)
            {
                // When toggling, Ascending becomes Descending and anything else, None included,
                // becomes Ascending. The first call on an unsorted list therefore sorts ascending.
                if (lv.Sorting == SortOrder.Ascending)
                {
                    lv.Sorting = SortOrder.Descending;
                }
                else
                {
                    lv.Sorting = SortOrder.Ascending;
                }
            }
            else
            {
                if (sortDescending)
                {
                    lv.Sorting = SortOrder.Descending;
                }
                else
                {
                    lv.Sorting = SortOrder.Ascending;
                }    
            }
            // The direction is stored even for an empty list, so the next toggle continues from
            // it; no comparer is set.
            if ((lv.Items == null) || (lv.Items.Count == 0))
            {
                return;
            }
            // Detection looks only at the first non-empty text in the column, in item order. If
            // every cell is empty, the checks below run on an empty string.
            if (sortBy == SortDataTypes.Autodetect)
            {
                string firstval = string.Empty;
                string oneval = string.Empty;
                foreach (object it in lv.Items)
                {
                    oneval = ((ListViewItem)it).SubItems[column].Text.ToString();
                    if (!string.IsNullOrEmpty(oneval))
                    {
                        firstval = oneval;
                        break;
                    }
                }

                // The date test always runs first, then the number test, and text is the last
                // resort.
                bool solved = false;
                if (!solved)
                {
                    try
                    {
                        // Any result other than DateTime.MinValue counts as a date. Exceptions are
                        // swallowed and fall through to the number test.
                        DateTime test2 = NLConvs.PDateTime(firstval, DateTime.MinValue);
                        if (test2 != DateTime.MinValue)
                        {
                            sortBy = SortDataTypes.DateTime;
                            solved = true;
                        }
                    }
                    catch { }
                }
                if (!solved)
                {
                    try
                    {
                        // -1 is the not-a-number marker here; only in that case is a number pulled
                        // out of mixed text.
                        decimal test = NLConvs.PDecimal(firstval, -1);
                        if (test==-1)
                        {
                            float floatTest = NLTexts.GetNumberFromStr(firstval, true, float.MinValue);
                            if (floatTest != float.MinValue)
                            {
                                // A number extracted from within mixed text selects decimal
                                // sorting; the comparer reads it the same way.
                                test = (decimal)floatTest;
                            }
                        }
                        // Example: "12.5" parses directly and selects decimal sorting, while "abc"
                        // stays -1 and ends up as text.
                        if (test != -1)
                        {
                            sortBy = SortDataTypes.Decimal;
                            solved = true;
                        }
                    }
                    catch { }
                }

                if (!solved)
                {
                    //všechno již bylo vyzkoušeno až nakonec je to string
                    sortBy = SortDataTypes.String;
                }
            }
            // SortDataTypes.Autodetect never reaches here unresolved. Any other value not listed
            // leaves the previous sorter in place.
            switch (sortBy)
            {
                // Setting ListViewItemSorter makes the ListView sort at once. The new comparer
                // takes its direction from lv.Sorting, set above.
                case SortDataTypes.Decimal:
                    {
                        lv.ListViewItemSorter = new ListDecimalComparer(column, lv.Sorting) as IComparer;
                    }
                    break;
                case SortDataTypes.DateTime:
                    {
                        lv.ListViewItemSorter = new ListDateTimeComparer(column, lv.Sorting) as IComparer;
                    }
                    break;
                case SortDataTypes.String:
                    {
                        lv.ListViewItemSorter = new ListStringComparer(column, lv.Sorting) as IComparer;
                    }
                    break;
            }
        }

        #endregion


        #region COMBOBOX + ENUM

        /// <summary>
        /// selects item in combobox by string, true, pro negavine false
        /// </summary>
        public static bool ComboBoxSelect(ComboBox cb, object selectValue)
        {
            // The selection is cleared first, so after a failed lookup nothing is selected.
            cb.SelectedIndex = -1;
            // The value is turned into text by NLConvs.PString; an empty result returns false.
            string val = NLConvs.PString(selectValue);
            if (String.IsNullOrEmpty(val))
            {
                return false;
            }
            try
            {
                // SelectedItem finds an item equal to the string, so this works for string items
                // such as those added by SetComboBoxFromEnum. Items of other types are not found,
                // and SelectedIndex stays -1.
                cb.SelectedItem = val;
            }
            catch
            {
                return false;
            }
            // true only if an item is now selected.
            return cb.SelectedIndex >= 0;
        }

        /// <summary>
        /// nastaví použitý typ enum do combobox
        /// </summary>
        public static bool SetComboBoxFromEnum(ref ComboBox cb, Type enumType, bool addNotSelected)
        {
            if (cb == null)
            {
                return false;
            }
            // Previous items are removed, so the list holds only this enum's names.
            cb.Items.Clear();

            // Enum.GetNames returns the names ordered by underlying value; a type that is not an
            // enum throws here.
            string[] txts=Enum.GetNames(enumType);

            if (addNotSelected)
            {
                // With the placeholder first, each name's index is its position in the names array
                // plus one, so the first enum name is at index 1.
                cb.Items.Add("[Not selected]");
            }
            foreach (string s in txts)
            {
                cb.Items.Add(s);
            }
            return true;
        }




        #endregion


        /// <summary>
        /// vrati vybraný objekt z ListView  (prioritně Tag), pokud nic není NULL
        /// </summary>
        public static object GetListViewSelectedItem(ListView lv, bool returnTag = true)
        {
            if (lv == null)
            {
                return null;
            }
            // When several items are selected, only the first is used.
            if (lv.SelectedItems.Count == 0)
            {
                return null;
            }
            if (lv.SelectedItems[0] == null)
            {
                return null;
            }
            if (!returnTag)
            {
                return lv.SelectedItems[0];
            }
            // The Tag can itself be null, so a null result can also mean a selected item without a
            // Tag.
            return lv.SelectedItems[0].Tag;
        }


        /// <summary>
        /// změní barvu pozadí a vrací původní. při NULL (defaultní barva je vrácena a ničeho se nemění)
        /// </summary>
        public static Color ButtonBackColor(ref Button btn, Color color)
        {
            // With no button, SystemColors.Control is returned and nothing changes.
            if (btn == null)
            {
                return SystemColors.Control;
            }
            // The previous color is returned, so a caller can highlight a button during work and
            // later pass that color back to restore it.
            Color bc = btn.BackColor;
            btn.BackColor = color;
            // Refresh repaints at once, so the new color shows even while the UI thread keeps
            // working.
            btn.Refresh();
            return bc;
        }
        /// <summary>
        /// změní barvu pozadí a vrací původní. při NULL (defaultní barva je vrácena a ničeho se nemění)
        /// </summary>
        public static Color ButtonBackColor(ref Button btn)
        {
            // Resets the button to SystemColors.Control and returns the color it had.
            return ButtonBackColor(ref btn, SystemColors.Control);
        }

        /// <summary>
        /// zmeni barvu pozadi daneho controlu
        /// </summary>
        public static Color ControlBackColor(Control ctrl, Color color)
        {
            if (ctrl == null)
            {
                // With no control, SystemColors.Control is returned and nothing changes.
                return SystemColors.Control;
            }
            Color bc = ctrl.BackColor;
            ctrl.BackColor = color;
            ctrl.Refresh();
            return bc;
        }

        /// <summary>
        /// zmeni barvu popredí daneho controlu
        /// </summary>
        public static Color ControlForeColor(Control ctrl, Color color)
        {
            if (ctrl == null)
            {
                // The fallback for a null control is SystemColors.Control, the same value as for
                // the background variant.
                return SystemColors.Control;
            }
            Color bc = ctrl.ForeColor;
            ctrl.ForeColor = color;
            ctrl.Refresh();
            return bc;
        }

        /// <summary>
        /// změní barvu pozadí a vrací původní. při NULL (defaultní barva je vrácena a ničeho se nemění)
        /// </summary>
        public static Color TextboxBackColor(ref TextBox tb, Color color)
        {
            if (tb == null)
            {
                // For a null text box the fallback is White.
                return Color.White;
            }
            Color bc = tb.BackColor;
            tb.BackColor = color;
            tb.Refresh();
            return bc;
        }
        /// <summary>
        /// změní barvu pozadí a vrací původní. při NULL (defaultní barva je vrácena a ničeho se nemění)
        /// </summary>
        public static Color TextboxBackColor(ref TextBox tb)
        {
            // The one-argument overload sets SystemColors.Control, not the window color of an
            // ordinary text box.
            return TextboxBackColor(ref tb, SystemColors.Control);
        }

        /// <summary>
        /// přidá řádky do textboxu
        /// </summary>
        public static void LogAdd(ref TextBox tb, string text, bool withTime)
        {
            // The whole existing text is copied, extended and written back, so each call grows
            // with the log length; tb must not be null.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(tb.Text);
            if (withTime)
            {
                // A timed line starts with the long time string of the current culture, then " : "
                // and the text. Every line ends in CRLF.
                sb.AppendFormat("{0} : {1}\r\n", DateTime.Now.ToLongTimeString(), text);
            }
            else
            {
                sb.AppendFormat("{0}\r\n", text);            
            }
            tb.Text = sb.ToString();
            tb.Refresh();
        }
        /// <summary>
        /// přidá řádky do textboxu
        /// </summary>
        public static void LogAddFormat(ref TextBox tb, string text, bool withTime, params object[] pars)
        {
            // The text is always treated as a format string, even with no arguments, so literal
            // braces must be doubled or String.Format throws FormatException.
            text = string.Format(text, pars);
            LogAdd(ref tb, text, withTime);
        }

        /// <summary>
        /// prida track na zacatek !
        /// </summary>
        public static void LogAddTop(ref TextBox tb, string text, bool withTime)
        {
            if (withTime)
            {
                text = String.Format("{0} : {1}", DateTime.Now.ToLongTimeString(), text);
            }
            // The new line goes in front, so the newest entry is on top: adding "B" to a log
            // holding "A" gives "B", CRLF, "A".
            tb.Text = String.Format("{0}\r\n{1}", text, tb.Text);
            tb.Refresh();
        }
        /// <summary>
        /// prida track na zacatek !
        /// </summary>
        public static void LogAddTop(ref TextBox tb, string text)
        {
            LogAddTop(ref tb, text, false);
        }

        /// <summary>
        /// prida track na zacatek !
        /// </summary>
        public static void LogAddTopFormat(ref TextBox tb, string textFormat, bool withTime, params object[] pars)
        {
            // As with LogAddFormat, formatting always runs, with or without arguments.
            textFormat = String.Format(textFormat, pars);
            LogAddTop(ref tb, textFormat, withTime);
        }


        /// <summary>
        /// dostane se k poslednímu řádku a ten se uživatel vidět posunutím na něj.
        /// </summary>
        public static bool SelectLastItem(ListView listView)
        {
            if (listView == null)
            {
                return false;
            }
            if (listView.Items.Count == 0)
            {
                return false;
            }
            try
            {
                // EnsureVisible scrolls the last item into view; selection and focus are not
                // changed. Any exception returns false.
                listView.Items[listView.Items.Count - 1].EnsureVisible();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// nastaví se posun na začátek listview a vybere se první item. kurzor nepercáhzí na daný item.
        /// </summary>
        public static bool SelectFirsttem(ListView listView)
        {
            if (listView == null)
            {
                return false;
            }
            if (listView.Items.Count == 0)
            {
                return false;
            }
            try
            {
                // Scrolls the first item into view without selecting it.
                listView.Items[0].EnsureVisible();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// vybere daný item v ListView. kurzor nepercáhzí na daný item.
        /// </summary>
        public static bool SelectListViewItem(ListView listView, int index)
        {
            if (listView == null)
            {
                return false;
            }
            if (listView.Items.Count == 0)
            {
                return false;
            }
            // The index must lie in 0 to Count-1; otherwise false is returned before any
            // scrolling.
            if ((index < 0) || (index >= listView.Items.Count))
            {
                return false;
            }
            try
            {
                listView.Items[index].EnsureVisible();
            }
            catch
            {
                return false;
            }
            return true;
        }
     
        /// <summary>
        /// Select poslední item v ListBoxu.
        /// </summary>
        public static void SelectLastItem(ListBox lb)
        {
            if (lb == null)
            {
                return;
            }
            if (lb.Items.Count <= 0)
            {
                return;
            }
            Size s = lb.ClientSize;
            // The number of whole items that fit in the client height: 130 px with 13 px items
            // gives 10.
            int itemsCanFitInControl = s.Height / lb.ItemHeight;
            // TopIndex is placed so the last items fill the view. With 25 items and 10 fitting it
            // becomes 16, and a list shorter than the view gets 0. Nothing is selected.
            lb.TopIndex = Math.Max(lb.Items.Count - itemsCanFitInControl + 1, 0);
        }

        /// <summary>
        /// vrátí control po v daném parentu (hledá jen v první úrovni). pokud nenalezne díky NULL !
        /// </summary>
        public static Control GetControl(Control parent, string name)
        {
            // The search is case-sensitive by default.
            return GetControl(parent, name, true);
        }

        /// <summary>
        /// vrátí control po v daném parentu (hledá jen v první úrovni). pokud nenalezne díky NULL !
        /// </summary>
        public static Control GetControl(Control parent, string ctrlName, bool caseSensitive)
        {
            if (parent == null)
            {
                return null;
            }
            // For a case-insensitive search, the wanted name and each control name are lowered;
            // ctrlName must not be null.
            if (!caseSensitive)
            {
                ctrlName = ctrlName.ToLower();
            }
            // Only direct children of parent are checked; FindControlIn also searches nested
            // containers.
            foreach (Control c in parent.Controls)
            {
                if (c != null)
                {
                    if (!caseSensitive)
                    {
                        if (c.Name.ToLower() == ctrlName)
                        {
                            return c;
                        }
                    }
                    else
                    {
                        if (c.Name == ctrlName)
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// rekurzivně prohledá a najde se affojený control
        /// </summary>
        public static Control FindControlIn(Control parent, string ctrlName, bool caseSensitive)
        {
            if (parent == null)
            {
                return null;
            }
            if (!caseSensitive)
            {
                // The name is lowered once here, so findCtrl only lowers control names while
                // recursing.
                ctrlName = ctrlName.ToLower();
            }
            return findCtrl(parent, ctrlName, caseSensitive);
        }

        /// <summary>
        /// rekurzivně prohledá a najde se affojený control
        /// </summary>
        private static Control findCtrl(Control parent, string ctrlName, bool caseSens)
        {
            if (parent == null)
            {
                return null;
            }
            // Depth-first in Controls order: a control is tested before its children, and the
            // whole subtree of one child is searched before the next sibling. The first match in
            // that order wins.
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl != null)
                {
                    if (!caseSens)
                    {
                        if (ctrl.Name.ToLower() == ctrlName)
                        {
                            return ctrl;
                        }
                    }
                    else
                    {
                        if (ctrl.Name == ctrlName)
                        {
                            return ctrl;
                        }
                    }
                    // Recursion goes only into controls that have children, and a match deep down
                    // returns straight back through every level.
                    if (ctrl.Controls != null && ctrl.Controls.Count > 0)
                    {
                        Control found = findCtrl(ctrl, ctrlName, caseSens);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        #region Explor + work

        /// <summary>
        /// otevře slozku ve složce ve windows Explorer
        /// protože to nemůže jít do svého vlákna, tak je to nesamostatná metoda !
        /// </summary>
        public static string OpenFolderInExplorer(string folder, string selectFile)
        {
            // The target starts as the folder; a selectFile naming an existing file in that folder
            // replaces it.
            string vysl = folder;
            if (!String.IsNullOrEmpty(selectFile))
            {
                // Any directory part of selectFile is dropped by NLTexts.GetOnlyFile, so the file
                // is looked for inside folder only.
                selectFile = NLTexts.GetOnlyFile(selectFile);
                vysl=NLTexts.PathCombine(folder, selectFile);
                // If that file does not exist, the folder itself is used.
                if (!File.Exists(vysl))
                {
                    vysl = folder;                    
                }
            }
            // An empty folder with no usable file returns a fixed error message and starts
            // nothing.
            if (String.IsNullOrEmpty(vysl))
            {
                return "Neni platna slozka/soubor";
            }
            try
            {
                // Explorer's /select switch opens the parent folder and highlights the item,
                // whether that is the file or the folder itself. The quotes keep paths with spaces
                // intact.
                string args=String.Format("/select, \"{0}\"", vysl);
                Process.Start(EXPLORER_PROCESS, args);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            // An empty string means Explorer was started; otherwise the exception message is
            // returned.
            return string.Empty;
        }

        /// <summary>
        /// provede check zda uz jeden prg nebezi, pokud ano vrati TRUE (2.run) !
        /// </summary>
        public static bool AppAlreadyRunning()
        {
            // Processes are matched by name only, so this process counts as one. More than one
            // means another process of that name is running, from any folder.
            if(Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1) 
            {
                return true; 
            }            
            return false;
        }


        /// <summary>
        /// kills current application (file) !
        /// </summary>
        public static void AppSuicide()
        {
            Process currProcess = Process.GetCurrentProcess();
            // Kill ends the process at once, without form closing events or pending finally
            // blocks.
            currProcess.Kill();
        }

        /// <summary>
        /// kills others application running 
        /// POZOR na nastavení AssemblyTitle v assemblies.info
        /// </summary>
        public static int AppKillOthers(bool killOnlySameStartUpFolder = false)
        {
            Process currProcess = Process.GetCurrentProcess();
            if (currProcess == null)
            {
                // -1 signals that no current process was obtained; otherwise the number of killed
                // processes is returned.
                return -1;
            }
            int currId = currProcess.Id;
            string currFile = null;
            if (currProcess.MainModule != null)
            {
                // The executable path is lowered so that the folder comparison below ignores case.
                currFile = currProcess.MainModule.FileName.ToLower();
            }
            
            // Candidates are all processes with the same process name as this one.
            Process[] procesy = Process.GetProcessesByName(currProcess.ProcessName);
            int killed = 0;
            foreach (Process apr in procesy)
            {
                if (apr.Id != currId)
                {
                    // With killOnlySameStartUpFolder, a process with a different executable path
                    // is skipped. One whose MainModule is null is not skipped and gets killed.
                    if (killOnlySameStartUpFolder)
                    {
                        if (apr.MainModule != null)
                        {
                            if (apr.MainModule.FileName.ToLower() != currFile)
                            {
                                continue;
                            }
                        }
                    }
                    // Kill ends the process immediately, and each call adds one to the returned
                    // count.
                    apr.Kill();
                    killed++;
                }
            }
            return killed;
        }

        /// <summary>
        /// spustí nový process jako asynchronní proces. WorkingDirectory je odvozen k workDir, co je empty pak je aktuální adresář !
        /// </summary>
        public static bool StartProcess(string fileName, string args, string workDir = null, bool startAsAdmin = false)
        {
            ProcessStartInfo psi = new ProcessStartInfo(fileName, args);
            
            // Without workDir, a fileName containing a path gives that path's folder through
            // NLTexts.GetOnlyPath. A bare name gives an empty folder, which makes Process use the
            // current directory; "C:\Tools\app.exe" runs in C:\Tools.
            if (String.IsNullOrEmpty(workDir))
            {
                workDir = fileName.IndexOfAny(new[] { '/', '\\' }) < 0 ? string.Empty : NLTexts.GetOnlyPath(fileName);
            }
            psi.WorkingDirectory = workDir;
            if (startAsAdmin)
            {
                // The runas verb asks the shell to start the program elevated, which shows the
                // consent prompt.
                psi.Verb = "runas";
            }
            Process einf = new Process()
            {
                StartInfo = psi
            };
            // Start returns without waiting for the new process to finish.
            return einf.Start();
        }

        /// <summary>
        /// vyvolá zavření dané metody (nerespektuje, jestli je spuštěna z jiného balíčku) !!! dávat pozor jen na samotné názvy procesů a vykili je :-)
        /// </summary>
        public static int KillProcess(string procName, int maxProcesses = 256)
        {
            // All processes are listed once, before the passes below.
            Process[] procesy = System.Diagnostics.Process.GetProcesses();
            // Extension and case are dropped from the name, so "app.exe" and "App" both match
            // processes named app.
            procName = NLTexts.GetFileWithoutExt(procName, false).ToLower();
            int killed = 0;
            try
            {
                int finded = 0;
                // There are up to maxProcesses passes over the same list, each followed by a 10 ms
                // pause. The loop ends after the first pass that finds no name match.
                for (int iw = 0; iw < maxProcesses; iw++)
                {
                    finded = 0;
                    for (int i = 0; i < procesy.Length; i++)
                    {
                        // A failure on one process, such as access denied on Kill, is swallowed so
                        // that the rest of the list is still tried.
                        try
                        {
                            Process pr = procesy[i];
                            if (pr.ProcessName.ToLower() == procName)
                            {
                                finded++;
                                pr.Kill();
                                killed++;
                            }
                        }
                        catch { }
                    }
                    System.Threading.Thread.Sleep(10);
                    if (finded == 0)
                    {
                        break;
                    }
                }
            }
            catch
            {
                // int.MinValue marks a failure outside the per-process handling; otherwise the
                // count of Kill calls that returned normally is given.
                return int.MinValue;
            }
            return killed;
        }
        
        #region ARGS

        /// <summary>
        /// separátor v cmd/ARGS řetězcích )-knihovna :: default='/' nebo lze setovat na '-'
        /// </summary>
        public static string ARGUMENT_SEPARATOR
        {
            // The property and the ArgumentSeparator field are one value; setting either changes
            // the prefix used by GetArg and IsArg.
            get { return NLWinForms.ArgumentSeparator; }
            set { NLWinForms.ArgumentSeparator = value; }
        }
        /// <summary>
        /// holder pro ARGS separator
        /// </summary>
        public static string ArgumentSeparator = "/";

        /// <summary>
        /// vrací parametr zadaný v ARGS při spuštění/
        /// </summary>
        public static string GetArg(string[] args, string key, string defaultValue = "")
        {
            if (args == null)
            {
                return defaultValue;
            }
            // An empty key returns string.Empty, not defaultValue.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty; 
            }
            // The key is lowered and the separator put in front unless it is already there: "Out"
            // with "/" becomes "/out".
            key = key.ToLower();
            if (!key.StartsWith(ArgumentSeparator))
            {
                key = string.Format("{1}{0}", key, ArgumentSeparator);
            }
            //hledam...
            try
            {
                foreach (string ssf in args)
                {
                    // Prefix match ignoring case: key "/out" and argument "/OUT:c:\x.txt" return
                    // ":c:\x.txt" in its original case, so any delimiter after the key is part of
                    // the value. "/output" also matches, and the first match wins.
                    if (ssf.ToLower().StartsWith(key))
                    {
                        return ssf.Remove(0, key.Length);
                    }
                }
            }
            catch { }
            // No match, or an exception such as a null entry in args, gives defaultValue.
            return defaultValue;
        }

        /// <summary>
        /// test zda je prepinač zařazen v ARGS pri spuštění (true)/
        /// </summary>
        public static bool IsArg(string[] args, string key)
        {
            if (args == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            // The key is lowered and prefixed exactly as in GetArg.
            key = key.ToLower();
            if (!key.StartsWith(ArgumentSeparator))
            {
                key = string.Format("{1}{0}", key, ArgumentSeparator);
            }
            //hledam...
            try
            {
                foreach (string ssf in args)
                {
                    // The same prefix rule as GetArg applies, so key "/v" also matches "/verbose".
                    if (ssf.ToLower().StartsWith(key))
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    

        #endregion


        #endregion






        #region Screen Data 

        /// <summary>
        /// zruší italic nebo přidá bold
        /// </summary>
        public static Font GetFontBold(Font orig)
        {
            if (orig == null)
            {
                return orig;
            }
            // An already bold font is returned as the same object. Otherwise a new font with only
            // the Bold style is made, which drops italic, underline and strikeout.
            if (orig.Bold)
            {
                return orig;
            }
            return new Font(orig.FontFamily, orig.Size, FontStyle.Bold); 
        }
        /// <summary>
        /// zruší italic nebo přidá bold
        /// </summary>
        public static bool GetFontBold(ref Font orig)
        {
            if (orig == null)
            {
                return false;
            }
            // The ref overload reports whether it replaced the font; the old Font object is not
            // disposed here.
            if (orig.Bold)
            {
                return false;
            }
            orig = GetFontBold(orig);
            return true;
        }

        /// <summary>
        /// vraci dany font v normal (bez bold, italic etc)
        /// </summary>
        public static Font GetFontNormal(Font orig)
        {
            if (orig == null)
            {
                return orig;
            }
            // Only bold or italic leads to a new Regular font; a font that is merely underlined is
            // returned as it is.
            if (!orig.Italic)
            {
                if (!orig.Bold)
                {
                    return orig;
                }
            }
            return new Font(orig.FontFamily, orig.Size, FontStyle.Regular);
        }
        /// <summary>
        /// vraci zda bold/italic byl nahrazen za normal
        /// </summary>
        public static bool GetFontNormal(ref Font orig)
        {
            if (orig == null)
            {
                return false;
            }
            if (!orig.Italic)
            {
                if (!orig.Bold)
                {
                    return false;
                }
            }
            orig = GetFontNormal(orig);
            return true;
        }

        /// <summary>
        /// zruší bold nebo přidá italic
        /// </summary>
        public static Font GetFontItalic(Font orig)
        {
            if (orig == null)
            {
                return orig;
            }
            // The new italic font carries no bold, so a bold font becomes italic only.
            if (orig.Italic)
            {
                return orig;
            }
            return new Font(orig.FontFamily, orig.Size, FontStyle.Italic);
        }
        /// <summary>
        /// zruší bold nebo přidá italic a vraci rizeni v reference
        /// </summary>
        public static bool GetFontItalic(ref Font orig)
        {
            if (orig == null)
            {
                return false;
            }
            if (orig.Italic)
            {
                // false when nothing changed, true when orig now refers to a new italic font.
                return false;
            }
            orig = GetFontItalic(orig);
            return true;
        }

        /// <summary>
        /// zkontroluje zda dana pozice a rozmer se vejde do primary screenu
        /// </summary>
        public static bool CheckPrimaryScreen(Size size, Point location)
        {
            try
            {
                // The working area excludes the taskbar. Its width and height serve as limits
                // counted from 0,0, without its X and Y offsets.
                Rectangle rect = Screen.PrimaryScreen.WorkingArea;
                if (location.X >= rect.Width || location.Y >= rect.Height)
                {
                    return false;
                }
                if (location.X < 0 || location.Y < 0)
                {
                    return false;
                }
                // The far edge must lie strictly inside. In a 1920 x 1040 area, location 100,100
                // with size 1800 x 900 fits (1900 < 1920, 1000 < 1040), but size 1820 x 900
                // reaches 1920 and fails.
                if ((location.X + size.Width >= rect.Width || location.Y + size.Height >= rect.Height))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // On exception the problem is logged through NLExcepts, and the bounds are
                // reported as fitting.
                NLExcepts.AddInternalException("CheckPrimaryScreen#990", null, ex);
            }
            return true;
        }

        /// <summary>
        /// nastavi okno na default pozici/rozmer
        /// </summary>
        public static bool SetDefaultPosition(Form form)
        {
            if (form == null)
            {
                return false;
            }
            Size siz = form.Size;
            Point pos = form.Location;
            try
            {
                Rectangle r = Screen.PrimaryScreen.WorkingArea;
                // Half the working area, centred: for 1920 x 1040 the form becomes 960 x 520 at
                // 480,260.
                siz.Width = r.Width / 2;
                siz.Height = r.Height / 2;
                pos.X = r.Width / 2 - siz.Width / 2;
                pos.Y = r.Height / 2 - siz.Height / 2;
                form.Size = siz;
                form.Location = pos;
            }
            catch
            {
                // An error while reading the screen gives false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// zkontroluje zda lze se vejde do prim. screenu
        /// a jestlize ne nastaví default pozici a vraci FALSE
        /// </summary>
        private static bool checkScreen(ref Size size, ref Point location, ref FormWindowState state)
        {
            if (CheckPrimaryScreen(size, location))
            {
                return true;
            }
            // Only size and location are replaced; the window state passed by reference stays as
            // it was.
            setDefaultPosition(ref size, ref location, ref state);
            return false;
        }

        /// <summary>
        /// nastaví default pozici pro okno
        /// </summary>
        private static void setDefaultPosition(ref Size size, ref Point location, ref FormWindowState state)
        {
            // Same half-size, centred rule as SetDefaultPosition, applied to the ref values
            // instead of a form.
            Rectangle r = Screen.PrimaryScreen.WorkingArea;
            size.Width = r.Width / 2;
            size.Height = r.Height / 2;
            location.X = r.Width / 2 - size.Width / 2;
            location.Y = r.Height / 2 - size.Height / 2;
        }

        /// <summary>
        /// slouží pro uložení F1 Config
        /// </summary>
        public static string SaveWindowSize(Form form)
        {
            if (form == null)
            {
                return string.Empty;
            }
            // A null form gives empty text, which RestoreWindowSize rejects.
            return SaveWindowSize(form.Size, form.Location, form.WindowState);
        }

        /// <summary>
        /// vrací string obsahující aktuální pozici velikost a stav
        /// </summary>
        public static string SaveWindowSize(Size size, Point location, FormWindowState state = FormWindowState.Normal)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The format is width,height|x,y|state, with state as the FormWindowState number; an
            // 800 x 600 normal window at 10,20 gives "800,600|10,20|0".
            sb.AppendFormat("{0},{1}", size.Width, size.Height);
            sb.Append("|");
            sb.AppendFormat("{0},{1}", location.X, location.Y);
            sb.Append("|");
            sb.Append((int)state);
            return sb.ToString();
        }

        /// <summary>
        /// obnovuje formulář vlastní metodou tak jak je popsáno ve vstupnícm stringu
        /// </summary>
        public static bool RestoreWindowSize(string saved, Form form, bool allowMinimized = false,
            bool onlyPrimaryScreen = true)
        {
            Size siz = Size.Empty;
            Point loc = Point.Empty;
            FormWindowState fws = FormWindowState.Normal;
            // If parsing fails, including for empty text or a size of zero or less, the form is
            // left untouched and false is returned.
            if (!RestoreWindowSize(saved, out siz, out loc, out fws, onlyPrimaryScreen))
            {
                return false;
            }
            // Unless allowed, a saved minimized state becomes Normal with the default half-screen
            // bounds, so the form does not reopen minimized.
            if (!allowMinimized && fws == FormWindowState.Minimized)
            {
                fws = FormWindowState.Normal;
                setDefaultPosition(ref siz, ref loc, ref fws);
            }
            // For Maximized the default bounds are set while the state stays Maximized. Those
            // bounds become the size the window returns to when the user restores it.
            if (fws == FormWindowState.Maximized)
            {
                setDefaultPosition(ref siz, ref loc, ref fws);
            }
            // A Manual start position makes Windows Forms keep the Location assigned below.
            form.StartPosition = FormStartPosition.Manual;
            form.WindowState = fws;
            form.Size = siz;
            form.Location = loc;
            return true;
        }

        /// <summary>
        /// provede parsern daneho stringu
        /// </summary>
        public static bool RestoreWindowSize(string saved, out Size size, out Point location, out FormWindowState state,
            bool onlyPrimaryScreen = true)
        {
            // The outputs get empty values first, because out parameters must be assigned on every
            // path.
            size = Size.Empty;
            location = Point.Empty;
            state = FormWindowState.Normal;
            if (String.IsNullOrEmpty(saved))
            {
                return false;
            }
            string[] cutt;
            try
            {
                cutt = saved.Split('|');
                // Size and location parts are required. The state part is optional and stays
                // Normal when missing.
                if (cutt.Length < 2)
                {
                    return false;
                }
                string[] pair = cutt[0].Split(',');
                // A part without a comma makes pair[1] throw, and the catch below logs it and
                // returns false. The numbers are read by NLConvs.PInt.
                size = new Size(NLConvs.PInt(pair[0]), NLConvs.PInt(pair[1]));

                pair = cutt[1].Split(',');
                location = new Point(NLConvs.PInt(pair[0]), NLConvs.PInt(pair[1]));

                if (cutt.Length > 2)
                {
                    int intstyle = NLConvs.PInt(cutt[2]);
                    // The stored number is cast straight to FormWindowState: 0 Normal, 1
                    // Minimized, 2 Maximized.
                    state = (FormWindowState)intstyle;
                }

                // A width or height of zero or less rejects the whole text.
                if (size.Width <= 0 || size.Height <= 0)
                {
                    return false;
                }

                if (onlyPrimaryScreen)
                {
                    // With onlyPrimaryScreen, bounds that do not fit the primary screen are
                    // replaced by the default half-screen ones. The method still returns true,
                    // because checkScreen's result is not used.
                    checkScreen(ref size, ref location, ref state);
                }
            }
            catch (Exception ex)
            {
                // The saved text is passed with the exception to NLExcepts.AddInternalException.
                NLExcepts.AddInternalException(string.Format("RestoreWindowSize#{0}", 1121), saved, ex);
                return false;
            }

            return true;
        }

        #endregion


        #region PRAVE VE WIN SYSTEMU

        /// <summary>
        /// open webpage
        /// </summary>
        public static bool OpenWebpage(string url, bool check_http = true)
        {
            if (url == null)
            {
                return false;
            }
            // Surrounding whitespace is trimmed, and nothing left gives false.
            url = url.Trim();
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            if (check_http)
            {
                string testUR = url.ToLower();
                if (!testUR.StartsWith("http://") && !testUR.StartsWith("https://") && !testUR.StartsWith("ftp://"))
                {
                    url = "http://" + url;
                }
            }

            try
            {
                // Process.Start with a URL hands it to the shell, which opens its registered
                // handler, such as the default browser. Any exception gives false.
                Process.Start(url);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
