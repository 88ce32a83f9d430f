using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZalviTo.WindowsForms
{

    /// <summary>ZalviTo : WindowsForms : NLListViewCreator</summary>
    public class NLListViewCreator
    {
        #region define public items

        /// <summary>Defaultni cilkove percentualni repair</summary>
        public int PercentComputeSizeRepair = -20;

        /// <summary>Default col width= 100</summary>
        public int DEFAULT_COL_WIDTH = 100;

        /// <summary>Defaultni barva pozadi, pokud neni zadana</summary>
        public Color DefaultBackgroundColor = SystemColors.Window;

        /// <summary>Defaultni barva popredi, pokud neni zadana</summary>
        public Color DefaultForegroundColor = SystemColors.WindowText;

        /// <summary>Volitelna barva pozadi Pro class.RowBackgroundColor 
        /// (pokud je Transparent, pak pouzije default)</summary>
        public Color RowBackgroundColor = Color.Transparent;

        /// <summary>Volitelna barva popredi pro .Row modifikator - 
        /// (pokud je Transparent, pak pouzije default)</summary>
        public Color RowForegroudColor = Color.Transparent;

        /// <summary>Vykresleny bold </summary>
        public bool RowFontBold;

        /// <summary>Defaultni font pro flig.RowFont  z nastavenych   Color.RowBackgroundColor
        /// , Color.RowForegroundColor, RowFontBold</summary>
        public Font DefaultRowFont;

        /// <summary>Pokud nastaveno, apliukuje se tento font na vytvareny radek - po aplikaci 
        /// se vraci do puvodniho nastaveni</summary>
        public Font RowFont;

        /// <summary>Pri chybe zobrazi vyjimku</summary>
        public bool ShowException = true;
        #endregion

        #region Styly pro bunky - sloupce

        bool[] apply_cols_bolds; // boolean flag
        Color[] apply_cols_backcolors;
        Color[] apply_cols_forecolors;
        bool useColumnsStyles;

        // if data are null then create Arrays
        private void checkColumnStyles()
        {
            // The style arrays are resized to the current column count, which includes the hidden
            // "_ID" column. A resize drops all earlier styles.
            if (lv == null) return;
            int count = lv.Columns.Count;

            if (apply_cols_bolds == null || apply_cols_bolds.Length != count)
            {
                apply_cols_bolds = new bool[count];
            }

            if (apply_cols_backcolors == null || apply_cols_backcolors.Length != count)
            {
                apply_cols_backcolors = new Color[count];
            }

            if (apply_cols_forecolors == null || apply_cols_forecolors.Length != count)
            {
                apply_cols_forecolors = new Color[count];
            }
        }

        /// <summary>Resetuje styly pro konkretni sloupce</summary>
        public void ResetColumnsStyles()
        {
            checkColumnStyles();
            // Transparent means "not set"; applyColumnStyle then falls back to the default
            // colours.
            for (int i = 0; i < apply_cols_bolds.Length; i++)
            {
                apply_cols_bolds[i] = false;
            }
            for (int i = 0; i < apply_cols_backcolors.Length; i++)
            {
                apply_cols_backcolors[i] = Color.Transparent;
            }
            for (int i = 0; i < apply_cols_forecolors.Length; i++)
            {
                apply_cols_forecolors[i] = Color.Transparent;
            }

            useColumnsStyles = false;
        }

        public bool SetColumnBold(int index, bool setBold = true)
        {
            if (lv == null) return false;
            int count = lv.Columns.Count;
            // The index is checked against the full column count, which includes "_ID". That makes
            // the last index accepted although no data column maps to it.
            if (index < 0 || index >= count) return false;

            checkColumnStyles();
            apply_cols_bolds[index] = setBold;
            useColumnsStyles = true;
            return true;
        }

        public bool SetColumnForeColor(int index, Color foreColor)
        {
            if (lv == null) return false;
            int count = lv.Columns.Count;
            if (index < 0 || index >= count) return false;

            checkColumnStyles();
            apply_cols_forecolors[index] = foreColor;
            useColumnsStyles = true;
            return true;
        }

        public bool SetColumnBackColor(int index, Color backColor)
        {
            if (lv == null) return false;
            int count = lv.Columns.Count;
            if (index < 0 || index >= count) return false;

            checkColumnStyles();
            apply_cols_backcolors[index] = backColor;
            useColumnsStyles = true;
            return true;
        }

        // iu styluje bunku, ktera je soucasti row
        private bool applyColumnStyle(int index, ListViewItem lvi)
        {
            if (lvi == null) return false;
            // Sub-item 0 belongs to the hidden "_ID" column, so data column i lives at sub-item
            // i+1.
            ListViewItem.ListViewSubItem lvsi = lvi.SubItems[(index + 1)]; // proto index+1
            if (lvsi == null) return false;

            bool changed = false;
            if (apply_cols_bolds != null && index >= 0 && index < apply_cols_bolds.Length)
            {
                if (apply_cols_bolds[index])
                {
                    lvsi.Font = boldRowFont;
                    changed = true;
                }
                else
                {
                    lvsi.Font = DefaultRowFont;
                }
            }

            if (apply_cols_forecolors != null && index >= 0 && index < apply_cols_forecolors.Length)
            {
                if (apply_cols_forecolors[index] != Color.Transparent)
                {
                    lvsi.ForeColor = apply_cols_forecolors[index];
                    changed = true;
                }
                else
                {
                    lvsi.ForeColor = DefaultForegroundColor;
                }
            }

            if (apply_cols_backcolors != null && index >= 0 && index < apply_cols_backcolors.Length)
            {
                if (apply_cols_backcolors[index] != Color.Transparent)
                {
                    lvsi.BackColor = apply_cols_backcolors[index];
                    changed = true;
                }
                else
                {
                    lvsi.BackColor = DefaultBackgroundColor;
                }
            }
            // aby se neptalo
            lvi.UseItemStyleForSubItems = false;

            /// PATCH aby se koonkretni nastavene serzene barvy PRO ROW APLIKOVAly PRO VSECHNY BUNKY v ROW!
            if (RowBackgroundColor != Color.Transparent)
            {
                for (int cnt = 0; cnt < lvi.SubItems.Count; cnt++)
                {
                    lvi.SubItems[cnt].BackColor = RowBackgroundColor;
                }
            }
            if (RowForegroudColor != Color.Transparent)
            {
                for (int cnt = 0; cnt < lvi.SubItems.Count; cnt++)
                {
                    lvi.SubItems[cnt].ForeColor = RowForegroudColor; 
                }
            }
            if (RowFontBold)
            {
                for (int cnt = 0; cnt < lvi.SubItems.Count; cnt++)
                {
                    lvi.SubItems[cnt].Font = boldRowFont;
                }
            }
            return true;
        }

        #endregion

        #region Define private items

        /// <summary>Drzi primo referenci GUI objektu ListView</summary>
        private ListView lv;

        /// <summary>Omezeny font - bold</summary>
        private Font boldRowFont;

        /// <summary>Indikuje, ze je nastaven Bold state, Bold, nebo ne</summary>
        private bool font_bold_set = false;

        /// <summary>Indikuje, ze je nastaven CUSTOM FONT pro Row</summary>
        private bool font_set = false;

        #endregion

        /// <summary>Hlavni konstruktor - jako parametr se predava objekt ListView, ktery ma reprezentovat</summary>
        public NLListViewCreator(ListView lv)
        {
            this.lv = lv;

            ResetItems();
            SetDefaultSettings();
        }

        /// <summary>Default setting for ListView object</summary>
        public void SetDefaultSettings()
        {
            if (lv == null) return;
            lv.FullRowSelect = true;
            lv.HeaderStyle = ColumnHeaderStyle.Clickable;
            lv.HideSelection = false;
            lv.View = System.Windows.Forms.View.Details;
        }

        #region Clear columns and Items

        public bool ResetColumns()
        {
            if (lv == null) return false;
            lv.Columns.Clear();
            return true;
        }

        /// <summary>Nuluje sloupce</summary>
        public bool ClearColumns()
        {
            return ResetColumns();
        }

        /// <summary>Nuluje radky</summary>
        public bool ResetItems()
        {
            if (lv == null) return false;
            lv.Items.Clear();
            return true;
        }

        #endregion

        public ListView GetListView
        {
            get
            {
                return lv;
            }
        }

        /// <summary>Definuje sloupce
        /// <para>&#160;parametr defineCols je string zadany napr. jako 'Nazev:50, Cena:    141, Class:140, Vyrobce:141, Chyba:97'</para>
        /// <para>severovani: pokud:50 tak sirka 50,    pokud:50% tak sirka dle sirky celeho okna v procentech</para>
        /// <para>toto nastaveni se da zmenit pro cely ZalviTo pomoci PercentComputeSizeRepair = <u>zaporny int</u>, 
        /// ktery se prida k sirce okna pro vypocet vypocet sirky sloupce procentualne. 
        /// Aby byl v okne viditelny vertikalni <u>scroll</u></para></summary>
        /// <param name="defineCols">NazevSloupce:sirka, NazevSloupce:sirka, NazevSloupce:sirka, ...</param>
        /// <param name="colSeparator">Znak pro oddelovani sloupcu, defaultne delovane je ','</param>
        /// <param name="widthSeparator">Znak pro oddelovani sloupcu jeho nazvu a sirky, defaultne delovane je ':'</param>
        /// <param name="removeExistsColumns">Odstrani dri definovane sloupce</param>
        public bool CreateColumns(string defineCols, char colSeparator = ',', char widthSeparator = ':', bool removeExistsColumns = false)
        {
            if (lv == null) return false;

            if (removeExistsColumns)
            {
                ClearColumns();
            }

            // When columns already exist, the definition string is ignored and true is returned.
            // Pass removeExistsColumns to rebuild.
            if (lv.Columns.Count > 0) return true;

            if (String.IsNullOrEmpty(defineCols))
            {
                if (ShowException)
                {
                    NLExcepts.ZalvitoException("NLListViewCreator", "CreateColumns#530", "Neni vyplneno [defineCols] !", null);
                }
                return false;
            }

            string[] str_cols = defineCols.Split(colSeparator);
            if (str_cols.Length == 0)
            {
                NLExcepts.ZalvitoException("NLListViewCreator", "CreateColumns#538", "Musi byt nejake sloupce ve formatu NazevSloupce:sirka, DalsiSloupec:sirka ...", null);
            }
            // A zero-width "_ID" column always comes first, so every row needs exactly
            // Columns.Count - 1 values.
            lv.Columns.Add("_ID", 0);
            lv.Items.Clear();

            foreach (string str in str_cols)
            {
                string s = str.Trim();

                if (s.Length < 1) continue;

                int sepIndex = s.IndexOf(widthSeparator);
                string colName = s;
                int colWidth = DEFAULT_COL_WIDTH;
                if (sepIndex != -1)
                {
                    colName = s.Substring(0, sepIndex).Trim();
                    s = s.Remove(0, sepIndex + 1);

                    // A plain number is read here. A value with "%" falls back to the default
                    // first and is then recomputed below.
                    colWidth = NLConvs.PInt(s, DEFAULT_COL_WIDTH);

                    /// THE DYNAMIC COLUMN WIDTH SUPPORT - Pokud je sirka definovana jako NN%, tak provadi vypocet sirky sloupce jako NN procent z aktualni sirky Controlu
                    if (s.Contains("%"))
                    {
                        s = s.Replace("%", "");
                        colWidth = NLConvs.PInt(s, -1);
                        if (colWidth == -1)
                        {
                            colWidth = DEFAULT_COL_WIDTH;
                        }
                        else
                        {
                            // A percent width is taken from the control width plus
                            // PercentComputeSizeRepair. For example, a width of 520, a repair of
                            // -20 and 50% give (500 * 50) / 100 = 250.
                            colWidth = (int)((float)(lv.Width + PercentComputeSizeRepair) * (float)colWidth / 100);
                        }
                    }
                }
                lv.Columns.Add(colName, (colWidth));
            }

            ResetColumnsStyles();

            return true;
        }

        #region Operace s radky - items

        /// <summary>Smaze vsechny radky</summary>
        public bool ClearRows()
        {
            if (lv == null) return false;
            lv.Items.Clear();
            return true;
        }
        public ListViewItem LastAddedItem = null;

        /// <summary>Prida radek do ListView objektu</summary>
        public bool AddRow(object tag, params object[] items)
        {
            LastAddedItem = AddRowItem(tag, items);
            if (LastAddedItem != null) return true;
            return false;
        }

        /// <summary>Prida radek do ListView objektu</summary>
        private ListViewItem addItemCore(object tag, params object[] items)
        {
            LastAddedItem = null;

            if (lv == null || items == null) return null;

            // The value count must match the data columns. A mismatch adds nothing and returns
            // null.
            if ((lv.Columns.Count - 1) != items.Length)
            {
                if (ShowException)
                {
                    NLExcepts.ZalvitoException("NLListViewCreator", "AddRowItem#647", String.Format("Pocet sloupcu neodpovida definici (definovano: {0}, pridavano: {1}", lv.Columns.Count - 1, items.Length), null);
                }
                return null;
            }


            // DefaultRowFont and boldRowFont are fixed on the first row added, so later changes to
            // lv.Font do not affect them.
            if (this.DefaultRowFont == null)
            {
                DefaultRowFont = lv.Font;
            }

            if(boldRowFont == null)
            {
                boldRowFont = NLWinForms.GetFontBold(DefaultRowFont);
            }
            
            ListViewItem lvi = new ListViewItem();
            lvi.Tag = tag;

            // Kdyz nejsou aplikovany stylu pro jednotlive sloupce, tak se pouziji top styly operujici s LVI           
            if(!useColumnsStyles)
            {

                if (RowBackgroundColor != Color.Transparent)
                {
                    lvi.BackColor = RowBackgroundColor;
                }
                else
                {
                    lvi.BackColor = DefaultBackgroundColor;
                }

                if (RowForegroudColor != Color.Transparent)
                {
                    lvi.ForeColor = RowForegroudColor;
                }
                else
                {
                    lvi.ForeColor = DefaultForegroundColor; 
                }

                // font set ITEM
                if (RowFont != null)
                {
                    lvi.Font = RowFont;
                    font_set = true;
                }
                else
                {
                    // The item font is put back to the default only on the first row after a
                    // custom font, and font_set remembers that a custom font was used.
                    if (font_set)
                    {
                        lvi.Font = DefaultRowFont;
                    }
                    font_set = false;
                }


                // font bold set ITEM
                if (RowFontBold)
                {
                    lvi.Font = boldRowFont;
                    font_bold_set = true;
                }
                else
                {
                    if (font_bold_set)
                    {
                        lvi.Font = DefaultRowFont;
                    }
                    font_bold_set = false;
                }
            }

            // Sub-items are added one by one, so each column style is applied when sub-item i+1
            // already exists.
            for (int i = 0; i < items.Length; i++)
            {
                lvi.SubItems.Add(NLConvs.PString(items[i]));
                if (useColumnsStyles)
                {
                    applyColumnStyle(i, lvi);
                }
            }

            // The row-level settings apply to a single row; they are cleared here so the next row
            // starts plain.
            RowBackgroundColor = Color.Transparent;
            RowForegroudColor = Color.Transparent;
            RowFontBold = false;
            RowFont = null;

            return lvi;
        }

        public ListViewItem AddRowItem(object tag, params object[] items)
        {
            ListViewItem lvi = addItemCore(tag, items);
            if (lvi == null) return null;
            AddRowItem(lvi);
            return lvi;
        }

        public bool AddRowItem(ListViewItem lvi)
        {
            if (lvi == null) return false;
            lv.Items.Add(lvi);
            return true;
        }

        public ListViewItem AddRowItemFirst(object tag, params object[] items)
        {
            ListViewItem lvi = addItemCore(tag, items);
            if (lvi == null) return null;
            AddRowItemFirst(lvi);
            return lvi;
        }

        public bool AddRowItemFirst(ListViewItem lvi)
        {
            if (lvi == null) return false;
            lv.Items.Insert(0, lvi);
            return true;
        }

        public ListViewItem UpdateRowItem(ListViewItem lvi, object tag, params object[] items)
        {
            if (lvi == null) return null;

            int index = lv.Items.IndexOf(lvi);
            if (index < 0) return null;

            return UpdateRowItem(index, tag, items);
        }

        public ListViewItem UpdateRowItem(int row, object tag, params object[] items)
        {
            if (lv == null || items == null) return null;

            if (row < 0 || row >= lv.Items.Count)
            {
                return null;
            }

            if ((lv.Columns.Count - 1) != items.Length)
            {
                if(ShowException)
                {
                    NLExcepts.ZalvitoException("NLListViewCreator", "UpdateRowItem#724", String.Format("Pocet sloupcu neodpovida definici (definovano: {0}, pridavano: {1}", lv.Columns.Count - 1, items.Length), null);
                }
                return null;
            }

            ListViewItem lvi = lv.Items[row];
            if (lvi == null)
            {
                lvi = new ListViewItem();
            }
            lvi.Tag = tag;
            // Clearing SubItems also removes the item's text cell; the next SubItems access puts back
            // an empty one, so the values land in columns 1.. as in rows built by addItemCore. No
            // styles are applied here.
            lvi.SubItems.Clear();
            for (int j = 0; j < items.Length; j++)
            {
                lvi.SubItems.Add(NLConvs.PString(items[j]));
            }
            return lvi;
        }

        public bool UpdateRowItem(ListViewItem find_lvi, ListViewItem new_lvi)
        {
            if (find_lvi == null || new_lvi == null) return false;
            int index = lv.Items.IndexOf(find_lvi);
            if (index < 0) return false;
            // This swaps in the new item at the same position; the old item stays unchanged.
            lv.Items[index] = new_lvi;
            return true;
        }

        public ListViewItem CreateRowItem(object tag, params object[] items)
        {
            if (lv == null || items == null) return null;
            
            if ((lv.Columns.Count - 1) != items.Length)
            {
                if (ShowException)
                {
                    NLExcepts.ZalvitoException("NLListViewCreator", "CreateRowItem#752", String.Format("Pocet sloupcu neodpovida definici (definovano: {0}, pridavano: {1}", lv.Columns.Count - 1, items.Length), null);
                }
                return null;
            }

            ListViewItem lvi = new ListViewItem();
            lvi.Tag = tag;

            for (int j = 0; j < items.Length; j++)
            {
                lvi.SubItems.Add(NLConvs.PString(items[j]));
            }
            return lvi;
        }
        #endregion
    } // end of NLListViewCreator

    // -----------------------------------------------------------------------

    /// <summary>
    /// ZalviTo : WindowsForms : NLTabPanelling
    /// </summary>
    public class NLTabPanelling
    {
        private TabControl tc_source = null;
        private Panel p_dest = null;
        
        private Panel[] pages = null;

        // true, if PANELS are created a (child) nested
        private bool inited = false;

        // behem instancovani se prepne na dany tab
        private int show_page = -1; 

        public NLTabPanelling(TabControl tc_source, Panel pan_dest, int show_page = -1, bool pan_dest_autosize = true)
        {
            this.tc_source = tc_source;
            this.p_dest = pan_dest;
            this.show_page = show_page;

            if (tc_source != null && pan_dest_autosize)
            {
                foreach (TabPage tp in tc_source.TabPages)
                {
                    if (tp == null || tp.Controls.Count == 0) continue;
                    // Only the first control of each tab is used for sizing. The destination panel
                    // grows until every page fits.
                    Size actSize = tp.Controls[0].Size;
                    if (actSize.Width > p_dest.Width || actSize.Height > p_dest.Height)
                    {
                        p_dest.Size = new Size(Math.Max(actSize.Width, p_dest.Width), Math.Max(actSize.Height, p_dest.Height));
                    }
                }
            }

            if (tc_source == null)
            {
                this.pages = new Panel[0];
                return;
            }
            Update();
            if (show_page >= 0)
            {
                ShowPage(show_page);
            }
        }

        public Panel[] GetPanels
        {
            get
            {
                return pages;
            }
        }

        // load Page array  - Update pages data
        public bool Update(TabControl tcSource = null, Panel pDest = null)
        {
            if (tcSource != null)
            {
                tc_source = tcSource;
            }
            if(pDest != null)
            {
                p_dest = pDest;
            }
            
            // This needs a source TabControl, either from the constructor or as a parameter; a
            // null one throws here.
            pages = new Panel[tc_source.TabPages.Count];
            
            for(int i = 0; i < pages.Length; i++)
            {
                TabPage tp = tc_source.TabPages[i];
                Panel panel = null;

                // find only Panels
                for(int j = 0; j < tp.Controls.Count; j++)
                {
                    panel = tp.Controls[j] as Panel;
                    if (panel != null)
                    {
                        pages[i] = panel;
                        break;
                    }
                }

                // A tab without a Panel raises an exception and stops further loading.
                if (pages[i] == null)
                {
                    NLExcepts.CreateAndThrow(null, "ZalviTo::TabPanelling#1142: Panel on Tab #{0} doesn't exist!", i);
                    break;
                }
            }

            tc_source.Visible = false;
            // The panels are moved into p_dest lazily on the next ShowPage, because inited is
            // cleared here.
            inited = false;

            return true;
        }

        public bool ShowPage(int page)
        {
            if (page < 0 || page >= pages.Length)
            {
                return false;
            }

            if(!inited)
            {
                inited = true;
                p_dest.Visible = false;

                // All the panels are added 
                p_dest.Controls.Clear();

                for(int i = 0; i < pages.Length; i++)
                {
                    Panel pan = pages[i];
                    
                    if(pan != null)
                    {
                        // Adding a panel to p_dest removes it from its TabPage, since a control
                        // has one parent.
                        pan.Location = Point.Empty;
                        pan.Visible = false;
                        p_dest.Controls.Add(pan);
                    }
                }

                p_dest.Visible = true;
            }

            bool returned = false;
            for (int i = 0; i < pages.Length; i++)
            {
                Panel pan = pages[i];
                if (i != page)
                {
                    if (pan.Visible)
                    {
                        pan.Visible = false;
                    }
                }
                else
                {
                    pan.Visible = true;
                    returned = true;
                }
            }
            return returned;
        }
    } // Tab panelling


    /// <summary>
    /// ZalviTo : WindowsForms : RtbColoring
    /// </summary>
    public class RtbColoring
    {
        #region protected and private members

        /// <summary>Reference na rtb tuto tridu. Originalni</summary>
        private RichTextBox rtb;

        /// <summary>Vlastni font pro ovladani vykreslovani - provedu clon jadra rtb.Font</summary>
        private Font myFont;

        /// <summary>Inidcuje, zda doslo ke zme</summary>
        private bool text_is_changed = false;

        /// <summary>Autonomni block pro eventy .TextChanged</summary>
        private bool __blockEvent_rtb_TextChanged = false;

        /// <summary>Posledni radek ktery byl modifikovan, nebo rovnou nastaven</summary>
        private int last_line = 0;

        /// <summary>Ulozi pozici kurzoru .SaveCursor()</summary>
        private int saved_cur_pos = 0;

        #endregion

        #region Custom colors

        /// <summary>Custom state - properties</summary>
        private bool _myFont_bold = false;
        private bool _myFont_italic = false;
        private bool _myFont_striked = false;
        private bool _myFont_underline = false;
        private int _myFont_fontSizeDelta = 0;
        private float _origFont_size = 0;
        private float _nowFont_size = 0;

        public bool IsBold = false;
        public bool IsItalic = false;
        public bool IsStrikeOut = false;
        public bool IsUnderline = false;
        public int FontSizeDelta = 0;

        // Defaultni nastavoeni font property , pomoci metody SetDefault()

        public bool DefaultIsBold = false;
        public bool DefaultIsItalic = false;
        public bool DefaultIsStriked = false;
        public bool DefaultIsUnderline = false;
        public int DefaultFontSizeDelta = 0; // used after .SetRow(index) is executed


        private int currentLineIndex = 0;
        #endregion
        #region Public items

        public object Tag = null;

        public event EventHandler OnLineChanged = null;

        public int CurrentLineIndex
        {
            get
            {
                return currentLineIndex;
            }
        }


        // Block events in rtb
        // a) TextChanged - nastavi flag text_is_changed=true, pro .UpdateRows()
        // b) SelectionChanged - udalost ukazatelou ze se stisklo enter (aktualizuje se kurzor, je to jiny radek)
        public bool BLOCK_EVENTS = false;

        private static bool __block_events_all = false;

        /// <summary>
        /// Nastavuje blokaci eventu vsem custom isntancim, ktere implementuji ZalviTo:WindowsFomrs:RtbColoring
        /// </summary>
        public bool BLOCK_EVENTS_ALL
        {
            get
            {
                return __block_events_all;
            }
            set
            {
                __block_events_all = value;

            }
        }

        private List<int> startRows = new List<int>();
        public Color ColText = Color.Black;
        public Color ColBack = Color.White;
        public Color DefaultColText = Color.Black;
        public Color DefaultColBack = Color.White;

        #endregion

        #region KONSTRUKTOR rtb

        // Inicialize RCT Text field to source RichTextBox
        public RtbColoring(RichTextBox rtb)
        {
            this.rtb = rtb;
            // A cloned font lets the styles be changed without touching rtb.Font.
            myFont = (Font)rtb.Font.Clone();
            _myFont_bold = myFont.Bold;
            _myFont_italic = myFont.Italic;
            _myFont_striked = myFont.Strikeout;
            _myFont_underline = myFont.Underline;
            _origFont_size = myFont.Size;
            _nowFont_size = _origFont_size;

            rtb.TextChanged += new EventHandler(rtb_TextChanged);
            rtb.SelectionChanged += rtb_SelectionChanged;

            computeRowIndexes();
        }

        /// <summary>Vraci odkaz na rtb</summary>
        public RichTextBox GetRTB
        {
            get
            {
                return rtb;
            }
        }

        #endregion

        #region METODY OPERUJICI SE SOUCASNYM RADKEM

        /// <summary>Vraci text v aktulanim radku</summary>
        public string GetCurrentText()
        {
            int index = GetCurrentLine();
            if (index < 0) return String.Empty;

            string[] lines = rtb.Lines;
            if (index >= lines.Length) return String.Empty;

            return rtb.Lines[index];
        }

        /// <summary>
        /// Vraci index editovaneho radku
        /// </summary>
        public int GetCurrentLine()
        {
            if (rtb == null) return -1;
            int startIndex = rtb.SelectionStart;
            return rtb.GetLineFromCharIndex(startIndex);
        }

        /// <summary>
        /// Shortcut pro okamzite ulozeni podlou textbox casi
        /// </summary>
        public void SaveCursor()
        {
            if (rtb == null) return;
            saved_cur_pos = rtb.SelectionStart;
        }

        /// <summary>
        /// Nastavi uchovavanou pozici kurzou po vlozeni noveho textu
        /// </summary>
        public bool RestoreCursor(bool autoFocus = true)
        {
            if (rtb == null) return false;
            if (saved_cur_pos < 0 || saved_cur_pos >= rtb.TextLength)
            {
                return false;
            }
            rtb.SelectionStart = saved_cur_pos;
            rtb.SelectionLength = 0;
            if (autoFocus)
            {
                rtb.Focus();
            }
            return true;
        }
        #endregion

        #region Events

        // rtb text is changed
        private void rtb_TextChanged(object sender, EventArgs e)
        {
            // This only marks the row-start cache as stale. It is skipped while this class edits
            // the text itself, because those edits mark it directly.
            if (__blockEvent_rtb_TextChanged) return;

            text_is_changed = true;
        }

        void rtb_SelectionChanged(object sender, EventArgs e)
        {
            if (__blockEvent_rtb_TextChanged) return;
            // BLOCK_EVENTS_ALL is backed by a static field, so it silences every instance at once.
            if (BLOCK_EVENTS || BLOCK_EVENTS_ALL) return;

            currentLineIndex = GetCurrentLine();
            if (currentLineIndex < 0) return;

            // OnLineChanged fires only when the caret moves to a different line, not on every
            // selection change.
            if (currentLineIndex != last_line)
            {
                last_line = currentLineIndex;
                if (OnLineChanged != null)
                {
                    OnLineChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Add rows
        /// <summary>Vraci radky Lines</summary>
        public string[] GetRows()
        {
            if (rtb == null) return new string[0];
            return rtb.Lines;
        }

        /// <summary>Zkusi vymazat vsechny radky</summary>
        public void ClearRows()
        {
            if (rtb == null) return;
            rtb.Clear();
        }

        /// <summary>Vrati danej radek</summary>
        public string GetRow(int index)
        {
            if (index < 0 || rtb == null) return String.Empty;
            if (index >= rtb.Lines.Length) return String.Empty;
            return rtb.Lines[index];
        }
        #endregion

        #region METODY OPERUJICI SE TEXT BOX COMPONENTOU A jeho TEXTEM

        // ------------------------------------------------

        /// <summary>Nastavi defaultni barvy a styl pisma</summary>
        public void SetDefault(Color colText, Color colBack, bool isBold, bool isItalic, bool isStriked, bool isUnderline)
        {
            this.DefaultColText = colText;
            this.DefaultColBack = colBack;
            this.DefaultIsBold = isBold;
            this.DefaultIsItalic = isItalic;
            this.DefaultIsStriked = isStriked;
            this.DefaultIsUnderline = isUnderline;
        }

        /// <summary>Vrati zobrazeni radku do puvodniho stavu</summary>
        public void RestartDesign()
        {
            restoreDefaultSets();
            rtb.SelectionStart = 0;
            rtb.SelectionLength = rtb.Text.Length;
            rtb.SelectionColor = ColText;
            rtb.SelectionBackColor = ColBack;
            rtb.SelectionFont = getSelectionFont();
        }

        /// <summary>Provadi precomputace indixu poovych radku, je realizovano eventem rtb.TextChanged</summary>
        public void UpdateRows()
        {
            computeRowIndexes();
        }

        /// <summary>Hromadne prida radky pomoci zretezovaci tridy</summary>
        public bool AddRows(string[] rows, int add_rows_count = -1)
        {
            if (rows == null) return false;

            // The whole text is rewritten in one assignment, so the text changes in a single
            // update.
            __blockEvent_rtb_TextChanged = true;

            int count = rows.Length;
            if (add_rows_count > 0 && add_rows_count <= count)
            {
                count = add_rows_count;
            }
            StringBuilder result = new StringBuilder(rtb.Text);
            if (result.Length > 0 && result[result.Length - 1] != '\n') result.AppendLine();
            string row = null;
            for (int i = 0; i < count; i++)
            {
                row = rows[i];
                if (row == null) row = String.Empty;
                // The last row gets no line break, so no empty line follows it.
                if (i == count - 1)
                {
                    result.Append(row);
                }
                else
                {
                    result.AppendLine(row);
                }
            }
            // TextChanged is suppressed here, so the row-start cache is marked stale directly.
            rtb.Text = result.ToString();
            text_is_changed = true;

            __blockEvent_rtb_TextChanged = false;

            return true;
        }


        public void AddRow(string text, bool is_last_row = false)
        {
            __blockEvent_rtb_TextChanged = true;

            StringBuilder result = new StringBuilder(rtb.Text);
            if (result.Length > 0 && result[result.Length - 1] != '\n') result.AppendLine();
            if (!is_last_row)
            {
                result.AppendLine(text);
            }
            else
            {
                result.Append(text);
            }
            rtb.Text = result.ToString();
            text_is_changed = true;
            __blockEvent_rtb_TextChanged = false;
        }

        public bool RemoveEmptyRowsOnEnd()
        {
            if(rtb == null) return false;
            string[] rows = rtb.Lines;
            int log_pos = 0;
            int reov_index = 0;
                
            int log_count = rows.Length;
            for(int i = 0; i < log_count; i++)
            {
                // The scan runs from the end and records the first index of the trailing run of
                // empty lines. For example, lines "a","b","","" give log_pos 2, so 2 rows are
                // kept.
                reov_index = log_count - i - 1;
                if (!String.IsNullOrEmpty(rows[reov_index])) break;
                log_pos = reov_index;
            }
            // When there are no trailing empty lines, or only empty lines, nothing is changed.
            if (log_pos <= 0) return false;
            if(log_pos >= log_count) return false;

            __blockEvent_rtb_TextChanged = true;
            rtb.Clear();
            AddRows(rows, log_pos);
            __blockEvent_rtb_TextChanged = false;
            return true;
        }

        #endregion

        #region Private methods
        /// <summary>Provadi prepocitani startRow, konec je elegantne ziskan 
        /// z n = startRow[x] - startRow[x+1]</summary>
        private void computeRowIndexes()
        {
            startRows.Clear();
            string line = rtb.Text;
            int start = 0;
            int find = 0;
            // Line 0 starts at 0, each later line just after its "\n"; "ab\ncd" gives 0 and 3.
            startRows.Add(0);

            while (true)
            {
                find = line.IndexOf('\n', start);
                if (find == -1) break;
                start = find + 1;
                startRows.Add(start);
            }
            // The cache is marked fresh again; SetRow rebuilds it after the text changes (a
            // TextChanged that was not suppressed, AddRow or AddRows).
            text_is_changed = false;
        }

        private void restoreDefaultSets()
        {
            ColText = DefaultColText;
            ColBack = DefaultColBack;
            IsBold = DefaultIsBold;
            IsItalic = DefaultIsItalic;
            IsStrikeOut = DefaultIsStriked;
            IsUnderline = DefaultIsUnderline;
            FontSizeDelta = DefaultFontSizeDelta;
        }

        /// <summary>
        /// Funkce prekresli diferencialni properties k originalnimu fontu (ve stuct)
        /// podle diferencialnderowality z aktulaniho stavu . saveFontDifferencial atributu 
        /// struktury. Na konci funkce dojde k rozpracovani do originalniho fontu.
        /// </summary>
        /// <returns></returns>
        private Font getSelectionFont()
        {
            // 1. check if new setting is defined, or is same as last
            if (IsBold != _myFont_bold ||
                IsItalic != _myFont_italic ||
                IsStrikeOut != _myFont_striked ||
                IsUnderline != _myFont_underline ||
                FontSizeDelta != _myFont_fontSizeDelta)
            {
                _myFont_bold = IsBold;
                _myFont_italic = IsItalic;
                _myFont_striked = IsStrikeOut;
                _myFont_underline = IsUnderline;
                _myFont_fontSizeDelta = FontSizeDelta;


                FontStyle fontStyle = FontStyle.Regular;
                if (IsBold) fontStyle |= FontStyle.Bold;
                if (IsItalic) fontStyle |= FontStyle.Italic;
                if (IsStrikeOut) fontStyle |= FontStyle.Strikeout;
                if (IsUnderline) fontStyle |= FontStyle.Underline;

                // Update font size
                float fontSize = _origFont_size + FontSizeDelta;
                // When the delta is back to 0 but the current size is still changed, the else
                // branch rebuilds the font at the original size.
                if (FontSizeDelta == 0 && _nowFont_size == fontSize)
                {
                    myFont = new Font(myFont, fontStyle);
                    _nowFont_size = myFont.Size;
                }
                else
                {
                    _nowFont_size = fontSize;
                    myFont = new Font(myFont.FontFamily, _nowFont_size, fontStyle);
                }
            }

            return myFont;
        }
        #endregion

        #region public methodss

        /// <summary>Nastavi barevny styl pro jeden radek v Rtb - jen properties, upravene v aktualni tride</summary>
        public bool SetRow(int index, int startChange = -1, int lenChange = -1)
        {
            // The line offsets are recomputed only when the text changed since they were computed.
            if (text_is_changed)
            {
                computeRowIndexes();
            }

            if (index < 0 || index >= startRows.Count) return false;

            int start = startRows[index];
            // The last line runs to the end of the text. Other lines end before the line break
            // just ahead of the next stored offset.
            int len = rtb.Text.Length - start;
            if (index + 1 < startRows.Count)
            {
                len = startRows[index + 1] - start - 1;
            }
            if(startChange >= 0)
            {
                start += startChange;
                if(lenChange >= 0)
                {
                    // A lenChange is used only when startChange is given, and it is capped at the
                    // line length measured from the line start, not from the shifted start.
                    if(lenChange > len)
                    {
                        lenChange = len;
                    }
                    len = lenChange;
                }
            }

            __blockEvent_rtb_TextChanged = true;

            rtb.SelectionStart = start;
            rtb.SelectionLength = len;
            rtb.SelectionColor = this.ColText;
            rtb.SelectionBackColor = this.ColBack;
            rtb.SelectionFont = getSelectionFont();

            __blockEvent_rtb_TextChanged = false;

            // The style is reset after each row, so every SetRow call starts from the defaults
            // unless set again.
            restoreDefaultSets();

            return true;
        }

        /// <summary>Nastavi barevny styl pro jeden radek v Rtb </summary>
        public bool SetRow(int index, Color colText, Color? colBack = null, bool? isBold = null, bool? isItalic = null, bool? isStrikeOut = null, bool? isUnderline = null, int fontSizeDelta = 0, int startChange = -1, int lenChange = -1)
        {
            this.ColText = colText;
            if (colBack.HasValue) this.ColBack = colBack.Value;

            if (isBold.HasValue) this.IsBold = isBold.Value;
            if (isItalic.HasValue) this.IsItalic = isItalic.Value;
            if (isStrikeOut.HasValue) this.IsStrikeOut = isStrikeOut.Value;
            if (isUnderline.HasValue) this.IsUnderline = isUnderline.Value;
            // A delta of 0 cannot be requested here; the earlier FontSizeDelta remains, which
            // after SetRow is the default.
            if(fontSizeDelta != 0) 
            {
                FontSizeDelta = fontSizeDelta;
            }
            return SetRow(index, startChange, lenChange);
        }
        #endregion
 
    } // end of RtbColoring


    #region Custom ControlBox

    /// <summary>
    /// ZalviTo : WindowsForms : ViewPanel
    /// (Standard panel that does not paint its background)
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public class ViewPanel : Panel
    {
        public ViewPanel() : base()
        {
        }

        /// <summary>
        /// The background paint is skipped on purpose, so the panel does not clear the area behind
        /// its children.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
  
    }
    #endregion

} // namespace
