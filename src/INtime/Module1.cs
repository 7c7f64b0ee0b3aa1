/*
 * Declares the native side of the INtime wrapper: a sequential MSG_DESCRIPTOR laid out in the same
 * field order that INtime reads from a received buffer, and Module1, a static class of DllImport
 * entry points into the ntx library. Text goes across as sbyte* pointers to null-terminated bytes
 * in both directions, and RT objects and locations travel as int handles. Most calls report
 * through a short status, a returned handle or a count, and the data queue calls through a
 * one-byte bool. The class is unsafe because its signatures carry raw pointers.
 */
using System;
using System.Runtime.InteropServices;

/* P/Invoke binding to INtime's NTX library (ntx), one declaration per NTX call used by INtime */

/* The native message descriptor, field for field as INtime.MSG_DESCRIPTOR */
[StructLayout(LayoutKind.Sequential)]
public struct MSG_DESCRIPTOR
{
    /// <summary>
    /// With uint and ushort members, sequential layout puts the fields at offsets 0, 4, 8, 10, 12,
    /// 16, 20, 24 and 28 with no padding, giving a 32-byte struct. These are the same positions
    /// GetMessageDescriptorFromBytes reads.
    /// </summary>
    public uint location;		/* sender location id     */
    public uint msgid;		/* Message Id             */
    public ushort request;		/* Private com info       */
    public ushort request_reply;	/* Private com info       */
    public uint dwUserParam;	/* Parameter given with the send */
    public uint length;            /* length of the message  */
    /// <summary>
    /// A 32-bit address, the same uint width that ntxCopyRtData takes for its RT-side address.
    /// </summary>
    public uint data;              /* Address of the data in the given memory space     */
    public uint reserved;          /* unused                 */
    public uint reserved2;         /* unused                 */
}

internal static unsafe class Module1
{
    /// <summary>
    /// Bare library name: the runtime adds the platform's file suffix when it probes, so this one
    /// constant serves every declaration.
    /// </summary>
    const string NTX = "ntx";

    // Errors
    [DllImport(NTX)] public static extern short ntxGetLastRtError();
    /// <summary>
    /// An sbyte* return is a raw native char pointer that gets no string marshalling, so the caller
    /// must read the null-terminated bytes itself.
    /// </summary>
    [DllImport(NTX)] public static extern sbyte* ntxGetRtErrorName(short status);
    [DllImport(NTX)] public static extern sbyte* ntxGetLastRtErrorDescription();

    // Locations and nodes
    [DllImport(NTX)] public static extern int ntxGetFirstLocation();
    [DllImport(NTX)] public static extern int ntxGetNextLocation(int hLoc);
    /// <summary>
    /// The name goes in as a pointer, so the caller passes null-terminated bytes that stay fixed in
    /// memory for the whole call.
    /// </summary>
    [DllImport(NTX)] public static extern int ntxGetLocationByName(sbyte* name);
    [DllImport(NTX)] public static extern sbyte* ntxGetNameOfLocation(int hLoc);
    [DllImport(NTX)] public static extern short ntxStartLocalRtNode(int hLoc);
    [DllImport(NTX)] public static extern short ntxStopLocalRtNode(int hLoc);
    [DllImport(NTX)] public static extern short ntxGetRtStatus(int hLoc);
    [DllImport(NTX)] public static extern short ntxWaitForIoService(int hLoc, uint dwFlags, uint dwMilliseconds);
    [DllImport(NTX)] public static extern int ntxGetINtimeVersionNumber();
    /// <summary>
    /// Each sbyte* buffer is paired with a uint size, so the caller allocates both buffers and
    /// passes their byte lengths.
    /// </summary>
    [DllImport(NTX)] public static extern int ntxGetINtimeVersion(sbyte* productVersion, uint productSize, sbyte* updateVersion, uint updateSize);

