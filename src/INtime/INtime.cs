/*
 * Wraps native NTX calls made through Module1 in static C# methods that turn failing results into
 * INtimeException. Each wrapper calls Module1 and compares the result with a sentinel: NTX_ERROR,
 * a nonzero status, false, or a null pointer. On failure it throws with either the returned status
 * or the value from Module1.ntxGetLastRtError. String arguments are copied into unmanaged ANSI
 * memory by GetUnmanagedString and released by FreeUnmanagedString before the result is checked,
 * and byte arrays pass through zeroed buffers from GetBytes. The queue wrappers and the later
 * wrappers add to the exception the name from ntxGetRtErrorName and the text from
 * ntxGetLastRtErrorDescription.
 */
using System;
using System.Runtime.InteropServices;

/* Wrapper for INTIME APIs */


public class INtimeException : System.Exception
{
    public short status;								// status value returned from the INtime .dll
    /// <summary>
    /// Set only by the (status, message, lastError) constructor and left null by every other
    /// constructor.
    /// </summary>
    public string ntxLastErrorMessage;

    /// <summary>
    /// Keeps the caller's message and the inner exception, and leaves ntxLastErrorMessage null.
    /// </summary>
    public INtimeException(short s, string eMessage, System.Exception inner) : base(eMessage, inner)
    {
        status = s;
    }
    /// <summary>
    /// Used by the wrappers that look up error details: eMessage becomes Message and lastError goes
    /// into ntxLastErrorMessage.
    /// </summary>
    public INtimeException(short s, string eMessage, string lastError) : base(eMessage)
    {
        status = s;
        ntxLastErrorMessage = lastError;
    }
    public INtimeException(short s, string eMessage) : base(eMessage)
    {
        status = s;
    }

    /// <summary>
    /// Used by the allocation helpers to wrap a Marshal failure with E_MEM, with the fixed text "No
    /// message" as Message.
    /// </summary>
    public INtimeException(short s, Exception inner) : base("No message", inner)
    {
        status = s;
    }

    /// <summary>
    /// The bare form that most wrappers throw, so Message is the default text supplied by
    /// System.Exception.
    /// </summary>
    public INtimeException(short s) : base() 
    {
        status = s;
    }

    public override string ToString()
    {
        // Prints status as the hex of its 16-bit value, so E_MEM shows as 2, E_PARAM (-32764) as
        // 8004 and NTX_ERROR (-1) as FFFF. Neither ntxLastErrorMessage nor the inner exception
        // appears in the result.
        return String.Format("Exception {0} - Message : {1}", status.ToString("X"), Message);
        
    }
}


public partial class INtime
{

    // Error codes
    public const short E_OK = 0;
    public const short E_TIME = 1;
    public const short E_MEM = 2;
    public const short E_BUSY = 3;
    public const short E_LIMIT = 4;
    public const short E_CONTEXT = 5;
    public const short E_EXIST = 6;
    public const short E_STATE = 7;
    public const short E_NOT_CONFIGURED = 8;
    public const short E_SLOT = 12;
    public const short E_VMEM = 240;
    public const short E_CANCELLED = 225;
    public const short E_NO_LOCAL_BUFFER = 227;
    /// <summary>
    /// The negative codes are the short view of values with the top bit set, e.g. E_PARAM -32764 is
    /// 0x8004, which is the form ToString prints.
    /// </summary>
    public const short E_TYPE = -32766;
    public const short E_PARAM = -32764;
    public const short E_BAD_CALL = -32763;
    public const short E_PROTECTION = -32755;
    public const short E_BAD_ADDR = -32753;
    public const short E_STRING = -32636;
    public const short E_PROTOCOL = -32544;
    public const short E_PORT_ID_USED = -32543;
    public const short E_NUC_BAD_BUF = -32542;
    public const short E_SEND_NOT_COMPLETE = -32541;
    public const short E_ALIGNMENT = -32527;
    public const short E_LOCATION = -28926;
    public const short E_NTX_INTERNAL_ERROR = 4097;
    public const short E_NTX_COMM_FAILURE = 4098;
    public const short E_NTX_KERNEL_FAILURE = 4099;
    public const short E_NTX_DSM_INTERNAL_ERROR = 4100;
    /// <summary>
    /// 0x1100 is 4352. Every name in the group below aliases this value, and
    /// NTX_UNKNOWN_ERROR_CODE_MESSAGE sits one above it at 0x1101.
    /// </summary>
    public const short E_NOT_AN_NTX_ERROR = 0x1100;
    // Microsoft specific error codes (undocumented)
    public const short E_INTERRUPT_SATURATION = E_NOT_AN_NTX_ERROR;
    public const short E_INTERRUPT_OVERFLOW = E_NOT_AN_NTX_ERROR;
    public const short E_DATA_CHAIN = E_NOT_AN_NTX_ERROR;
    public const short E_ZERO_DIVIDE = E_NOT_AN_NTX_ERROR;
    public const short E_OVERFLOW = E_NOT_AN_NTX_ERROR;
    public const short E_ARRAY_BOUNDS = E_NOT_AN_NTX_ERROR;
    public const short E_NDP_ERROR = E_NOT_AN_NTX_ERROR;
    public const short E_ILLEGAL_OPCODE = E_NOT_AN_NTX_ERROR;
    public const short E_EMULATOR_TRAP = E_NOT_AN_NTX_ERROR;
    public const short E_CHECK_EXCEPTION = E_NOT_AN_NTX_ERROR;
    public const short E_NOT_PRESENT = E_NOT_AN_NTX_ERROR;
    public const short E_CPU_XFER_DATA_LIMIT = E_NOT_AN_NTX_ERROR;
    public const short E_TRANSMISSION = E_NOT_AN_NTX_ERROR;

