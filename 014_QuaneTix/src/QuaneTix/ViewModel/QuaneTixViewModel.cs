/*
 * Loads report records from a fixed XML file into a shared, observable list of RepItemModel rows
 * and reorders that list on request. The constructor calls LoadData only while the static Items is
 * still null, so later instances reuse the already-filled static collections. LoadData builds one
 * model per child of the root element. getSortBasedItems then sorts them newest-first by Datetime
 * text and copies that order into both Items and sortBasedItems. sortItem restarts from the
 * sortBasedItems snapshot, sorts by one text column and refills Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using QuaneTix.Base;

namespace QuaneTix.ViewModel
{
    public class QuaneTixViewModel : SyraTro.Base.ModelBase
    {

        #region コンストラクタ
        public QuaneTixViewModel()
        {
            // Because Items is static, only the first instance creates the lists and loads; later
            // instances skip this block. sortBasedItems must exist before LoadData runs, since
            // getSortBasedItems clears it.
            if (Items == null)
            {
                Items = new ObservableCollection<RepItemModel>();
                sortBasedItems = new List<RepItemModel>();
                LoadData();
            }
        }

        #endregion コンストラクタ
        #region プロパティ

        /// <summary>
        /// タイルリスト
        /// </summary>
        static public ObservableCollection<RepItemModel> Items { get; set; }

        /// <summary>
        /// Snapshot of the rows in newest-first load order. sortItem copies from it, so each sort
        /// starts from the same baseline rather than from the previous sort's result.
        /// </summary>
        static public List<RepItemModel> sortBasedItems { get; set; }

        #endregion プロパティ

        #region パブリック変数

        /// <summary>
        /// The field initializer runs before the constructor body, so the first load always uses
        /// this default path. A later LoadData call reads whatever value is set then.
        /// </summary>
        public String xmlPathRep = "C:\\ProgramData\\Solvimex\\ZALVINIA\\reportresult.xml";

        #endregion パブリック変数
        #region パブリック・メソッド

        /// <summary>
        /// データ読込。
        /// </summary>
        public void LoadData()
        {
            // Clearing first makes a reload replace the previous rows instead of appending to
            // them.
            Items.Clear();
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            document.XmlResolver = null;
            // A missing file leaves Items empty, and getSortBasedItems still runs and empties
            // sortBasedItems too.
            if (File.Exists(xmlPathRep))
            {
                document.Load(xmlPathRep);
                XmlNodeList nodeList = document.DocumentElement.ChildNodes;
                for (Int32 nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++)
                {
                    // Fields are read by position, children 0 to 5. A record with fewer than six
                    // child nodes gives a null node, and InnerText throws. That stops the load
                    // with the earlier rows left in Items and no sort applied.
                    var serial = nodeList[nodeIndex].ChildNodes[0].InnerText;
                    var date = nodeList[nodeIndex].ChildNodes[1].InnerText;
                    var cate = nodeList[nodeIndex].ChildNodes[2].InnerText;
                    var manu = nodeList[nodeIndex].ChildNodes[3].InnerText;
                    var result = nodeList[nodeIndex].ChildNodes[4].InnerText;
                    var item = nodeList[nodeIndex].ChildNodes[5].InnerText;
                    RepItemModel model = new RepItemModel();
                    model.Datetime = date;
                    model.ItemCategory = cate;
                    model.Manual = manu;
                    model.Result = result;
                    // Exact string match: "105" sets ItemImage5. A code outside "101" to "113", or
                    // one with surrounding spaces, sets no flag, and the row is still added.
                    if (item == "101")
                    {
                        model.ItemImage1 = true;
                    }
                    else if (item == "102")
                    {
                        model.ItemImage2 = true;
                    }
                    else if (item == "103")
                    {
                        model.ItemImage3 = true;
                    }
                    else if (item == "104")
                    {
                        model.ItemImage4 = true;
                    }
                    else if (item == "105")
                    {
                        model.ItemImage5 = true;
                    }
                    else if (item == "106")
                    {
                        model.ItemImage6 = true;
                    }
                    else if (item == "107")
                    {
                        model.ItemImage7 = true;
                    }
                    else if (item == "108")
                    {
                        model.ItemImage8 = true;
                    }
                    else if (item == "109")
                    {
                        model.ItemImage9 = true;
                    }
                    else if (item == "110")
                    {
                        model.ItemImage10 = true;
                    }
                    else if (item == "111")
                    {
                        model.ItemImage11 = true;
                    }
                    else if (item == "112")
                    {
                        model.ItemImage12 = true;
                    }
                    else if (item == "113")
                    {
                        model.ItemImage13 = true;
                    }
                    Items.Add(model);
                }
            }
            
            // Sorting here also fills the sortBasedItems snapshot that sortItem depends on.
            getSortBasedItems();
        }

        /// <summary>
        /// itemIndex selects the key: 0 is Datetime, 1 is ItemCategory, 2 is Manual and 3 is
        /// Result. descending reverses the text order.
        /// </summary>
        public void sortItem(int itemIndex,bool descending=false)
        {
            // Restoring the snapshot first matters because LINQ orderby is stable, so rows with
            // equal keys keep their newest-first order. For example, sorting by category ascending
            // keeps two "A" rows dated "2021/05/02" and "2021/05/01" in that order.
            Items.Clear();
            for (int i = 0; i < sortBasedItems.Count; i++)
            {
                Items.Add(sortBasedItems[i]);

            }
            if (sortBasedItems == null || Items == null)
                return;
            List<RepItemModel> modelList = new List<RepItemModel>();
            switch (itemIndex)
            {
                case 0:
                    if (descending)
                    {
                        modelList = (from xi in Items
                                     orderby xi.Datetime descending
                                     select xi).ToList();
                    }
                    else
                    {
                        modelList=(from xi in Items orderby xi.Datetime select xi).ToList();
                    }
                    break;
                case 1:
                    if (descending)
                    {
                        modelList = (from xi in Items
                                     orderby xi.ItemCategory descending
                                     select xi).ToList();
                    }
                    else
                    {
                        modelList = (from xi in Items orderby xi.ItemCategory select xi).ToList();
                    }
                    break;
                case 2:
                    if (descending)
                    {
                        modelList = (from xi in Items
                                     orderby xi.Manual descending
                                     select xi).ToList();
                    }
                    else
                    {
                        modelList = (from xi in Items orderby xi.Manual select xi).ToList();
                    }
                    break;
                case 3:
                    if (descending)
                    {
                        modelList = (from xi in Items
                                     orderby xi.Result descending
                                     select xi).ToList();
                    }
                    else
                    {
                        modelList = (from xi in Items orderby xi.Result select xi).ToList();
                    }
                    break;

            }
            
            // Items is rebuilt by a Clear and then one Add per row, so bound views see a reset
            // followed by one add notification per row.
            Items.Clear();
            for (int r = 0; r < modelList.Count; r++)
            {
                Items.Add(modelList[r]);
            }
        }

        public void getSortBasedItems()
        {
            List<RepItemModel> modelList = new List<RepItemModel>();
            // ToList materialises the sorted copy before Items is cleared; a deferred query would
            // otherwise read the already-emptied collection.
            modelList = (from xi in Items
                         orderby xi.Datetime descending
                         select xi).ToList();
            Items.Clear();
            // Both lists end up holding the same model objects, so a property change on a row
            // shows through either list.
            sortBasedItems.Clear();
            for (int r = 0; r < modelList.Count; r++)
            {
                Items.Add(modelList[r]);
                sortBasedItems.Add(modelList[r]);
            }
        }
        #endregion パブリック・メソッド
    }
}
