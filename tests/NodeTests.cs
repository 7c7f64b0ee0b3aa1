/*
 * Exercises node-level calls on two nodes. It walks the location list, which must end after the
 * second node, and resolves names in both directions. It also stops and restarts NodeB, then
 * compares the version number with the version text.
 */
using Xunit;

public class NodeTests
{
    [Fact]
    public void WalkAndResolveTheNodes()
    {
        int first = INtime.ntxGetFirstLocation();
        int second = INtime.ntxGetNextLocation(first);
        Assert.Equal(INtime.NTX_NULL_NTXHANDLE, INtime.ntxGetNextLocation(second));
        Assert.Equal("NodeA", INtime.ntxGetNameOfLocation(first));
        Assert.Equal(second, INtime.ntxGetLocationByName(INtime.ntxGetNameOfLocation(second)));

        INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxGetLocationByName("NoSuchNode"));
        Assert.Equal(INtime.E_EXIST, e.status);
    }

    /* NodeB is stopped here only: the other tests use NodeA */
    [Fact]
    public void StopAndStartANode()
    {
        int node = INtime.ntxGetLocationByName("NodeB");
        INtime.ntxStopLocalRtNode(node);
        try
        {
            Assert.Equal(INtime.E_NTX_COMM_FAILURE, Assert.Throws<INtimeException>(() => INtime.ntxGetRtStatus(node)).status);
            INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxWaitForIoService(node, INtime.NTX_WAIT_FOR_IOSERVICE, 50));
            Assert.Equal(INtime.E_TIME, e.status);
        }
        finally
        {
            // Restarting in finally keeps NodeB running for later tests even if an assertion above
            // fails.
            INtime.ntxStartLocalRtNode(node);
        }
        // Once the node is back, the status query must not throw, and a zero wait for the I/O
        // service returns E_OK.
        INtime.ntxGetRtStatus(node);
        Assert.Equal(INtime.E_OK, INtime.ntxWaitForIoService(node, INtime.NTX_WAIT_FOR_IOSERVICE, 0));
    }

    [Fact]
    public void ReportTheVersion()
    {
        int number = INtime.ntxGetINtimeVersionNumber();
        string product = null, update = null;
        Assert.Equal(0, INtime.ntxGetINtimeVersion(ref product, ref update));
        // The high part and the low byte of the number are joined with a dot, so 0x0605 must
        // appear as "6.5" in the product text.
        Assert.Contains((number >> 8) + "." + (number & 0xFF), product);
        Assert.NotEmpty(update);
    }
}
