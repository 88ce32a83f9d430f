using System.Collections;
using System.Text;

namespace ZalviTo
{
    /// <summary>
    /// Etřídění chyb
    /// </summary>
    public class NLWebErrs
    {

        ArrayList errs;

        /// <summary>
        /// TextStyle is prepended literally, so its braces need no escaping.
        /// </summary>
        public string TextStyle = "<style>.nlwe_cerv { color:red; font-weight: bolder; } .nlwe_h { font-size: 14px; } </style>";
        public string TextNadpis = "Objednávku nelze odeslat, byly zjišťeny tyto chyby:";
        /// <summary>
        /// A format string with {0} as one message, so any literal brace must be doubled.
        /// </summary>
        public string TextItem = "<tr><td><span class='nlwe_cerv'>{0}</span></td></tr>";
        /// <summary>
        /// A format string where {0} receives the heading and {1} the joined items; literal braces
        /// must be doubled.
        /// </summary>
        public string TextList = "<table width='100%' cellpadding='1' cellspacing='1'><tr><td>{0}</td></tr> <tr><td>{1}</td></tr></table>";

        public NLWebErrs()
        {
            errs = new ArrayList();
        }



        public void AddError(string err)
        {
            // Empty messages are ignored, so they never count in TestIfErrors.
            if (string.IsNullOrEmpty(err)) return;
            errs.Add(err);
        }



        /// <summary>
        /// Adds the error when text is empty or fails the check.
        /// </summary>
        public void TestEmail(string text, string error)
        {
            // test zda je ok email
            if ((string.IsNullOrEmpty(text) || !NLTexts.TestEmail(text)))
            {
                AddError(error);
            }
        }



        public void TestTel(string text, string error)
        {
            if ((string.IsNullOrEmpty(text) || !NLTexts.TestTel(text)))
            {
                AddError(error);
            }
        }



        public void TestPsc(string text, string error)
        {
            if ((string.IsNullOrEmpty(text) || !NLTexts.TestPsc(text)))
            {
                AddError(error);
            }
        }




        /// <summary>
        /// Vrátí true, pokud nějaká chyba je
        /// </summary>
        /// <returns></returns>
        public bool TestIfErrors()
        {
            return (errs.Count != 0);
        }



        public string GetErrorList()
        {
            if (errs == null || errs.Count == 0)
                return string.Empty;

            StringBuilder sbu = new StringBuilder();

            foreach (string s in errs)
            {
                if (!string.IsNullOrEmpty(s))
                    sbu.AppendFormat(TextItem, s);
            }

            // Returns empty when no message was added, so callers can output the result
            // unconditionally.
            if (sbu.Length == 0)
                return string.Empty;

            StringBuilder sbu2 = new StringBuilder(TextStyle);
            sbu2.AppendFormat(TextList
                              , string.Format("<span class='nlwe_h nlwe_cerv'>{0}</span><br>", TextNadpis)
                              , sbu.ToString()
                                );
            return string.Format("<div>{0}</div>", sbu2.ToString());
        }



    }
}
