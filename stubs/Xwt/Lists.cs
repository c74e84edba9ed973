// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// data fields, list and tree stores, cell views and the list, list box and tree views.
using System;
using System.Collections.Generic;

namespace Xwt
{
    /// <summary>
    /// Xwt also has Vertical, which is absent here.
    /// </summary>
    public enum GridLines
    {
        None = (int)Gtk.TreeViewGridLines.None,
        Horizontal = (int)Gtk.TreeViewGridLines.Horizontal,
        Both = (int)Gtk.TreeViewGridLines.Both
    }

    public enum SelectionMode
    {
        Single = (int)Gtk.SelectionMode.Single,
        Multiple = (int)Gtk.SelectionMode.Multiple
    }

    /// <summary>A store column; its Index is given when a store is built from it.</summary>
    public abstract class DataField
    {
        internal DataField()
        {
        }

        public int Index { get; internal set; }

        internal abstract object Default { get; }
    }

    public class DataField<T> : DataField
    {
        internal override object Default { get { return default(T); } }
    }

    public interface IListDataSource
    {
        int RowCount { get; }
        object GetValue(int row, int column);
        void SetValue(int row, int column, object value);
    }

    /// <summary>
    /// Both stores keep their values in managed arrays; the GTK model only holds, in its single
    /// int column, the number of each row's array.
    /// </summary>
    interface IStore
    {
        Gtk.TreeModel Model { get; }
        object[] Row(int id);
    }

    /// <summary>
    /// This store has no RemoveRow, Clear or InsertRowAfter, unlike Xwt's, so rows can only be
    /// appended.
    /// </summary>
    public class ListStore : IListDataSource, IStore
    {
        readonly Gtk.ListStore model = new Gtk.ListStore(typeof(int));
        readonly List<object[]> rows = new List<object[]>();
        readonly DataField[] fields;
        internal bool Bound;

        public ListStore(params DataField[] fields)
        {
            this.fields = fields;
            for (int i = 0; i < fields.Length; i++)
                fields[i].Index = i;
        }

        public int RowCount { get { return rows.Count; } }

        public int AddRow()
        {
            var row = new object[fields.Length];
            for (int i = 0; i < row.Length; i++)
                row[i] = fields[i].Default;
            rows.Add(row);
            model.AppendValues(rows.Count - 1);
            return rows.Count - 1;
        }

        public object GetValue(int row, int column)
        {
            return rows[row][column];
        }

        public T GetValue<T>(int row, DataField<T> field)
        {
            return (T)rows[row][field.Index];
        }

        /// <summary>Once shown in a view, a change redraws its row.</summary>
        public void SetValue(int row, int column, object value)
        {
            rows[row][column] = value;
            if (Bound)
            {
                var path = new Gtk.TreePath(new[] { row });
                Gtk.TreeIter iter;
                model.GetIter(out iter, path);
                model.EmitRowChanged(path, iter);
            }
        }

        public void SetValue<T>(int row, DataField<T> field, T value)
        {
            SetValue(row, field.Index, value);
        }

        Gtk.TreeModel IStore.Model { get { return model; } }

        object[] IStore.Row(int id)
        {
            return rows[id];
        }
    }

    public class TreePosition
    {
        internal readonly Gtk.TreeIter Iter;

        internal TreePosition(Gtk.TreeIter iter)
        {
            Iter = iter;
        }
    }

    public class TreeStore : IStore
    {
        internal readonly Gtk.TreeStore Model = new Gtk.TreeStore(typeof(int));
        readonly List<object[]> nodes = new List<object[]>();
        readonly DataField[] fields;

        public TreeStore(params DataField[] fields)
        {
            this.fields = fields;
            for (int i = 0; i < fields.Length; i++)
                fields[i].Index = i;
        }

        internal int NewNode()
        {
            var node = new object[fields.Length];
            for (int i = 0; i < node.Length; i++)
                node[i] = fields[i].Default;
            nodes.Add(node);
            return nodes.Count - 1;
        }

        internal object[] Node(Gtk.TreeIter iter)
        {
            return nodes[(int)Model.GetValue(iter, 0)];
        }

        public TreeNavigator AddNode()
        {
            return new TreeNavigator(this, Model.AppendValues(NewNode()));
        }

        public object GetValue(TreePosition position, int column)
        {
            return Node(position.Iter)[column];
        }

        Gtk.TreeModel IStore.Model { get { return Model; } }

