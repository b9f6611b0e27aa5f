using System;

namespace SysUtils
{
    /// <summary>
    /// The id of an object of the game server: the object's ident and the serial number that tells
    /// apart the objects that have used that ident in turn. Written as "ident-serial".
    /// </summary>
    public struct UniqueID : IEquatable<UniqueID>
    {
        public static readonly UniqueID Zero = new UniqueID(0, 0);

        public uint nIdent;
        public uint nSerial;

        public UniqueID(uint ident, uint serial)
        {
            nIdent = ident;
            nSerial = serial;
        }


        public bool Equals(UniqueID other)
        {
            return nIdent == other.nIdent && nSerial == other.nSerial;
        }

        public override bool Equals(object obj)
        {
            return obj is UniqueID && Equals((UniqueID)obj);
        }

        public override int GetHashCode()
        {
            return (int)(nIdent * 397 ^ nSerial);
        }

        public static bool operator ==(UniqueID a, UniqueID b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(UniqueID a, UniqueID b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return nIdent + "-" + nSerial;
        }
    }
}
