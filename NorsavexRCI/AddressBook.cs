/*
 * Gives static access to the single address book. Instance loads it on first use from
 * address-book.json in the application data folder, after copying any existing file to a .backup,
 * and Save writes it back to the same file. GetContacts and FindImpl walk the folder tree
 * recursively, either collecting contact ids or yielding the contacts that match an id.
 */
using System.Collections.Generic;
using System.IO;

namespace Norsavex.RCI
{
    partial class AddressBook
    {
        public static void Save()
        {
            Instance.SaveCore();
        }

        /// <summary>
        /// Collects the id of every contact under node, or under the whole book when node is null,
        /// in depth-first order. Passing a contact directly yields just its own id.
        /// </summary>
        public static int[] GetContacts(Node node = null)
        {
            void fillList(Node n, IList<int> items)
            {
                if (n is Contact contact)
                {
                    items.Add(contact.Id);
                    return;
                }
                if (n is Folder folder)
                    foreach (var child in folder.Items)
                        fillList(child, items);
            }

            List<int> result = new();
            fillList(node ?? Instance, result);
            return result.ToArray();
        }

        /// <summary>
        /// Lazily yields matches in depth-first order, descending into each folder as soon as it is
        /// reached. Duplicate ids therefore all appear, which FindAll relies on.
        /// </summary>
        private static IEnumerable<Contact> FindImpl(IEnumerable<Node> nodes, int id)
        {
            foreach (var node in nodes)
            {
                if (node is Contact contact && contact.Id == id)
                    yield return contact;
                if (node is Folder folder)
                {
                    foreach (var inner in FindImpl(folder.Items, id))
                        yield return inner;
                }
            }
        }

        public static AddressBook Instance
        {
            get
            {
                // The first access loads from disk, and later calls return the same cached book.
                return instance ?? (instance = FromFile(FileName));
            }
        }

        private static string FileName
        {
            get { return Path.Combine(App.AppData, "address-book.json"); }
        }

        private static AddressBook FromFile(string fileName)
        {
            // Overwrites any earlier backup with the current file before reading it, so the
            // previous contents are kept after a later Save.
            if (File.Exists(fileName))
                File.Copy(fileName, fileName + ".backup", true);
            AddressBook result = new();
            NodeData data = NodeData.FromFile(fileName);
            // With no file present, the book starts empty.
            if (data != null)
                result.LoadData(data);
            return result;
        }
    }
}