        object[] IStore.Row(int id)
        {
            return nodes[id];
        }
    }

    /// <summary>A cursor on one node; each move returns the same navigator, now on the new node.</summary>
    public class TreeNavigator
    {
        readonly TreeStore store;
        Gtk.TreeIter iter;

        internal TreeNavigator(TreeStore store, Gtk.TreeIter iter)
        {
            this.store = store;
            this.iter = iter;
        }

        /// <summary>
        /// The value goes straight into the managed node with no row-changed signal, so a tree
        /// already on screen is not told of the change, whereas Xwt's navigator updates the view.
        /// </summary>
        public TreeNavigator SetValue<T>(DataField<T> field, T value)
        {
            store.Node(iter)[field.Index] = value;
            return this;
        }

        public TreeNavigator AddChild()
        {
            iter = store.Model.AppendValues(iter, store.NewNode());
            return this;
        }

        public TreeNavigator InsertAfter()
        {
            iter = store.Model.InsertNodeAfter(iter);
            store.Model.SetValue(iter, 0, store.NewNode());
            return this;
        }
    }

    public abstract class CellView
    {
        internal readonly DataField Field;

        internal CellView(DataField field)
        {
            Field = field;
        }

        public string Name { get; set; }

        internal abstract Gtk.CellRenderer CreateRenderer(ListViewBase view);
        internal abstract void Render(Gtk.CellRenderer renderer, object value);
    }

    public class TextCellView : CellView
    {
        public TextCellView(DataField field) : base(field)
        {
        }

        internal override Gtk.CellRenderer CreateRenderer(ListViewBase view)
        {
            return new Gtk.CellRendererText();
        }

        internal override void Render(Gtk.CellRenderer renderer, object value)
        {
            ((Gtk.CellRendererText)renderer).Text = Convert.ToString(value);
        }
    }

    public class CheckBoxCellView : CellView
    {
        public CheckBoxCellView(DataField<bool> field) : base(field)
        {
        }

        /// <summary>An editable box writes its new state back into the store.</summary>
        public bool Editable { get; set; }

        internal override Gtk.CellRenderer CreateRenderer(ListViewBase view)
        {
            var toggle = new Gtk.CellRendererToggle { Activatable = Editable };
            toggle.Toggled += (sender, args) =>
            {
                // Xwt's CheckBoxCellView raises a Toggled event; none is raised here, and the
                // store is written directly.
                if (Editable) view.Toggle(args.Path, Field.Index);
            };
            return toggle;
        }

        internal override void Render(Gtk.CellRenderer renderer, object value)
        {
            ((Gtk.CellRendererToggle)renderer).Active = value is bool && (bool)value;
        }
    }

    public class ListViewColumn
    {
        internal readonly CellView View;

        internal ListViewColumn(string title, CellView view)
        {
            Title = title;
            View = view;
        }

        public string Title { get; }
    }

    public class ListViewColumnCollection : ItemCollection<ListViewColumn>
    {
        internal ListViewColumnCollection(ListViewBase view)
            : base((index, column) => view.Tree.InsertColumn(view.CreateColumn(column), index),
                () =>
                {
                    foreach (var column in view.Tree.Columns) view.Tree.RemoveColumn(column);
                })
        {
        }

        /// <summary>A bool field is shown as a check box, any other as text.</summary>
        public void Add(string title, DataField field)
        {
            var check = field as DataField<bool>;
            Add(title, check != null ? new CheckBoxCellView(check) : (CellView)new TextCellView(field));
        }

        public void Add(string title, CellView view)
        {
            Add(new ListViewColumn(title, view));
        }
    }

    /// <summary>What the list, list box and tree views share: a GTK tree view in a scrolled window.</summary>
    public abstract class ListViewBase : Widget
    {
        internal readonly Gtk.TreeView Tree;
        readonly Gtk.ScrolledWindow scroll;
        IStore store;

