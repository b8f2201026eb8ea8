/*
 * Lets .NET sockets address a Unix domain socket by file path, converting between the path and the
 * raw SocketAddress layout: a two-byte family header, then the UTF-8 path and a terminating zero.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace System.Net
{
    /** PortedUnixEndPoint is a EndPoint on .NET that is backed by a Unix
     *  filesystem path (Unix Domain Socket address).
     **/
    public class PortedUnixEndPoint : EndPoint
    {
        private string filename;

        public PortedUnixEndPoint(string filename)
        {
            if (filename == null)           throw new ArgumentNullException("filename");
            if (filename == String.Empty)   throw new ArgumentException("Cannot be empty.", "filename");

            this.filename = filename;
        }

        public string Filename
        {
            get { return filename; }
            set { this.filename = value; }
        }

        public override AddressFamily AddressFamily
        {
            get { return AddressFamily.Unix; }
        }

        /// <summary>
        /// A size of 2 means only the family is present, giving an endpoint with an empty filename;
        /// the constructor rejects empty names, so a placeholder is passed and the field cleared.
        /// Otherwise bytes after the header are read up to the first zero or the end, so a 14-byte
        /// address holding "/tmp/a.sock" and its zero yields "/tmp/a.sock".
        /// </summary>
        public override EndPoint Create(SocketAddress socketAddress)
        {
            int defaultSize = 2;

            if (socketAddress.Size == defaultSize)
            {
                PortedUnixEndPoint unixEndPoint = new PortedUnixEndPoint("a");
                unixEndPoint.filename = "";

                return unixEndPoint;
            }

            int size = socketAddress.Size - 2;
            byte[] nameBytes = new byte[size];

            for (int i = 0; i < nameBytes.Length; i++)
            {
                nameBytes[i] = socketAddress[2 + i];

                if (nameBytes[i] == 0)
                {
                    size = i;
                    break;
                }
            }

            string fileName = Encoding.UTF8.GetString(nameBytes, 0, size);

            return new PortedUnixEndPoint(fileName);
        }

        public override SocketAddress Serialize()
        {
            byte[] nameBytes = Encoding.UTF8.GetBytes(filename);

            // Size is header plus path plus terminator, for example 2 + 11 + 1 = 14 bytes for
            // "/tmp/a.sock".
            SocketAddress socketAddress = new SocketAddress(AddressFamily, 2 + nameBytes.Length + 1);

            for (int i = 0; i < nameBytes.Length; i++)
                socketAddress[2 + i] = nameBytes[i];

            socketAddress[2 + nameBytes.Length] = 0; /* Add 0 byte to end. */

            return socketAddress;
        }

        public override string ToString()
        {
            return filename;
        }

        public override int GetHashCode()
        {
            return filename.GetHashCode();
        }

        /// <summary>
        /// Endpoints are equal when their filenames match exactly, consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            PortedUnixEndPoint ep = obj as PortedUnixEndPoint;
            if (ep == null)
                return false;

            return (ep.filename == this.filename);
        }
    }
}
