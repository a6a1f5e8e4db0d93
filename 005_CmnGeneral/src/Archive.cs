/*
 * Reads or writes primitive values, strings and DateTime values to a stream in a fixed
 * little-endian layout. Each Archive stays in the LOAD or STORE mode it was built with for its
 * whole life. The Process overloads call Write when storing and Read when loading, so one
 * serialization routine serves both directions as long as it makes the same calls in the same
 * order. All stream traffic passes through RawRead and RawWrite, which enforce an optional byte
 * budget in MaxBytes that counts down as bytes move. A stack of ArchiveContext objects, whose
 * bottom entry is never popped, carries information down to nested objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Linq;

namespace CmnGeneral
{
	//! Portable serialization tool
	public class Archive
	{
        //! Archive exceptions
        public class Exception : System.Exception
        {
            //! Exception causes
            public enum CAUSE
            {
                GENERIC,
                /// <summary>
                /// BAD_SCHEMA is raised when a string header declares more than int.MaxValue bytes.
                /// </summary>
                BAD_SCHEMA,
                /// <summary>
                /// END_OF_FILE is raised when the stream runs out before a value is complete, or
                /// when a string's declared length exceeds the data left in a seekable stream.
                /// </summary>
                END_OF_FILE,
                /// <summary>
                /// READ_ONLY is raised by writes on a loading archive, and WRITE_ONLY by reads on a
                /// storing archive.
                /// </summary>
                READ_ONLY,
                WRITE_ONLY
            }
            /// <summary>
            /// Every constructor sets this; it is GENERIC unless a cause is passed in explicitly.
            /// </summary>
            public CAUSE m_eCause;
            public Exception()
            {
                m_eCause = CAUSE.GENERIC;
            }
            public Exception(CAUSE eCause, string message)
                : base(message)
            {
                m_eCause = eCause;
            }
            public Exception(string message) 
                : base(message)
            {
                m_eCause = CAUSE.GENERIC;
            }
            public Exception(string message, System.Exception inner) 
                : base(message, inner)
            {
                m_eCause = CAUSE.GENERIC;
            }
            /// <summary>
            /// Always throws. The message joins the cause name and the origin text, so READ_ONLY
            /// with "OPL2.Archive.Write" gives "Archive exception READ_ONLY, OPL2.Archive.Write".
            /// </summary>
            public static void Throw(CAUSE eCause, string origin)
            {
                throw new Exception(eCause,
                    "Archive exception " + eCause.ToString() + ", " + origin);
            }
        };
        /// <summary>
        /// Thrown when an operation needs more bytes than MaxBytes has left. It derives from
        /// System.Exception and not from Archive.Exception, so a handler for Archive.Exception does
        /// not catch it.
        /// </summary>
        public class ByteLimitException : System.Exception
        { }
        //! Context information that can be passed to nested objects
        public class ArchiveContext
        {
            public Type ClassType { get; set; }

            /// <summary>
            /// SaveContext calls this on the current top context when no context is given, so an
            /// override decides the type of nested contexts. The base version returns a fresh
            /// context with ClassType unset.
            /// </summary>
            public virtual ArchiveContext CreateNew()
            {
                return new ArchiveContext();
            }
        }
        //! Data of archive state used when switching to secondary stream
        public struct StreamStateData
        {
            /// <summary>
            /// Holds -1 when the stream could not seek at the moment the state was captured.
            /// </summary>
            public long m_Position;
            public int m_MaxBytes;
        }
        //! Archive Mode
        public enum MODE
        {
            LOAD,
            STORE
        }

        // Data members
        protected Stream m_Stream;
        /// <summary>
        /// Set only in the constructor, so IsStoring and IsLoading never change for an instance.
        /// </summary>
        protected MODE m_eMode;
        /// <summary>
        /// Scratch space reused by the array Write and Read for payloads up to its 64-byte length,
        /// which avoids an allocation for small values.
        /// </summary>
        protected byte[] m_Buffer;
        /// <summary>
        /// The constructor pushes a base entry that RestoreContext never pops, so Context has a top
        /// entry to return.
        /// </summary>
        protected Stack<ArchiveContext> m_ContextStack;

        // Accessors
        public bool IsStoring { get { return m_eMode == MODE.STORE; } }
        public bool IsLoading { get { return m_eMode == MODE.LOAD; } }
        /// <summary>
        /// Only disabling works through this property. Assigning true throws; to enable the limit,
        /// assign a non-negative MaxBytes. Any negative value means disabled.
        /// </summary>
        public bool ByteLimitEnabled 
        { 
            get { return MaxBytes >= 0; } 
            set { if(value) throw new InvalidOperationException("To enable the byte limit, set MaxBytes!"); else MaxBytes = -1; } 
        }
        /// <summary>
        /// Remaining byte budget. RawRead subtracts the bytes actually read and RawWrite subtracts
        /// the count written. For example, a budget of 10 drops to 6 after reading an int, and a
        /// following 8-byte read then throws.
        /// </summary>
        public int MaxBytes { get; set; }
        public long StreamPos { get { return m_Stream.Position; } set { m_Stream.Position = value; } }
        /// <summary>
        /// Lets a caller move the stream and change the budget, then put both back. The setter
        /// assigns Position without checking CanSeek, and a non-seekable stream throws
        /// NotSupportedException on that assignment.
        /// </summary>
        public StreamStateData StreamState 
        {
            get 
            { 
                long pos = m_Stream.CanSeek ? m_Stream.Position : -1;
                return new StreamStateData() 
                { 
                    m_Position = pos,
                    m_MaxBytes = MaxBytes
                };
            }
            set
            {
                m_Stream.Position = value.m_Position;
                MaxBytes = value.m_MaxBytes;
            }
        }
        /// <summary>
        /// Returns the most recently saved context, the top of the stack.
        /// </summary>
        public ArchiveContext Context { get { return m_ContextStack.Any() ? m_ContextStack.Peek() : null; } }

		//! Constructor
		public Archive(Stream stream, MODE eMode)
		{
            if(stream == null)
                throw new ArgumentNullException("stream");
            
            m_Stream = stream;
            m_eMode = eMode;

            // Disable byte limit by default
            MaxBytes = -1;

			// Allocate the buffer at a reasonable size
			m_Buffer = new byte[64];

            // Create the context stack
            m_ContextStack = new Stack<ArchiveContext>();
            m_ContextStack.Push(new ArchiveContext());
		}

        //! Read bytes to the stream (with throw)
        public int RawRead(byte[] buffer, int offset, int count)
        {
            bool bExceedsLimit;
            // Delegates to the flag-returning overload and turns an exceeded limit into
            // ByteLimitException.
            int nBytesRead = RawRead(buffer, offset, count, out bExceedsLimit);
            if (bExceedsLimit)
            {
                throw new ByteLimitException();
            }
            return nBytesRead;
        }

        //! Read bytes to the stream
        public int RawRead(byte[] buffer, int offset, int count, out bool bExceedsLimit)
        {
            int nBytesRead;
            // Check byte limit
            bExceedsLimit = ByteLimitEnabled && count > MaxBytes;
            if (bExceedsLimit)
            {
                nBytesRead = 0;
            }
            else
            {
                // Stream.Read may return fewer bytes than requested, so callers such as Read<T>
                // loop until they have enough.
                nBytesRead = m_Stream.Read(buffer, offset, count);
                // Only the bytes actually delivered are charged against the budget.
                if (ByteLimitEnabled)
                    MaxBytes -= nBytesRead;
            }
            return nBytesRead;
        }
        //! Write bytes to the stream (with throw)
        public void RawWrite(byte[] buffer, int offset, int count)
        {
            bool bExceedsLimit;
            RawWrite(buffer, offset, count, out bExceedsLimit);
            if (bExceedsLimit)
            {
                throw new ByteLimitException();
            }
        }

        //! Write bytes to the stream
        public void RawWrite(byte[] buffer, int offset, int count, out bool bExceedsLimit)
        {
            // Check byte limit
            bExceedsLimit = ByteLimitEnabled && count > MaxBytes;
            // An over-budget write leaves the stream untouched.
            if (!bExceedsLimit)
            {
                m_Stream.Write(buffer, offset, count);
                if (ByteLimitEnabled)
                    MaxBytes -= count;
            }
        }

		// Standard processing methods
        //! Archives the given structure
        public void Process<T>(ref T Value) 
            where T : struct
        {
            // Archiveable finds this method by reflection as the single generic method named
            // Process. Adding another generic overload with that name would make that lookup
            // throw.
            if (IsStoring)
                Write(Value);
            else
                Read(out Value);
        }
        //! Archives the given structure
        public void Process(ref string Value)
        {
            if (IsStoring)
                Write(Value);
            else
                Read(out Value);
        }
        //! Archives the given structure
        public void Process(ref DateTime Value)
        {
            if (IsStoring)
                Write(Value);
            else
                Read(out Value);
        }

        //! Archives the given structure
        public void Write<T>(T Value) 
            where T : struct
        {
            // A single value is wrapped in a one-element array so that it shares the array path
            // and its byte-order handling.
            Write(new T[] { Value });
        }

        //! Archives the given structure
        public void Write<T>(T[] ValueArray) 
            where T : struct
        {
            // Check mode
            if(!IsStoring)
                Exception.Throw(Exception.CAUSE.READ_ONLY, "OPL2.Archive.Write");

            // An empty array writes nothing, but the mode check above still applies.
            if(ValueArray.Length > 0)
            {
                // Get element properties
                int nByteCount = Buffer.ByteLength(ValueArray);
                // The element size is derived from the total size. For example, an int[3] has 12
                // bytes, so each element is 4 bytes. Buffer.ByteLength and Buffer.BlockCopy accept
                // only arrays of primitive types, so T must be primitive.
                int nElementSize = nByteCount / ValueArray.Length;
                if(nByteCount != nElementSize * ValueArray.Length)
                    throw new Exception("Incorrect byte count!");

                // Use preallocated buffer if possible
                byte[] buffer;
                // Payloads that fit in m_Buffer reuse it; larger ones get a fresh array of the
                // exact size.
                if(nByteCount <= m_Buffer.Length)
                    buffer = m_Buffer;
                else
                    buffer = new byte[nByteCount];

                // Write element bytes
                Buffer.BlockCopy(ValueArray, 0, buffer, 0, nByteCount);
                
                // Ensure little endian order
                if(!BitConverter.IsLittleEndian)
                {
                    // On big-endian hosts each element's bytes are reversed, so the stream is
                    // always little-endian. For example, the int 1 is stored as 01 00 00 00.
                    for(int i = 0; i < nByteCount; i += nElementSize)
                        Array.Reverse(buffer, i, nElementSize);
                }
                
                // Write data to stream
                RawWrite(buffer, 0, nByteCount);
            }
        }
        //! Dearchives the structure
        public void Read<T>(out T Value)
            where T : struct
        {
            // Reads into a one-element array, mirroring Write<T>(T).
            T[] temp = new T[1];
            Read(temp);
            Value = temp[0];
        }
        //! Dearchives the structure
        public void Read<T>(T[] ValueArray) 
            where T : struct
        {
            // Check mode
            if(!IsLoading)
                Exception.Throw(Exception.CAUSE.WRITE_ONLY, "OPL2.Archive.Read");
            
            // A zero-length array consumes no bytes.
            if(ValueArray.Length > 0)
            {
                // Get element properties
                int nByteCount = Buffer.ByteLength(ValueArray);
                int nElementSize = nByteCount / ValueArray.Length;
                if(nByteCount != nElementSize * ValueArray.Length)
                    throw new Exception("Incorrect byte count!");

                // Use preallocated buffer if possible
                byte[] buffer;
                if (nByteCount <= m_Buffer.Length)
                    buffer = m_Buffer;
                else
                    buffer = new byte[nByteCount];

                // Read data from stream
                int nTotalRead = 0;
                // The loop collects partial reads until the full byte count arrives. A return of 0
                // means the stream has ended.
                while (nTotalRead < nByteCount)
                {
                    int nRead = RawRead(buffer, nTotalRead, nByteCount - nTotalRead);
                    if (nRead <= 0)
                        break;
                    nTotalRead += nRead;
                }
                // A short read throws END_OF_FILE, and the bytes already consumed stay consumed.
                if(nTotalRead != nByteCount)
                    Exception.Throw(Exception.CAUSE.END_OF_FILE, "OPL2.Archive.Read");
                
                // Ensure little endian order
                if(!BitConverter.IsLittleEndian)
                {
                    // Byte order is restored per element before the bytes are copied into the
                    // values.
                    for(int i = 0; i < nByteCount; i += nElementSize)
                        Array.Reverse(buffer, i, nElementSize);
                }
                
                // Read values
                Buffer.BlockCopy(buffer, 0, ValueArray, 0, nByteCount);
            }
        }

        //! Archives the given DateTime structure
        public void Write(DateTime Value)
        {
            // The layout is the 8-byte Ticks followed by Kind as a 4-byte int, 12 bytes in all.
            // Read(out DateTime) consumes them in the same order.
            Write(Value.Ticks);
            Write((int)Value.Kind);
        }
        //! Dearchives the DateTime structure
        public void Read(out DateTime Value)
        {
            long Ticks;
            int Kind;
            Read(out Ticks);
            Read(out Kind);
            // The DateTime constructor throws ArgumentOutOfRangeException if the stored ticks are
            // out of range.
            Value = new DateTime(Ticks, (DateTimeKind)Kind);
        }

        //! Archives the given data
        public void Write(string Value)
        {
            // Encode text to bytes
            byte[] bytes = Encoding.Unicode.GetBytes(Value);

            // Check mode
            if (!IsStoring)
                Exception.Throw(Exception.CAUSE.READ_ONLY, "OPL2.Archive.Write");

            // This is the count of UTF-16 code units. For example, "hi" encodes to 4 bytes, giving
            // a count of 2. A null Value makes GetBytes throw before this point.
            int nUnicodeCount = bytes.Length / 2;
            if(nUnicodeCount < 0)
                throw new Exception("Character count is invalid!");

            // The header is negated to mark a UTF-16 payload, so "hi" is written as -2 followed by
            // 4 bytes. An empty string writes only the header 0.
            Write(-nUnicodeCount);
            if (nUnicodeCount > 0)
            {
                // Resolves to Write<byte>(byte[]), which copies the encoded bytes unchanged.
                Write(bytes);
            }
        }
        //! Dearchives the given data
        public void Read(out string Value)
        {
            // Check mode
            if(!IsLoading)
                Exception.Throw(Exception.CAUSE.WRITE_ONLY, "OPL2.Archive.Read");
    
            // Read number of characters
            int nChars;
            // The sign of the header selects the encoding: positive means a UTF-8 byte count,
            // negative means a UTF-16 code-unit count, and zero means an empty string.
            Read(out nChars);

            // Check the encoded byte count against the data available
            long nByteCount = nChars > 0 ? nChars : -2L * nChars;
            // The byte count is computed as a long so that -2 times int.MinValue cannot overflow.
            // For example, a header of -3 gives 6 bytes and a header of 5 gives 5 bytes.
            if (nByteCount > int.MaxValue)
                Exception.Throw(Exception.CAUSE.BAD_SCHEMA, "OPL2.Archive.Read");
            // The budget is checked before allocating, so a large header cannot allocate more than
            // MaxBytes allows.
            if (ByteLimitEnabled && nByteCount > MaxBytes)
                throw new ByteLimitException();
            // On seekable streams a declared length beyond the remaining data fails here, before
            // any allocation.
            if (m_Stream.CanSeek && nByteCount > m_Stream.Length - m_Stream.Position)
                Exception.Throw(Exception.CAUSE.END_OF_FILE, "OPL2.Archive.Read");

            // Interpret final char
            if (nChars > 0)
            {
                // A positive header means nByteCount raw bytes decoded as UTF-8.
                byte[] bytes = new byte[(int)nByteCount];
                Read(bytes);

                Value = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            else if (nChars < 0)
            {
                // A negative header means UTF-16 little-endian bytes, the same form Write(string)
                // produces.
                byte[] bytes = new byte[(int)nByteCount];
                Read(bytes);

                Value = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            else
                Value = "";
        }

        //! Helper method to get bytes of a value
        public static byte[] GetBytes<T>(T Value)
            where T : struct
        {
            // Allocate output buffer
            byte[] bytes = null;

            // Copies the value through a one-element array into a new byte array. On big-endian
            // hosts all the bytes are reversed, so GetBytes(1) gives 01 00 00 00 on any host.
            T[] temp = new T[] { Value };
            bytes = new byte[Buffer.ByteLength(temp)];
            Buffer.BlockCopy(temp, 0, bytes, 0, bytes.Length);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        //! Helper method to get value of buffer contents
        public static T ToValue<T>(byte[] buffer, int Offset)
            where T : struct
        {
            int Count;
            // Same as the overload below, with the consumed byte count discarded.
            return ToValue<T>(buffer, Offset, out Count);
        }

        //! Helper method to get value of buffer contents
        public static T ToValue<T>(byte[] buffer, int Offset, out int Count)
            where T : struct
        {
            // Allocate temporary variable
            T[] temp = new T[1];

            // Get byte count
            Count = Buffer.ByteLength(temp);

            // Copy to fix endianness
            if (!BitConverter.IsLittleEndian)
            {
                // Allocate temp buffer at right size
                byte[] tempBuffer = new byte[Count];
                // On big-endian hosts, Count bytes starting at Offset are copied into a private
                // buffer and reversed there, so the caller's buffer is never changed. Offset then
                // becomes 0 for the final copy.
                Buffer.BlockCopy(buffer, Offset, tempBuffer, 0, tempBuffer.Length);

                // Reverse order of bytes
                Array.Reverse(tempBuffer);

                buffer = tempBuffer;
                Offset = 0;
            }

            // Count reports how far the caller should advance. For example, reading an int at
            // offset 4 gives Count 4, so the next value starts at offset 8.
            Buffer.BlockCopy(buffer, Offset, temp, 0, Count);
            return temp[0];
        }

		//! ContextManager
		public void SaveContext(ArchiveContext context = null)
		{
			// Create new context if not provided
            if (context == null)
            {
                // Without an argument, the new context comes from the current top's CreateNew, so
                // its type follows the current context.
                context = Context.CreateNew();
            }

			// Save a new context
            m_ContextStack.Push(context);
		}

		//! ContextManager
		public void RestoreContext()
		{
			// Restore the previous context if top-level one is not destroyed
			if(m_ContextStack.Count > 1)
			{
				// Only contexts above the base are popped; extra calls do nothing.
				m_ContextStack.Pop();
			}
		}
	};
}
