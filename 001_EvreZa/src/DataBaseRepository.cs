/*
 * Reads a product catalogue through a search table, a DataTable whose rows carry ProductPart,
 * Category, ArticleNodeId, ParentId, Value, NumericValue and Id columns, and turns those rows into
 * group lists, article dictionaries, data sheets and distinct filter values. A constructor records
 * the path, password, profile and language; GetSearchTable builds the table through
 * NewDbSupporter, and the other public methods take that table back as their input. Picture bytes
 * come from a separate DBA connection created by OpenConnection, so GetGroupsUsingSearchTable with
 * pictures, GetPicture and GetDataSheet need OpenConnection to have returned true first. One
 * article's data is spread over many rows sharing an ArticleNodeId; the private Set* helpers merge
 * those rows into one ArticleItem, while the Get*Data helpers copy display text into a DataSheet.
 */
namespace EvreZa
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Media;

    using NewDatabaseSupport;

    /// <summary>
    /// Draderex database repository
    /// </summary>
    internal partial class DataBaseRepository
    {
        /// <summary>
        /// The DBA.
        /// </summary>
        private Structure.DBA _dba;

        /// <summary>
        /// The database path.
        /// </summary>
        private string _databasePath;

        /// <summary>
        /// The database password.
        /// </summary>
        private string _databasePassword = string.Empty;

        /// <summary>
        /// The database profile.
        /// </summary>
        private byte[] _databaseProfile;

        /// <summary>
        /// The language.
        /// </summary>
        private int _language = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseRepository"/> class.
        /// </summary>
        /// <param name="databasePath">The database path.</param>
        /// <param name="databasePassword">The database password.</param>
        /// <param name="databaseProfile">The database profile.</param>
        /// <param name="language">The language.</param>
        public DataBaseRepository(string databasePath, string databasePassword, byte[] databaseProfile, int language)
        {
            // Passes all four values through unchanged; the other constructors below fill in an
            // empty password, the field's starting language, or both.
            this.SetDataBaseConnectionInfo(databasePath, databasePassword, databaseProfile, language);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseRepository"/> class.
        /// </summary>
        /// <param name="databasePath">The database path.</param>
        /// <param name="databaseProfile">The database profile.</param>
        /// <param name="language">The language.</param>
        public DataBaseRepository(string databasePath, byte[] databaseProfile, int language)
        {
            // Same as the four-argument form with the password replaced by string.Empty.
            this.SetDataBaseConnectionInfo(databasePath, string.Empty, databaseProfile, language);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseRepository"/> class.
        /// </summary>
        /// <param name="databasePath">The database path.</param>
        /// <param name="databasePassword">The database password.</param>
        /// <param name="databaseProfile">The database profile.</param>
        public DataBaseRepository(string databasePath, string databasePassword, byte[] databaseProfile)
        {
            // Reading this._language here is legal because field initializers run before the
            // constructor body, so the language passed on is 0.
            this.SetDataBaseConnectionInfo(databasePath, databasePassword, databaseProfile, this._language);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseRepository"/> class.
        /// </summary>
        /// <param name="databasePath">The database path.</param>
        /// <param name="databaseProfile">The database profile.</param>
        public DataBaseRepository(string databasePath, byte[] databaseProfile)
        {
            // Combines both defaults: an empty password and language 0 from the field initializer.
            this.SetDataBaseConnectionInfo(databasePath, string.Empty, databaseProfile, this._language);
        }
        
        /// <summary>
        /// Sets the data base connection information.
        /// </summary>
        /// <param name="databasePath">The database path.</param>
        /// <param name="databasePassword">The database password.</param>
        /// <param name="databaseProfile">The database profile.</param>
        /// <param name="language">The language.</param>
        private void SetDataBaseConnectionInfo(string databasePath, string databasePassword, byte[] databaseProfile, int language)
        {
            // The existence check runs once, at construction; a file created after this point is
            // not picked up by this instance.
            if (File.Exists(path: databasePath))
            {
                this._databasePath = databasePath;
            }
            else
            {
                // A null path is what GetSearchTable and OpenConnection test for, making them
                // return null and false respectively.
                this._databasePath = null;
            }

            // The profile is stored as given and may be null; GetSearchTable then refuses to build
            // a table.
            this._databaseProfile = databaseProfile;
            this._databasePassword = databasePassword;
            // This language is only a request; GetSearchTable may replace it with 0.
            this._language = language;
        }

        /// <summary>
        /// Gets the draderex data base access using data tables.
        /// </summary>
        /// <returns>the draderex data base access using data tables.</returns>
        public DataTable GetSearchTable()
        {
            // Both a path and a profile are required; with either missing the caller gets null
            // rather than an empty table, and the group and article methods turn a null table into
            // an empty dictionary.
            if (string.IsNullOrEmpty(value: this._databasePath) || this._databaseProfile == null)
            {
                return null;
            }

            // A new supporter is built on every call, so nothing from a previous call is reused.
            NewDbSupporter newDbSupporter = new NewDbSupporter(dataBasePath: this._databasePath, databasePassword: this._databasePassword, databaseProfile: this._databaseProfile);
            // When the requested language has no entries in the search table, language 0 is used
            // instead.
            if (!newDbSupporter.IsLanguageInSearchTable(language: this._language))
            {
                // The fallback is written back to the field, so after one miss every later call on
                // this instance asks for language 0 directly.
                this._language = 0;
            }

            // The returned table is the input expected by every other public method of this class.
            return newDbSupporter.GetDataBaseSearchTable(language: this._language);
        }

        #region GroupArticle Class

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public bool OpenConnection()
        {
            // Only the path is checked, not the profile, so a connection can open even when
            // GetSearchTable would return null.
            if (string.IsNullOrEmpty(value: this._databasePath))
            {
                return false;
            }

            // Each call replaces _dba with a new DBA instance built from the stored path; picture
            // loading below goes through whichever instance is current.
            this._dba = new Structure.DBA(dbaPath: this._databasePath);
            this._dba.OpenDBConnection();
            // True only means a path was known; anything thrown while opening propagates to the
            // caller.
            return true;
        }

        /// <summary>
        /// Gets the groups using search table.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <param name="group">The group.</param>
        /// <param name="withPicture">if set to <c>true</c>, the group pictures are loaded too.</param>
        /// <returns>
        /// Order group items.
        /// </returns>
        public Dictionary<int, GroupItem> GetGroupsUsingSearchTable(DataTable searchTable, int group, bool withPicture)
        {
            // A null table yields an empty dictionary, never null.
            Dictionary<int, GroupItem> returnList = new Dictionary<int, GroupItem>();
            if (searchTable == null)
            {
                return returnList;
            }

            // Picks the name rows of one group level and sorts them by Value; for example group 3
            // gives the filter ProductPart='Group3' AND Category='Name'.
            DataRow[] rows = searchTable.Select(filterExpression: string.Format("ProductPart='Group{0}' AND Category='Name'", arg0: group), sort: "Value ASC");
            List<string> addedNames = new List<string>();
            foreach (DataRow row in rows)
            {
                // Many articles share a group name, so the same name appears on many rows; only
                // the first row for each name is kept, and its ParentId becomes the group id.
                if (addedNames.Contains(item: row["Value"].ToString()))
                {
                    continue;
                }

                GroupItem newGroupItem = new GroupItem();
                // ParentId is read through its string form, so any integer-typed column works, but
                // text that is not an integer throws FormatException.
                newGroupItem.Id = int.Parse(row["ParentId"].ToString());
                newGroupItem.Name = row["Value"].ToString();
                // The picture info mirrors the group: its name and alternative text are the group
                // name and its parent is the group id.
                newGroupItem.PictureInfo.Name = newGroupItem.Name;
                newGroupItem.PictureInfo.ParentId = newGroupItem.Id;
                newGroupItem.PictureInfo.AlternativeText = newGroupItem.Name;
                // Recorded before picture loading so later rows with this name are skipped even if
                // loading fails.
                addedNames.Add(item: newGroupItem.Name);
                if (withPicture)
                {
                    // The picture is searched among rows of the same group level that share the
                    // name row's ArticleNodeId; when several match, only the first one's Id is
                    // used.
                    DataRow[] pictures = searchTable.Select(filterExpression: string.Format("ProductPart='Group{0}' AND Category='Picture' AND ArticleNodeId='{1}'", arg0: group, arg1: row["ArticleNodeId"]));
                    if (pictures.Length > 0)
                    {
                        newGroupItem.PictureId = int.Parse(s: pictures[0]["Id"].ToString());
                    }

                    // PictureId keeps its default 0 when no picture row was found, and 0 is
                    // treated as no picture.
                    if (newGroupItem.PictureId != 0)
                    {
                        // Requires OpenConnection to have been called; the raw bytes are stored
                        // undecoded, unlike GetPicture which converts them to an ImageSource.
                        Structure.File file = this._dba.GetFile(id: newGroupItem.PictureId, withContents: true, setAsReady: false);
                        if (file != null)
                        {
                            newGroupItem.Picture = file.BinaryContent;
                        }
                        else
                        {
                            newGroupItem.Picture = null;
                        }
                    }
                    else
                    {
                        newGroupItem.Picture = null;
                    }
                }

                // Add throws ArgumentException if two different names share the same ParentId,
                // since the id is the key.
                returnList.Add(key: newGroupItem.Id, value: newGroupItem);
            }

            // Rebuilds the dictionary with entries inserted in ascending Name order using the
            // default string comparer.
            returnList = returnList.OrderBy(keySelector: mk => mk.Value.Name).ToDictionary(keySelector: x => x.Key, elementSelector: x => x.Value);
            return returnList;
        }
        #endregion

        #region ArticleItem Class

        /// <summary>
        /// Gets the articles using search table.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <returns>Order Article List</returns>
        public Dictionary<int, ArticleItem> GetArticlesUsingSearchTable(DataTable searchTable)
        {
            // As with groups, a null table yields an empty dictionary.
            Dictionary<int, ArticleItem> returnList = new Dictionary<int, ArticleItem>();
            if (searchTable == null)
            {
                return returnList;
            }

            StringBuilder filterExpression = new StringBuilder();
            // In DataTable filter syntax AND binds tighter than OR, so this expression has three
            // alternatives: Article rows of the six listed categories, name rows of Group1 to
            // Group9, and Lamp rows with Flux or Power.
            filterExpression.Append("ProductPart='Article'");
            filterExpression.Append(" AND ");
            // Start of the Article category list; all six categories are handled by
            // SetArticleInfo.
            filterExpression.Append("(");
            filterExpression.Append("Category='Name'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='Picture'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='DescriptionText'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='Number'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='DimensionOfFirstDataItem'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='AdditionalText1'"); // Grab Beam Angle
            filterExpression.Append(")");
            // Second alternative: the name rows of every group level, each level filling one
            // ArticleItem field.
            filterExpression.Append(" OR ");
            filterExpression.Append("(");
            filterExpression.Append("ProductPart='Group1'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group2'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group3'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group4'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group5'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group6'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group7'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group8'");
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Group9'");
            filterExpression.Append(")");
            filterExpression.Append(" AND ");
            filterExpression.Append("Category='Name'");
            // Third alternative: the numeric lamp rows read by SetLampInfo.
            filterExpression.Append(" OR ");
            filterExpression.Append("ProductPart='Lamp'");
            filterExpression.Append(" AND ");
            filterExpression.Append("(");
            filterExpression.Append("Category='Flux'");
            filterExpression.Append(" OR ");
            filterExpression.Append("Category='Power'");
            filterExpression.Append(")");

            // No sort is given, so rows arrive in table order; whichever row of a node comes first
            // creates that node's ArticleItem and later rows update it.
            DataRow[] rows = searchTable.Select(filterExpression: filterExpression.ToString());
            foreach (DataRow row in rows)
            {
                // A fresh item is made for every row but kept only when its node is not yet in the
                // dictionary; otherwise the helper writes into the stored item and this one is
                // dropped.
                ArticleItem newItem = new ArticleItem();
                // Dispatch uses the value in column index 1, the second column, and matches it
                // against the same ProductPart names used in the filter.
                switch (row[columnIndex: 1].ToString())
                {
                    case "Article":
                        SetArticleInfo(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group1":
                        SetGroup1Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group2":
                        SetGroup2Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group3":
                        SetGroup3Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group4":
                        SetGroup4Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group5":
                        SetGroup5Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group6":
                        SetGroup6Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group7":
                        SetGroup7Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group8":
                        SetGroup8Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Group9":
                        SetGroup9Info(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    case "Lamp":
                        SetLampInfo(dataRow: row, item: ref newItem, items: ref returnList);
                        break;
                    default:
                        // Nothing follows the switch in the loop body, so continue behaves like
                        // break here.
                        continue;
                }
            }

            // Runs after all rows are merged, because Name and Description may come from separate
            // rows in either order.
            foreach (KeyValuePair<int, ArticleItem> item in returnList)
            {
                if (item.Value.Description == item.Value.Name)
                {
                    // For example Name "Spot" with Description "Spot" leaves Description empty;
                    // when both are null they also compare equal and Description becomes
                    // string.Empty.
                    item.Value.Description = string.Empty;
                }
            }

            // Same ordering step as for groups: entries reinserted in ascending Name order.
            returnList = returnList.OrderBy(keySelector: mk => mk.Value.Name).ToDictionary(keySelector: x => x.Key, elementSelector: x => x.Value);
            return returnList;
        }

        #region Get ArticleItem Info

        /// <summary>
        /// Sets the group1 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup1Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // The (int) cast unboxes, so the column must hold Int32 values or it throws
            // InvalidCastException; DataRow name lookup falls back to case-insensitive matching,
            // which is why "parentId" and "ArticleNodeID" still find their columns.
            item.Catalogue = (int)dataRow[columnName: "parentId"];
            // A node seen first through a group row is added with only this field set; its
            // ArticleNodeId stays 0 until an Article row for the same node sets it in
            // SetArticleInfo.
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                // For a node already present only the stored item is updated; a later Group1 row
                // for the same node overwrites an earlier one.
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].Catalogue = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group2 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup2Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group2 rows carry the Family id in parentId; same add-or-update pattern as
            // SetGroup1Info.
            item.Family = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].Family = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group3 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup3Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group3 rows carry the SubFamily id; same add-or-update pattern.
            item.SubFamily = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].SubFamily = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group4 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup4Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group4 rows carry the MountingLocation id; same add-or-update pattern.
            item.MountingLocation = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].MountingLocation = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group5 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup5Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group5 rows carry the MountingType id; same add-or-update pattern.
            item.MountingType = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].MountingType = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group6 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup6Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group6 rows carry the LightDistribution id; same add-or-update pattern.
            item.LightDistribution = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].LightDistribution = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group7 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup7Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group7 rows carry the TypologyIndex id; same add-or-update pattern.
            item.TypologyIndex = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].TypologyIndex = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group8 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup8Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group8 rows carry the Colour id; same add-or-update pattern.
            item.Colour = (int)dataRow[columnName: "parentId"];
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].Colour = (int)dataRow[columnName: "parentId"];
            }
        }

        /// <summary>
        /// Sets the group9 information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetGroup9Info(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Group9 is the only level whose display text is kept as well as its id, so
            // LampTypeText is set alongside LampType.
            item.LampType = (int)dataRow[columnName: "parentId"];
            item.LampTypeText = dataRow[columnName: "Value"].ToString();
            if (!items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeID"]))
            {
                items.Add(key: (int)dataRow[columnName: "ArticleNodeID"], value: item);
            }
            else
            {
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].LampType = (int)dataRow[columnName: "parentId"];
                // Both fields are written on the stored item so id and text always come from the
                // same row.
                items[key: (int)dataRow[columnName: "ArticleNodeID"]].LampTypeText = dataRow[columnName: "Value"].ToString();
            }
        }

        /// <summary>
        /// Sets the lamp information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetLampInfo(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Unlike the group helpers, this one looks the node up first and then applies one
            // shared update to whichever item is current.
            bool addItem = true;
            if (items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeId"]))
            {
                // Because item is passed by ref, reassigning it makes the switch below write into
                // the stored item rather than the fresh one.
                item = items[key: (int)dataRow[columnName: "ArticleNodeId"]];
                addItem = false;
            }

            // Only Flux and Power rows reach here because of the filter; any other category leaves
            // the item unchanged.
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Flux":
                    // double.Parse without a provider uses the current culture, unlike the
                    // invariant-culture dimension parsing; the value is rounded to 2 decimals,
                    // e.g. 35.678 becomes 35.68.
                    item.LuminousFlux = Math.Round(value: double.Parse(s: dataRow[columnName: "NumericValue"].ToString()), digits: 2);
                    break;
                case "Power":
                    item.Power = Math.Round(value: double.Parse(s: dataRow[columnName: "NumericValue"].ToString()), digits: 2);
                    break;
            }

            if (addItem)
            {
                // ArticleNodeId is set only on a new item; a stored item was already found under
                // this key.
                item.ArticleNodeId = (int)dataRow[columnName: "ArticleNodeId"];
                items.Add(key: item.ArticleNodeId, value: item);
            }
        }

        /// <summary>
        /// Sets the article information.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        private static void SetArticleInfo(DataRow dataRow, ref ArticleItem item, ref Dictionary<int, ArticleItem> items)
        {
            // Same lookup-then-update pattern as SetLampInfo, applied to the six Article
            // categories.
            bool addItem = true;
            if (items.ContainsKey(key: (int)dataRow[columnName: "ArticleNodeId"]))
            {
                item = items[key: (int)dataRow[columnName: "ArticleNodeId"]];
                addItem = false;
            }

            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // The name also becomes the picture's alternative text and name, and
                    // GetArticlesUsingSearchTable later compares it with Description.
                    item.Name = dataRow[columnName: "Value"].ToString();
                    item.PictureInfo.AlternativeText = item.Name;
                    item.PictureInfo.Name = item.Name;
                    break;
                case "Picture":
                    // Only the picture file id is stored here; no image is loaded, so this method
                    // needs no open connection.
                    item.PictureId = (int)dataRow[columnName: "Id"];
                    break;
                case "DescriptionText":
                    item.Description = dataRow[columnName: "Value"].ToString();
                    break;
                case "Number":
                    item.ArticleNumber = dataRow[columnName: "Value"].ToString();
                    break;
                case "DimensionOfFirstDataItem":
                    // The value holds three semicolon-separated numbers; fewer than three parts
                    // make the index access throw IndexOutOfRangeException.
                    string[] dimensions = dataRow[columnName: "Value"].ToString().Split(';');
                    // Parsed with the invariant culture, so "." is the decimal separator; the
                    // float is widened and rounded to 3 decimals, e.g. "0.1" as float is
                    // 0.100000001490116 and rounds back to 0.1.
                    item.Dimension.X = Math.Round(value: float.Parse(s: dimensions[0], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    item.Dimension.Y = Math.Round(value: float.Parse(s: dimensions[1], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    item.Dimension.Z = Math.Round(value: float.Parse(s: dimensions[2], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    break;
                case "AdditionalText1":
                    // The beam angle is kept as raw text, with no parsing.
                    item.BeamAngle = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }


            // Set on every Article row, which also fills in the node id of an item first created
            // by a group row.
            item.ArticleNodeId = (int)dataRow[columnName: "ArticleNodeId"];
            // Ties the picture info to the article node, matching what GetGroupsUsingSearchTable
            // does with the group id.
            item.PictureInfo.ParentId = item.ArticleNodeId;
            if (addItem)
            {
                items.Add(key: item.ArticleNodeId, value: item);
            }
        }
        #endregion

        /// <summary>
        /// Gets the picture.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns>Image source</returns>
        public ImageSource GetPicture(int fileId)
        {
            // Uses the connection from OpenConnection; called before it, _dba is null and this
            // line throws NullReferenceException.
            Structure.File file = this._dba.GetFile(id: fileId, withContents: true, setAsReady: false);
            if (file != null)
            {
                System.Windows.Media.ImageSourceConverter imgConverter = new ImageSourceConverter();
                // The file's binary content is decoded into a WPF image by ImageSourceConverter; a
                // missing file gives null instead.
                return (ImageSource)imgConverter.ConvertFrom(value: file.BinaryContent);
            }

            return null;
        }

        /// <summary>
        /// Gets the groups using search table.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <param name="group">The group.</param>
        /// <returns>Search Table List</returns>
        public Dictionary<int, GroupItem> GetGroupsUsingSearchTable(DataTable searchTable, int group)
        {
            // Convenience form that never loads pictures and so needs no open connection.
            return this.GetGroupsUsingSearchTable(searchTable: searchTable, group: group, withPicture: false);
        }

        /// <summary>
        /// Gets the data sheet using search table.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <param name="articleNodeId">The article node identifier.</param>
        /// <returns>Data sheet</returns>
        public DataSheet GetDataSheet(DataTable searchTable, int articleNodeId)
        {
            // Fields with no matching row keep their defaults: null strings and images, 0 ids.
            DataSheet dataSheet = new DataSheet();
            dataSheet.ArticleNodeId = articleNodeId;
            // Takes every row of the node regardless of ProductPart; the table must not be null
            // here, unlike the group and article methods.
            DataRow[] rows = searchTable.Select(filterExpression: string.Format("ArticleNodeId='{0}'", arg0: articleNodeId));
            foreach (DataRow row in rows)
            {
                // Group1 has no case here, so its rows fall to default and the sheet gets no
                // catalogue.
                switch (row["ProductPart"].ToString())
                {
                    case "Article":
                        GetArticleData(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group2":
                        GetGroup2Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group3":
                        GetGroup3Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group4":
                        GetGroup4Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group5":
                        GetGroup5Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group6":
                        GetGroup6Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group7":
                        GetGroup7Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group8":
                        GetGroup8Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Group9":
                        GetGroup9Data(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    case "Lamp":
                        GetLampData(dataRow: row, dataSheet: ref dataSheet);
                        break;
                    default:
                        break;
                }
            }

            return dataSheet;
        }

        /// <summary>
        /// Gets the article data: name, number, description, size, picture and additional picture.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private void GetArticleData(DataRow dataRow, ref DataSheet dataSheet)
        {
            // Name, Number and DescriptionText are copied as text; dimensions and pictures need
            // conversion.
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    dataSheet.Name = dataRow[columnName: "Value"].ToString();
                    break;
                case "Number":
                    dataSheet.ArticleNumber = dataRow[columnName: "Value"].ToString();
                    break;
                case "DescriptionText":
                    dataSheet.Description = dataRow[columnName: "Value"].ToString();
                    break;
                case "DimensionOfFirstDataItem":
                    // Same three-part invariant-culture parsing and 3-decimal rounding as
                    // SetArticleInfo, but stored as a new Vector3.
                    string[] dimensions = dataRow[columnName: "Value"].ToString().Split(';');
                    dataSheet.Size = new Vector3(
                        x: Math.Round(value: float.Parse(s: dimensions[0], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3),
                        y: Math.Round(value: float.Parse(s: dimensions[1], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3),
                        z: Math.Round(value: float.Parse(s: dimensions[2], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3));
                    break;
                case "Picture":
                    dataSheet.PictureId = (int)dataRow[columnName: "Id"];
                    // The picture is loaded immediately through GetPicture, so GetDataSheet needs
                    // an open connection whenever the node has a Picture row.
                    dataSheet.Picture = this.GetPicture(fileId: dataSheet.PictureId);
                    break;
                case "AdditionalPicture":
                    // Only the decoded image is kept; the additional picture's file id is not
                    // stored on the sheet.
                    dataSheet.AdditionalPicture = this.GetPicture(fileId: (int)dataRow[columnName: "Id"]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group2 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup2Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            // Group rows in a data sheet supply display names, where the article dictionary stores
            // parentId numbers instead.
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    dataSheet.Family = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group3 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup3Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group3 name becomes the SubFamily text.
                    dataSheet.SubFamily = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group4 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup4Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group4 name becomes the MountingLocation text.
                    dataSheet.MountingLocation = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group5 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup5Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group5 name becomes the MountingType text.
                    dataSheet.MountingType = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group6 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup6Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group6 name becomes the LightDistribution text.
                    dataSheet.LightDistribution = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group7 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup7Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group7 name becomes the TypologyIndex text.
                    dataSheet.TypologyIndex = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group8 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup8Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group8 name becomes the Colour text.
                    dataSheet.Colour = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the group9 data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetGroup9Data(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Name":
                    // Group9 name becomes the LampType text.
                    dataSheet.LampType = dataRow[columnName: "Value"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the lamp data.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="dataSheet">The data sheet.</param>
        private static void GetLampData(DataRow dataRow, ref DataSheet dataSheet)
        {
            switch (dataRow[columnName: "Category"].ToString())
            {
                case "Power":
                    // Power and flux are copied as raw NumericValue text, unparsed and unrounded,
                    // unlike SetLampInfo.
                    dataSheet.LampPower = dataRow[columnName: "NumericValue"].ToString();
                    break;
                case "Flux":
                    dataSheet.LuminousFlux = dataRow[columnName: "NumericValue"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the dimensions.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <returns>Dimension list</returns>
        public List<Vector3> GetDimensions(DataTable searchTable)
        {
            // Deduplication is by the raw string, so "1;2;3" and "1.0;2;3" both produce entries
            // even though they parse to equal numbers.
            List<string> addedDimensions = new List<string>();
            List<Vector3> returnDimensions = new List<Vector3>();
            StringBuilder filterExpression = new StringBuilder();
            filterExpression.Append("ProductPart='Article'");
            filterExpression.Append(" AND ");
            filterExpression.Append("Category='DimensionOfFirstDataItem'");

            DataRow[] rows = searchTable.Select(filterExpression: filterExpression.ToString());
            foreach (DataRow row in rows)
            {
                string rawDimension = row["Value"].ToString();
                // The split happens before the duplicate check, but parsing only runs for new
                // strings.
                string[] dimensions = rawDimension.Split(';');
                if (!addedDimensions.Contains(item: rawDimension))
                {
                    Vector3 newItem = new Vector3();
                    // Same invariant-culture, 3-decimal parsing as the article methods; a value
                    // with fewer than three parts throws.
                    newItem.X = Math.Round(value: float.Parse(s: dimensions[0], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    newItem.Y = Math.Round(value: float.Parse(s: dimensions[1], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    newItem.Z = Math.Round(value: float.Parse(s: dimensions[2], provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                    returnDimensions.Add(item: newItem);
                    addedDimensions.Add(item: rawDimension);
                }
            }

            // Entries keep the order of first appearance in the table.
            return returnDimensions;
        }

        /// <summary>
        /// Gets the beam angle.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <returns>List containing the different beam angles</returns>
        public List<string> GetBeamAngles(DataTable searchTable)
        {
            StringBuilder filterExpression = new StringBuilder();
            filterExpression.Append("ProductPart='Article'");
            filterExpression.Append(" AND ");
            filterExpression.Append("Category='AdditionalText1'");
            // Returns one string per matching row with no deduplication, so repeated beam angles
            // appear repeatedly.
            return searchTable.Select(filterExpression: filterExpression.ToString()).Select(selector: dataRow => dataRow["Value"].ToString()).ToList();
        }

        /// <summary>
        /// Gets all luminous fluxes
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <returns>List containing luminous fluxes</returns>
        public List<string> GetLuminousFlux(DataTable searchTable)
        {
            StringBuilder filterExpression = new StringBuilder();
            filterExpression.Append("ProductPart='Lamp'");
            filterExpression.Append(" AND ");
            filterExpression.Append("Category='Flux'");
            // Raw NumericValue text, one per Lamp Flux row, with no rounding or deduplication.
            return searchTable.Select(filterExpression: filterExpression.ToString()).Select(selector: dataRow => dataRow[columnName: "NumericValue"].ToString()).ToList();
        }

        /// <summary>
        /// Gets the lamp powers.
        /// </summary>
        /// <param name="searchTable">The search table.</param>
        /// <returns>List containing different powers</returns>
        public List<double> GetLampPowers(DataTable searchTable)
        {
            List<double> returnList = new List<double>();
            StringBuilder filterExpression = new StringBuilder();
            filterExpression.Append("ProductPart='Lamp'");
            filterExpression.Append(" AND ");
            filterExpression.Append("Category='Power'");
            DataRow[] rows = searchTable.Select(filterExpression: filterExpression.ToString());
            foreach (DataRow row in rows)
            {
                // Commas are turned into dots before invariant parsing, so "7,5" and "7.5" both
                // give 7.5; the value is parsed as float and rounded to 3 decimals.
                double power = Math.Round(value: float.Parse(s: row[columnName: "NumericValue"].ToString().Replace(oldValue: ",", newValue: "."), provider: System.Globalization.CultureInfo.InvariantCulture), digits: 3);
                // Duplicates are dropped by exact double equality after rounding, so "7,50" and
                // "7.5" count as one power.
                if (!returnList.Contains(item: power))
                {
                    returnList.Add(item: power);
                }
            }

            return returnList;
        }
        #endregion
    }
}
