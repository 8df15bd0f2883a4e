namespace StructureEnums
{
	/// <summary>
	/// Information type ids of the Dial-defined values a node keeps in its Information rows.
	/// </summary>
	public enum InfoTypes
	{
		XRVEquipmentFluxCorrectionFactor = 1,
		XRVEquipmentTotalLoad = 2,
		DIAL_ACCUMULATOR_UNIVERSAL_BALLLUXFACT = 3,
		XRVEquipmentNoLamps = 4,
		DIAL_ACCUMULATOR_FA_EVG_LSTSBP = 5,
		DIAL_ACCUMULATOR_FA_EVG_LSTDCP = 6,
		DIAL_LUMINAIRE_ITEM_LEDLM_MK = 7,
		DIAL_EQUIPMENT_POSITION_MK = 8,
		Dial_EQUIPMENT_STANDARD_LAMP_ID = 9,
		DIAL_PARTS_LEONAME_MK = 10,
		DIAL_PARTS_ROTATION_ORDER = 11
	}

	/// <summary>
	/// Information type ids that mark files.
	/// </summary>
	public enum InformationType
	{
		PhotoWithMissingLOR = 40
	}

	/// <summary>
	/// Tables a link can join. Node, TBL_NODE and NTE_NOD are three names of the node table.
	/// </summary>
	public enum TableNames
	{
		Node = 1,
		TBL_NODE = Node,
		NTE_NOD = Node,
		File = 2,
		LampData = 3,
		LanguageDependentInfo = 4,
		TBL_PHOTOMETRY_PICTURE_INFO = LanguageDependentInfo,
		GeometryData = 5,
		Spectrum = 6,
		Country = 7
	}

	public enum LinkTypes
	{
		Normal = 0
	}

	/// <summary>
	/// Node type ids.
	/// </summary>
	public enum Nodes
	{
		Geometry = 1,
		GeometryCombi = 2,
		GeometryOptional = 3,
		Article = 4,
		File = 5,
		Region = 6,
		Manufacturer = 7,
		Template = 8,
		Accessory = 9,
		AccessoryCombination = 10,
		Modification = 11,
		Application = 12,
		Group = 13,
		GeometryCombiOptional = 15
	}

	/// <summary>
	/// Ids of fixed nodes every database holds.
	/// </summary>
	public enum NodeTyps
	{
		UserDatasets = 1
	}

	/// <summary>
	/// Subtypes of geometry nodes (node type 1).
	/// </summary>
	public enum SubTypeGeometry
	{
		Equipment = 1,
		Lamp = 2,
		LightEmittingSurface = 3,
		Filter = 4,
		DataItemGeometry = 5
	}

	public enum NodeTypePhoto
	{
		Module = 16,
		Channel = 17
	}

	public enum Shape2D
	{
		None = 0,
		Cylinder = 2
	}

	/// <summary>
	/// Sections of the dynamic attributes.
	/// </summary>
	public enum DynamicAttributeSection
	{
		LIGHTING = 0,
		HOUSING = 1
	}

	public enum DbCommandTypeResult
	{
	}
}
