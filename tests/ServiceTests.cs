/*
 * Runs the sponsor and dependency calls and the data queue calls against NodeA. Each feature is
 * checked in normal use and on the status its failure carries.
 */
using Xunit;

public class ServiceTests
{
    static readonly int Node = INtime.ntxGetLocationByName("NodeA");

    [Fact]
    public void RegisterFindAndDependOnASponsor()
    {
        INtime.ntxRegisterSponsor("ServiceTests.Sponsor");
        int sponsor = INtime.ntxFindSponsor(Node, "ServiceTests.Sponsor", 0);
        // Finding the same sponsor a second time must return the same handle.
        Assert.Equal(sponsor, INtime.ntxFindSponsor(Node, "ServiceTests.Sponsor", 0));
        INtime.ntxRegisterDependency("ServiceTests.Sponsor", INtime.NTX_NO_WAIT);
        INtime.ntxUnregisterDependency("ServiceTests.Sponsor");
        INtime.ntxRegisterDependencyEx("ServiceTests.Sponsor", 0, Node);
        INtime.ntxUnregisterDependencyEx("ServiceTests.Sponsor", Node);
        INtime.ntxUnregisterSponsor("ServiceTests.Sponsor");

        // No sponsor by this name is registered, so the dependency waits 20 ms and then fails.
        INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxRegisterDependencyEx("ServiceTests.Missing", 20, Node));
        Assert.Equal(INtime.E_TIME, e.status);
    }

    [Fact]
    public void FillFlushAndNameADataQueue()
    {
        // With a queue size of 8, the two 4-byte messages below fill the queue, so even a 1-byte
        // short message is refused with E_LIMIT.
        int queue = INtime.ntxCreateRtQueue(Node, 8, 4, 0);
        byte[] message = { 1, 2, 3, 4 };
        INtime.ntxSendRtShortDataMessage(queue, message, 4);
        INtime.ntxSendRtLongDataMessage(queue, message, 4, INtime.NTX_NO_WAIT);
        INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxSendRtShortDataMessage(queue, message, 1));
        Assert.Equal(INtime.E_LIMIT, e.status);
        // Message holds the status name, while ntxLastErrorMessage carries text that names the
        // failed call.
        Assert.Equal("E_LIMIT", e.Message);
        Assert.Contains("ntxSendRtShortDataMessage", e.ntxLastErrorMessage);

        // Flushing empties the queue, so the next 4-byte send is accepted and returns true.
        INtime.ntxFlushRtQueue(queue);
        Assert.True(INtime.ntxSendRtShortDataMessage(queue, message, 4));

        // The queue is named, found under that name on NodeA, and unnamed again before it is
        // deleted.
        INtime.ntxCatalogRtQueueHandle(queue, "ServiceTests.Queue");
        Assert.Equal(queue, INtime.ntxLookupRtQueueHandle(Node, "ServiceTests.Queue", INtime.NTX_NO_WAIT));
        INtime.ntxUncatalogRtQueueHandle(queue, "ServiceTests.Queue");
        INtime.ntxDeleteRtQueue(queue);
    }
}
