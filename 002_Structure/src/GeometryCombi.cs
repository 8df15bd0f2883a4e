/*
 * Models a combination node whose children are geometries, nested combinations and optional groups
 * of either, with every list starting empty. CollectEquipments gathers equipments down this tree,
 * and GetSubNodes lists the direct children, files first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Structure.Serializables;

namespace Structure
{
	/// <summary>
	/// A combination of geometries, with nested combinations and optional groups.
	/// </summary>
	[Serializable]
	public class GeometryCombi : BasicFilesObject
	{
		public List<Geometry> Geometries { get; set; }
		public List<GeometryCombi> GeometryCombis { get; set; }
		public List<GeometryOptional> GeometryOptionals { get; set; }
		public List<GeometryCombiOptional> GeometryCombiOptionals { get; set; }

		public GeometryCombi()
		{
			NodeType = (int)StructureEnums.Nodes.GeometryCombi;
			Geometries = new List<Geometry>();
			GeometryCombis = new List<GeometryCombi>();
			GeometryOptionals = new List<GeometryOptional>();
			GeometryCombiOptionals = new List<GeometryCombiOptional>();
		}

		internal void CollectEquipments(List<Equipment> equipments)
		{
			// Takes only direct geometries that are Equipment; List.Contains keeps each one once
			// in the caller's accumulating list.
			foreach (var equipment in Geometries.OfType<Equipment>())
			{
				if (!equipments.Contains(equipment))
					equipments.Add(equipment);
			}
			// Descends into nested combinations and into those inside optional combination groups;
			// GeometryOptionals are not visited.
			foreach (var combi in GeometryCombis.Concat(GeometryCombiOptionals.SelectMany(o => o.GeometryCombis)))
			{
				combi.CollectEquipments(equipments);
			}
		}

		public override IEnumerable GetSubNodes()
		{
			return Files.Cast<BasicObject>().Concat(Geometries).Concat(GeometryCombis)
				.Concat(GeometryOptionals).Concat(GeometryCombiOptionals).ToList();
		}
	}
}