        internal ListViewBase() : base(new Gtk.TreeView(), new Gtk.ScrolledWindow())
        {
            Tree = (Gtk.TreeView)Native;
            scroll = (Gtk.ScrolledWindow)Outer.Child;
            scroll.ShadowType = Gtk.ShadowType.In;
            scroll.Add(Tree);
            Tree.Show();
            Columns = new ListViewColumnCollection(this);
            Tree.Selection.Changed += (sender, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public ListViewColumnCollection Columns { get; }
        public bool HeadersVisible { get { return Tree.HeadersVisible; } set { Tree.HeadersVisible = value; } }
        public GridLines GridLinesVisible { get { return (GridLines)Tree.EnableGridLines; } set { Tree.EnableGridLines = (Gtk.TreeViewGridLines)value; } }
        public SelectionMode SelectionMode { get { return (SelectionMode)Tree.Selection.Mode; } set { Tree.Selection.Mode = (Gtk.SelectionMode)value; } }
        public bool BorderVisible { set { scroll.ShadowType = value ? Gtk.ShadowType.In : Gtk.ShadowType.None; } }

        public event EventHandler SelectionChanged;

        internal void Bind(IStore store)
        {
            this.store = store;
            Tree.Model = store?.Model;
        }

        internal Gtk.TreeViewColumn CreateColumn(ListViewColumn column)
        {
            var result = new Gtk.TreeViewColumn { Title = column.Title, Resizable = true };
            var view = column.View;
            var renderer = view.CreateRenderer(this);
            result.PackStart(renderer, false);
            result.SetCellDataFunc(renderer, (Gtk.TreeCellDataFunc)((col, cell, model, iter) =>
                view.Render(cell, store.Row((int)model.GetValue(iter, 0))[view.Field.Index])));
            return result;
        }

        internal void Toggle(string path, int column)
        {
            var treePath = new Gtk.TreePath(path);
            Gtk.TreeIter iter;
            store.Model.GetIter(out iter, treePath);
            var row = store.Row((int)store.Model.GetValue(iter, 0));
            row[column] = !(row[column] is bool && (bool)row[column]);
            store.Model.EmitRowChanged(treePath, iter);
        }
    }

    /// <summary>
    /// Empty here, while Xwt's ListViewRowEventArgs carries RowIndex; a RowActivated handler has to
    /// read SelectedRow instead.
    /// </summary>
    public class ListViewRowEventArgs : EventArgs
    {
    }

    public class ListView : ListViewBase
    {
        IListDataSource source;

        public ListView()
        {
            Tree.RowActivated += (sender, e) => RowActivated?.Invoke(this, new ListViewRowEventArgs());
        }

        public IListDataSource DataSource
        {
            get { return source; }
            set
            {
                source = value;
                var store = value as ListStore;
                if (store != null) store.Bound = true;
                // Only a ListStore or null can be bound here: any other IListDataSource fails this
                // cast with InvalidCastException, unlike Xwt, which takes any data source.
                Bind((IStore)value);
            }
        }

        /// <summary>The first selected row, or -1.</summary>
        public int SelectedRow
        {
            get
            {
                var rows = Tree.Selection.GetSelectedRows();
                return rows.Length > 0 ? rows[0].Indices[0] : -1;
            }
        }

        /// <summary>Raises SelectionChanged when the row was not selected yet.</summary>
        public void SelectRow(int row)
        {
            Tree.Selection.SelectPath(new Gtk.TreePath(new[] { row }));
        }

        public void UnselectAll()
        {
            Tree.Selection.UnselectAll();
        }

        public void ScrollToRow(int row)
        {
            Tree.ScrollToCell(new Gtk.TreePath(new[] { row }), null, false, 0, 0);
        }

        public event EventHandler<ListViewRowEventArgs> RowActivated;
    }

    /// <summary>
    /// A list without headers showing its cell views side by side. Each view gets a column of its
    /// own, otherwise GTK 2 would toggle a check box on a click anywhere in the row.
    /// </summary>
    public class ListBox : ListView
    {
        public ListBox()
        {
            Tree.HeadersVisible = false;
            Views = new ItemCollection<CellView>((index, view) => Tree.InsertColumn(CreateColumn(new ListViewColumn("", view)), index));
        }

        public ItemCollection<CellView> Views { get; }
    }

    public class TreeView : ListViewBase
    {
        TreeStore source;

        public TreeStore DataSource
        {
            get { return source; }
            set
            {
                source = value;
                Bind(value);
            }
        }

        public TreePosition SelectedRow
        {
            get
            {
                Gtk.TreeIter iter;
                return Tree.Selection.GetSelected(out iter) ? new TreePosition(iter) : null;
            }
        }

        /// <summary>GTK 2 has no setting for expander animations; kept as a plain value.</summary>
        public bool AnimationsEnabled { get; set; }

        public void ExpandAll()
        {
            Tree.ExpandAll();
        }
    }
}
