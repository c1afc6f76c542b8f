using System;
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
}
