using System;
using QualiPmsiSSR.Models;
using System.IO;

namespace QualiPmsiSSR.Views
{
    //Page Controle Qualité
    //Liste les stats servant a la méthode d'appariement des séjours dits similaires par l'ATIH
    class QualityControlView : Xwt.HBox
    {
        const string TEXT = "Cliquez sur une requête pour afficher ses résultats";
        QualityControlModel model;
        Xwt.ListView listView = new Xwt.ListView();
        Xwt.Label label = new Xwt.Label(TEXT);

        string currentNode;
        Xwt.ListStore listStore;
        Xwt.Drawing.Image imgArrowLeft;
        Xwt.Drawing.Image imgArrowDown;
        Xwt.ImageView imgArrow = new Xwt.ImageView();

        public QualityControlView(QualityControlModel model)
        {
            this.model = model;

            //Charge les fleches grises et vertes qui indique ou sont les résultats d'un Controle de Qualité qui a déjà été lancé
            imgArrowLeft = Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "ArrowLeftGreen.png")).Scale(0.2);
            imgArrowDown = Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "ArrowDownGreen.png")).Scale(0.2);
            imgArrow = new Xwt.ImageView(imgArrowLeft);

            initialize();
        }

        void initialize()
        {
            listView.HeadersVisible = true;
            listView.GridLinesVisible = Xwt.GridLines.Both;

            var tree = new Xwt.TreeView();
            tree.MinWidth = 380;
            tree.HeadersVisible = false;
            tree.GridLinesVisible = Xwt.GridLines.None;
            tree.AnimationsEnabled = true;
            Xwt.DataField<string> arboField = new Xwt.DataField<string>();

            //Crée l'arborescence des requêtes de Controle de Qualité en partant des noms du fichier SQL
            var tStore = new Xwt.TreeStore(arboField);
            tree.Columns.Add("", arboField);
            string lastRoot = "";
            Xwt.TreeNavigator lastDir = null;
            foreach (var query in model.Queries)
            {
                //Chaque requête contient son niveau dans le titre :-> l1: |
                string[] keys = query.Key.Split(':');
                string root = keys[0].Trim(); //Exemple : l1:
                string child = keys[1].Trim(); //Exemple : nb sejours MET-tif avec match racine

                // Grouping only compares with the previous key, so queries of one level must
                // follow each other in the file or the level appears as several roots.
                if (root != lastRoot)
                {
                    lastRoot = root;
                    lastDir = tStore.AddNode().SetValue(arboField, root)
                    .AddChild().SetValue(arboField, child);
                }
                else
                {
                    // Siblings are inserted after the previous child, so the order on screen
                    // follows the file order.
                    lastDir.InsertAfter().SetValue(arboField, child);
                }
            }
            tree.DataSource = tStore;
            tree.ExpandAll();
            tree.SelectionChanged += tree_SelectionChanged;

            var btn = new Xwt.Button(" Copier toutes les lignes pour Excel ");
            btn.Clicked += (sender, e) =>
            {
                Controller.CopyToClipboard(model.ColumnNames, listStore);
            };

            var hbox = new Xwt.HBox();
            hbox.PackStart(imgArrow);
            hbox.PackStart(label);
            hbox.PackEnd(btn);

            var vbox = new Xwt.VBox();
            vbox.PackStart(hbox);
            vbox.PackStart(listView, true);
            PackStart(tree);
            PackStart(vbox, true);
        }

        void tree_SelectionChanged(object sender, EventArgs e)
        {
            var treeView = (Xwt.TreeView)sender;
            treeView.Cursor = listView.Cursor = Xwt.CursorType.Wait;
            // Clicking the same node again is ignored, which avoids rerunning a possibly long
            // query; the cursor is still reset below.
            if (treeView.SelectedRow != null && treeView.DataSource.GetValue(treeView.SelectedRow, 0).ToString() != currentNode)
            {
                currentNode = treeView.DataSource.GetValue(treeView.SelectedRow, 0).ToString();
                label.Text = TEXT;
                imgArrow.Image = imgArrowLeft;
                listView.Columns.Clear();
                // An empty name means the node is a level root, not a query, so the list stays
                // cleared, there is nothing to copy and the arrow points left.
                listStore = null;
                string queryName = model.FindQueryEndWith(currentNode);
                if (queryName != "")
                {
                    listStore = model.ExecQuery(queryName);
                    imgArrow.Image = imgArrowDown; //Point de terminaison de l'arborescence, on peut lancer la requête
                    // Above 9000 rows the list is not bound, to keep the view responsive; the
                    // store is still kept, so the copy button exports all rows.
                    if (listStore.RowCount > 9000)
                    {
                        label.Text = "Le filtre actuel regroupe trop de séjours pour afficher les " + listStore.RowCount.ToString() + " lignes !";
                    }
                    else
                    {
                        label.Text = listStore.RowCount.ToString() + " lignes";
                        listView.DataSource = listStore;
                        for (int i = 0; i < model.Columns.Length; i++)
                        {
                            listView.Columns.Add(model.ColumnNames[i], model.Columns[i]);
                        }
                    }
                }
            }
            treeView.Cursor = listView.Cursor = Xwt.CursorType.Arrow;
        }
    }
}