    // NTX_ERROR code for INTErrorHandler
    public const short NTX_UNKNOWN_ERROR_CODE_MESSAGE = (E_NOT_AN_NTX_ERROR + 0x1);
    // Return status
    public const short NTX_ERROR = -1;
    /// <summary>
    /// An unsigned sentinel that becomes -1 when cast to int, the same value as NTX_ERROR, which is
    /// why ntxGetRtSize can test its cast result against NTX_ERROR.
    /// </summary>
    public const uint NTX_BAD_SIZE = 0xffffffff;
    public const short NTX_BAD_NTXSTATUS = -1;
    // NTX flags
    public const uint NTX_MAP_WRITE = 0x04;			/* ntxMapRtAddress */

    public const uint NTX_MAP_UNALIGNED = 0x10000;		/* ntxMapRtAddress */

    // NTX_HANDLE magic numbers    
    public const int NTX_NULL_NTXHANDLE = 0;			/* Null NTXHANDLE */
    public const int NTX_BAD_NTXHANDLE = -1;			/* Bad NTXHANDLE */

    // NTX target locations
    public const int NTX_LOCAL = 0;			/* the local location */
    public const int NTX_UNDEFINED_LOCATION = -1;			/* undefined location (used by ntxCreateRtMemPool */
    public const int NTX_ALL_LOCAL_LOCATIONS = -2;			/* undefined location (used by ntxCreateRtMemPool */
    // Time out values
    public const int NTX_INFINITE = -1;			/* wait forever (used by ntxReceive routines) */
    public const int NTX_NO_WAIT = 0;			/* return immediately (used by ntxReceive routines) */

    // Mailbox type flags
    public const int NTX_DATA_MAILBOX = 32;	/* mailbox type data */
    public const int NTX_OBJECT_MAILBOX = 0;	/* mailbox type object */

    // Mailbox uqueue type flags
    public const int NTX_FIFO_QUEUING = 0;	/* FIFO queing */
    public const int NTX_PRIORITY_QUEUING = 1;	/* priority queueing */

    // Mailbox depth flags, the flags will reserve space for the # of messages
    public const int NTX_DEPTH_8 = 16;		/* mailbox depth 8 */
    public const int NTX_DEPTH_12 = 24;		/* mailbox depth 12 */
    public const int NTX_DEPTH_16 = 32;		/* mailbox depth 16 */
    public const int NTX_DEPTH_20 = 40;		/* mailbox depth 20 */
    public const int NTX_DEPTH_24 = 48;		/* mailbox depth 24 */
    public const int NTX_DEPTH_28 = 56;		/* mailbox depth 28 */
    public const int NTX_DEPTH_32 = 64;		/* mailbox depth 32 */
    public const int NTX_DEPTH_36 = 72;		/* mailbox depth 36 */
    public const int NTX_DEPTH_40 = 80;		/* mailbox depth 40 */
    public const int NTX_DEPTH_44 = 88;		/* mailbox depth 44 */
    public const int NTX_DEPTH_48 = 96;		/* mailbox depth 48 */
    public const int NTX_DEPTH_52 = 104;		/* mailbox depth 52 */
    public const int NTX_DEPTH_56 = 112;		/* mailbox depth 56 */
    public const int NTX_DEPTH_60 = 120;		/* mailbox depth 60 */
    public const int NTX_DEPTH_64 = 128;		/* mailbox depth 64 */


    // IDs on target system
    // Near duplicates of taskwin.h entries
    public const short NTX_TYPE_RT_PROCESS = 1;			/* real-time executable object */
    public const short NTX_TYPE_RT_THREAD = 2;			/* schedulable object */
    public const short NTX_TYPE_MAILBOX = 3;			/* real-time communications object */
    public const short NTX_TYPE_RT_SEMAPHORE = 4;			/* real-time synchronization object */
    public const short NTX_TYPE_REGION = 5;			/* real-time private address space */
    public const short NTX_TYPE_RT_SHARED_MEMORY = 6; /* real-time shared address space */
    public const short NTX_TYPE_EXTENSION = 7;		/* real-time executable extension */
    public const short NTX_TYPE_PORT = 9;				/* INtimeNET port */
    /// <summary>
    /// NTX_TYPE_POOL and NTX_TYPE_HEAP share the value 10, so a type of 10 matches both names.
    /// </summary>
    public const short NTX_TYPE_POOL = 10;				/* INtimeNET pool (heap) */
    public const short NTX_TYPE_HEAP = 10;				/* INtimeNET heap (pool) */
    public const short NTX_TYPE_SERVICE = 11;			/* Runtime view of an NT service */

    // Constants used for SYM_proc ntxSym attr  
    public const int NTX_PROC_DEBUG = (1 << 0);
    public const int NTX_PROC_EXECUTABLE_DS = (1 << 1);
    public const int NTX_PROC_SHOW_PROGRESS = (1 << 2);
    public const int NTX_PROC_WAIT_FOR_INIT = (1 << 3);
    public const int NTX_PROC_WAIT_FOR_INIT_PARAM = (1 << 4);
    public const int NTX_PROC_PIPE = (1 << 5);
    public const int NTX_PROC_STRICTRSL = (1 << 6);
    public const int NTX_PROC_SUSPEND = (1 << 7);
    public const int NTX_PROC_XM = (1 << 8);
    public const int NTX_PROC_NOTXM = (1 << 9);

    /****************************************/
    /* The service notification structure   */
    /****************************************/

    /* Service notification flags */
    public const int NTX_SPONSOR_NOTIFICATIONS = (1 << 0);
    public const int NTX_CLIENT_NOTIFICATIONS = (1 << 1);
    public const int NTX_DEPENDENT_NOTIFICATIONS = (1 << 1);
    public const int NTX_SYSTEM_EVENT_NOTIFICATIONS = (1 << 2);


