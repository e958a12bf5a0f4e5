using Xunit;

public class RuleTests {
    [Fact]
    public void FixedSizeQueueDropsTheOldestPastItsLimitAndHandsItOut() {
        FixedSizeQueue<string> queue = new FixedSizeQueue<string> { Limit = 2 };
        object dropped;
        queue.Enqueue("first", out dropped);
        queue.Enqueue("second", out dropped);
        // Two items fit within the limit of 2, so nothing has been dropped yet.
        Assert.Null(dropped);
        queue.Enqueue("third", out dropped);
        // The third item exceeds the limit, so the oldest, "first", is dropped and returned.
        Assert.Equal("first", dropped);
    }

    [Fact]
    public void DecimalChopKeepsTheGivenPlaces() {
        // The one-argument call keeps two places here.
        Assert.Equal("3.14", Utils.DecimalChop("3.14159"));
        Assert.Equal("3", Utils.DecimalChop("3.14159", 0));
        // Input without a decimal point stays unchanged.
        Assert.Equal("42", Utils.DecimalChop("42"));
    }
}
