/*
 * Exercises small library helpers and checks what each one produces: timing watches, text and
 * argument builders, square-ring walkers, exception texts, remote file items and users, a thread
 * manager, thread helpers and the library's last-error slot. Each test builds its objects, drives
 * them, and compares the results with Assert. The static square-mover events are subscribed inside
 * try and removed in finally, so other tests never see the counting handler. The second class goes
 * into its own collection with parallelization off, so its tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalviTo;
using ZalviTo.Debugging;
using ZalviTo.RemoteObjects;

namespace ZalviTo.Tests
{
    // Threads; small builders and helpers.
    public class HelpersTests
    {
        [Fact]
        public void TimerWatchFlagsOnlySlowRuns()
        {
            NLTimerWatch fast = null;
            // CreateMe takes the variable by ref and fills it, so it can start out null.
            NLTimerWatch.CreateMe(ref fast, "fast");
            fast.Timing("step {0}", 1);
            fast.Finish("end");
            Assert.False(fast.IsLongTimeDetected);

            NLTimerWatch slow = null;
            // The third argument sets the limit. Sleeping 30 ms before Finish goes past a limit of
            // 10, so the watch marks the run as long.
            NLTimerWatch.CreateMe(ref slow, "slow", 10);
            Thread.Sleep(30);
            slow.Finish("end");
            Assert.True(slow.IsLongTimeDetected);
            // ToString shows each step's elapsed milliseconds ahead of its label, so the finish
            // step reads "ms    end".
            Assert.Contains("ms    end", slow.ToString());
            // CreateMe on a watch that already exists resets it, and the long-run flag goes back
            // to false.
            NLTimerWatch.CreateMe(ref slow);
            Assert.False(slow.IsLongTimeDetected);
        }

        [Fact]
        public void BuildersComposeText()
        {
            // The constructor formats "{0}:" with "list", so the text starts as "list:".
            var html = new StringHtmlBuilder("{0}:", "list");
            html.Append("a");
            html.AppendFormat("{0}", 2);
            // Empty text is refused: Append returns false and adds nothing. Only one "<br />"
            // separator therefore lies between "a" and "2" in the final text.
            Assert.False(html.Append(""));
            html.Replace("a", "b");
            // The text ends with "2", not with the separator, so nothing is removed here.
            html.RemoveIfEnd("<br />");
            Assert.Equal("list:b<br />2", html.ToString());
            // Remove(4) leaves only the first four characters, which is "list".
            html.Remove(4);
            Assert.Equal("list", html.ToString());

            var args = new NLFileArgumentBuilder();
            args.Add("appname", " my app ");
            args.Add("/debug");
            // An empty value is refused: AddWithValue returns false and adds nothing.
            Assert.False(args.AddWithValue("lang", ""));
            // A second Add under the same name replaces the first entry in its place, so
            // "/appnameother" still comes before "/debug".
            args.Add("appname", "other");
            Assert.Equal("/appnameother /debug", args.ToString());   // name and value run together
            // The name is given without its slash and still matches "/debug".
            Assert.True(args.Remove("debug"));
            Assert.Equal("/appnameother", args.ToString());

            var sections = new NLSectionText();
            sections.SetSection("a", "1");
            sections.SetSection("b", "<x>");
            sections.SetSection("a", "2");
            Assert.Equal("2", sections.GetSection("a"));
            Assert.Equal("<x>", sections.GetSection("b"));
            // After removal, asking for the section gives an empty string, not null.
            Assert.True(sections.RemoveSekce("a"));
            Assert.Equal("", sections.GetSection("a"));
            // Text from ToString, parsed by the string constructor, restores the sections,
            // including a value that holds angle brackets.
            Assert.Equal("<x>", new NLSectionText(sections.ToString()).GetSection("b"));
        }

        [Fact]
        public void SquareMoversWalkEveryRingCellOnce()
        {
            var outward = new List<Point>();
            var mover = new NLSquareMover(10, 10, 2, false);
            do { outward.Add(mover.GetNowPoint); } while (mover.MoveNext());
            var ring = new List<Point>();
            // Expected cells: the 5×5 square from 8 to 12 around (10,10) minus its centre, which
            // makes 24 points.
            for (int x = 8; x <= 12; x++)
                for (int y = 8; y <= 12; y++)
                    if (x != 10 || y != 10) ring.Add(new Point(x, y));
            // Both lists are sorted by X*100+Y, so the walk order doesn't matter. A missed or
            // repeated cell still fails the check.
            Assert.Equal(ring.OrderBy(p => p.X * 100 + p.Y), outward.OrderBy(p => p.X * 100 + p.Y));

            var inward = new List<Point>();
            // The inverted walker starts on the outer ring and closes at the centre, giving 25
            // points in all. Take(24) drops that final centre.
            var inv = new NLSquareInvertMover(new Point(10, 10), 2);
            do { inward.Add(inv.GetNowPoint); } while (inv.MoveNext());
            Assert.Equal(new Point(10, 10), inward.Last());   // the walk ends at the start point
            Assert.Equal(ring.OrderBy(p => p.X * 100 + p.Y), inward.Take(24).OrderBy(p => p.X * 100 + p.Y));
            Assert.Equal(new Point(8, 8), inward[0]);           // outermost ring first

            int walked = 0, overflows = 0;
            EventHandler overflow = (s, e) => overflows++;
            NLSquareMover.OnSquareMoverOverflow += overflow;
            // The overflow events are static and shared by all instances. The handler is attached
            // only for this block and removed in finally.
            NLSquareInvertMover.OnSquareMoverOverflow += overflow;
            try
            {
                // With size 0 treated as size 1, the outward walk covers the 3×3 ring without its
                // centre, which is 8 cells. The inward walk adds the centre, making 9. Together
                // they give 17.
                mover.Clear(10, 10, 0, false);   // size 0 walks as size 1
                do walked++; while (mover.MoveNext());
                inv.Clear(10, 10, 0);
                do walked++; while (inv.MoveNext());
                Assert.Equal(8 + 9, walked);
                Assert.Equal(0, overflows);
            }
            finally
            {
                NLSquareMover.OnSquareMoverOverflow -= overflow;
                NLSquareInvertMover.OnSquareMoverOverflow -= overflow;
            }
            // A mover made without arguments has nothing to walk, and MoveNext throws a plain
            // Exception.
            Assert.Throws<Exception>(() => new NLSquareMover().MoveNext());
        }

        [Fact]
        public void ExceptionTextsCarryTheInnerError()
        {
            // The message is formatted from the text and its arguments, and the first argument is
            // kept as the inner exception.
            var ex = NLExcepts.CreateNewException(new InvalidOperationException("inner"), "outer {0}", 1);
            Assert.Equal("outer 1", ex.Message);
            Assert.Contains("Internal exception: inner", ex.GetExceptionString());
            // With no inner exception, the text says "No details" instead.
            Assert.Contains("Internal exception: No details", new Exception("x").GetExceptionString());
            // A format index that has no argument does not throw a FormatException. The message
            // comes back prefixed with the library's bad-format marker.
            Assert.StartsWith("!ZALVITO: Bad [text] format", NLExcepts.CreateNewException(null, "{5}", 1).Message);
            // CreateAndThrow throws a new Exception and wraps the given one as its inner
            // exception.
            var thrown = Assert.Throws<Exception>(() => NLExcepts.CreateAndThrow(ex, "again"));
            Assert.Same(ex, thrown.InnerException);
        }

        [Fact]
        public void RemoteItemsDescribeFilesAndFolders()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zalvito_rmto_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "a.txt");
                File.WriteAllText(file, "abc");
                // The item is made from the path and a FileInfo for that path. Name is the bare
                // file name, and the length is the 3 bytes written.
                var fileItem = new NLRemoteObjectItem(file, true, new FileInfo(file));
                Assert.True(fileItem.IsFile);
                Assert.Equal("a.txt", fileItem.Name);
                Assert.Equal(3, fileItem.FileLength);

                // A FileInfo built over a folder path still gives an item, and that item reports
                // itself as a folder with length 0.
                var folderItem = new NLRemoteObjectItem(dir, true, new FileInfo(dir));
                Assert.True(folderItem.IsFolder);
                Assert.Equal(0, folderItem.FileLength);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RemoteUserIsSentWithoutItsPlainPassword()
        {
            var des = System.Security.Cryptography.TripleDES.Create();
            // The key and IV are fresh TripleDES values passed as Base64.
            var user = new NLRemoteUser("jana", "Heslo-123", 2, Convert.ToBase64String(des.Key), Convert.ToBase64String(des.IV));
            var stream = new MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, user);
            // Code page 28591 (Latin-1) maps each byte to one character. This exposes a
            // single-byte copy of the password in the serialized bytes, and the next check covers
            // the UTF-16 form, with NUL between characters.
            string raw = System.Text.Encoding.GetEncoding(28591).GetString(stream.ToArray());
            Assert.DoesNotContain("Heslo-123", raw);
            Assert.DoesNotContain(string.Join("\0", "Heslo-123".ToCharArray()), raw);
            var twin = new NLRemoteUser("petr", "jine", 1, null, null);
            // DEBUG_Login gives the second user the first user's credentials, so both report the
            // same GetPass.
            twin.DEBUG_Login(user);
            Assert.Equal(user.GetPass, twin.GetPass);
        }
    }

    // Run alone: ZalvitoExceptions keeps one static slot that every library call clears or sets, and Mono's
    // Windows Forms timers tick only while no other thread drives Windows Forms.
    [CollectionDefinition("HelpersRunAlone", DisableParallelization = true)]
    public class HelpersRunAloneCollection { }

    /// <summary>
    /// Grouped into the collection defined above, so these tests never run alongside other tests.
    /// </summary>
    [Collection("HelpersRunAlone")]
    public class HelpersRunAloneTests
    {
        [Fact]
        public void ThreadManagerReportsTheEndAndStartsAgain()
        {
            // The manager's timer ticks in the message loop of the thread that starts it: a thread of its own,
            // with its message queue made (Mono starts no timer on a thread without one).
            NLThreadManager mgr = null;
            var ended = new List<object>();
            int index = -1, aborted = -1;
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var running = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                System.Windows.Forms.Application.DoEvents();
                mgr = new NLThreadManager(10);
                mgr.OnThreadEnded += (s, e) => ended.Add(s);
                // The first started thread gets index 0. It signals running, then blocks on
                // release, so it stays alive until the test lets it go.
                index = mgr.StartThread(() => { running.Set(); release.Wait(); });
                aborted = mgr.StartThread(() => Thread.Sleep(Timeout.Infinite));
                started.Set();
                var sw = Stopwatch.StartNew();
                // Keeps pumping messages so the manager's timer can fire OnThreadEnded for both
                // threads, with a 5 s limit.
                while (ended.Count < 2 && sw.ElapsedMilliseconds < 5000)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(5);
                }
            });
            ui.Start();
            Assert.True(started.Wait(5000));
            Assert.Equal(0, index);
            Assert.True(running.Wait(5000));
            Assert.True(mgr.IsRunningThread(index));
            // StartThread refuses an index whose thread is still running.
            Assert.False(mgr.StartThread(index));   // still running
            // The second thread would sleep forever. EndThread with true ends it and reports
            // success.
            Assert.True(mgr.EndThread(aborted, true));
            // Once released, the first thread returns, and both ends are reported while the loop
            // is still pumping.
            release.Set();
            ui.Join();
            Assert.Equal(2, ended.Count);
            Assert.False(mgr.IsRunningThread(index));
            // A thread that has ended can be started again at the same index. Release is already
            // set, so it returns at once.
            Assert.True(mgr.StartThread(index));
            Assert.True(mgr.EndThread(index, false));
            Assert.False(mgr.IsRunningThread(index));
            Assert.Equal(0, mgr.EndAllThreads(false));
        }

        [Fact]
        public void RunThreadingRunsAThreadToItsEnd()
        {
            int done = 0;
            var thread = new Thread(() => done = 1) { IsBackground = true };
            // A thread that was never started counts as dead.
            Assert.True(NLThreads.ThreadIsDead(thread));
            NLThreads.RunThreading(thread, false);
            thread.Join();
            Assert.Equal(1, done);
            Assert.True(NLThreads.ThreadIsDead(thread));
            // Calling RunThreading with true on a thread that has already finished records no
            // error, so the last-error slot stays null.
            NLThreads.RunThreading(thread, true);   // a finished long-life thread
            Assert.Null(ZalvitoExceptions.LastException);

            var sleeper = new Thread(() => Thread.Sleep(Timeout.Infinite));
            NLThreads.RunThreading(sleeper, false);
            Assert.False(NLThreads.ThreadIsDead(sleeper));
            // CloseThreading ends the endless sleeper, so the Join below returns.
            NLThreads.CloseThreading(sleeper);
            sleeper.Join();
            Assert.True(NLThreads.ThreadIsDead(sleeper));
        }

        [Fact]
        public void LastErrorIsKeptThrownAndCleared()
        {
            // The parent folder does not exist either, so the file is surely absent.
            string missing = Path.Combine(Path.GetTempPath(), "zalvito_missing_" + Guid.NewGuid().ToString("N"), "x.txt");
            // A failed load returns an empty string and stores the IOException in the static slot.
            Assert.Equal("", NLFiles.LoadTextFile(missing));
            Exception last = ZalvitoExceptions.LastException;
            Assert.IsAssignableFrom<IOException>(last);
            Assert.StartsWith("Exception: " + last.Message, ZalvitoExceptions.LastExceptionMessage);
            Assert.Contains(NLExcepts.GetInternalExceptions(), e => e.InnerException == last);
            // Without text, the stored exception itself is rethrown. With text, a new Exception
            // wraps it as the inner exception.
            Assert.Same(last, Assert.Throws(last.GetType(), () => ZalvitoExceptions.AutoThrowLastException()));
            Assert.Same(last, Assert.Throws<Exception>(() => ZalvitoExceptions.AutoThrowLastException("reading")).InnerException);

            Assert.Null(NLFiles.LoadBytesFile(missing));
            Assert.False(NLFiles.SaveBytesFile(missing, new byte[1]));
            // A successful call clears the slot.
            NLFiles.LoadTextFile(typeof(HelpersRunAloneTests).Assembly.Location);   // a file that is there
            Assert.Null(ZalvitoExceptions.LastException);
            // With nothing stored, AutoThrowLastException returns without throwing.
            ZalvitoExceptions.AutoThrowLastException("nothing to throw");
            Assert.Equal("", ZalvitoExceptions.LastExceptionMessage);
        }
    }
}
