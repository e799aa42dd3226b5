using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.Example
{
    /// <summary>
    /// What ListsForm shows: the ListView's columns and rows, the ListBox's fruits and the
    /// GridView's people.
    /// </summary>
    public sealed class ListsContext : NotifyPropertyChangedImpl
    {
        private string fruit;

        public ListsContext(int rowCount)
        {
            var rows = Enumerable.Range(1, rowCount).Select(i => new RowItem("Row " + i, i)).ToList();
            Rows = new RowsProvider(rows);
            Columns = new List<ListViewColumnPrototype>
            {
                new ListViewColumnPrototype("Name", "Name", sortable: Rows.CreateSortable(r => r.Name)),
                new ListViewColumnPrototype("Number", "Number", sortable: Rows.CreateSortable(r => r.Number)),
            };
            Fruits = new List<string> { "Apple", "Banana", "Cherry", "Grape", "Lemon" };
            People = new List<Person>
            {
                new Person { Name = "Ann", Age = 31, Born = new DateTime(1994, 3, 2), Active = true },
                new Person { Name = "Bob", Age = 45, Born = new DateTime(1980, 11, 20) },
            };
        }

        public List<ListViewColumnPrototype> Columns { get; private set; }

        public RowsProvider Rows { get; private set; }

        public List<string> Fruits { get; private set; }

        public string Fruit
        {
            get { return fruit; }
            set { Set(ref fruit, value, Comparand.CompareString, new PropertyChangedEventArgs("Fruit")); }
        }

        public List<Person> People { get; private set; }

        /// <summary>
        /// A committed label edit is written into the row.
        /// </summary>
        public void OnAfterLabelEditing(object sender, AfterLabelEditingEventArgs e)
        {
            if (e.Context == EndLabelEditContext.Commit && e.Item != null)
                ((ListView)sender).Accessor.Set(e.Item, e.Member, e.Text);
        }
    }

    public sealed class RowItem : INotifyPropertyChanged
    {
        private string name;

        public RowItem(string name, int number)
        {
            this.name = name;
            Number = number;
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public int Number { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public sealed class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public DateTime Born { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// Hands out pages of rows asynchronously (completed later on the caller's thread) in the
    /// order of the column last sorted.
    /// </summary>
    public sealed class RowsProvider : IItemsDataProvider, IItemsDataProviderSelectionStore
    {
        private readonly List<RowItem> rows;
        private readonly List<Sortable> sortables = new List<Sortable>();

        public RowsProvider(List<RowItem> rows)
        {
            this.rows = rows;
        }

        public bool LockScroll
        {
            get { return false; }
        }

        /// <summary>
        /// A header click turns the column's order to ascending, then toggles it; the other
        /// columns go back to none, and the rows are sorted and reloaded.
        /// </summary>
        public Sortable CreateSortable<TKey>(Func<RowItem, TKey> key)
        {
            var sortable = new Sortable();
            sortable.QueryOrder += (s, e) => e.Order = e.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            sortable.OrderChanged += (s, e) =>
            {
                if (sortable.Order == SortOrder.None)
                    return;
                foreach (var other in sortables.Where(o => o != sortable))
                    other.Order = SortOrder.None;
                var sorted = sortable.Order == SortOrder.Ascending ? rows.OrderBy(key).ToList() : rows.OrderByDescending(key).ToList();
                rows.Clear();
                rows.AddRange(sorted);
                Reset?.Invoke(this, new ItemsDataProviderResetEventArgs(this));
            };
            sortables.Add(sortable);
            return sortable;
        }

        public void GetItemsAsync(int index, int count, OperationCompletedHandler<GetItemsResult> completed, object userData)
        {
            var items = rows.Skip(index).Take(count).Cast<object>().ToArray();
            var e = new OperationCompletedEventArgs<GetItemsResult>(new GetItemsResult(index, rows.Count, items), null, false, userData);
            var context = SynchronizationContext.Current;
            if (context == null)
                completed(e);
            else
                context.Post(_ => completed(e), null);
        }

        bool IItemsDataProviderSelectionStore.IsItemSelected(object item)
        {
            return false;
        }

        public event EventHandler<ItemsDataProviderResetEventArgs> Reset;
    }
}
