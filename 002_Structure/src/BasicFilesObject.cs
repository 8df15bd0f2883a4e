using System;
using System.Collections;
using System.Collections.Generic;

namespace Structure.Serializables
{
	/// <summary>
	/// A node that carries files (photometry, 3D model, pictures).
	/// </summary>
	[Serializable]
	public class BasicFilesObject : BasicObject
	{
		public List<File> Files { get; set; }

		public BasicFilesObject()
		{
			Files = new List<File>();
		}

		public override IEnumerable GetSubNodes()
		{
			return Files;
		}
	}
}