    /* Possible values of notification type */
    public const int DEPENDENT_REGISTERED = 7;
    public const int DEPENDENT_UNREGISTERED = 2;
    public const int DEPENDENT_TERMINATED = 3;
    public const int SPONSOR_TERMINATED = 4;
    public const int SPONSOR_UNREGISTERED = 5;
    public const int RT_CLIENT_DOWN = 6;
    public const int RT_CLIENT_UP = 9;
    public const int TERMINATE = 255;

    /* Flags for wait specification of the IO proxy and IO services */
    public const int NTX_WAIT_FOR_IOPROXY = 1;
    public const int NTX_WAIT_FOR_IOSERVICE = 2;

    // Location and node types
    public const short NTX_LOCAL_NODE = 0;
    public const short NTX_REMOTE_NODE = 1;

    public const short NTX_SHARED_NODE = 0;
    public const short NTX_DEDICATED_NODE = 1;

    public const short NTX_NODE_SUBCLASS_SHARED = 1;
    public const short NTX_NODE_SUBCLASS_DEDICATED = 2;
    public const short NTX_NODE_SUBCLASS_UNKNOWN = 3;
    public const short NTX_NODE_SUBCLASS_PRIMARY = 16;
    public const short NTX_NODE_SUBCLASS_SECONDARY = 17;

    public const short NTX_NETID_TYPE_NONE = 0;
    public const short NTX_NETID_TYPE_MAC = 1;
    public const short NTX_NETID_TYPE_IP4 = 4;
    public const short NTX_NETID_TYPE_IP6 = 6;

    public const short NTX_REMOTE_GOBSNET = 0;
    
    /// <summary>
    /// ntxGetMessageDescriptor hands this nested type back through its ref parameter. It is a
    /// separate type from the global-namespace MSG_DESCRIPTOR that the method converts from. Every
    /// field is 32-bit except the two ushort request fields.
    /// </summary>
    public struct MSG_DESCRIPTOR
    {
        public uint location;		/* sender location id     */
        public uint msgid;		/* Message Id             */
        public ushort request;		/* Private com info       */
        public ushort request_reply;	/* Private com info       */
        public uint dwUserParam;	/* Parameter given with the send */
	public uint length;            /* length of the message  */
        public uint data;              /* Address of the data in the given memory space     */
        public uint reserved;          /* unused                 */
        public uint reserved2;         /* unused                 */
    }



    /* returned from ntxEventWait */
    public struct NTXEVENTINFO
    {
        public int dwNotifyType;
        public int hClient;
        public int dwProcessId;
    }

    /* returned from ntxGetLocationInfo */
    public struct NTXLOCATIONINFO
    {
        public string LocationName;
        public string ClassName;
    }
    
    /* returned from ntxGetNodeInfo */
    public struct NTXNODEINFO
    {
        /// <summary>
        /// netId is a managed array reference, so the struct holds only the reference.
        /// NTXNODEINFOEX declares the same field as System.ValueType instead.
        /// </summary>
        public int hLocation;
        public string nodeName;
        public byte nodeId;						        /* node ID */
        public byte nodeClass;					        /* class of node */
        public byte nodeSubClass;						/* subclass of node */
        public byte netIdType;					        /* network ID type */
        public byte[] netId;						    /* network ID */

    }

    /* returned from ntxGetNodeInfoEx */
    public struct NTXNODEINFOEX
    {
        public int hLocation;
        public string nodeName;
        public byte nodeId;						        /* node ID */
        public byte nodeClass;					        /* class of node */
        public byte nodeSubClass;						/* subclass of node */
        public byte netIdType;					        /* network ID type */
        /// <summary>
        /// Declared as System.ValueType, so any struct assigned here is boxed.
        /// </summary>
        public System.ValueType netId;						/* network ID */
    }

    /***** ntxSetRtProcessAttribs *****/
    public struct NTXPROCATTRIBS
    {
        /// <summary>
        /// The signed counterpart of NTXPROCATTRIBSEX, which uses uint fields and adds
        /// dwWaitForInit.
        /// </summary>
        public int dwPoolMin;      /* initial heap/pool size */
        public int dwPoolMax;      /* maximum heap/pool size */
        public int dwVsegSize;     /* Vheap/Vsegment size */
        public int dwObjDirSize;  /*Object directory size */
    }

    public struct NTXPROCATTRIBSEX
    {
        public uint dwPoolMin;      /* initial heap/pool size */
        public uint dwPoolMax;      /* maximum heap/pool size */
        public uint dwVsegSize;     /* Vheap/Vsegment size */
        public uint dwObjDirSize;  /* Object directory size */
        public uint dwWaitForInit;
    }


    /* I/O Queues structures and definitions */
    public struct NTXQUEUEINFO
    {						
        public int location;				/* location this queue resides on */
        public uint MaxShortMsgSize;			/* maximum size short data message */
        public uint QueueSize;				/* queue size in bytes */
        public uint SpaceLeft;				/* free space left in queue in bytes */
    }

 	private INtime() {} // don't allow this class to be instantiated

    /* Near duplicate of Marshal.AllocHGlobal */
    static unsafe sbyte* GetUnmanagedStringBuffer(int wLen)
    {
        // Returns a zero-filled block of wLen bytes, to be released with FreeUnmanagedString.
        // Because of the zeros, any string written into it that is shorter than wLen stays
        // NUL-terminated, and an untouched buffer reads as an empty string.
        IntPtr pBuffer;

        try
        {
            // A failure in Marshal.AllocHGlobal is rethrown as INtimeException with E_MEM, keeping
            // the original exception as inner.
            pBuffer = Marshal.AllocHGlobal(wLen);
        }
        catch (Exception e)
        {
            throw new INtimeException(E_MEM, e);
        }

        // Marshal.AllocHGlobal returns uninitialised memory, so each byte is cleared here.
        for (int x = 0; x < wLen; x++)
        {
            ((byte*)pBuffer)[x] = 0;
        }

        return (sbyte*)pBuffer;
    }

