/*
 * Exercises the ZalviTo Windows Forms helpers: list view sorting, saving and restoring control
 * values and window geometry, command-line switches, starting and killing processes, waiting
 * windows, list view row building, tab panelling, rich text colouring, buffered drawing, data grid
 * column sizing, and image conversion. Each UI test runs its body through OnSta, builds a form
 * with real controls, shows it, calls the helper and then asserts on the controls' resulting
 * state. The settings test shares one file between a saving phase and a reading phase and deletes
 * it in a finally block. The process test changes PATH for the whole process and puts it back in
 * its own finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalviTo;
using ZalviTo.WindowsForms;

namespace ZalviTo.Tests
{
    public class WinFormsTests
    {
        // Runs the body on its own STA thread (xunit threads are MTA) and rethrows what it threw.
        static void OnSta(Action body)
        {
            // Written on the worker thread and read only after Join, which makes the write visible
            // here.
            Exception err = null;
            var t = new Thread(() => { try { body(); } catch (Exception ex) { err = ex; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            // Wrapping keeps the original exception as InnerException and puts its type name in
            // the message, so the failure report shows what went wrong on the worker thread.
            if (err != null) throw new Exception(err.GetType().Name + ": " + err.Message, err);
        }

        static string[] Column(ListView lv, int col)
        {
            // Reads one column in the Items collection's current order; the sort assertions rely
            // on sorting reordering Items itself. SubItems[col] throws if a row has fewer cells
            // than col + 1.
            return lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[col].Text).ToArray();
        }

        [Fact]
        public void ListViewSortsTextNumberAndDateColumns()
        {
            OnSta(() =>
            {
                using (var form = new Form())
                {
                    var lv = new ListView { View = View.Details };
                    lv.Columns.Add("name"); lv.Columns.Add("count"); lv.Columns.Add("date"); lv.Columns.Add("weight");
                    // Values are chosen so text and numeric order differ: as text "10" < "100" <
                    // "9", but as numbers 9 < 10 < 100.
                    lv.Items.Add(new ListViewItem(new[] { "pear", "10", "2024-03-01", "10 kg" }));
                    lv.Items.Add(new ListViewItem(new[] { "apple", "9", "2023-12-24", "9 kg" }));
                    lv.Items.Add(new ListViewItem(new[] { "fig", "100", "2024-01-15", "100 kg" }));
                    form.Controls.Add(lv);
                    form.Show();

                    // The last argument picks descending order, as the assertions show: false
                    // gives apple, fig, pear and true at the next call gives 100, 10, 9.
                    NLWinForms.SortListView(lv, 0, SortDataTypes.String, false);
                    Assert.Equal(new[] { "apple", "fig", "pear" }, Column(lv, 0));
                    NLWinForms.SortListView(lv, 1, SortDataTypes.Decimal, true);
                    Assert.Equal(new[] { "100", "10", "9" }, Column(lv, 1));
                    NLWinForms.SortListView(lv, 2, SortDataTypes.DateTime, false);
                    Assert.Equal(new[] { "2023-12-24", "2024-01-15", "2024-03-01" }, Column(lv, 2));

                    // Autodetect guesses numbers and dates; the direction swaps on each call.
                    lv.Sorting = SortOrder.Descending;
                    // Sorting was set to Descending just above, yet this first Autodetect call
                    // yields ascending order, so the swap happens before sorting.
                    NLWinForms.SortListView(lv, 1, SortDataTypes.Autodetect);
                    Assert.Equal(new[] { "9", "10", "100" }, Column(lv, 1));
                    NLWinForms.SortListView(lv, 2, SortDataTypes.Autodetect);
                    Assert.Equal(new[] { "2024-03-01", "2024-01-15", "2023-12-24" }, Column(lv, 2));
                    // "9 kg" coming before "10 kg" shows the leading number is used; plain text
                    // order would give "10 kg", "100 kg", "9 kg".
                    NLWinForms.SortListView(lv, 3, SortDataTypes.Autodetect);
                    Assert.Equal(new[] { "9 kg", "10 kg", "100 kg" }, Column(lv, 3));
                    form.Close();
                }
            });
        }

        [Fact]
        public void ControlValuesAndWindowPositionAreSavedAndRestored()
        {
            // NLFileCfg puts a name without a drive under the current folder.
            string name = "zalvito_wincfg_" + Guid.NewGuid().ToString("N") + ".bin";
            // Built the same way NLFileCfg resolves the bare name, so the finally block deletes
            // the file that was actually written.
            string file = Path.Combine(Environment.CurrentDirectory, name);
            try
            {
                OnSta(() =>
                {
                    string saved;
                    // Manual start position makes Windows Forms keep the given Location, so it can
                    // be compared after the restore below.
                    using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(30, 40), Size = new Size(320, 240) })
                    {
                        var tb = new TextBox { Name = "tbName", Text = "Hello" };
                        var nud = new NumericUpDown { Name = "nudCount", DecimalPlaces = 1, Maximum = 100, Value = 12.5m };
                        var chb = new CheckBox { Name = "chbOn", Checked = true };
                        var dtp = new DateTimePicker { Name = "dtpWhen", Value = new DateTime(2024, 5, 6, 7, 8, 9) };
                        var lb = new ListBox { Name = "lbPick" };
                        lb.Items.AddRange(new object[] { "one", "two", "three" });
                        form.Controls.AddRange(new Control[] { tb, nud, chb, dtp, lb });
                        form.Show();
                        lb.SelectedIndex = 1;
                        var cfg = new NLWinForms.NLWinCfgs(name, false);
                        // The reading phase uses controls with the same Names and types as these,
                        // which is all that links the stored values back to them.
                        cfg.SetValue(tb); cfg.SetValue(nud); cfg.SetValue(chb); cfg.SetValue(dtp); cfg.SetValue(lb);
                        // Closed here and reopened under the same name below, so values reach the
                        // second form through a fresh NLWinCfgs rather than this instance.
                        cfg.Close();
                        // Window geometry travels as the returned string, not through the cfg
                        // file; RestoreWindowSize takes that string back.
                        saved = NLWinForms.SaveWindowSize(form);
                        form.Close();
                    }
                    using (var form = new Form())
                    {
                        var tb = new TextBox { Name = "tbName" };
                        var nud = new NumericUpDown { Name = "nudCount", DecimalPlaces = 1, Maximum = 100 };
                        var chb = new CheckBox { Name = "chbOn" };
                        var dtp = new DateTimePicker { Name = "dtpWhen" };
                        var lb = new ListBox { Name = "lbPick" };
                        lb.Items.AddRange(new object[] { "one", "two", "three" });
                        form.Controls.AddRange(new Control[] { tb, nud, chb, dtp, lb });
                        var cfg = new NLWinForms.NLWinCfgs(name, false);
                        // GetValue both returns the stored value and applies it to the control,
                        // which the SelectedIndex check below confirms for the list box.
                        Assert.Equal("Hello", cfg.GetValue(tb));
                        Assert.Equal(12.5m, cfg.GetValue(nud));
                        Assert.True(cfg.GetValue(chb));
                        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), cfg.GetValue(dtp));
                        // For a list box the stored value is the selected item's text, and
                        // restoring "two" selects index 1.
                        Assert.Equal("two", cfg.GetValue(lb));
                        Assert.Equal(1, lb.SelectedIndex);

                        // Called before Show, and the size and location are expected to hold after
                        // showing, so the restore must survive the form's first display.
                        Assert.True(NLWinForms.RestoreWindowSize(saved, form));
                        form.Show();
                        Assert.Equal(new Size(320, 240), form.Size);
                        Assert.Equal(new Point(30, 40), form.Location);
                        form.Close();
                    }
                });
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also runs when a phase
                // failed before anything was written.
                File.Delete(file);
            }
        }

        [Fact]
        public void ArgumentsProcessAndWaitingWindows()
        {
            string[] args = { "/appname:Zed", "/DEBUG", "-x" };
            // The returned value keeps the colon: for "/appname:Zed" and key "appname" the
            // expected result is ":Zed".
            Assert.Equal(":Zed", NLWinForms.GetArg(args, "appname"));
            // The third argument is returned when no switch matches.
            Assert.Equal("none", NLWinForms.GetArg(args, "lang", "none"));
            // "/DEBUG" matches "debug", so the name comparison ignores case.
            Assert.True(NLWinForms.IsArg(args, "debug"));
            // "-x" is expected not to match "x"; only the "/" form counts as a switch here.
            Assert.False(NLWinForms.IsArg(args, "x"));

            // A copy of sleep under a unique name, so KillProcess ends only the process started here.
            string name = "zts" + new Random().Next(100000, 999999);
            string exe = Path.Combine(Path.GetTempPath(), name);
            // Uses /bin/sleep and a ":" PATH separator, so this part depends on a Unix-like host.
            File.Copy("/bin/sleep", exe);
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the temp folder lets the bare name in the second loop pass resolve to the
            // copied file.
            Environment.SetEnvironmentVariable("PATH", Path.GetTempPath() + ":" + path);
            try
            {
                foreach (string start in new[] { exe, name })   // a full path, and a bare name found on PATH
                {
                    // "30" keeps sleep alive for 30 seconds, long past the checks that follow.
                    Assert.True(NLWinForms.StartProcess(start, "30"));
                    Thread.Sleep(300);
                    Assert.NotEmpty(Process.GetProcessesByName(name));
                    // The name is passed with ".exe" although the process name has none;
                    // KillProcess is expected to match it anyway and report at least one ended
                    // process.
                    Assert.True(NLWinForms.KillProcess(name + ".exe") >= 1);
                    Thread.Sleep(300);
                    // Killed processes can remain listed for a moment, so only processes that have
                    // not exited count as a failure.
                    Assert.DoesNotContain(Process.GetProcessesByName(name), p => !p.HasExited);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                // Ends anything still running if an assertion failed mid-loop, before the copied
                // executable is deleted.
                foreach (var p in Process.GetProcessesByName(name)) p.Kill();
                File.Delete(exe);
            }

            OnSta(() =>
            {
                NLWinForms.WaitingShow("Please wait", 300);
                // The waiting form is recognised by its single control carrying the given text.
                Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Visible && f.Controls.Count == 1 && f.Controls[0].Text == "Please wait");
                NLWinForms.WaitingClose();
                // Closed forms leave Application.OpenForms, so this checks the window was closed
                // rather than only hidden.
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Controls.Count > 0 && f.Controls[0].Text == "Please wait");

                // This instance's form has two controls, the text first and a ProgressBar second,
                // unlike the one-control form above.
                var w = new NLWinForms.NLWinWaiting(null, true);
                // Set before Show; the speed of 50 is still found on the shown bar, so the setting
                // survives showing.
                w.SetMarquee(50);
                w.Show("Working", 300, 80);
                Form shown = Application.OpenForms.Cast<Form>().Single(f => f.Controls.Count == 2 && f.Controls[0].Text == "Working");
                // Text and arguments are combined in the string.Format way: "Step {0}" with 2
                // gives "Step 2".
                w.SetText("Step {0}", 2);
                Assert.Equal("Step 2", shown.Controls[0].Text);
                Assert.Equal(50, Assert.IsType<ProgressBar>(shown.Controls[1]).MarqueeAnimationSpeed);
                w.Close();
                // Checks Visible on the form found earlier, since after Close it need not still be
                // listed in OpenForms.
                Assert.False(shown.Visible);
            });
        }

        [Fact]
        public void ListViewCreatorFillsAndUpdatesRows()
        {
            OnSta(() =>
            {
                using (var form = new Form())
                {
                    var lv = new ListView { Width = 220 };
                    form.Controls.Add(lv);
                    form.Show();
                    var lvc = new NLListViewCreator(lv) { ShowException = false };
                    // Each spec entry is "name:width", and a percent width becomes pixels; for
                    // this 220-wide list view 50% is expected to give 100.
                    Assert.True(lvc.CreateColumns("Name:80, Price:50%"));
                    // An "_ID" column is put ahead of the spec's columns.
                    Assert.Equal(new[] { "_ID", "Name", "Price" }, lv.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                    Assert.Equal(100, lv.Columns[2].Width);

                    lvc.RowBackgroundColor = Color.Yellow;
                    // Arguments are the row id followed by one value per spec column.
                    Assert.True(lvc.AddRow(1, "bolt", 3));
                    // AddRowItemFirst inserts at the top, which is why "nut" comes before "bolt"
                    // below.
                    Assert.NotNull(lvc.AddRowItemFirst(2, "nut", 1.5));
                    // One value for two spec columns makes AddRow refuse the row and return false.
                    Assert.False(lvc.AddRow(3, "only one"));
                    // Column 1 is Name, because column 0 is the added "_ID" column.
                    Assert.Equal(new[] { "nut", "bolt" }, Column(lv, 1));
                    // The background colour is expected on the row from AddRow and not on the one
                    // from AddRowItemFirst.
                    Assert.Equal(Color.Yellow, lv.Items[1].BackColor);
                    Assert.NotEqual(Color.Yellow, lv.Items[0].BackColor);

                    // Replaces row 1's values and gives it the new id 7.
                    Assert.NotNull(lvc.UpdateRowItem(1, 7, "screw", 4));
                    Assert.Equal(new[] { "screw", "4" }, new[] { lv.Items[1].SubItems[1].Text, lv.Items[1].SubItems[2].Text });
                    // The row id lives in the item's Tag.
                    Assert.Equal(7, lv.Items[1].Tag);

                    // The column index skips "_ID": index 1 is Price, so the colour shows up on
                    // SubItems[2] of a row added afterwards.
                    lvc.SetColumnForeColor(1, Color.Red);
                    lvc.AddRow(4, "washer", 2);
                    Assert.Equal(Color.Red, lv.Items[2].SubItems[2].ForeColor);
                    form.Close();
                }
            });
        }

        [Fact]
        public void TabPanellingRtbColoringAndDrawing()
        {
            OnSta(() =>
            {
                using (var form = new Form { ClientSize = new Size(300, 200) })
                {
                    // Tab panelling: each tab's panel moves into the destination panel, one shown at a time.
                    Func<Panel[], TabControl> tabsOf = ps =>
                    {
                        var t = new TabControl();
                        // Each panel goes on its own tab page, in array order.
                        foreach (var p in ps) { var tp = new TabPage(); tp.Controls.Add(p); t.TabPages.Add(tp); }
                        form.Controls.Add(t);
                        return t;
                    };
                    var panels = new[] { new Panel { Size = new Size(50, 40) }, new Panel { Size = new Size(30, 60) } };
                    var tc = tabsOf(panels);
                    var dest = new Panel { Size = new Size(10, 10) };
                    form.Controls.Add(dest);
                    form.Show();
                    var tabs = new NLTabPanelling(tc, dest, 0);
                    // The destination grows to the widest and the tallest panel: widths 50 and 30
                    // give 50, heights 40 and 60 give 60.
                    Assert.Equal(new Size(50, 60), dest.Size);
                    var fixedDest = new Panel { Size = new Size(10, 10) };
                    // With the last argument false the destination keeps its own 10 by 10 size.
                    new NLTabPanelling(tabsOf(new[] { new Panel { Size = new Size(50, 40) } }), fixedDest, 0, false);
                    Assert.Equal(new Size(10, 10), fixedDest.Size);
                    // Both panels are expected to sit in the destination afterwards, with only
                    // page 1's panel visible and the TabControl hidden.
                    Assert.True(tabs.ShowPage(1));
                    Assert.Same(dest, panels[0].Parent);
                    Assert.Same(dest, panels[1].Parent);
                    Assert.False(panels[0].Visible);
                    Assert.True(panels[1].Visible);
                    Assert.False(tc.Visible);

                    // RtbColoring colours one row, or a part of it.
                    var rtb = new RichTextBox { Size = new Size(200, 100) };
                    form.Controls.Add(rtb);
                    var rc = new RtbColoring(rtb);
                    rc.AddRows(new[] { "first", "second" });
                    rc.AddRows(new[] { "third" });
                    rc.AddRow("fourth");
                    // Rows are numbered from 0, and every AddRows or AddRow call appends lines, so
                    // row 1 is "second".
                    Assert.Equal(new[] { "second", "third", "fourth" }, new[] { rc.GetRow(1), rc.GetRow(2), rc.GetRow(3) });
                    Assert.True(rc.SetRow(1, Color.Red));
                    Assert.True(rc.SetRow(2, Color.Blue, startChange: 1, lenChange: 2));
                    int l1 = rtb.GetFirstCharIndexFromLine(1), l2 = rtb.GetFirstCharIndexFromLine(2);
                    // Selecting one character and reading SelectionColor gives that character's
                    // colour.
                    Func<int, Color> colorAt = pos => { rtb.Select(pos, 1); return rtb.SelectionColor; };
                    // Row 0 was never coloured, so it stays black.
                    Assert.Equal(Color.Black.ToArgb(), colorAt(1).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), colorAt(l1 + 1).ToArgb());
                    // Offsets 1 and 5 are both inside "second", whose six letters take offsets 0
                    // to 5.
                    Assert.Equal(Color.Red.ToArgb(), colorAt(l1 + 5).ToArgb());
                    // Offset 0 of "third" lies before startChange, so it stays black.
                    Assert.Equal(Color.Black.ToArgb(), colorAt(l2).ToArgb());
                    // startChange counts from the row's first character: "third" -> "hi".
                    Assert.Equal(Color.Blue.ToArgb(), colorAt(l2 + 1).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), colorAt(l2 + 2).ToArgb());
                    // Offset 3 is past the two-character range, so it stays black.
                    Assert.Equal(Color.Black.ToArgb(), colorAt(l2 + 3).ToArgb());
                    // RestartDesign puts the default font back, not the last row's bold, bigger one.
                    rc.SetRow(1, Color.Red, isBold: true, fontSizeDelta: 4);
                    rc.RestartDesign();
                    // Checks a character of row 1 itself, so the reset is expected to reach text
                    // that was already formatted.
                    rtb.Select(l1 + 1, 1);
                    Assert.False(rtb.SelectionFont.Bold);
                    Assert.Equal(rtb.Font.Size, rtb.SelectionFont.Size);

                    // NLWinDraws puts a ViewPanel in place of a panel and paints its buffer on it.
                    var placeholder = new Panel { Location = new Point(5, 5), Size = new Size(60, 40) };
                    form.Controls.Add(placeholder);
                    var draws = new NLWinDraws();
                    // The placeholder is hidden, and the view panel takes over its place on the
                    // form.
                    draws.CreateOnPanel(placeholder, form);
                    Assert.False(placeholder.Visible);
                    Assert.True(draws.CanDrawing());
                    draws.SceneClear(Color.White);
                    draws.Scene.FillRectangle(Brushes.Red, 10, 10, 20, 20);
                    // Drawing on Scene goes to a buffer; Refresh is what puts it on the view
                    // panel.
                    draws.Refresh();
                    using (var bmp = new Bitmap(60, 40))
                    {
                        draws.MyViewPanel.DrawToBitmap(bmp, new Rectangle(0, 0, 60, 40));
                        // (20,20) lies inside the red square from 10 to 30; (40,30) lies outside
                        // it, on the white background.
                        Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(20, 20).ToArgb());
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(40, 30).ToArgb());
                    }
                    form.Close();
                }
            });
        }

        [Fact]
        public void DataGridStylingSizesColumnsToContent()
        {
            OnSta(() =>
            {
                using (var form = new Form { ClientSize = new Size(400, 200) })
                {
                    var table = new System.Data.DataTable("t");
                    table.Columns.Add("a"); table.Columns.Add("b");
                    table.Rows.Add("a rather long first value", "a rather long last value");
                    var grid = new DataGrid { Dock = DockStyle.Fill, DataSource = table };
                    form.Controls.Add(grid);
                    form.Show();
                    var st = new NLWinForms.DataGridStyling();
                    st.AddColumnStyle("a", "A", 5);
                    st.AddColumnStyle("b", "B", 5);
                    // An empty string is the expected result when styling succeeds.
                    Assert.Equal(string.Empty, st.ApplyStyle(grid));
                    // "t" is the DataTable's name, and the same name is used to look up the table
                    // style below.
                    st.AutoWidthOfColumns(grid, "t");
                    var cols = grid.TableStyles["t"].GridColumnStyles;
                    // Both values run to about 24 characters, so sizing to content should take the
                    // columns well past the small widths given above.
                    Assert.True(cols[0].Width > 50);
                    Assert.True(cols[1].Width > 50);
                    form.Close();
                }
            });
        }

        [Fact]
        public void ImageHelpers()
        {
            // Needs no STA thread, because only bitmaps are used and no controls.
            using (var bmp = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Blue);
                    // Left half red and right half blue, so colours at known positions show the
                    // image survived each conversion.
                    g.FillRectangle(Brushes.Red, 0, 0, 20, 20);
                }
                // A byte round trip must keep the size and the colour of each half.
                byte[] png = NLDraw.ImageToBytes(bmp);
                using (var back = (Bitmap)NLDraw.ImageFromBytes(png))
                {
                    Assert.Equal(bmp.Size, back.Size);
                    Assert.Equal(Color.Red.ToArgb(), back.GetPixel(5, 5).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(35, 5).ToArgb());
                    // The decoded image must still work after ImageFromBytes returns.
                    Assert.NotNull(NLDraw.ImageToBytes(back, System.Drawing.Imaging.ImageFormat.Bmp));
                }

                // Halves both sides; the sample pixels stay away from the red and blue border at x
                // = 10, where resampling can blend the two colours.
                using (var small = (Bitmap)NLDraw.ImageResize(bmp, 20, 10, 96, true))
                {
                    Assert.Equal(new Size(20, 10), small.Size);
                    Assert.Equal(Color.Red.ToArgb(), small.GetPixel(2, 5).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), small.GetPixel(17, 5).ToArgb());
                }

                using (var photo = new Bitmap(64, 64))
                using (var low = new MemoryStream())
                using (var high = new MemoryStream())
                {
                    // A gradient gives varied content, so the JPEG quality setting visibly changes
                    // the encoded size.
                    using (var g = Graphics.FromImage(photo))
                    using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(64, 64), Color.Yellow, Color.Navy))
                        g.FillEllipse(brush, 0, 0, 64, 64);
                    Assert.True(NLDraw.SaveCompressedJpeg(photo, low, 5, 0));
                    Assert.True(NLDraw.SaveCompressedJpeg(photo, high, 95, 0));
                    // Quality 5 is expected to produce fewer bytes than quality 95.
                    Assert.True(low.Length < high.Length);
                    // The stream must be rewound, because writing left its position at the end.
                    low.Position = 0;
                    using (var jpg = Image.FromStream(low))
                        Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, jpg.RawFormat);
                }
            }
        }
    }
}
