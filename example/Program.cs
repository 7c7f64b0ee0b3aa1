/*
 * Prints the INtime version, then walks the locations from ntxGetFirstLocation through
 * ntxGetNextLocation and prints each node's name and status. On the first location it catalogs a
 * mailbox under the root process, passes a semaphore handle through that mailbox and sends a short
 * message to a new queue.
 */
using System;
using System.Text;

/* Example: the INtime wrapper's main calls on the nodes that the ntx library (here its stand-in) serves */

string product = null, update = null;
INtime.ntxGetINtimeVersion(ref product, ref update);
Console.WriteLine("INtime version {0:X}: {1}, {2}", INtime.ntxGetINtimeVersionNumber(), product, update);

for (int loc = INtime.ntxGetFirstLocation(); loc != INtime.NTX_NULL_NTXHANDLE; loc = INtime.ntxGetNextLocation(loc))
{
    string status = "running";
    try
    {
        // The return value is discarded, so a node counts as running unless this call throws
        // INtimeException.
        INtime.ntxGetRtStatus(loc);
    }
    catch (INtimeException e)
    {
        status = "not running: " + e;
    }
    Console.WriteLine("Node {0}: {1}", INtime.ntxGetNameOfLocation(loc), status);
}

int node = INtime.ntxGetFirstLocation();
int root = INtime.ntxGetRootRtProcess(node);
int mailbox = INtime.ntxCreateRtMailbox(node, INtime.NTX_OBJECT_MAILBOX);
INtime.ntxCatalogNtxHandle(root, mailbox, "ExampleMailbox");
// The lookup must use the same root process and name string as the catalog call above.
Console.WriteLine("Mailbox {0:X} cataloged, looked up as {1:X}", mailbox, INtime.ntxLookupNtxhandle(root, "ExampleMailbox", INtime.NTX_NO_WAIT));

int semaphore = INtime.ntxCreateRtSemaphore(node, 1, 1, 0);
INtime.ntxSendRtHandle(mailbox, semaphore, 0);
int received = INtime.ntxReceiveRtHandle(mailbox, INtime.NTX_NO_WAIT);
Console.WriteLine("Semaphore {0:X} received as {1:X}, waited on: {2} unit(s) left", semaphore, received,
    INtime.ntxWaitForRtSemaphore(received, 1, INtime.NTX_NO_WAIT));

int queue = INtime.ntxCreateRtQueue(node, 64, 16, 0);
byte[] message = Encoding.ASCII.GetBytes("hello");
// The length is the byte count, which is 5 for ASCII "hello".
Console.WriteLine("Short data message sent to queue {0:X}: {1}", queue, INtime.ntxSendRtShortDataMessage(queue, message, (uint)message.Length));
