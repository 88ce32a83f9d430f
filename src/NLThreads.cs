#region USINGS

using System;
using System.Threading;

#endregion USINGS

namespace ZalviTo
{
    /// <summary> Nove Thready </summary>
    /// <remarks> vytvoreno : 2013/06/02 </remarks>
    public class NLThreads : ZalvitoExceptions
    {
        #region Threading

        /// <summary> Zakonci a zahodi thread </summary>
        /// <param name="thread"> thread </param>
        /// <param name="hlaska"> hlaska do Exceptions </param>
        public static void CloseThreading( Thread thread, string hlaska = "" )
        {
            if ( thread != null )
                thread.Abort();
            // This only clears the local parameter, so the caller's reference is unchanged.
            thread = null;
        }


        /// <summary> Vraci informaci, zda thread nebezi </summary>
        /// <param name="thread"> thread </param>
        /// <returns> vraci TRUE, pokud thread neexistuje, nebyl spusten nebo je ukonceny </returns>
        public static bool ThreadIsDead( Thread thread )
        {
            if ( thread == null )
                return true;

            // ThreadState is a flag set, and a running background thread reports Background rather
            // than Running. It still counts as alive below, because none of the three end flags is
            // set.
            if ( thread.ThreadState == ThreadState.Running )
                return false;

            return ( thread.ThreadState & ( ThreadState.Stopped | ThreadState.Aborted | ThreadState.Unstarted ) ) != 0;
        }


        /// <summary> Spusteni Threadu </summary>
        /// <param name="thread"> Public instance librovolne tridy ve tvaru new Thread( threadStart ) </param>
        /// <param name="longLife"> priznak, ze thread je dlouhodoby (skonceny thread nelze spustit znovu) </param>
        public static void RunThreading( Thread thread, bool longLife )
        {
            // The stored error is cleared first, so after this call it refers only to this start.
            EXC_Clear();

            try
            {
                // Only an unstarted thread is started, because calling Start on a finished thread
                // throws.
                if ( ( thread.ThreadState & ThreadState.Unstarted ) != 0 )
                {
                    thread.Start();
                }
            }
            catch ( Exception ex )
            {
                EXC_Save( ex );
            }
        }

        #endregion Threading
    }
}