    // Objects and directories
    [DllImport(NTX)] public static extern int ntxGetRootRtProcess(int hLoc);
    [DllImport(NTX)] public static extern short ntxCatalogNtxHandle(int hProcess, int hObject, sbyte* name);
    [DllImport(NTX)] public static extern int ntxLookupNtxhandle(int hProcess, sbyte* name, uint dwMilliseconds);
    [DllImport(NTX)] public static extern short ntxUncatalogNtxHandle(int hProcess, int hObject, sbyte* name);
    [DllImport(NTX)] public static extern ushort ntxGetType(int hObject);
    [DllImport(NTX)] public static extern int ntxGetLocationOfRtObject(int hObject);
    /// <summary>
    /// The RT handle is a 16-bit short here, while NTX handles are int.
    /// </summary>
    [DllImport(NTX)] public static extern int ntxImportRthandle(short rtHandle, int hObjectSource);

    // Mailboxes
    [DllImport(NTX)] public static extern int ntxCreateRtMailbox(int hLoc, uint flags);
    [DllImport(NTX)] public static extern short ntxSendRtHandle(int hMailbox, int hObject, int hResponse);
    [DllImport(NTX)] public static extern int ntxReceiveRtHandle(int hMailbox, uint dwMilliseconds, IntPtr reserved);
    [DllImport(NTX)] public static extern short ntxDeleteRtMailbox(int hMailbox);

    // Semaphores
    [DllImport(NTX)] public static extern int ntxCreateRtSemaphore(int hLoc, uint initCount, uint maxCount, uint flags);
    [DllImport(NTX)] public static extern ushort ntxWaitForRtSemaphore(int hSemaphore, ushort wUnits, uint dwMilliseconds);
    [DllImport(NTX)] public static extern short ntxReleaseRtSemaphore(int hSemaphore, ushort wUnits);
    [DllImport(NTX)] public static extern short ntxDeleteRtSemaphore(int hSemaphore);

    // RT processes
    [DllImport(NTX)] public static extern int ntxCreateRtProcess(int hLoc, sbyte* fileName, sbyte* args, IntPtr attributes, uint flags);
    [DllImport(NTX)] public static extern short ntxTerminateRtProcess(int hProcess);
    [DllImport(NTX)] public static extern short ntxDeleteRtProcess(int hProcess);

    // RT memory: from RT memory into a local buffer, and from a local buffer into RT memory
    [DllImport(NTX)] public static extern short ntxCopyRtData(int hSrc, uint pSrc, int hDst, byte* pDst, uint len);
    [DllImport(NTX)] public static extern short ntxCopyRtData(int hSrc, byte* pSrc, int hDst, uint pDst, uint len);
    [DllImport(NTX)] public static extern uint ntxGetRtSize(int hObject);

    // Sponsors and dependencies
    [DllImport(NTX)] public static extern short ntxRegisterSponsor(sbyte* name);
    [DllImport(NTX)] public static extern short ntxUnregisterSponsor(sbyte* name);
    [DllImport(NTX)] public static extern int ntxFindSponsor(int hLoc, sbyte* name, uint flags);
    [DllImport(NTX)] public static extern short ntxRegisterDependency(sbyte* name, uint dwMilliseconds);
    [DllImport(NTX)] public static extern short ntxUnregisterDependency(sbyte* name);
    [DllImport(NTX)] public static extern short ntxRegisterDependencyEx(sbyte* name, uint dwMilliseconds, int hLoc);
    [DllImport(NTX)] public static extern short ntxUnregisterDependencyEx(sbyte* name, int hLoc);

    // Data queues
    [DllImport(NTX)] public static extern int ntxCreateRtQueue(int hLoc, uint queueSize, uint msgThreshold, uint flags);
    /// <summary>
    /// U1 reads the native result as a single byte, where zero is false and anything else is true.
    /// Without it, the default four-byte BOOL marshalling would read the result as a 32-bit value.
    /// </summary>
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxSendRtShortDataMessage(int hQueue, byte* msg, uint msgLength);
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxSendRtLongDataMessage(int hQueue, byte* msg, uint msgLength, uint dwMilliseconds);
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxFlushRtQueue(int hQueue);
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxCatalogRtQueueHandle(int hQueue, sbyte* name);
    [DllImport(NTX)] public static extern int ntxLookupRtQueueHandle(int hLoc, sbyte* name, uint dwMilliseconds);
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxUncatalogRtQueueHandle(int hQueue, sbyte* name);
    [DllImport(NTX)] [return: MarshalAs(UnmanagedType.U1)] public static extern bool ntxDeleteRtQueue(int hQueue);
}
