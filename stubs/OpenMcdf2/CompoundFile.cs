// Stand-in for the OpenMcdf 2.x API that DranoTro calls (CompoundFile, CFItem, CFStorage,
// CFStream); NuGet serves only OpenMcdf 3.x, so the compound-file work is handed on to the
// OpenMcdf 3.3.0 package (referenced under the alias Mcdf3).
extern alias Mcdf3;

using System;
using System.IO;
using System.Linq;
using V3 = Mcdf3::OpenMcdf;

namespace OpenMcdf
{
    /// <summary>
    /// A compound file opened for reading; its root storage is RootStorage. Close releases the
    /// file.
    /// </summary>
    public class CompoundFile
    {
        private readonly V3.RootStorage root;

        public CompoundFile(string fileName)
        {
            root = V3.RootStorage.OpenRead(fileName);
            RootStorage = new CFStorage(root);
        }

        public CFStorage RootStorage { get; }

        public void Close()
        {
            root.Dispose();
        }
    }

    /// <summary>
    /// An entry of a compound file: a storage or a stream.
    /// </summary>
    public abstract class CFItem
    {
        protected CFItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract bool IsStorage { get; }
    }

    public class CFStorage : CFItem
    {
        private readonly V3.Storage storage;

        internal CFStorage(V3.Storage storage) : base(storage.EntryInfo.Name)
        {
            this.storage = storage;
        }

        public override bool IsStorage => true;

        /// <summary>
        /// Throws OpenMcdf's error when the storage holds no stream of that name.
        /// </summary>
        public CFStream GetStream(string streamName)
        {
            return new CFStream(streamName, storage.OpenStream(streamName));
        }

        /// <summary>
        /// Throws OpenMcdf's error when the storage holds no storage of that name.
        /// </summary>
        public CFStorage GetStorage(string storageName)
        {
            return new CFStorage(storage.OpenStorage(storageName));
        }

        public bool TryGetStream(string streamName, out CFStream stream)
        {
            stream = null;
            if (storage.TryOpenStream(streamName, out V3.CfbStream found))
            {
                stream = new CFStream(streamName, found);
            }
            return stream != null;
        }

        public bool TryGetStorage(string storageName, out CFStorage child)
        {
            child = null;
            if (storage.TryOpenStorage(storageName, out V3.Storage found))
            {
                child = new CFStorage(found);
            }
            return child != null;
        }

        /// <summary>
        /// Calls action for each entry of this storage, and with recursive also for the entries of
        /// every storage below it.
        /// </summary>
        public void VisitEntries(Action<CFItem> action, bool recursive)
        {
            foreach (V3.EntryInfo entry in storage.EnumerateEntries().ToList())
            {
                if (entry.Type == V3.EntryType.Storage)
                {
                    CFStorage child = GetStorage(entry.Name);
                    action(child);
                    if (recursive)
                    {
                        child.VisitEntries(action, true);
                    }
                }
                else
                {
                    action(GetStream(entry.Name));
                }
            }
        }
    }

    public class CFStream : CFItem
    {
        private readonly Stream stream;

        internal CFStream(string name, Stream stream) : base(name)
        {
            this.stream = stream;
        }

        public override bool IsStorage => false;

        /// <summary>
        /// The whole content of the stream.
        /// </summary>
        public byte[] GetData()
        {
            byte[] data = new byte[stream.Length];
            stream.Position = 0;
            int read = 0;
            while (read < data.Length)
            {
                int count = stream.Read(data, read, data.Length - read);
                if (count == 0)
                {
                    throw new EndOfStreamException();
                }
                read += count;
            }
            return data;
        }
    }
}
