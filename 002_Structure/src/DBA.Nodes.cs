/*
 * Loads nodes of the product database into object trees and writes some of them back. LoadNode
 * reads a Node row and builds the class its type and subtype pick. It fills in infos, texts and
 * Link-table rows, then loads each child recursively and hands it to AddChild. One dictionary per
 * public call makes repeated and cyclic links yield one object. File contents pass through
 * _fileContentCache, which CloseDBConnection empties, and the saving and deleting methods write
 * Node, NodeLink, Link and data rows directly, with new ids from GetNextFreeID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Structure.Repositories;
using Structure.Serializables;
using StructureEnums;

namespace Structure
{
	/// <summary>
	/// Loading and saving the nodes of the product database. A node's children are the nodes it
	/// links in NodeLink, in the order they were linked; its files are child nodes of type File.
	/// </summary>
	public partial class DBA
	{
		/// <summary>Language-dependent information type of an article's EAN.</summary>
		private const int EanInfoType = 3;
		/// <summary>Language-dependent information type of a description.</summary>
		private const int DescriptionInfoType = 2;

		/// <summary>
		/// Created on first use with this DBA and then reused.
		/// </summary>
		private StructureRepository _repository;

		private StructureRepository Repository
		{
			get { return _repository ?? (_repository = new StructureRepository(this)); }
		}

		/// <summary>
		/// The whole article with its files, geometries and combinations, its texts in the given
		/// language (the untranslated text where that language has none) and its user properties.
		/// </summary>
		public Article GetLuminaireUsingFileCache(int articleNodeId, int language)
		{
			// A new dictionary per call means objects are shared only inside this one load; the
			// cast yields null when the id is missing or the node is not built as an Article.
			var article = LoadNode(articleNodeId, language, new Dictionary<int, BasicObject>()) as Article;
			if (article == null)
			{
				return null;
			}
			// The EAN is asked for in language 0 whatever language was passed, from the texts
			// already loaded for the article.
			article.Ean = article.GetText(EanInfoType, 0);
			// This is the first Manufacturer node by ID in the whole database, not one linked to
			// the article. Every Manufacturer node is loaded in full, with children, before the
			// first is taken, and its name is read in language 0.
			var manufacturer = LoadNodesOfType(Nodes.Manufacturer, language).FirstOrDefault();
			article.Manufacturer = manufacturer == null ? null : manufacturer.GetName();
			// User properties are filled only after the tree is complete.
			new UserPropertyProvider(this).SetUserProperties(article, false);
			return article;
		}

		public LampGeometry GetLampUsingFileCache(int lampId)
		{
			// Null when the id is missing or its node is not built as a LampGeometry.
			return LoadNode(lampId, 0, new Dictionary<int, BasicObject>()) as LampGeometry;
		}

		public GeometryCombi GetGeometryCombi(int nodeId)
		{
			return LoadNode(nodeId, 0, new Dictionary<int, BasicObject>()) as GeometryCombi;
		}

		/// <summary>
		/// Saves the combination's links to its files, geometries, combinations and optional groups.
		/// </summary>
		public void SaveGeometryCombi(GeometryCombi geometryCombi)
		{
			// Runs before the inserts below, which add one NodeLink of the normal link type per
			// sub-node in the order GetSubNodes yields them.
			Repository.DeleteAllNodeLinks(geometryCombi.ID, false);
			foreach (var child in geometryCombi.GetSubNodes().Cast<BasicObject>())
			{
				CreateLink(geometryCombi.ID, TableNames.Node, child.ID, TableNames.Node, (int)LinkTypes.Normal, false);
			}
		}

		/// <summary>
		/// The lamps in the combinations that hold the equipment.
		/// </summary>
		public IList<LampGeometry> GetEquipmentLamps(int equipmentId)
		{
			// Takes the parent of every NodeLink whose child is the equipment, then every child of
			// those parents with the node type and subtype given in the query. DISTINCT lists a
			// node reached under two such parents once.
			var lamps = ExecuteDBQuery(@"SELECT DISTINCT Lamp.ID FROM (NodeLink AS EquipmentLink
				INNER JOIN NodeLink AS LampLink ON LampLink.ParentID = EquipmentLink.ParentID)
				INNER JOIN Node AS Lamp ON Lamp.ID = LampLink.ChildID
				WHERE EquipmentLink.ChildID = [ChildID:] AND Lamp.NodeTypeID = 1 AND Lamp.NodeSubTypeID = 2",
				StructureRepository.Parameters(equipmentId), false);
			// Each lamp is loaded with its own dictionary, so the returned objects share nothing.
			return lamps.Rows.Cast<DataRow>().Select(row => GetLampUsingFileCache(Convert.ToInt32(row[0]))).ToList();
		}

		public List<Node> GetParentNodes(int nodeId, bool transaction)
		{
			// Only Id is filled in; parents come in NodeLink.ID order.
			var parents = ExecuteDBQuery("SELECT ParentID FROM NodeLink WHERE ChildID = [ChildID:] ORDER BY ID", StructureRepository.Parameters(nodeId), transaction);
			return parents.Rows.Cast<DataRow>().Select(row => new Node { Id = Convert.ToInt32(row[0]) }).ToList();
		}

		/// <summary>
		/// The absolute-photometry lamps: their node ID and their LampDataID.
		/// </summary>
		public DataTable GetFakeLampList()
		{
			// One row per matching Link, so a node linked to two flagged LampData rows appears
			// twice.
			return ExecuteDBQuery(@"SELECT Node.ID, LampData.ID AS LampDataID FROM (Node
				INNER JOIN Link ON Link.ParentID = Node.ID) INNER JOIN LampData ON LampData.ID = Link.ChildID
				WHERE Node.NodeTypeID = 1 AND Node.NodeSubTypeID = 2 AND Link.ChildTableNameId = [ChildTableNameId:] AND LampData.IsAbsolutePhotometry = 1
				ORDER BY Node.ID", StructureRepository.Parameters((int)TableNames.LampData), false);
		}

		/// <summary>
		/// Deletes the lamp node and every link from or to it.
		/// </summary>
		public void DestroyLamp(int lampId)
		{
			var repository = Repository;
			// Links go before the node row. Link rows with the lamp as parent are deleted
			// directly, but the rows they pointed to stay until CleanUpDatabase removes rows no
			// Link reaches.
			repository.DeleteAllNodeLinks(lampId, false);
			repository.DeleteNodeLinks(lampId, false);
			repository.DeleteAllInfoLinks(lampId, false);
			repository.DeleteAllLangDepInfoLinks(lampId, false);
			ExecuteDBNonQuery("DELETE FROM Link WHERE ParentID = [ParentID:]", StructureRepository.Parameters(lampId), false);
			repository.DeleteNode(lampId, false);
		}

		/// <summary>
		/// Deletes the links whose node is gone and the rows no link reaches any more.
		/// </summary>
		public void CleanUpDatabase()
		{
			// The order matters: links to missing nodes go first, so the info rows they reached
			// become unreferenced for the later steps. Example: once a node row is gone, its
			// LanguageDependentInfoLink row goes in step four, the LanguageDependentInfo row in
			// step six and its translations in step seven.
			foreach (var sql in new[]
			{
				"DELETE FROM NodeLink WHERE ParentID NOT IN (SELECT ID FROM Node) OR ChildID NOT IN (SELECT ID FROM Node)",
				"DELETE FROM Link WHERE ParentID NOT IN (SELECT ID FROM Node)",
				"DELETE FROM InformationLink WHERE ParentID NOT IN (SELECT ID FROM Node)",
				"DELETE FROM LanguageDependentInfoLink WHERE ParentID NOT IN (SELECT ID FROM Node)",
				"DELETE FROM Information WHERE ID NOT IN (SELECT ChildID FROM InformationLink)",
				"DELETE FROM LanguageDependentInfo WHERE ID NOT IN (SELECT ChildID FROM LanguageDependentInfoLink)",
				"DELETE FROM LanguageDependentInfoTranslation WHERE LanguageDependentInfoID NOT IN (SELECT ID FROM LanguageDependentInfo)"
			})
			{
				ExecuteDBNonQuery(sql);
			}
			foreach (var table in new[] { TableNames.File, TableNames.LampData, TableNames.GeometryData, TableNames.Spectrum, TableNames.Country })
			{
				// The enum name is written into the SQL as the table name, so each member must
				// match its table's name; a row stays while any Link with that table id points to
				// it.
				ExecuteDBNonQuery("DELETE FROM " + table + " WHERE ID NOT IN (SELECT ChildID FROM Link WHERE ChildTableNameId = [ChildTableNameId:])",
					StructureRepository.Parameters((int)table), false);
			}
			// Runs last because the File deletions above can leave contents without a File row.
			ExecuteDBNonQuery("DELETE FROM FileContent WHERE ID NOT IN (SELECT FileContentID FROM File)");
		}

		/// <summary>
		/// The file node with its name and, if asked, its content; null when there is none.
		/// </summary>
		public File GetFile(int id, bool withContents, bool setAsReady)
		{
			// The Link join means a file node whose File row is missing gives null; with several
			// File rows only the first is used.
			var rows = ExecuteDBQuery(@"SELECT Node.NodeSubTypeID, File.FileName, File.FileContentID FROM (Node
				INNER JOIN Link ON Link.ParentID = Node.ID) INNER JOIN File ON File.ID = Link.ChildID
				WHERE Node.ID = [ID:] AND Node.NodeTypeID = [NodeTypeID:] AND Link.ChildTableNameId = [ChildTableNameId:]",
				StructureRepository.Parameters(id, (int)Nodes.File, (int)TableNames.File), false);
			if (rows.Rows.Count == 0)
			{
				return null;
			}
			var row = rows.Rows[0];
			// Content is read only when asked for and a content id is set, and it goes through the
			// cache.
			return new File
			{
				ID = id,
				NodeSubType = Convert.ToInt32(row["NodeSubTypeID"]),
				FileName = row["FileName"] as string,
				BinaryContent = withContents && !(row["FileContentID"] is DBNull) ? GetFileContentUsingFileCache(Convert.ToInt32(row["FileContentID"]), false) : null
			};
		}

		/// <summary>
		/// Writes the file's name and content; a file without a node gets one.
		/// </summary>
		public void SaveFile(File file, bool transaction)
		{
			// Here file.ID is the node id, and the query finds the File row linked to that node.
			var rows = ExecuteDBQuery(@"SELECT File.ID, File.FileContentID FROM Link INNER JOIN File ON File.ID = Link.ChildID
				WHERE Link.ParentID = [ParentID:] AND Link.ChildTableNameId = [ChildTableNameId:]",
				StructureRepository.Parameters(file.ID, (int)TableNames.File), transaction);
			if (rows.Rows.Count == 0)
			{
				// Without a File row a new File node is created and file.ID replaced. Then the
				// content row, the File row and the Link from node to File are written in that
				// order. GetNextFreeID gives MAX+1, e.g. FileContent ids up to 17 give 18.
				file.ID = Repository.CreateNewNode((int)Nodes.File, file.NodeSubType, string.Empty, transaction);
				int contentId = GetNextFreeID("FileContent", "ID", transaction);
				ExecuteDBNonQuery("INSERT INTO FileContent (ID, Content) VALUES ([ID:], [Content:])", StructureRepository.Parameters(contentId, file.BinaryContent), transaction);
				int fileId = GetNextFreeID("File", "ID", transaction);
				ExecuteDBNonQuery("INSERT INTO File (ID, FileName, FileContentID) VALUES ([ID:], [FileName:], [FileContentID:])",
					StructureRepository.Parameters(fileId, file.FileName, contentId), transaction);
				CreateLink(file.ID, TableNames.Node, fileId, TableNames.File, (int)LinkTypes.Normal, transaction);
				return;
			}
			// The existing File and FileContent rows are updated in place and keep their ids.
			int existingContentId = Convert.ToInt32(rows.Rows[0]["FileContentID"]);
			ExecuteDBNonQuery("UPDATE File SET FileName = [FileName:] WHERE ID = [ID:]", StructureRepository.Parameters(file.FileName, Convert.ToInt32(rows.Rows[0]["ID"])), transaction);
			ExecuteDBNonQuery("UPDATE FileContent SET Content = [Content:] WHERE ID = [ID:]", StructureRepository.Parameters(file.BinaryContent, existingContentId), transaction);
			// Dropping the cached bytes makes the next GetFileContentUsingFileCache read the new
			// content.
			_fileContentCache.Remove(existingContentId);
		}

		/// <summary>
		/// A file content by its id, read once and then taken from the cache.
		/// </summary>
		public byte[] GetFileContentUsingFileCache(int id, bool transaction)
		{
			byte[] content;
			// Missing rows and DBNull contents are cached as null too, so a second call for the
			// same id does not query again; the cache lives until CloseDBConnection clears it.
			if (!_fileContentCache.TryGetValue(id, out content))
			{
				var rows = ExecuteDBQuery("SELECT Content FROM FileContent WHERE ID = [ID:]", StructureRepository.Parameters(id), transaction);
				content = rows.Rows.Count == 0 || rows.Rows[0][0] is DBNull ? null : (byte[])rows.Rows[0][0];
				_fileContentCache[id] = content;
			}
			return content;
		}

		/// <summary>
		/// The photometry files: Key is the File row, Value its name and Tag its content id.
		/// </summary>
		public IEnumerable<ListItem> GetLDCItems(bool transaction)
		{
			// The node subtype is fixed in the query; rows come in File.ID order.
			var rows = ExecuteDBQuery(@"SELECT File.ID, File.FileName, File.FileContentID FROM (Node
				INNER JOIN Link ON Link.ParentID = Node.ID) INNER JOIN File ON File.ID = Link.ChildID
				WHERE Node.NodeTypeID = [NodeTypeID:] AND Node.NodeSubTypeID = 3 AND Link.ChildTableNameId = [ChildTableNameId:] ORDER BY File.ID",
				StructureRepository.Parameters((int)Nodes.File, (int)TableNames.File), transaction);
			// Tag keeps the raw FileContentID value, which is DBNull when the File row has none.
			return rows.Rows.Cast<DataRow>().Select(row => new ListItem
			{
				Key = Convert.ToInt32(row["ID"]),
				Value = row["FileName"] as string ?? string.Empty,
				Tag = row["FileContentID"]
			}).ToList();
		}

		/// <summary>
		/// The ordinary regions (subtype 0).
		/// </summary>
		public IEnumerable<Region> GetAllRegions(bool transaction)
		{
			// Every Region node is loaded in full, then those of subtype 0 are kept.
			return LoadNodesOfType(Nodes.Region, 0).OfType<Region>().Where(r => r.NodeSubType == 0).ToList();
		}

		/// <summary>
		/// The template regions (subtype 1).
		/// </summary>
		public IEnumerable<Region> GetTemplateRegions(bool transaction)
		{
			return LoadNodesOfType(Nodes.Region, 0).OfType<Region>().Where(r => r.NodeSubType == 1).ToList();
		}

		/// <summary>
		/// Writes the countries the region holds.
		/// </summary>
		public void SaveRegion(Region region, bool transaction)
		{
			// All Country links of the region are removed and re-created from the list. Country
			// rows themselves stay, and one no longer linked is left for CleanUpDatabase.
			ExecuteDBNonQuery("DELETE FROM Link WHERE ParentID = [ParentID:] AND ChildTableNameId = [ChildTableNameId:]",
				StructureRepository.Parameters(region.ID, (int)TableNames.Country), transaction);
			foreach (var country in region.Countries)
			{
				// Countries with ID 0 or less are new, and each takes MAX+1 after the previous
				// insert, e.g. ids up to 5 give two new countries 6 and 7.
				if (country.ID <= 0)
				{
					country.ID = GetNextFreeID("Country", "ID", transaction);
					ExecuteDBNonQuery("INSERT INTO Country (ID, CountryCode) VALUES ([ID:], [CountryCode:])", StructureRepository.Parameters(country.ID, country.CountryCode), transaction);
				}
				// A country listed twice is linked twice.
				CreateLink(region.ID, TableNames.Node, country.ID, TableNames.Country, (int)LinkTypes.Normal, transaction);
			}
		}

		public IEnumerable<BasicObject> GetManufacturerInfoList(bool transaction)
		{
			return LoadNodesOfType(Nodes.Manufacturer, 0);
		}

		public List<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleId, bool transaction)
		{
			// Only direct children of that node type, in NodeLink.ID order.
			return GetChildIds(articleId, Nodes.AccessoryCombination, transaction);
		}

		public List<int> GetAccessoriesFromCombination(int combinationId, bool transaction)
		{
			return GetChildIds(combinationId, Nodes.Accessory, transaction);
		}

		public Accessory GetAccessory(int id, bool transaction)
		{
			return LoadNode(id, 0, new Dictionary<int, BasicObject>()) as Accessory;
		}

		/// <summary>
		/// The modification node linked below both the article and the accessory combination; -1
		/// when there is none.
		/// </summary>
		public int GetModificationNodeId(int articleId, int combinationId, bool transaction)
		{
			// Finds a node linked as child of both the article and the combination with the
			// Modification node type; with several, only the first row returned is used.
			var rows = ExecuteDBQuery(@"SELECT ArticleLink.ChildID FROM (NodeLink AS ArticleLink
				INNER JOIN NodeLink AS CombinationLink ON CombinationLink.ChildID = ArticleLink.ChildID)
				INNER JOIN Node ON Node.ID = ArticleLink.ChildID
				WHERE ArticleLink.ParentID = [ParentID:] AND CombinationLink.ParentID = [CombinationID:] AND Node.NodeTypeID = [NodeTypeID:]",
				StructureRepository.Parameters(articleId, combinationId, (int)Nodes.Modification), transaction);
			return rows.Rows.Count == 0 ? -1 : Convert.ToInt32(rows.Rows[0][0]);
		}

		public Modification GetModification(int nodeId, bool transaction)
		{
			return LoadNode(nodeId, 0, new Dictionary<int, BasicObject>()) as Modification;
		}

		/// <summary>
		/// The modifications linked below the node.
		/// </summary>
		public ModificationCombi GetModificationCombi(int nodeId, bool transaction)
		{
			// Only ID is set on the combi itself; its infos and texts are not read.
			var combi = new ModificationCombi { ID = nodeId };
			combi.Modifications.AddRange(GetChildIds(nodeId, Nodes.Modification, transaction).Select(id => GetModification(id, transaction)));
			return combi;
		}

		private List<int> GetChildIds(int parentId, Nodes nodeType, bool transaction)
		{
			var rows = ExecuteDBQuery(@"SELECT NodeLink.ChildID FROM NodeLink INNER JOIN Node ON Node.ID = NodeLink.ChildID
				WHERE NodeLink.ParentID = [ParentID:] AND Node.NodeTypeID = [NodeTypeID:] ORDER BY NodeLink.ID",
				StructureRepository.Parameters(parentId, (int)nodeType), transaction);
			return rows.Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row[0])).ToList();
		}

		private List<BasicObject> LoadNodesOfType(Nodes nodeType, int language)
		{
			// Each node is loaded with its own dictionary, so the returned trees share no objects.
			var rows = ExecuteDBQuery("SELECT ID FROM Node WHERE NodeTypeID = [NodeTypeID:] ORDER BY ID", StructureRepository.Parameters((int)nodeType), false);
			return rows.Rows.Cast<DataRow>().Select(row => LoadNode(Convert.ToInt32(row[0]), language, new Dictionary<int, BasicObject>())).ToList();
		}

		/// <summary>
		/// Loads a node as the class its type and subtype name, with its children. A node reached
		/// twice is the same object.
		/// </summary>
		private BasicObject LoadNode(int id, int language, Dictionary<int, BasicObject> loaded)
		{
			BasicObject node;
			// The node is stored before its children load, so a link back to a node still being
			// built returns that object instead of recursing without end.
			if (loaded.TryGetValue(id, out node))
			{
				return node;
			}
			var rows = ExecuteDBQuery("SELECT NodeTypeID, NodeSubTypeID, Name, SortNo FROM Node WHERE ID = [ID:]", StructureRepository.Parameters(id), false);
			// A missing Node row gives null; the child loop below drops such nulls.
			if (rows.Rows.Count == 0)
			{
				return null;
			}
			var row = rows.Rows[0];
			int nodeType = Convert.ToInt32(row["NodeTypeID"]);
			int nodeSubType = Convert.ToInt32(row["NodeSubTypeID"]);
			if (nodeType == (int)Nodes.File)
			{
				// File nodes come from GetFile with their content; without a File row a bare File
				// with only its ID is used.
				node = GetFile(id, true, false) ?? new File { ID = id };
			}
			else
			{
				node = CreateNode(nodeType, nodeSubType);
			}
			loaded[id] = node;
			node.ID = id;
			node.NodeType = nodeType;
			node.NodeSubType = nodeSubType;
			node.SortNo = Convert.ToInt32(row["SortNo"]);
			// These replace the empty lists the constructors made.
			node.Infos = Repository.GetInformationList(id, false);
			node.LangDepInfos = Repository.GetLanguageDependentInformationList(id, language, false);

			var geometry = node as Geometry;
			if (geometry != null)
			{
				LoadGeometryRows(geometry);
			}
			var article = node as Article;
			if (article != null)
			{
				// The article's InternalIdentifier is the Node row's Name column.
				article.InternalIdentifier = row["Name"] as string;
			}
			var region = node as Region;
			if (region != null)
			{
				foreach (DataRow country in LinkedRows(id, TableNames.Country).Rows)
				{
					region.Countries.Add(new Country { ID = Convert.ToInt32(country["ID"]), CountryCode = country["CountryCode"] as string });
				}
			}
			var application = node as LUMsearchApplication;
			if (application != null)
			{
				// This reads from LangDepInfos, so it must come after they are set above.
				application.Description = application.GetLangDepInfo(DescriptionInfoType);
			}
			// Each child is loaded with the shared dictionary and then attached; children AddChild
			// has no place for are dropped.
			foreach (var child in Repository.GetSubNodes(id, false).Select(n => LoadNode(n.Id, language, loaded)).Where(c => c != null))
			{
				AddChild(node, child);
			}
			return node;
		}

		private static BasicObject CreateNode(int nodeType, int nodeSubType)
		{
			switch (nodeType)
			{
				case (int)Nodes.Geometry:
					// Geometry subtypes pick the specific class; an unknown subtype gives a plain
					// Geometry and an unknown type a plain BasicObject.
					switch (nodeSubType)
					{
						case (int)SubTypeGeometry.Equipment: return new Equipment();
						case (int)SubTypeGeometry.Lamp: return new LampGeometry();
						case (int)SubTypeGeometry.LightEmittingSurface: return new PhotometricGeometry();
						case (int)SubTypeGeometry.Filter: return new Filter();
						default: return new Geometry();
					}
				case (int)NodeTypePhoto.Module: return new Module();
				case (int)NodeTypePhoto.Channel: return new Channel();
				case (int)Nodes.GeometryCombi: return new GeometryCombi();
				case (int)Nodes.GeometryOptional: return new GeometryOptional();
				case (int)Nodes.GeometryCombiOptional: return new GeometryCombiOptional();
				case (int)Nodes.Article: return new Article();
				case (int)Nodes.Region: return new Region();
				case (int)Nodes.Template: return new Template();
				case (int)Nodes.Accessory: return new Accessory();
				case (int)Nodes.Modification: return new Modification();
				case (int)Nodes.Application: return new LUMsearchApplication();
				case (int)Nodes.Group: return new Group();
				default: return new BasicObject();
			}
		}

		/// <summary>
		/// Reads what a geometry links in other tables: its geometry data, its spectrum and a lamp's
		/// lamp data.
		/// </summary>
		private void LoadGeometryRows(Geometry geometry)
		{
			// Only the first linked row of each table is used.
			var geoData = LinkedRows(geometry.ID, TableNames.GeometryData);
			if (geoData.Rows.Count > 0)
			{
				var row = geoData.Rows[0];
				geometry.GeoData = new GeometryData
				{
					ID = Convert.ToInt32(row["ID"]),
					GeometryTypeID = Convert.ToInt32(row["GeometryTypeID"]),
					Shape2D = Convert.ToInt32(row["Shape2D"]),
					Shape3D = Convert.ToInt32(row["Shape3D"]),
					SizeX = Convert.ToDouble(row["SizeX"]),
					SizeY = Convert.ToDouble(row["SizeY"]),
					SizeZ = Convert.ToDouble(row["SizeZ"]),
					Color = Convert.ToInt32(row["Color"]),
					IncludedInMeasurement = Convert.ToBoolean(row["IncludedInMeasurement"]),
					Rotatable = Convert.ToBoolean(row["Rotatable"])
				};
			}
			var spectrum = LinkedRows(geometry.ID, TableNames.Spectrum);
			if (spectrum.Rows.Count > 0)
			{
				geometry.SpectrumRef = new Spectrum
				{
					ID = Convert.ToInt32(spectrum.Rows[0]["ID"]),
					Label = spectrum.Rows[0]["Label"] as string,
					Content = spectrum.Rows[0]["Content"] as string
				};
			}
			var lamp = geometry as LampGeometry;
			// Lamp data is read only for LampGeometry nodes. The lamp's type and light color come
			// from the same LampData row, and its Load column becomes Power.
			var lampData = lamp == null ? null : LinkedRows(lamp.ID, TableNames.LampData);
			if (lampData != null && lampData.Rows.Count > 0)
			{
				var row = lampData.Rows[0];
				lamp.LampTypeID = Convert.ToInt32(row["LampTypeID"]);
				lamp.LampColor = row["LightColor"] as string;
				lamp.LampData = new LampData
				{
					ID = Convert.ToInt32(row["ID"]),
					ColorTemperature = row["ColorTemperature"] as string,
					ColorIndex = Convert.ToInt32(row["ColorIndex"]),
					Power = Convert.ToDouble(row["Load"]),
					Flux = Convert.ToDouble(row["Flux"]),
					IsAbsolutePhotometry = Convert.ToBoolean(row["IsAbsolutePhotometry"])
				};
			}
		}

		private DataTable LinkedRows(int nodeId, TableNames table)
		{
			// The enum name is written into the SQL as the table name, as in CleanUpDatabase.
			return ExecuteDBQuery("SELECT " + table + ".* FROM Link INNER JOIN " + table + " ON " + table + ".ID = Link.ChildID WHERE Link.ParentID = [ParentID:] AND Link.ChildTableNameId = [ChildTableNameId:]",
				StructureRepository.Parameters(nodeId, (int)table), false);
		}

		private static void AddChild(BasicObject parent, BasicObject child)
		{
			// The branches are tried in order and the first match wins. A LUMsearchApplication
			// keeps only its last file as Picture, and the final branch takes files for any
			// BasicFilesObject no earlier branch took.
			var file = child as File;
			var geometry = child as Geometry;
			if (parent is Article)
			{
				var article = (Article)parent;
				if (file != null) article.Files.Add(file);
				else if (geometry != null) article.Geometries.Add(geometry);
				else if (child is GeometryCombi) article.GeometryCombis.Add((GeometryCombi)child);
				else if (child is LUMsearchApplication) article.LUMSearchApplications.Add((LUMsearchApplication)child);
			}
			else if (parent is GeometryCombi)
			{
				var combi = (GeometryCombi)parent;
				if (file != null) combi.Files.Add(file);
				else if (geometry != null) combi.Geometries.Add(geometry);
				else if (child is GeometryCombi) combi.GeometryCombis.Add((GeometryCombi)child);
				else if (child is GeometryOptional) combi.GeometryOptionals.Add((GeometryOptional)child);
				else if (child is GeometryCombiOptional) combi.GeometryCombiOptionals.Add((GeometryCombiOptional)child);
			}
			else if (parent is Module && child is Channel)
			{
				((Module)parent).Channels.Add((Channel)child);
			}
			else if (parent is Module && geometry != null)
			{
				((Module)parent).Geometries.Add(geometry);
			}
			else if (parent is Channel && geometry != null)
			{
				((Channel)parent).Geometries.Add(geometry);
			}
			else if (parent is GeometryOptional && geometry != null)
			{
				((GeometryOptional)parent).Geometries.Add(geometry);
			}
			else if (parent is GeometryCombiOptional && child is GeometryCombi)
			{
				((GeometryCombiOptional)parent).GeometryCombis.Add((GeometryCombi)child);
			}
			else if (parent is LUMsearchApplication && file != null)
			{
				((LUMsearchApplication)parent).Picture = file;
			}
			else if (parent is BasicFilesObject && file != null)
			{
				((BasicFilesObject)parent).Files.Add(file);
			}
		}
	}

	/// <summary>
	/// An entry of a list: a key, its text and a tag.
	/// </summary>
	public class ListItem
	{
		public int Key { get; set; }
		public string Value { get; set; }
		/// <summary>
		/// In GetLDCItems this holds the raw FileContentID value, possibly DBNull.
		/// </summary>
		public object Tag { get; set; }
	}
}
