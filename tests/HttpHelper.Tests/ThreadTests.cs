/*
 * Checks HttpPosts, which takes a list of threads by reference. When both threads are unstarted,
 * each runs as a background thread, both requests reach the Peer and the list comes back empty.
 * When the list holds a thread that has already run, the call throws ThreadStateException and the
 * list keeps its entry.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

/// <summary>Start a batch of request threads (HttpPosts).</summary>
public class ThreadTests : FreshSession
{
    [Fact]
    public void HttpPosts_starts_each_thread_in_the_background_and_empties_the_list()
    {
        using (Peer peer = new Peer())
        {
            // Under Mono, IsBackground throws once a thread has ended, so each thread reads it itself.
            bool getInBackground = false, postInBackground = false;
            Thread get = new Thread(() => { getInBackground = Thread.CurrentThread.IsBackground; HttpHelper.HttpGet(peer.Url); });
            Thread post = new Thread(() => { postInBackground = Thread.CurrentThread.IsBackground; HttpHelper.HttpPost(peer.Url, "x=1"); });
            List<Thread> threads = new List<Thread> { get, post };
            HttpHelper.HttpPosts(ref threads);
            Assert.Empty(threads);
            // The ten-second Join limit keeps the test from hanging, and the flags are read only
            // after both threads have ended.
            Assert.True(get.Join(10000) && post.Join(10000));
            Assert.True(getInBackground && postInBackground);
            // Two requests show that the GET and POST thread bodies each ran once.
            Assert.Equal(2, peer.Requests);
        }
    }

    [Fact]
    public void A_thread_already_started_stops_the_batch_before_the_list_is_cleared()
    {
        Thread done = new Thread(() => { });
        done.Start();
        done.Join();
        List<Thread> threads = new List<Thread> { done };
        // Starting a thread that has finished throws, and the list still holding it afterwards
        // shows the list is cleared only after every thread has started.
        Assert.Throws<ThreadStateException>(() => HttpHelper.HttpPosts(ref threads));
        Assert.Single(threads);
    }
}
