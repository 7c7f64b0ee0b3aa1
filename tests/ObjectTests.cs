/*
 * Creates and uses RT objects on NodeA through INtime. It passes handles through a mailbox, counts
 * units on a semaphore, loads an RT process from a temporary file, and reads and writes a 16-byte
 * memory segment made by stubCreateRtSegment. Every expected failure is checked through the status
 * on the thrown INtimeException.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public class ObjectTests
{
    /* The stand-in's own call: plays the RT application that makes a memory segment */
    [DllImport("ntx")]
    static extern int stubCreateRtSegment(int hLoc, uint size);

    /// <summary>
    /// Resolved once, when the class is first used. If the lookup throws, the type initializer
    /// fails and so does every test here.
    /// </summary>
    static readonly int Node = INtime.ntxGetLocationByName("NodeA");

    [Fact]
    public void PassHandlesThroughAMailbox()
    {
        int mailbox = INtime.ntxCreateRtMailbox(Node, INtime.NTX_OBJECT_MAILBOX);
        int root = INtime.ntxGetRootRtProcess(Node);
        INtime.ntxSendRtHandle(mailbox, root, 0);
        INtime.ntxSendRtHandle(mailbox, mailbox, 0);
        // Handles come back in the order they were sent, root before the mailbox itself, and a
        // third receive finds the mailbox empty.
        Assert.Equal(root, INtime.ntxReceiveRtHandle(mailbox, INtime.NTX_NO_WAIT));
        Assert.Equal(mailbox, INtime.ntxReceiveRtHandle(mailbox, INtime.NTX_NO_WAIT));
        Assert.Equal(INtime.E_TIME, Assert.Throws<INtimeException>(() => INtime.ntxReceiveRtHandle(mailbox, 20)).status);
        INtime.ntxDeleteRtMailbox(mailbox);
    }

    [Fact]
    public void WaitOnAndReleaseASemaphore()
    {
        int semaphore = INtime.ntxCreateRtSemaphore(Node, 3, 4, 0);
        // Three initial units minus the two taken leave 1, which the wait returns. Releasing 4
        // would raise the count to 5, past the maximum of 4.
        Assert.Equal(1, INtime.ntxWaitForRtSemaphore(semaphore, 2, INtime.NTX_NO_WAIT));
        Assert.Equal(INtime.E_LIMIT, Assert.Throws<INtimeException>(() => INtime.ntxReleaseRtSemaphore(semaphore, 4)).status);
        INtime.ntxDeleteRtSemaphore(semaphore);
    }

    [Fact]
    public void LoadAndEndAnRtProcess()
    {
        // Path.GetTempFileName creates an empty file, and that is enough for the load below to
        // succeed.
        string file = Path.GetTempFileName();
        int process = INtime.ntxCreateRtProcess(Node, file, "", 0);
        INtime.ntxTerminateRtProcess(process);
        INtime.ntxDeleteRtProcess(process);
        File.Delete(file);
        Assert.Equal(INtime.E_EXIST, Assert.Throws<INtimeException>(() => INtime.ntxCreateRtProcess(Node, file, "", 0)).status);
    }

    [Fact]
    public void WriteAndReadRtMemory()
    {
        int segment = stubCreateRtSegment(Node, 16);
        INtime.ntxWriteRtBytes(new byte[] { 1, 2, 3, 4 }, segment, 8, 4);
        byte[] read = new byte[6];
        // Reading 6 bytes from offset 7 covers bytes 7 to 12, so the four bytes written at 8 sit
        // between two zeros.
        INtime.ntxReadRtBytes(segment, 7, read, 6);
        Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 0 }, read);
        Assert.Equal(16, INtime.ntxGetRtSize(segment));
        // From offset 12, a 6-byte read would end at 18, past the 16-byte segment.
        Assert.Equal(INtime.E_BAD_ADDR, Assert.Throws<INtimeException>(() => INtime.ntxReadRtBytes(segment, 12, read, 6)).status);
    }
}
