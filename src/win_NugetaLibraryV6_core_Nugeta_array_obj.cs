using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalviTo
{
    //=========================================================================================  MAIN,
    /// <summary>
    /// Static class of NugetaLibrary VERSION
    /// </summary>
    public sealed class ZalviToVersion
    {
        /// <summary>
        /// These constants hold version and product text for display or assembly information.
        /// </summary>
        public const string MainVersion = "6.0.1";
        public const string MainReleaseDate = "29.9.2016";

        public const string ProductTitle = "NugetaLibrary (ZalviTo)";
        public const string ProductTitle_Plus = "NugetaLibrary+ (ZalviToPlus)";
        public const string ProductTitle_Plus4 = "NugetaLibrary+ NET4 (ZalviToPlus4)";

        public const string ProductTitle64 = "NugetaLibrary (ZalviTo 64bit)";
        public const string ProductTitle_Plus64 = "NugetaLibrary+ (ZalviToPlus 64bit)";
        public const string ProductTitle_Plus4_64 = "NugetaLibrary+ NET4 (ZalviToPlus4 64bit)";

        public const string ProductShortTitle = "NugetaLibrary";
        public const string ProductShortTitle_Plus = "NugetaLibrary+";
        public const string ProductShortTitle_Plus4 = "NugetaLibrary+ NET4";

        public const string ProductShortTitle64 = "NugetaLibrary x64";
        public const string ProductShortTitle_Plus64 = "NugetaLibrary+ x64";
        public const string ProductShortTitle_Plus4_64 = "NugetaLibrary+ NET4 x64";

        public const String App_Description = "Britetix NugetaLibrary, RELEASED: 29.9.2016";
        public const String App_Configuration = "";
        public const String App_Company = "Britetix (cz.britetix.example, www.britetix.example), Jan Kolar, Czech Republic";
        public const String App_CopyRight = "(C) Britetix 2006-2016";
        public const String App_TradeMark = "NugetaLibrary (FREE TO USE)";
        public const String App_Culture = "";
    }//cls.


    //=========================================================================================  ARRAY CLASSES

    /// <summary>
    /// Square array. Cannot use negative (-10) or zero (0) dims!
    /// Can represent various table-data sets. ArrayList with ArrayLists, like in avail constructor, is saved as ArrayRows.
    /// </summary>
    public class NLArraySquare : ZalvitoExceptions
    {
        /// <summary>
        /// Each element is one row. Cells are addressed as x for the column and y for the row.
        /// </summary>
        private List<arrayRow> array_rows;

        /// <summary>
        /// Lets application set non-constant columns count while performing AddRow. Default is NOT.
        /// </summary>
        public bool AllowNonConstantColumnsCount = false;

        /// <summary>
        /// Constructor. Exception raised on invalid dimensions supplied.
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        public NLArraySquare(int rows, int cols)
        {
            if (rows < 1 || cols < 1)
            {
                // If this call returns instead of throwing, array_rows stays null. Every member
                // then treats the table as empty: Rows and Columns give 0, AddRow and Set give
                // false, and Get gives null.
                NLExcepts.ZalvitoException("ArraySquare.ctor()", "ArraySquare#19", "Bad columns count!", null); return;

            }

            array_rows = new List<arrayRow>();
            for (int r = 0; r < rows; r++) AddRow(new object[cols]);
        }//ctor.

        /// <summary>
        /// Constructor with initialization from input data. Input is an ArrayList holding one ArrayList per row.
        /// </summary>
        /// <param name="from2D"></param>
        public NLArraySquare(ArrayList from2D)
        {
            array_rows = new List<arrayRow>();

            // A null input gives a valid empty table: Rows is 0 and Columns is 0.
            if (from2D == null)
                return;

            // Saved errors are cleared first, so after construction the saved state only reflects
            // failures from this input.
            ZalvitoExceptions.EXC_Clear();
            // Any failure while filling the table, such as a row that is not an ArrayList, is
            // saved rather than thrown. The rows added before the failure are kept.
            try
            {
                //fetch row by row...
                //..exceptions wont be globally raised but saved!
                foreach (ArrayList values in from2D)
                {
                    // Each row is copied into a plain array so AddRow receives object[]. A row
                    // whose length differs from the first is skipped silently when AddRow returns
                    // false.
                    Object[] loc_values = new Object[values.Count];
                    for (int k = 0; k < values.Count; k++)
                        loc_values[k] = values[k];

                    AddRow(loc_values);
                }
            }
            catch (Exception _exce)
            {
                ZalvitoExceptions.EXC_Save(_exce);
            }
        }//ctor.

        /// <summary>
        /// Returns rows and columns count.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Only a null row list gives "Empty!". A table with no rows gives "Rows=0 Columns=0".
            if (array_rows == null)
                return "Empty!";

            return String.Format("Rows={0} Columns={1}", Rows, Columns);
        }//meth.


        /// <summary>
        /// Output as ArrayList holding one ArrayList per row.
        /// </summary>
        /// <returns></returns>
        public ArrayList ToArrayList2D()
        {
            // Every row is copied into a new ArrayList, so changes to the result do not reach the
            // stored rows.
            ArrayList result = new ArrayList();

            foreach (arrayRow row in array_rows)
            {
                ArrayList new_Row = new ArrayList();
                foreach (Object oo in row)
                    new_Row.Add(oo);

                result.Add(new_Row);
            }


            return result;
        }//met. to array 2D...



        /// <summary>
        /// Available rows
        /// </summary>
        public int Rows
        {
            get
            {
                if (array_rows == null)
                    return 0;

                return array_rows.Count;
            }
        }//prop.

        /// <summary>
        /// Available columns
        /// </summary>
        public int Columns
        {
            get
            {
                // The column count always comes from the first row. With uneven rows allowed,
                // later rows may be shorter or longer than this value.
                if (array_rows == null || array_rows.Count == 0 || array_rows[0] == null)
                    return 0;

                return array_rows[0].Count;
            }
        }//prop.


        /// <summary>
        /// Add row to end of list with supplied values.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool AddRow(object[] values)
        {
            //-----check
            if (values == null || array_rows == null)
                return false;

            //---now
            arrayRow new_row = null;

            // The first row sets the column count that later rows are checked against.
            if (array_rows.Count == 0)
            {
                new_row = new arrayRow();
                new_row.AddRange(values);//adds new members of row....
                array_rows.Add(new_row);

                return true;
            }

            //..if column count mismatch...
            if (!AllowNonConstantColumnsCount && Columns != values.Length)
                return false;

            new_row = new arrayRow();
            new_row.AddRange(values);//adds new members of row....
            array_rows.Add(new_row);

            return true;
        }//met.

        /// <summary>
        /// Sets value into list in row by columns count.
        /// </summary>
        /// <param name="x">From 0 to columns-1</param>
        /// <param name="y">From 0 to rows-1</param>
        /// <param name="value">Obj to set</param>
        /// <returns></returns>
        public bool Set(int x, int y, Object value)
        {
            //---------------check
            if (array_rows == null)
                return false;

            // All indexes are checked against the actual list sizes, so an out-of-range cell gives
            // false here instead of an exception.
            if (y < 0 || y >= array_rows.Count)
                return false;

            arrayRow row = array_rows[y];
            if (row == null)
                return false;

            // The column bound is taken from this row's own length, so it stays correct even when
            // rows have different lengths.
            if (x < 0 || x >= row.Count)
                return false;

            //--set value
            row[x] = value;
            return true;
        }//met.

        /// <summary>
        /// Clears all data in array (traverses). Values NULL if no value supplied.
        /// </summary>
        /// <param name="toValue"></param>
        public void Clear(Object toValue = null)
        {
            //---------------check
            if (array_rows == null)
                return;

            //--clear it...
            arrayRow row = null;
            // Only existing cells are overwritten. The row count and each row's length stay the
            // same.
            for (int i = 0; i < array_rows.Count; i++)
            {
                row = array_rows[i];
                if (row != null)
                {
                    for (int k = 0; k < row.Count; k++)
                        row[k] = toValue;
                }

            }//for.
        }//met. clear.


        /// <summary>
        /// Gets value as Object from list in row by columns count.
        /// </summary>
        /// <param name="x">From 0 to columns-1</param>
        /// <param name="y">From 0 to rows-1</param>
        /// <returns></returns>
        public Object Get(int x, int y)
        {
            //---------------check
            if (array_rows == null)
                return null;

            // A null result can mean either an out-of-range cell or a stored null value, and the
            // two cannot be told apart.
            if (y < 0 || y >= array_rows.Count)
                return null;

            arrayRow row = array_rows[y];
            if (row == null)
                return null;

            if (x < 0 || x >= row.Count)
                return null;


            return row[x];
        }//met. get obj.

        /// <summary>
        /// Gets value as String in list in row by columns count.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public String GetString(int x, int y, String defaultValue = "")
        {
            // Out-of-range cells reach the conversion as null, so they give defaultValue, just as
            // a stored null does.
            return NLConvs.PString(Get(x, y), defaultValue);
        }//met.

        /// <summary>
        /// Gets value as Int32 in list in row by columns count.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public int GetInt(int x, int y, int defaultValue = 0)
        {
            // Out-of-range cells and values the conversion cannot handle both give defaultValue,
            // which is 0 unless another value is passed.
            return NLConvs.PInt(Get(x, y), defaultValue);
        }//met.

        //======================================================================    test
        //Internal: test me...
        internal static void __test_me()
        {
            //Create fake Array2D....
            ArrayList data = new ArrayList();

            //row1
            ArrayList row1 = new ArrayList();
            row1.AddRange(new string[] { "a1", "b1", "c1" });
            data.Add(row1);

            //row2
            ArrayList row2 = new ArrayList();
            // The third cell is "c3", not "c2". The checks below rely on this value.
            row2.AddRange(new string[] { "a2", "b2", "c3" });
            data.Add(row2);

            //Create......
            NLArraySquare array_square = new NLArraySquare(data);

            //----tests.. --------------------------
            array_square.Get(1, 1);//b2
            array_square.Get(2, 1);//c3
            // y=2 is past the last row index of 1, so this gives null.
            array_square.Get(2, 2);//out

            // Set only replaces an existing cell and never grows a row or the table.
            array_square.Set(2, 1, "Guma");
            array_square.Get(0, 1);//a2
            array_square.Get(2, 1);//Guma

            //clear..
            array_square.Clear("1");
            // Clear("1") has set every cell to "1", including the one changed by Set above.
            array_square.Get(0, 1);//1

            //clear null
            array_square.Clear();
            array_square.Get(0, 1);//NULL
        }//met. test.

    }//cls. square array.

    /// <summary>
    /// Array square row
    /// </summary>
    class arrayRow : List<Object>
    {
    }//cls. row.

}//nsp.
