using System.Collections.Generic;
using System.IO;

namespace RingRunner.ContentGenerator
{
    /// <summary>
    /// One uncompressed .xnb file in MonoGame's layout: the "XNB" header, the list of type readers,
    /// the count of shared resources, the primary object, then the shared resources.
    /// </summary>
    public class Xnb
    {
        public const string Content = "Microsoft.Xna.Framework.Content.";
        public const string Xna = ", MonoGame.Framework";
        public const string Game = ", CydeTia";

        private readonly List<string> Readers = new List<string>();
        private readonly MemoryStream Body = new MemoryStream();
        public readonly BinaryWriter W;
        public int SharedCount;

        /// <summary>
        /// Writers of the shared resources that follow the primary object.
        /// </summary>
        public readonly List<System.Action<Xnb>> PendingShared = new List<System.Action<Xnb>>();

        public Xnb()
        {
            W = new BinaryWriter(Body);
        }

        /// <summary>
        /// The 1-based index of a reader in the file's list, added on first use. A reader that
        /// another reader looks up by its target type (array elements, enum values) is added too.
        /// </summary>
        public int Reader(string name)
        {
            int index = Readers.IndexOf(name);
            if (index < 0)
            {
                Readers.Add(name);
                index = Readers.Count - 1;
            }
            return index + 1;
        }

        /// <summary>
        /// Writes the reader index that precedes an object read through ReadObject.
        /// </summary>
        public void Object(string reader)
        {
            W.Write7BitEncodedInt(Reader(reader));
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            MemoryStream head = new MemoryStream();
            BinaryWriter h = new BinaryWriter(head);
            h.Write7BitEncodedInt(Readers.Count);
            foreach (string reader in Readers)
            {
                h.Write(reader);
                h.Write(0);
            }
            h.Write7BitEncodedInt(SharedCount);

            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                // 'd' is the DesktopGL platform, 5 the XNB version, 0 the flags (not compressed).
                file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
                file.Write((int)(10 + head.Length + Body.Length));
                file.Write(head.ToArray());
                file.Write(Body.ToArray());
            }
        }
    }
}
