/*
 * Checks EventBase's subscription rules. A handler can be subscribed only once and unsubscribed
 * only while it is subscribed; breaking either rule throws ArgumentException. Publish calls each
 * subscribed handler once, even when a handler removes itself during the call.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class EventBaseTests
{
    [Fact]
    public void SubscribingTwiceThrowsAndPublishReachesEachHandlerOnce()
    {
        var channel = new EventBase<int>();
        var received = 0;
        Action<int> handler = value => received += value;
        channel.Subscribe(handler);
        Assert.Throws<ArgumentException>(() => channel.Subscribe(handler));
        channel.Publish(5);
        Assert.Equal(5, received);
        channel.Unsubscribe(handler);
        Assert.Throws<ArgumentException>(() => channel.Unsubscribe(handler));
    }

    [Fact]
    public void HandlerThatUnsubscribesItselfDuringPublishLeavesTheNextOneReached()
    {
        var channel = new EventBase<int>();
        var received = new List<string>();
        Action<int> once = null;
        once = value => { received.Add("once"); channel.Unsubscribe(once); };
        channel.Subscribe(once);
        channel.Subscribe(value => received.Add("next"));
        // The first publish reaches both handlers; the second reaches only next.
        channel.Publish(1);
        channel.Publish(2);
        Assert.Equal(new[] { "once", "next", "next" }, received);
    }
}
