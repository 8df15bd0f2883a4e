/*
 * Holds an article node as DBA loads it, with its files, geometries, combinations and applications
 * attached as children. Ean, Manufacturer and UserProperties are set afterwards by
 * GetLuminaireUsingFileCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Structure.Serializables;

namespace Structure
{
	/// <summary>
	/// A luminaire article with its geometries, geometry combinations, files and texts.
	/// </summary>
	[Serializable]
	public class Article : BasicFilesObject
	{
		public List<Geometry> Geometries { get; set; }
		public List<GeometryCombi> GeometryCombis { get; set; }
		public List<LUMsearchApplication> LUMSearchApplications { get; set; }
		public List<UserProperty> UserProperties { get; set; }
		public string InternalIdentifier { get; set; }
		public string Manufacturer { get; set; }
		public string Ean { get; set; }

		public Article()
		{
			NodeType = (int)StructureEnums.Nodes.Article;
			Geometries = new List<Geometry>();
			GeometryCombis = new List<GeometryCombi>();
			LUMSearchApplications = new List<LUMsearchApplication>();
			UserProperties = new List<UserProperty>();
		}

		/// <summary>
		/// Every equipment of the article's geometry combinations, each once.
		/// </summary>
		public IEnumerable<Equipment> GetEquipments()
		{
			// Each combination adds its equipments to this one shared list.
			var equipments = new List<Equipment>();
			foreach (var combi in GeometryCombis)
			{
				combi.CollectEquipments(equipments);
			}
			return equipments;
		}

		public override IEnumerable GetSubNodes()
		{
			// Files first, then geometries, then combinations; applications and user properties
			// are not sub-nodes.
			return Files.Cast<BasicObject>().Concat(Geometries).Concat(GeometryCombis).ToList();
		}
	}
}
