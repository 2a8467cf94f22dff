/*
 * Names one networked object on both ends of the link: the creating user's id and the object's id
 * within that user, the two halves of the game's own object id. Two refs are equal when both halves
 * are, so a ref can key a dictionary.
 */
using System;

namespace GallanexLink
{
    public struct ZdoRef : IEquatable<ZdoRef>
    {
        public long User;
        public uint Id;

        public ZdoRef(long user, uint id)
        {
            User = user;
            Id = id;
        }

        public bool Equals(ZdoRef other) => User == other.User && Id == other.Id;

        public override bool Equals(object obj) => obj is ZdoRef other && Equals(other);

        public override int GetHashCode() => User.GetHashCode() * 31 + (int)Id;

        public static bool operator ==(ZdoRef a, ZdoRef b) => a.Equals(b);

        public static bool operator !=(ZdoRef a, ZdoRef b) => !a.Equals(b);

        public override string ToString() => User + ":" + Id;
    }
}
