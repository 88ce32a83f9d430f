using System;
using System.Text;



namespace ZalviTo.Debugging
{
    /// <summary>
    /// ZalviTo : DebuggingLibrary : NLTimerWatch
    /// </summary>
    public class NLTimerWatch
    {
        /// <summary>
        /// CreateMe function
        /// </summary>
        public static bool CreateMe(ref NLTimerWatch dtw, string id = null, int maxAllowMs = 0 /*in milisec*/)
        {
            // With a null reference this creates a watch (a limit that is not positive gives the
            // 200 ms default); otherwise it reuses the object and keeps the old id or limit when the
            // new one is null, empty or not positive.
            if (dtw == null)
            {
                dtw = maxAllowMs > 0 ? new NLTimerWatch(id, maxAllowMs) : new NLTimerWatch(id);
            }
            else
            {
                dtw.Clear(id, maxAllowMs);
            }
            return true;
        }

        private string id = null;
        private DateTime stopky_last = DateTime.Now;
        private NLListString stopky_data = null;
        private NLListString stopky_data_max = null;
        private DateTime dt_start = DateTime.Now;
        private NLListString saved_stopky_data = null;

        private double max_time_ms = 0.0;


        private int max_LONGTIME_ms = 0;
        private bool is_LONGTIME = false;

        // konstruktor
        public NLTimerWatch(string id, int maxAllowMs = 200)
        {
            this.id = id;
            stopky_data = new NLListString();
            stopky_data_max = new NLListString();
            saved_stopky_data = new NLListString();

            stopky_last = DateTime.Now;
            dt_start = DateTime.Now;

            max_LONGTIME_ms = maxAllowMs;
            is_LONGTIME = false;
        }

        public void Clear(string id = null, int maxAllowMs = 0)
        {
            if (!String.IsNullOrEmpty(id))
            {
                this.id = id;
            }
            if (maxAllowMs > 0)
            {
                max_LONGTIME_ms = maxAllowMs;
            }

            stopky_data.Clear();
            stopky_data_max.Clear();
            saved_stopky_data.Clear();
            stopky_last = DateTime.Now;
            dt_start = DateTime.Now;
            is_LONGTIME = false;
        }

        /// <summary>Aktualizuje casovac a vynuluje mu nastavene hodnoty.</summary>
        public void RestartTiming(string text, params object[] args)
        {
            if (args.Length > 0)
            {
                text = String.Format(text, args);
            }
            // The text is formatted but never stored. Only the step list and the step base time
            // are reset, and dt_start stays, so the total duration keeps counting.
            stopky_data.Clear();

            stopky_last = DateTime.Now;
        }

        /// <summary>Prida zaznam o stopovani casu.</summary>
        public void Timing(string text, params object[] args)
        {
            if (args.Length > 0)
                text = String.Format(text, args);

            // Each entry records the time since the previous Timing or Restart call, not since the
            // start; for example, calls at 0, 40 and 100 ms log 40 and 60.
            TimeSpan interval = DateTime.Now - stopky_last;    // ted - stopky_last
            stopky_data.Add(String.Format("T={0:0.00}ms    {1}", interval.TotalMilliseconds, text));
            stopky_last = DateTime.Now;

            // The slow-run flag uses time since dt_start, so it can trip while every single step
            // stays short. Once set, only Clear resets it.
            if ((DateTime.Now - dt_start).TotalMilliseconds > max_LONGTIME_ms)
            {
                is_LONGTIME = true;
            }
        }

        /// <summary>Finalizuje casomeru neakceptuje volani Timing() s stejnym kodem po druhe 
        /// (pokud neni addRepeated=true), a do statistiky se uklada jen kdyz je delsi behem
        /// nez predchozi kod</summary>
        public void Finish(string code, bool addRepeated = false)
        {
            // With addRepeated false, a code that was already finished is ignored until Clear
            // empties saved_stopky_data, so only its first Finish is measured.
            if (!addRepeated)
            {
                if (saved_stopky_data == null)
                {
                    saved_stopky_data = new NLListString();
                }

                if (saved_stopky_data.Contains(code))
                {
                    return;
                }
                else
                {
                    saved_stopky_data.Add(code);
                }
            }

            Timing(code);

            TimeSpan duration = DateTime.Now - dt_start;
            if (duration.TotalMilliseconds > max_LONGTIME_ms)
            {
                is_LONGTIME = true;
            }

            // The step list is kept only when this run is the slowest so far. It then moves to
            // stopky_data_max, and stopky_data is emptied so the next run starts a fresh list.
            if (duration.TotalMilliseconds > max_time_ms)
            {
                stopky_data_max = stopky_data.CloneMe();
                stopky_data.Clear();
                // max_time_ms is never reset by Clear, so a later run must beat every earlier run,
                // not just the runs since the last Clear.
                max_time_ms = duration.TotalMilliseconds;
            }
        }

        public bool IsLongTimeDetected
        {
            get
            {
                return is_LONGTIME;
            }
        }

        public override string ToString()
        {
            // This prefers the current, unfinished step list and falls back to the slowest
            // finished run only when the current list is empty.
            NLListString data = stopky_data;
            if (data == null || data.Count == 0)
            {
                data = stopky_data_max;
            }

            if (data == null || data.Count == 0)
            {
                return "No data!";
            }

            StringBuilder result = new StringBuilder();
            foreach (string s in data)
            {
                result.AppendFormat("{0}\r\n", s);
            }

            return result.ToString();
        }
    } // end of NLTimerWatch
    // --------------------------------------------------------------------------

} // namespace
