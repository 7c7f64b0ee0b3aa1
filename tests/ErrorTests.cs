/*
 * Checks that known status codes resolve to their names. An unknown code, 1234, must throw
 * INtimeException carrying E_PARAM, whose ToString has a fixed prefix followed by its Message.
 */
using Xunit;

public class ErrorTests
{
    [Fact]
    public void ErrorNamesAndTheExceptionForAnUnknownCode()
    {
        Assert.Equal("E_TIME", INtime.ntxGetRtErrorName(INtime.E_TIME));
        Assert.Equal("E_NTX_COMM_FAILURE", INtime.ntxGetRtErrorName(INtime.E_NTX_COMM_FAILURE));

        INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxGetRtErrorName(1234));
        Assert.Equal(INtime.E_PARAM, e.status);
        Assert.Equal("Exception 8004 - Message : " + e.Message, e.ToString());
    }
}
