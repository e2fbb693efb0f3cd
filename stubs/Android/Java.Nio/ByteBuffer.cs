// Stand-in for Java.Nio.ByteBuffer: a big-endian buffer over a byte array with a position.
using System;
using System.Buffers.Binary;

namespace Java.Nio
{
    /// <summary>
    /// A byte array read and written big-endian at one position, with no limit or mark, so
    /// Remaining always counts to the array's end.
    /// </summary>
    public sealed class ByteBuffer : Java.Lang.Object
    {
        private readonly byte[] _data;
        private int _position;

        private ByteBuffer(byte[] data)
        {
            _data = data;
        }

        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);

        public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);

        public ByteBuffer Put(byte[] src)
        {
            // There is no room check: too little space throws .NET's argument exception here, not
            // Java's BufferOverflowException.
            Buffer.BlockCopy(src, 0, _data, _position, src.Length);
            _position += src.Length;
            return this;
        }

        public ByteBuffer PutInt(int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(_data.AsSpan(_position, 4), value);
            _position += 4;
            return this;
        }

        public ByteBuffer Get(byte[] dst)
        {
            if (dst.Length > Remaining())
            {
                throw new BufferUnderflowException();
            }
            Buffer.BlockCopy(_data, _position, dst, 0, dst.Length);
            _position += dst.Length;
            return this;
        }

        public int Int
        {
            get
            {
                if (Remaining() < 4)
                {
                    throw new BufferUnderflowException();
                }
                var value = BinaryPrimitives.ReadInt32BigEndian(_data.AsSpan(_position, 4));
                _position += 4;
                return value;
            }
        }

        public ByteBuffer Rewind()
        {
            _position = 0;
            return this;
        }

        public int Remaining() => _data.Length - _position;
    }

    public class BufferUnderflowException : Java.Lang.RuntimeException
    {
        public BufferUnderflowException() : base("buffer underflow")
        {
        }
    }
}
