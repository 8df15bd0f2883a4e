using System;
using System.Collections.Generic;
using System.Data;

namespace Structure
{
	/// <summary>
	/// Loading and saving the nodes of the product database.
	/// </summary>
	public partial class DBA
	{
		public void CleanUpDatabase() { throw new NotImplementedException(); }
		public File GetFile(int id, bool withContents, bool setAsReady) { throw new NotImplementedException(); }
		public void SaveFile(File file, bool transaction) { throw new NotImplementedException(); }
		public byte[] GetFileContentUsingFileCache(int id, bool transaction) { throw new NotImplementedException(); }
		public IEnumerable<ListItem> GetLDCItems(bool transaction) { throw new NotImplementedException(); }
		public DataTable GetFakeLampList() { throw new NotImplementedException(); }
		public LampGeometry GetLampUsingFileCache(int lampId) { throw new NotImplementedException(); }
		public void DestroyLamp(int lampId) { throw new NotImplementedException(); }
		public List<Node> GetParentNodes(int nodeId, bool transaction) { throw new NotImplementedException(); }
		public GeometryCombi GetGeometryCombi(int nodeId) { throw new NotImplementedException(); }
		public void SaveGeometryCombi(GeometryCombi geometryCombi) { throw new NotImplementedException(); }
		public IList<LampGeometry> GetEquipmentLamps(int equipmentId) { throw new NotImplementedException(); }
		public IEnumerable<Region> GetTemplateRegions(bool transaction) { throw new NotImplementedException(); }
		public IEnumerable<Region> GetAllRegions(bool transaction) { throw new NotImplementedException(); }
		public void SaveRegion(Region region, bool transaction) { throw new NotImplementedException(); }
		public Article GetLuminaireUsingFileCache(int articleNodeId, int language) { throw new NotImplementedException(); }
		public IEnumerable<BasicObject> GetManufacturerInfoList(bool transaction) { throw new NotImplementedException(); }
		public List<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleId, bool transaction) { throw new NotImplementedException(); }
		public List<int> GetAccessoriesFromCombination(int combinationId, bool transaction) { throw new NotImplementedException(); }
		public Accessory GetAccessory(int id, bool transaction) { throw new NotImplementedException(); }
		public int GetModificationNodeId(int articleId, int combinationId, bool transaction) { throw new NotImplementedException(); }
		public Modification GetModification(int nodeId, bool transaction) { throw new NotImplementedException(); }
		public ModificationCombi GetModificationCombi(int nodeId, bool transaction) { throw new NotImplementedException(); }
	}

	/// <summary>
	/// An entry of a list: a key, its text and a tag.
	/// </summary>
	public class ListItem
	{
		public int Key { get; set; }
		public string Value { get; set; }
		public object Tag { get; set; }
	}
}