    /* Near duplicate of Marshal.StringToHGlobalAnsi */
    static unsafe sbyte* GetUnmanagedString(string str)
    {
        // Makes a NUL-terminated ANSI copy of str in HGlobal memory, which the caller must release
        // with FreeUnmanagedString. A null str gives a null pointer, which the catalog and lookup
        // wrappers turn into E_BAD_ADDR.
        sbyte* pBuffer;

        try
        {
            pBuffer = (sbyte*)Marshal.StringToHGlobalAnsi(str);
        }
        catch (Exception e)
        {
            throw new INtimeException(E_MEM, e);
        }

        return pBuffer; 
    }


    /* Near duplicate of Marshal.PtrToStringAnsi */
    static unsafe string GetManagedString(sbyte* input)
    {
        // Copies a NUL-terminated ANSI string at input into a new managed string, and a null
        // pointer gives null. The unmanaged memory is not released here.
        string str = null;
        try
        {
            str = Marshal.PtrToStringAnsi((IntPtr)input);
        }
        catch (Exception e)
        {
            // Any failure while reading the string is reported as E_MEM, with the original
            // exception as inner.
            throw new INtimeException(E_MEM, e);
        }

        return str;
    }

    static unsafe void FreeUnmanagedString(sbyte* _psz)
    {
        try
        {
            // A null pointer is skipped, so nothing is freed for a string that was never
            // allocated.
            if (_psz != null)
            {
                Marshal.FreeHGlobal((IntPtr)_psz);
            }
        }
        catch (Exception e)
        {
            // This is the only E_MEM path that carries a descriptive message.
            throw new INtimeException(E_MEM, @"Exception attempting to FreeUnmanagedString", e);
        }
    }


    /* Near duplicate of Marshal.AllocHGlobal */
    static unsafe byte* GetBytes(int wLen)
    {
        // Works like GetUnmanagedStringBuffer but is typed byte*, and stages byte arrays for the
        // native copy and send calls. Release the result with FreeBytes.
        IntPtr pByteBuffer;

        try
        {
            pByteBuffer = Marshal.AllocHGlobal(wLen);
        }
        catch (Exception e)
        {
            throw new INtimeException(E_MEM, e);
        }

        for (int x = 0; x < wLen; x++)
        {
            ((byte*)pByteBuffer)[x] = 0;
        }

        return (byte*)pByteBuffer; 
    }

    static unsafe void FreeBytes(byte* _p)
    {
        // Unlike FreeUnmanagedString, this calls Marshal.FreeHGlobal without checking for null
        // first.
        try
        {
            Marshal.FreeHGlobal((IntPtr)_p);
        }
        catch (Exception e)
        {
            throw new INtimeException(E_MEM, e);
        }
    }

    static ushort BytesToWord(byte a, byte b)
    {
        // Combines the bytes little-endian, with a as the low byte, so BytesToWord(0x34, 0x12) is
        // 0x1234.
        return (ushort)(a | (b << 8));
    }

    static uint BytesToDword(byte a, byte b, byte c, byte d)
    {
        // Combines the bytes little-endian with a lowest, so (0x78, 0x56, 0x34, 0x12) gives
        // 0x12345678. When d is 0x80 or more the int shift turns negative, but the uint cast keeps
        // the same bits, e.g. d = 0xFF fills the top byte with 0xFF.
        return (uint)(a | (b << 8) | (c << 16) | (d << 24));
    }
    
    /* Near duplicate of INtime.ntxCatalogNtxHandle */
    public unsafe static void ntxCatalogNtxHandle(int hProcess, int hObject, string strName)
    {
        // A null strName converts to a null pointer and is reported as E_BAD_ADDR before any call
        // to Module1.
        sbyte* psz = GetUnmanagedString(strName);
        if (psz == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }

        // The string is freed before the status test, so the error path also releases it. A
        // nonzero status is thrown as it is.
        short status = Module1.ntxCatalogNtxHandle(hProcess, hObject, psz); // Mod to return void
        FreeUnmanagedString(psz);
        if (status != 0)
        {
            throw new INtimeException(status);
        }
    }

    /* Near duplicate of INtime.ntxCreateRtMailbox */
    public static int ntxCreateRtMailbox(int hLoc, int flags)
    {
        // The int flags are cast to uint without changing their bits. NTX_ERROR means failure, and
        // the status thrown then comes from ntxGetLastRtError, not from the return value. Any
        // other result is returned to the caller.
        int retVal = Module1.ntxCreateRtMailbox(hLoc, (uint)flags);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());

        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxCreateRtProcess */
    public static unsafe int ntxCreateRtProcess(int hLoc, string strName, string strArgs, int flags)
    {
        // will have to call GetUnmanagedString() on the string parms
        int retVal;
        // Neither string gets a null check, so a null name or argument string reaches Module1 as a
        // null pointer. The fourth argument is fixed at 0.
        sbyte* p1 = GetUnmanagedString(strName);
        sbyte* p2 = GetUnmanagedString(strArgs);
        retVal = Module1.ntxCreateRtProcess(hLoc, p1, p2, 0, (uint)flags);
        // Both copies are freed before the result is examined, on success and on failure alike.
        FreeUnmanagedString(p1);
        FreeUnmanagedString(p2);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }
 
