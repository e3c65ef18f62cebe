/*
 * Defines the row stored in a table named LocalObject: a serialized payload string, its last
 * modification time, and a tag for the kind of object it holds.
 */
using System;
using Akavache;
using Akavache.Sqlite3.Internal;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage.Model
{
    [Table("LocalObject")]
    public class LocalObject
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string Data { get; set; }
        
        public DateTime LastModified { get; set; }
        
        public LocalObjectType ObjectType { get; set; }
    }

    public enum LocalObjectType
    {
        Holds,
        Checkouts,
        Account,
        Auth,
        PlatformUrl,
        EphemeralHolds,
        Library,
        Notifications
    }
}
