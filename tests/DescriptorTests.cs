/*
 * Checks INtime.ntxGetMessageDescriptor against one fixed 32-byte buffer. With the full length,
 * every field must come out in declared order. With the length cut to 14 bytes, the fields that
 * end past the cut must stay zero.
 */
using Xunit;

public class DescriptorTests
{
    /// <summary>
    /// Each four-byte group holds a small value in its first byte and that value times 0x10 in its
    /// last byte, so 01 00 00 10 reads as 0x10000001. Bytes 8 to 11 hold the two ushorts, 0x3003
    /// and 0x4004.
    /// </summary>
    static readonly byte[] Buffer =
    {
        0x01, 0x00, 0x00, 0x10, 0x02, 0x00, 0x00, 0x20, 0x03, 0x30, 0x04, 0x40, 0x05, 0x00, 0x00, 0x50,
        0x06, 0x00, 0x00, 0x60, 0x07, 0x00, 0x00, 0x70, 0x08, 0x00, 0x00, 0x80, 0x09, 0x00, 0x00, 0x90,
    };

    [Fact]
    public void EveryFieldIsReadInOrder()
    {
        INtime.MSG_DESCRIPTOR d = new INtime.MSG_DESCRIPTOR();
        Assert.True(INtime.ntxGetMessageDescriptor(ref d, Buffer, (uint)Buffer.Length));
        Assert.Equal(new uint[] { 0x10000001, 0x20000002, 0x50000005, 0x60000006, 0x70000007, 0x80000008, 0x90000009 },
            new[] { d.location, d.msgid, d.dwUserParam, d.length, d.data, d.reserved, d.reserved2 });
        Assert.Equal(0x3003, d.request);
        Assert.Equal(0x4004, d.request_reply);
    }

    [Fact]
    public void FieldsPastAShortBufferStayZero()
    {
        INtime.MSG_DESCRIPTOR d = new INtime.MSG_DESCRIPTOR();
        INtime.ntxGetMessageDescriptor(ref d, Buffer, 14);
        Assert.Equal((uint)0x20000002, d.msgid);
        Assert.Equal(0x4004, d.request_reply);
        Assert.Equal(0u, d.dwUserParam);
        Assert.Equal(0u, d.reserved2);
    }
}
