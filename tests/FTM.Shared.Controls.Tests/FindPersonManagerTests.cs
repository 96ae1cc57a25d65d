/*
 * Tests FindPersonManager's asynchronous person search. SearchAsync on a sorted list reports to an
 * ISearchUIInterface as begin, result and end, and returns the found index. It returns -1 when a
 * newer search or Cancel supersedes it, or when the list is missing or disposed. SearchUi logs the
 * UI calls in order. People answers prefix lookups over three fixed names and blocks on Gate, so a
 * test can hold a lookup in progress. Every scenario runs inside RunInWindow, so the manager is
 * called, and its awaits resume, on a window's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data.Sort;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class FindPersonManagerTests
    {
        private sealed class SearchUi : ISearchUIInterface
        {
            public readonly List<string> Calls = new List<string>();

            public void BeginSearch() { lock (Calls) Calls.Add("begin"); }

            public void EndSearch() { lock (Calls) Calls.Add("end"); }

            public void SearchResult(int index) { lock (Calls) Calls.Add("result " + index); }
        }

        private sealed class People : IFtmPersonSortedList
        {
            private readonly string[] _names = { "Adams, Ann", "Baker, Bob", "Smith, John" };

            /// <summary>
            /// Starts set, so lookups pass straight through unless a test resets it.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);

            public bool IsDisposed { get; set; }

            public int FindFirstIndexAmongName(string name, bool isUseReversedName)
            {
                Gate.Wait();
                // Gives the index of the first name that starts with the text, or -1 if none does.
                // isUseReversedName is not used.
                return _names.ToList().FindIndex(n => n.StartsWith(name));
            }
        }

        /// <summary>
        /// Runs the scenario on a window's UI thread, where the host calls the manager.
        /// </summary>
        private static void RunInWindow(Func<Task> scenario)
        {
            Exception error = null;
            using (var window = new Form())
            {
                // Load runs once ShowDialog has started the dialog's message loop, so awaits in
                // the scenario resume on the UI thread through its synchronization context.
                window.Load += async (s, e) =>
                {
                    try
                    {
                        await scenario();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    // Closing ends ShowDialog whether the scenario passed or failed. Any captured
                    // error is then rethrown on the test thread.
                    window.Close();
                };
                window.ShowDialog();
            }
            if (error != null)
            {
                throw new AggregateException(error);
            }
        }

        [Fact]
        public void SearchAsync_WaitsThenReportsTheFoundIndex() => RunInWindow(async () =>
        {
            var ui = new SearchUi();
            var manager = new FindPersonManager(ui);

            var search = manager.SearchAsync(new People(), "Smith");
            // After 300 ms the search has begun but has neither reported nor ended, so the manager
            // waits before reporting.
            await Task.Delay(300);
            Assert.Equal(new[] { "begin" }, ui.Calls);

            Assert.Equal(2, await search);
            Assert.Equal(new[] { "begin", "result 2", "end" }, ui.Calls);
        });

        [Fact]
        public void NewerSearchOrCancel_CancelsTheWaitingOne() => RunInWindow(async () =>
        {
            var ui = new SearchUi();
            var manager = new FindPersonManager(ui);
            var people = new People();

            var older = manager.SearchAsync(people, "Adams");
            await Task.Delay(100);
            var newer = manager.SearchAsync(people, "Baker");

            // The replaced search completes with -1 and reports nothing. Only the newer one's
            // index 1 reaches the UI.
            Assert.Equal(-1, await older);
            Assert.Equal(1, await newer);
            Assert.Equal(new[] { "result 1" }, ui.Calls.Where(c => c.StartsWith("result")));
            Assert.Equal("end", ui.Calls.Last());

            var cancelled = manager.SearchAsync(people, "Smith");
            // Cancel, called straight after SearchAsync, stops this search before its index 2 is
            // reported.
            manager.Cancel();
            Assert.Equal(-1, await cancelled);
            Assert.DoesNotContain("result 2", ui.Calls);
        });

        [Fact]
        public void SupersededSearch_ReportsNoStaleResult_AndBeginsOnce() => RunInWindow(async () =>
        {
            var ui = new SearchUi();
            var manager = new FindPersonManager(ui);
            var people = new People();
            // With the gate closed, every lookup blocks, so the older search cannot finish before
            // the newer one starts. Setting the gate afterwards lets both run on.
            people.Gate.Reset();

            var older = manager.SearchAsync(people, "Adams");
            await Task.Delay(700);
            var newer = manager.SearchAsync(people, "Baker");
            people.Gate.Set();

            Assert.Equal(-1, await older);
            Assert.Equal(1, await newer);
            Assert.Equal(new[] { "result 1" }, ui.Calls.Where(c => c.StartsWith("result")));
            Assert.Equal(1, ui.Calls.Count(c => c == "begin"));
            Assert.Equal("end", ui.Calls.Last());

            // The older wait ends while the UI thread is busy; the newer call comes before the
            // older one goes on.
            ui.Calls.Clear();
            older = manager.SearchAsync(people, "Adams");
            // Thread.Sleep blocks the UI thread, so nothing posted to it can run until the newer
            // call has been made.
            Thread.Sleep(700);
            newer = manager.SearchAsync(people, "Smith");
            Assert.Equal(-1, await older);
            Assert.Equal(2, await newer);
            Assert.Equal(new[] { "begin", "result 2", "end" }, ui.Calls);
        });

        [Fact]
        public void DisposedOrMissingList_GivesMinusOne() => RunInWindow(async () =>
        {
            var manager = new FindPersonManager(new SearchUi());

            Assert.Equal(-1, await manager.SearchAsync(new People { IsDisposed = true }, "Smith"));
            Assert.Equal(-1, await manager.SearchAsync(null, "Smith"));
        });
    }
}
