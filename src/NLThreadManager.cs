using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ZalviTo.VPA;

namespace ZalviTo
{
    /// <summary> Thread driver ktery zabezpeci spusteni a kliudne ukonceni threadu </summary>
    /// <remarks> vytvoreno : 2014/10/13 </remarks>
    public class NLThreadManager
    {
        private List<Thread> list_thr;
        private List<ThreadStart> list_thr_start;

        private int delay_time = 20;
        /// <summary>
        /// Int32.MinValue means no thread has been added yet, which StartThreadAdded checks for.
        /// </summary>
        private int last_added = Int32.MinValue;

        #region Event

        /// <summary> Udalost generovana pri dokonceni jakekoliv akce v threadu </summary>
        public event EventHandler OnThreadEnded;
        private System.Windows.Forms.Timer test_timer;

        #endregion

        #region NLThread

        /// <summary> Thread driver ktery zabezpeci spusteni a kliudne ukonceni threadu </summary>
        public NLThreadManager( ThreadStart threadStart, int delayTestMs )
        {
            this.delay_time = delayTestMs;
            this.list_thr = new List<Thread>();
            this.list_thr_start = new List<ThreadStart>();
            if ( threadStart != null ) AddNewThread( threadStart );
        }


        /// <summary> Thread driver ktery zabezpeci spusteni a kliudne ukonceni threadu </summary>
        public NLThreadManager( int delayTestMs ) : this( null, delayTestMs ) { }

        /// <summary> Thread driver ktery zabezpeci spusteni a kliudne ukonceni threadu </summary>
        public NLThreadManager() : this( null, 50 ) { }

        /// <summary> Thread driver ktery zabezpeci spusteni a kliudne ukonceni threadu </summary>
        public NLThreadManager( ThreadStart threadStart ) : this( threadStart, 50 ) { }

        /// <summary> Pridani noveho subobjektu </summary>
        public int AddNewThread( ThreadStart threadStart )
        {
            var newthr = new Thread( threadStart );
            list_thr.Add( newthr );
            list_thr_start.Add( threadStart );
            // Entries are never removed from either parallel list, so an index stays valid.
            // list_thr entries may be nulled while the delegate in list_thr_start remains.
            last_added = list_thr.Count - 1;
            return last_added;
        }


        /// <summary> Spusteni noveho threadu </summary>
        /// <param name="threadStart"> Funkce threadu </param>
        /// <returns> VRACI index noveho threadu nebo INT.MIN pokud chyba </returns>
        public int StartThread( ThreadStart threadStart )
        {
            int index = AddNewThread( threadStart );
            if ( index < 0 ) return Int32.MinValue;
            if ( StartThread( index ) ) return index;
            return Int32.MinValue;
        }


        /// <summary> Je mozne spustit prvni thread </summary>
        public bool StartThread()
        {
            return StartThread( 0 );
        }


        /// <summary> Je mozne spustit posledni pridany thread </summary>
        public bool StartThreadAdded()
        {
            if ( last_added < 0 ) return false;
            return StartThread( last_added );
        }


        /// <summary> Je mozne spustit thread </summary>
        public bool StartThread( int index )
        {
            if ( index < 0 ) return false;
            if ( index >= list_thr_start.Count ) return false;
            if ( list_thr_start[ index ] == null ) return false;

            // A finished Thread cannot be started again, so a stopped, aborted or nulled entry is
            // rebuilt from the stored delegate.
            if ( list_thr[ index ] == null || ( list_thr[ index ].ThreadState & ( ThreadState.Stopped | ThreadState.Aborted ) ) != 0 )
                list_thr[ index ] = new Thread( list_thr_start[ index ] );

            // While the thread at this index is still alive, false is returned, so one index never
            // runs twice at once.
            if ( !NLThreads.ThreadIsDead( list_thr[ index ] ) ) return false;
            list_thr[ index ].Start();

            // The timer is created once, on the first start, and never stopped. A Windows Forms
            // Timer ticks on the creating thread's message loop, so OnThreadEnded fires there only
            // if that thread pumps messages.
            if ( test_timer == null )
            {
                test_timer = new System.Windows.Forms.Timer();
                test_timer.Tick += new EventHandler( test_timer_Tick );
                // delay_time must be at least 1, since the Windows Forms Timer rejects smaller
                // intervals.
                test_timer.Interval = delay_time;
                test_timer.Start();
            }
            return true;
        }


        private void test_timer_Tick( object sender, EventArgs e )
        {
            timer_test( null );
        }


        /// <summary> Testuje mrtvost threadu a pripadne generuje udalost ukonceni a smaze thread </summary>
        private void timer_test( object state )
        {
            // Without subscribers nothing is cleared, and finished threads stay in the list until
            // a restart rebuilds them.
            if ( OnThreadEnded == null ) return;

            Thread thr = null;
            for ( int i = 0; i < list_thr.Count; i++ )
            {
                thr = list_thr[ i ];
                if ( thr != null )
                {
                    if ( ( thr.ThreadState & ( ThreadState.Aborted | ThreadState.Stopped ) ) != 0 )
                    {
                        // The sender is the ended Thread and the args are null. The entry is
                        // nulled afterwards, so each ended thread is reported once.
                        OnThreadEnded( thr, null );
                        list_thr[ i ] = null;
                    }
                }
            }
        }


        /// <summary> Zkontroluje, zda z tohoto tiketu bezi nejaky thread </summary>
        public bool IsRunningThread( int index )
        {
            if ( index < 0 || index >= list_thr.Count ) return false;
            if ( list_thr[ index ] == null ) return false;
            return !NLThreads.ThreadIsDead( list_thr[ index ] );
        }


        /// <summary> Zkontroluje, zda z tohoto tiketu bezi nejaky thread </summary>
        public bool IsRunningThread()
        {
            return IsRunningThread( 0 );
        }


        /// <summary> Ukoncit vsechny bezici procesy z tohoto tiketu </summary>
        public bool EndThread( bool useEvent )
        {
            return EndThread( 0, useEvent );
        }


        /// <summary> Ukoncit vsechny bezici procesy z tohoto tiketu </summary>
        public bool EndThread( int index, bool useEvent )
        {
            if ( index < 0 || index >= list_thr.Count ) return false;
            if ( list_thr[ index ] == null ) return false;
            list_thr[ index ].Abort();

            // With useEvent, the entry is kept so the timer reports the thread once it stops.
            // Otherwise it is cleared now and no event fires for it.
            if ( !useEvent )
                list_thr[ index ] = null;

            return true;
        }


        /// <summary> Ukonceni vsech aktualne bezicich threadu a pripadne manazere udalosti </summary>
        public int EndAllThreads( bool useEvent )
        {
            int cc = 0;
            for ( int i = 0; i < list_thr.Count; i++ )
            {
                if ( list_thr[ i ] != null )
                {
                    list_thr[ i ].Abort();

                    if ( !useEvent )
                        list_thr[ i ] = null;

                    cc++;
                }
            }
            return cc;
        }

        #endregion
    }
}
