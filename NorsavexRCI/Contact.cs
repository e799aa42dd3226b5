/*
 * Represents a leaf contact in the address book tree. Its id and password are saved through node
 * data, while the online flag lives only in memory and is reported to the owning folder as a
 * modify notice when it changes.
 */
namespace Norsavex.RCI
{
    class Contact : Node
    {
        private bool online;

        public Contact()
        {
        }

        public Contact(int id, string password)
        {
            Id = id;
            Password = password;
        }

        public int Id { get; set; }

        public string Password { get; set; }

        public bool Online
        {
            get { return online; }
            set
            {
                if (online != value)
                {
                    online = value;
                    Owner?.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateModify(this, null));
                }
            }
        }

        public override string ToString()
        {
            // An unnamed contact shows its id instead, for example "42".
            if (string.IsNullOrEmpty(Name))
                return Id.ToString();
            return base.ToString();
        }

        public override NodeData ToNodeData()
        {
            var result = base.ToNodeData();
            result.Id = Id;
            result.Password = Password;
            return result;
        }

        public override void LoadData(NodeData data)
        {
            base.LoadData(data);
            // Value throws when the data has no Id. Folder.LoadData only creates contacts for
            // entries that carry an Id, so loaded children always have one.
            Id = data.Id.Value;
            Password = data.Password;
        }
    }
}