    /* Near Duplicate of INtime.ntxCreateRtSemaphore */
    public static int ntxCreateRtSemaphore(int hLoc, int dwInitCount, int dwMaxCount, int dwFlags)
    {
        int retVal;
        // Counts and flags are cast to uint bit for bit, so a negative count such as -1 reaches
        // Module1 as 0xFFFFFFFF.
        retVal = Module1.ntxCreateRtSemaphore(hLoc, (uint)dwInitCount, (uint)dwMaxCount, (uint)dwFlags);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxDeleteRtMailbox */
    public static void ntxDeleteRtMailbox(int hMailbox)
    {
        /* make the NTX call */
        short retVal = Module1.ntxDeleteRtMailbox(hMailbox);
        // These delete calls return a short status directly: 0 is success, and any other value is
        // thrown unchanged without calling ntxGetLastRtError.
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxDeleteRtSemaphore */
    public static void ntxDeleteRtSemaphore(int hSema)
    {
        // make the NTX call
        short retVal = Module1.ntxDeleteRtSemaphore(hSema);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxGetFirstLocation */
    public static int ntxGetFirstLocation()
    {
        int retVal;
        // NTX_ERROR (-1) signals failure, and the status thrown is the last error. Any other int
        // is returned.
        retVal = Module1.ntxGetFirstLocation();
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxGetLocationByName */
    public static unsafe int ntxGetLocationByName(string strName)
    {
        int retVal;
        // Get a sbyte* equivalent of the .NET string
        sbyte* p = GetUnmanagedString(strName);

        // A null strName is passed on as a null pointer. The copy is freed before the NTX_ERROR
        // test.
        retVal = Module1.ntxGetLocationByName(p);
        FreeUnmanagedString(p);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /*Near duplicate of INtime.ntxGetNameOfLocation*/
    public static unsafe string ntxGetNameOfLocation(int hLoc)
    {
        string retVal;
        // A null pointer from Module1 means failure. On success the characters are copied into a
        // new managed string with new string(sbyte*), and the native buffer is left as it is.
        sbyte* p = Module1.ntxGetNameOfLocation(hLoc);
        if (p == null)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        retVal = new string(p);

        return retVal;
    }

    /* Near duplicate of INtime.ntxGetNextLocation */
    public static int ntxGetNextLocation(int hLoc)
    {
        int retVal;
        retVal = Module1.ntxGetNextLocation(hLoc);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxGetRootRtProcess */
    public static int ntxGetRootRtProcess(int hLoc)
    {
        int retVal;
        retVal = Module1.ntxGetRootRtProcess(hLoc);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near Duplicate of INtime.ntxGetRtErrorName*/
    public static unsafe string ntxGetRtErrorName(short Status)
    {
        string retVal = null;
        // The enriched error paths below also call this to build their exception message. If the
        // lookup itself fails, its own INtimeException replaces the one they were about to throw.
        sbyte* p= Module1.ntxGetRtErrorName(Status);
        if (p == null)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        retVal = new string(p);
        return retVal;
    }

    /* Near duplicate of INtime.ntxGetRtSize*/
    public static int ntxGetRtSize(int hObject)
    {
        int retVal;
        // The size is cast to int, so NTX_BAD_SIZE (0xFFFFFFFF) becomes -1 and matches NTX_ERROR.
        // A size of 0x80000000 or more comes back negative.
        retVal = (int)Module1.ntxGetRtSize(hObject);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near Duplicate of INtime.ntxGetRtStatus */
    public static void ntxGetRtStatus(int hLoc)
    {
        short retVal;
        // Returns nothing on success, and a nonzero status is thrown as it is.
        retVal = Module1.ntxGetRtStatus(hLoc);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxGetType */
    public static short ntxGetType(int hObj)
    {
        short retVal;
        // The result is narrowed to short before the test, so any value whose low 16 bits are
        // 0xFFFF counts as NTX_ERROR.
        retVal = (short)Module1.ntxGetType(hObj);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }
    
    /* Near duplicate of INtime.ntxImportRtHandle */
    public static int ntxImportRtHandle(short IncomingObject, int hObjectSource)
    {
        int retVal;
        // Forwards to Module1.ntxImportRthandle, spelled with a lowercase h. An NTX_ERROR result
        // throws with the last error.
        retVal = Module1.ntxImportRthandle(IncomingObject, hObjectSource);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxLookupNtxhandle */
    public static unsafe int ntxLookupNtxhandle(int hProc, string strName, int time)
    {
        int retVal;
        // A null strName gives E_BAD_ADDR before any native call. time is cast to uint, so
        // NTX_INFINITE becomes 0xFFFFFFFF and NTX_NO_WAIT stays 0.
        sbyte* p = GetUnmanagedString(strName);
        if (p == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }
        retVal = Module1.ntxLookupNtxhandle(hProc, p, (uint)time);
        FreeUnmanagedString(p);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Not a direct wrapper of an NTX routine */
    public static unsafe void ntxReadRtBytes(int hSrc, int pSrc, byte[] pDst, int len)
    {
        // Stages len bytes in a zeroed unmanaged buffer. The copy call comes before the try block,
        // and the finally block then frees the buffer whether the status check or the copy loop
        // throws.
        byte* pSrcArray = GetBytes(len);

        // The arguments give the source handle and address first, then 0 and the local buffer as
        // the destination, and ntxWriteRtBytes uses the mirror order. pSrc is cast to uint bit for
        // bit.
        short status = Module1.ntxCopyRtData(hSrc, (uint)pSrc, 0, pSrcArray, (uint)len);
        try
        {
            if (status != 0)
            {
                throw new INtimeException(status);
            }
            // pDst must hold at least len bytes, since the loop indexes it directly. A shorter
            // array throws IndexOutOfRangeException, and the finally block still frees the buffer.
            for (int i = 0; i < len; i++)
            {
                pDst[i] = pSrcArray[i];
            }
        }
        finally
        {
            FreeBytes(pSrcArray);
        }
    }

    /* Near duplicate of INtime.ntxReceiveRtHandle */
    public static unsafe int ntxReceiveRtHandle(int hMailbox, int dwMilliseconds)
    {
        int retVal;
        // The third argument is fixed at 0, and the timeout is cast to uint, so NTX_INFINITE waits
        // with 0xFFFFFFFF.
        retVal = Module1.ntxReceiveRtHandle(hMailbox, (uint)dwMilliseconds, 0);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }
    
    /* Near Duplicate of INtime.ntxRegisterDependency */
    public static unsafe void ntxRegisterDependency(string strName, int dwMilliseconds)
    {
        // duplicate of INtime.ntxRegisterDependency
        // parameter types changed to managed types
        short retVal;
        // A null strName is passed on as a null pointer. The copy is freed before retVal is
        // tested, and a nonzero retVal is thrown directly.
        sbyte* p = GetUnmanagedString(strName);
        retVal = Module1.ntxRegisterDependency(p, (uint)dwMilliseconds);
        FreeUnmanagedString(p);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }
    
    /* Near Duplicate of INtime.ntxRegisterSponsor */
    public static unsafe void ntxRegisterSponsor(string strName)
    {
        // duplicate of INtime.ntxRegisterSponsor
        // parameter types changed to managed types
        short retVal;
        // Follows the same order as ntxRegisterDependency without a timeout: convert, call, free,
        // then throw on a nonzero status.
        sbyte* p = GetUnmanagedString(strName);
        retVal = Module1.ntxRegisterSponsor(p);
        FreeUnmanagedString(p);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }
    
    /* Near duplicate of INtime.ntxReleaseRtSemaphore */
    public static void ntxReleaseRtSemaphore(int hSemaphore, short wUnits)
    {
         // wUnits is cast to ushort, so a negative short such as -1 is sent as 65535.
         short retVal = Module1.ntxReleaseRtSemaphore(hSemaphore, (ushort)wUnits);
         if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxSendRtHandle */
    public static void ntxSendRtHandle(int hMbx, int hObject, int hResponse)
    {
        // A nonzero status is thrown unchanged, and otherwise the result is discarded.
        short retVal = Module1.ntxSendRtHandle(hMbx, hObject, hResponse);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxUncatalogNtxHandle */
    public unsafe static void ntxUncatalogNtxHandle(int hProcess, int hObject, string strName)
    {
        // Mirrors ntxCatalogNtxHandle: a null name gives E_BAD_ADDR, and the copy is freed before
        // the status test.
        sbyte* psz = GetUnmanagedString(strName);
        if (psz == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }

        short status = Module1.ntxUncatalogNtxHandle(hProcess, hObject, psz); 
        FreeUnmanagedString(psz);
        if (status != 0)
        {
            throw new INtimeException(status);
        }
    }
    
    /* Near Duplicate of INtime.ntxUnregisterDependency */
    public static unsafe void ntxUnregisterDependency(string strName)
    {
        // duplicate of INtime.ntxUnregisterDependency
        // parameter types changed to managed types
        short retVal;
        // The counterpart of ntxRegisterDependency without a timeout, following the same convert,
        // call, free and check order.
        sbyte* p = GetUnmanagedString(strName);
        retVal = Module1.ntxUnregisterDependency(p);
        FreeUnmanagedString(p);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }
    
    /* Near Duplicate of INtime.ntxUnregisterSponsor */
    public static unsafe void ntxUnregisterSponsor(string strName)
    {
        // duplicate of INtime.ntxUnregisterSponsor
        // parameter types changed to managed types
        short retVal;
        // Converts, calls, frees, and then throws on any nonzero status.
        sbyte* p = GetUnmanagedString(strName);
        retVal = Module1.ntxUnregisterSponsor(p);
        FreeUnmanagedString(p);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxWaitForRtSemaphore*/
    public static short ntxWaitForRtSemaphore(int hSemaphore, short wUnits, int dwMilliseconds)
    {
        short retVal;
        // The result is narrowed to short and returned as it is unless it equals NTX_ERROR. wUnits
        // goes out as a ushort and the timeout as a uint.
        retVal = (short)Module1.ntxWaitForRtSemaphore(hSemaphore, (ushort)wUnits, (uint)dwMilliseconds);
        if (NTX_ERROR == retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Not a direct wrapper of an NTX routine */
    public static unsafe void ntxWriteRtBytes(byte[] pSrc, int hDst, int pDst, int len)
    {

        // Copies len bytes of pSrc into a zeroed unmanaged buffer, so pSrc must hold at least len
        // bytes.
        byte* pSrcArray = GetBytes(len);
        for (int i = 0; i < len; i++)
        {
            pSrcArray[i] = pSrc[i];
        }
        short retVal;

        // The local buffer with handle 0 is the source and hDst at address pDst is the
        // destination, the reverse of ntxReadRtBytes. The buffer is freed before the status is
        // checked.
        retVal = Module1.ntxCopyRtData(0, pSrcArray, hDst, (uint)pDst, (uint)len);
        
        FreeBytes(pSrcArray);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);

        }
    }

    /* Near duplicate of INtime.ntxTerminateRtProcess*/
    public static void ntxTerminateRtProcess(int hProcess)
    {
        // A nonzero status is thrown unchanged, and ntxDeleteRtProcess below follows the same
        // pattern.
        short retVal = Module1.ntxTerminateRtProcess(hProcess);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }

    /* Near duplicate of INtime.ntxDeleteRtProcess*/
    public static void ntxDeleteRtProcess(int hProcess)
    {
        short retVal = Module1.ntxDeleteRtProcess(hProcess);
        if (retVal != 0)
        {
            throw new INtimeException(retVal);
        }
    }
    
    /* Near duplicate of INtime.ntxStartLocalRtNode*/
    public static short ntxStartLocalRtNode(int hLoc)
    {
        short retVal;
        // Only E_OK counts as success. Any other return throws with ntxGetLastRtError rather than
        // the returned code, so on success the method always returns 0.
        retVal = Module1.ntxStartLocalRtNode(hLoc);
        if (E_OK != retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxStopLocalRtNode*/
    public static short ntxStopLocalRtNode(int hLoc)
    {
        short retVal;
        // Works the same as ntxStartLocalRtNode: a non-E_OK result throws with the last error, and
        // success returns 0.
        retVal = Module1.ntxStopLocalRtNode(hLoc);
        if (E_OK != retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near duplicate of INtime.ntxGetINtimeVersionNumber */
    public static int ntxGetINtimeVersionNumber()
    {
        int retVal;
        // Unlike the handle wrappers, any negative result counts as failure, not only NTX_ERROR.
        // Zero and positive values are returned.
        retVal = Module1.ntxGetINtimeVersionNumber();
        if (retVal < 0)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }
        return retVal;
    }

    /* Near Duplicate of INtime.ntxWaitForIoService */
    public static short ntxWaitForIoService(int hLoc, uint dwFlags, uint dwMilliseconds)
    {
        short retVal;
        // Any non-E_OK result throws with the last error, so a call that returns always returns 0.
        retVal = Module1.ntxWaitForIoService(hLoc, dwFlags, dwMilliseconds);
        if (E_OK != retVal)
        {
            throw new INtimeException(Module1.ntxGetLastRtError());
        }

        return retVal;
    }

    /* Near Duplicate of INtime.ntxCreateRtQueue */
    public static int ntxCreateRtQueue(int hLoc, uint queueSize, uint msgThreshold, uint flags)
   {
       short status = 0;
       int queue;
       string errorName = null;

       // On NTX_ERROR the status is read from ntxGetLastRtError before ntxGetRtErrorName and
       // ntxGetLastRtErrorDescription make further native calls. The exception then carries the
       // error name as Message and the description in ntxLastErrorMessage.
       queue = Module1.ntxCreateRtQueue(hLoc, queueSize, msgThreshold, flags);
       if (NTX_ERROR == queue)
       {
           status = Module1.ntxGetLastRtError();
           errorName = ntxGetRtErrorName(status);
           throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
       }
       return queue;
   } 

    /* Near Duplicate of INtime.ntxDeleteRtQueue */
   public static bool ntxDeleteRtQueue(int hQueue)
   {
        short status = 0;
        bool retBool;
        string errorName = null;

        // False triggers the enriched exception, so callers only ever see true.
        retBool = Module1.ntxDeleteRtQueue(hQueue);
        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retBool;

   }

   /* Near Duplicate of INtime.ntxSendRtShortDataMessage */
   public static unsafe bool ntxSendRtShortDataMessage(int hQueue, byte[] msg, uint msgLength)
   {
        uint i;

        // msgLength is cast to int for the allocation, and the loop reads msg directly, so msg
        // must hold at least msgLength bytes.
        byte* pSrcArray = GetBytes((int)msgLength);
        for (i= 0; i < msgLength; i++)
        {
            pSrcArray[i] = msg[i];
        }
        
       
        bool retBool = Module1.ntxSendRtShortDataMessage(hQueue, pSrcArray, msgLength);

       // The buffer is freed before the result is examined, so the error path also releases it.
       FreeBytes(pSrcArray);

       short status = 0;
       string errorName = null;

        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retBool;
   }

    /* Near Duplicate of INtime.ntxSendRtLongDataMessage */
   public static unsafe bool ntxSendRtLongDataMessage(int hQueue, byte[] msg, uint msgLength, uint msWait)
   {
       uint i;
       

       // Stages the message the same way as ntxSendRtShortDataMessage. msWait is passed through
       // unchanged as the last argument.
       byte* pSrcArray = GetBytes((int)msgLength);
       for (i=0;i<msgLength;i++)
       {
           pSrcArray[i] = msg[i];
       }
       
 
        bool retBool = Module1.ntxSendRtLongDataMessage(hQueue, pSrcArray, msgLength, msWait);

       FreeBytes(pSrcArray);

       short status = 0;
       string errorName = null;

        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retBool;
   }

    /* Near Duplicate of INtime.ntxFlushRtQueue */
    public static bool ntxFlushRtQueue(int hQueue)
   {
        short status = 0;
        bool retBool;
        string errorName = null;

        // False throws with the error name and description, so true is the only value returned.
        retBool = Module1.ntxFlushRtQueue(hQueue);
        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
    
        return retBool;
   }

    /* Near Duplicate of INtime.ntxGetMessageDescriptor */
    public static unsafe bool ntxGetMessageDescriptor(ref MSG_DESCRIPTOR desc, byte[] msgBuffer, uint msgBufferSize)
   {
        uint i;

        // Copies msgBufferSize bytes of msgBuffer into unmanaged memory, and makes no native queue
        // call.
        byte* pSrcArray = GetBytes((int)msgBufferSize);
        for (i = 0; i < msgBufferSize; i++)
        {
            pSrcArray[i] = msgBuffer[i];
        }

        // The copied bytes and their size go to GetMessageDescriptorFromBytes, which yields the
        // global-namespace MSG_DESCRIPTOR. GetManagedMsgDesc then turns that into the nested
        // INtime.MSG_DESCRIPTOR written to desc. The buffer is freed after both steps, and every
        // path that completes returns true.
        global::MSG_DESCRIPTOR tempDesc = GetMessageDescriptorFromBytes(pSrcArray, msgBufferSize);
        desc = GetManagedMsgDesc(tempDesc);
        FreeBytes(pSrcArray);
        return true;
   }

    /* Near Duplicate of INtime.ntxLookupRtQueueHandle */
    public static unsafe int ntxLookupRtQueueHandle(int hLoc, string QueueName, uint dwMilliseconds)
    {
       int retNum;
       short status;
       string errorName = null;

        // A null QueueName gives E_BAD_ADDR without a native call. The ANSI copy is freed right
        // after the lookup, before the error check.
        sbyte* ptr = GetUnmanagedString(QueueName);
        if (ptr == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }

        // dwMilliseconds is passed as given, and NTX_ERROR in the returned value marks failure.
        retNum = Module1.ntxLookupRtQueueHandle(hLoc, ptr, dwMilliseconds); 
        FreeUnmanagedString(ptr);

        if (retNum == NTX_ERROR)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retNum;

   }

    /* Near Duplicate of INtime.ntxCatalogRtQueueHandle */
   public static unsafe bool ntxCatalogRtQueueHandle(int hQueue, string queueName)
   {
        bool retBool;
        short status;
        string errorName = null;

        sbyte* ptr = GetUnmanagedString(queueName);
        if (ptr == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }

        // A false result from Module1 throws with the error name and description, and otherwise
        // true is returned.
        retBool = Module1.ntxCatalogRtQueueHandle(hQueue, ptr);
        FreeUnmanagedString(ptr);

        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        
        return retBool;

   }

    /* Near Duplicate of INtime.ntxUncatalogRtQueueHandle */
   public static unsafe bool ntxUncatalogRtQueueHandle(int hQueue, string queueName)
   {
        bool retBool;
        short status;
        string errorName = null;

        sbyte* ptr = GetUnmanagedString(queueName);
        if (ptr == null)
        {
            throw new INtimeException(E_BAD_ADDR);
        }

        // Mirrors ntxCatalogRtQueueHandle: a null name gives E_BAD_ADDR, the copy is freed, and
        // false throws.
        retBool = Module1.ntxUncatalogRtQueueHandle(hQueue, ptr);
        FreeUnmanagedString(ptr);

        if (false == retBool)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }

        return retBool;

   }
   
   /* Near Duplicate of INtime.ntxGetINtimeVersion */
   public static unsafe int ntxGetINtimeVersion(ref string productVersion, ref string updateVersion)
   {
        int retVal;
        short status;
        string errorName = null;

        const int BUFFERSIZE = 64;
        // Two zero-filled 64-byte buffers receive the product and update strings, each passed with
        // its size. The zeros keep a shorter result NUL-terminated.
        sbyte* pUpdateVer = GetUnmanagedStringBuffer(BUFFERSIZE);
        sbyte* pProductVer = GetUnmanagedStringBuffer(BUFFERSIZE);

        retVal = Module1.ntxGetINtimeVersion(pProductVer, BUFFERSIZE, pUpdateVer, BUFFERSIZE);
        // Only 0 counts as success. The strings are copied out and both buffers freed after this
        // check.
        if (0 != retVal)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        // GetManagedString copies the text into managed strings before FreeUnmanagedString
        // releases the buffers, so the ref results stay valid afterwards.
        productVersion = GetManagedString(pProductVer);
        updateVersion = GetManagedString(pUpdateVer);
        FreeUnmanagedString(pProductVer);
        FreeUnmanagedString(pUpdateVer);

        return retVal;
   }

   /* Near Duplicate of INtime.ntxGetLocationOfRtObject */
   public static int ntxGetLocationOfRtObject(int hObj)
   {
        int retVal;
        short status;
        string errorName = null;

        // NTX_ERROR marks failure, and any other int is returned.
        retVal = Module1.ntxGetLocationOfRtObject(hObj);
        if (retVal == NTX_ERROR)
        {
                status = Module1.ntxGetLastRtError();
                errorName = ntxGetRtErrorName(status);
                throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retVal;
   }

    /* Near Duplicate of INtime.ntxRegisterDependencyEx */
   public static unsafe short ntxRegisterDependencyEx(string sponsor, uint dwMilliseconds, int hLoc)
   {
        short retVal;
        short status;
        string errorName = null;
        
        sbyte* ptr = GetUnmanagedString(sponsor);
        // Like ntxRegisterDependency but with a location handle, and a nonzero status is not
        // thrown directly. The exception is built from ntxGetLastRtError with its name and
        // description, so a call that returns always returns 0.
        retVal = Module1.ntxRegisterDependencyEx(ptr, dwMilliseconds, hLoc);
        FreeUnmanagedString(ptr);

        if (retVal != 0)
        {
                status = Module1.ntxGetLastRtError();
                errorName = ntxGetRtErrorName(status);
                throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retVal;
   }

    /* Near Duplicate of INtime.ntxUnregisterDependencyEx */
   public static unsafe short ntxUnregisterDependencyEx(string sponsor, int hLoc)
   {
        short retVal;
        short status;
        string errorName = null;

        sbyte* ptr = GetUnmanagedString(sponsor);
        // Follows the same pattern as ntxRegisterDependencyEx: free the name, then on a nonzero
        // status throw with the last error, its name and description. Success returns 0.
        retVal = Module1.ntxUnregisterDependencyEx(ptr, hLoc);
        FreeUnmanagedString(ptr);

        if (retVal != 0)
        {
            status = Module1.ntxGetLastRtError();
            errorName = ntxGetRtErrorName(status);
            throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }
        return retVal;

   }

    /* Near Duplicate of INtime.ntxFindSponsor */
   public static unsafe int ntxFindSponsor(int hLoc, string sponsor, uint flags)
   {
        // The sponsor name is converted before the call and freed right after it, before the
        // NTX_ERROR test, and flags pass through unchanged.
        sbyte* ptr = GetUnmanagedString(sponsor);
        string errorName = null;
        short status;

        int retVal;
        retVal = Module1.ntxFindSponsor(hLoc, ptr, flags);
        FreeUnmanagedString(ptr);
        if (retVal == NTX_ERROR)
        {
                status = Module1.ntxGetLastRtError();
                errorName = ntxGetRtErrorName(status);
                throw new INtimeException(status, errorName, ntxGetLastRtErrorDescription());
        }

        return retVal;

   }
  
   /* Near Duplicate of INtime.ntxGetLastRtErrorDescription */
   public static unsafe string ntxGetLastRtErrorDescription()
   {
        string retVal = null;
        // Called by the enriched error paths after the status has been read. A null pointer from
        // Module1 becomes a null string through Marshal.PtrToStringAnsi, so ntxLastErrorMessage
        // may be null. The native text is copied and not freed.
        sbyte* val = Module1.ntxGetLastRtErrorDescription();
        retVal = GetManagedString(val);
        return retVal;
   }
}
