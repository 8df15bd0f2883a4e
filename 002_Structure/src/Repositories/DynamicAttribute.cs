namespace Structure.Repositories
{
	/// <summary>
	/// A dynamic attribute of the DA_* tables: a name with its unique synonym.
	/// </summary>
	public class DynamicAttribute
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Synonym { get; set; }
	}

	/// <summary>
	/// A category of dynamic attributes within a section.
	/// </summary>
	public class DynamicAttributeCategory
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public StructureEnums.DynamicAttributeSection Section { get; set; }
	}

	/// <summary>
	/// A hidden synonym of a dynamic attribute.
	/// </summary>
	public class DynamicAttributeMasking
	{
		public int Id { get; set; }
		public string Rule { get; set; }
		public string Name { get; set; }
		public bool IsHidden { get; set; }
	}
}
