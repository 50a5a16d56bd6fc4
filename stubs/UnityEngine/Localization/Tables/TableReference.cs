// Stand-in for UnityEngine.Localization.Tables.TableReference and TableEntryReference (Localization package):
// the name of a string table and the key (or key id) of an entry in it.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        public string TableCollectionName { get; set; }

        internal bool IsEmpty => string.IsNullOrEmpty(TableCollectionName);

        public static implicit operator TableReference(string tableCollectionName) =>
            new TableReference { TableCollectionName = tableCollectionName };

        public override string ToString() => TableCollectionName ?? string.Empty;
    }

    [Serializable]
    public struct TableEntryReference
    {
        public string Key { get; set; }

        public long KeyId { get; set; }

        internal bool IsEmpty => string.IsNullOrEmpty(Key) && KeyId == 0;

        /// <summary>The key, or the key id as text when the entry is named by id.</summary>
        internal string KeyText => !string.IsNullOrEmpty(Key) ? Key : KeyId != 0 ? KeyId.ToString() : string.Empty;

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };

        public override string ToString() => KeyText;
    }
}
