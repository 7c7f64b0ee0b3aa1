/* The rest of the wrapper: reading a message descriptor out of a received buffer */


public partial class INtime
{
    /* Reads the descriptor's fields in their declared order, little-endian; a field past msgBufferSize stays 0 */
    static unsafe global::MSG_DESCRIPTOR GetMessageDescriptorFromBytes(byte* p, uint msgBufferSize)
    {
        global::MSG_DESCRIPTOR desc = new global::MSG_DESCRIPTOR();
        uint offset = 0;

        // Each reader adds its field width to offset before it checks, so the check compares the
        // field's end against msgBufferSize. A field that would end past the buffer returns 0 but
        // still advances offset, so every later field also returns 0.
        ushort Word()
        {
            offset += 2;
            return offset <= msgBufferSize ? BytesToWord(p[offset - 2], p[offset - 1]) : (ushort)0;
        }

        uint Dword()
        {
            offset += 4;
            return offset <= msgBufferSize ? BytesToDword(p[offset - 4], p[offset - 3], p[offset - 2], p[offset - 1]) : 0;
        }

        // The nine fields take 32 bytes. With msgBufferSize 14, location, msgid, request and
        // request_reply end at 4, 8, 10 and 12 and are read. dwUserParam would end at 16, so it
        // and everything after it stay 0.
        desc.location = Dword();
        desc.msgid = Dword();
        desc.request = Word();
        desc.request_reply = Word();
        desc.dwUserParam = Dword();
        desc.length = Dword();
        desc.data = Dword();
        desc.reserved = Dword();
        desc.reserved2 = Dword();
        return desc;
    }

    static MSG_DESCRIPTOR GetManagedMsgDesc(global::MSG_DESCRIPTOR native)
    {
        // Because desc is not initialized, this compiles only while every field is assigned below,
        // so any field added to the type needs a copy line here.
        MSG_DESCRIPTOR desc;
        desc.location = native.location;
        desc.msgid = native.msgid;
        desc.request = native.request;
        desc.request_reply = native.request_reply;
        desc.dwUserParam = native.dwUserParam;
        desc.length = native.length;
        desc.data = native.data;
        desc.reserved = native.reserved;
        desc.reserved2 = native.reserved2;
        return desc;
    }
}
